/// <summary>
/// Two currency kinds for the soul store, numbered 0 and 1.
/// </summary>
public enum SOUL_STORE_CURRENCY_TYPE : int {
    SOUL_SLICE = 0,
    HC = 1,
}
