using Elbevo.Services.Models;

namespace Elbevo.Services.Interfaces
{
    public interface IConnectionInfoProvider
    {
        /// <summary>
        /// The game server the lobby allocated, or null before one was.
        /// </summary>
        GameServerInfo GameServerInfo { get; }

        void SetGameServerInfo(GameServerInfo gameServerInfo);
    }
}
