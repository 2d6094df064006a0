/*
 * Top-level states: None, then connecting, image selection, game and pause.
 */
namespace MegaDraw {
    public enum MainController_State {
        None,
        ConnectToServer,
        ImageSelect,
        Game,
        Pause,
    }
}
