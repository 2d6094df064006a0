/*
 * Palette item states: can take a color, has a color, or locked.
 */
namespace MegaDraw {
    public enum PaletteItemState {
        CanHaveColor,
        HasColor,
        Locked,
    }
}
