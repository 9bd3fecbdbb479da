/// <summary>
/// Implemented to receive onTimeUp with an int id and a float passTime.
/// </summary>
public interface TimerCallBack {
    void onTimeUp(int id, float passTime);
}
