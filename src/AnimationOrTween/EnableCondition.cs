/*
 * Choices before playing: do nothing, enable then play, or ignore the disabled state.
 */
namespace AnimationOrTween {
    public enum EnableCondition {
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2
    }
}
