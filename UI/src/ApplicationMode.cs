/// <summary>
/// Modes the app can be in, including transition states between lobby and programming.
/// </summary>
public enum ApplicationMode
{
    Startup,
    Lobby,
    LobbyToProgramming,
    Programming,
    ProgrammingToLobby,
}
