/// <summary>
/// Tutorial actions: Start at 0, which is the default, and Finish at 1.
/// </summary>
public enum TutorialAction : int {
    Start = 0,
    Finish = 1,
}
