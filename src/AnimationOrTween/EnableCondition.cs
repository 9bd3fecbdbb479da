/*
 * Two enable choices; DoNothing is 0, so it is the default value.
 */
namespace AnimationOrTween {
    public enum EnableCondition : int {
        DoNothing = 0,
        EnableThenPlay = 1,
    }
}
