/*
 * Four values for the lobby setup: none, host, join and host started.
 */
namespace Elbevo.UI.Screens
{
    public enum CurrentLobbyConfig
    {
        None,
        Host,
        Join,
        HostStarted
    }
}
