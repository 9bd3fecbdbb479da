/// <summary>
/// Four tutorial event kinds numbered 0 to 3, with StartLevel first.
/// </summary>
public enum TutorialEventType : int {
    StartLevel = 0,
    FinishLevel = 1,
    ChangeNickName = 2,
    EnterTown = 3,
}
