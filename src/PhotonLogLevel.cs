/// <summary>
/// Log levels from ErrorsOnly at 0 through Informational to Full at 2.
/// </summary>
public enum PhotonLogLevel : int {
    ErrorsOnly = 0,
    Informational = 1,
    Full = 2,
}
