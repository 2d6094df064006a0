/*
 * Disable choices tied to play direction: after reverse is -1, never is 0, after forward is 1.
 */
namespace AnimationOrTween {
    public enum DisableCondition {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
