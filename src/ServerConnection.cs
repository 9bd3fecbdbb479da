/// <summary>
/// Three server connection kinds; NameServer is 2, after the master and game servers.
/// </summary>
public enum ServerConnection : int {
    MasterServer = 0,
    GameServer = 1,
    NameServer = 2,
}
