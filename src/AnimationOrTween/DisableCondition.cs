/*
 * Disable condition using the same signs as Direction: -1 after reverse, 1 after forward.
 */
namespace AnimationOrTween {
    public enum DisableCondition : int {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
