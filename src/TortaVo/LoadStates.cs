/*
 * Loading stages named cut, parse and spawn, declared in that order.
 */
namespace TortaVo {
    public enum LoadStates {
        cut,
        parse,
        spawn,
    }
}
