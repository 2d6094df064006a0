/*
 * Two currency kinds, Money and Crystals, declared in that order.
 */
namespace Pet {
    public enum CurrencyType {
        Money,
        Crystals,
    }
}
