/*
 * Client for the lobby service: tasks that create, list, join and leave lobbies and start the
 * game, and events raised when the services connect, a host starts, lobby membership changes or a
 * game server is allocated.
 */
using System;
using System.Threading.Tasks;
using Elbevo.Services.Models;

namespace Elbevo.Services.Interfaces
{
    public interface ILobbyClient
    {
        event Action OnConnectedToServices;
        event Action OnHostStarted;
        event Action<LobbyStateDto> OnLobbyCreated;
        event Action<LobbyStateDto> OnPlayerJoined;
        event Action<LobbyStateDto> OnPlayerLeft;
        event Action<GameServerInfo> OnGameAllocated;

        void Init();
        void Stop();
        Task<CreateResultDto> CreateLobby();
        Task<LobbyListDto> GetLobbyList();
        Task<JoinResultDto> JoinLobby(Guid lobbyId);
        Task<LeaveResultDto> LeaveLobby();
        Task<StartGameResult> StartGame();
    }
}
