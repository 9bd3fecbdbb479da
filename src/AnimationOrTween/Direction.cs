/*
 * Play direction as a signed value: Reverse is -1, Toggle 0, Forward 1.
 */
namespace AnimationOrTween {
    public enum Direction : int {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
