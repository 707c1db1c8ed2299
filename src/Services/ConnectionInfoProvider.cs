/*
 * Stores the game server the lobby allocated; GameServerInfo stays null until SetGameServerInfo
 * runs, and without it GameManager asks for an address.
 */
using Elbevo.Services.Interfaces;
using Elbevo.Services.Models;

namespace Elbevo.Services
{
    public class ConnectionInfoProvider : IConnectionInfoProvider
    {
        public GameServerInfo GameServerInfo { get; private set; }

        public void SetGameServerInfo(GameServerInfo gameServerInfo) => GameServerInfo = gameServerInfo;
    }
}
