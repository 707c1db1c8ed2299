/*
 * Wraps a SignalR hub connection to the lobby service. The constructor maps four hub messages onto
 * C# events, and Init starts the connection. Each request method invokes a hub method by name and
 * returns its typed reply as a task. StartGame also raises OnHostStarted on a successful reply,
 * and Stop closes the connection.
 */
using System;
using System.Threading.Tasks;
using Elbevo.Services.Interfaces;
using Elbevo.Services.Mock;
using Elbevo.Services.Models;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;

namespace Elbevo.Services
{
    /// <summary>
    /// Talks to the lobby service's SignalR hub; the service's messages arrive off the main thread.
    /// </summary>
    public class LobbyClient : ILobbyClient
    {
        private readonly HubConnection _connection;

        public event Action OnConnectedToServices;
        public event Action OnHostStarted;
        public event Action<LobbyStateDto> OnLobbyCreated;
        public event Action<LobbyStateDto> OnPlayerJoined;
        public event Action<LobbyStateDto> OnPlayerLeft;
        public event Action<GameServerInfo> OnGameAllocated;

        public LobbyClient(string url)
        {
            _connection = new HubConnectionBuilder()
                .WithUrl(url, options => options.AccessTokenProvider = () => Task.FromResult(AccessTokenGenerator.CreateAccessToken()))
                .Build();
            // Subscribers are read as each message arrives, so handlers added after construction
            // still get later messages; with none attached the message is dropped.
            _connection.On<LobbyStateDto>("LobbyCreated", state => OnLobbyCreated?.Invoke(state));
            _connection.On<LobbyStateDto>("PlayerJoined", state => OnPlayerJoined?.Invoke(state));
            _connection.On<LobbyStateDto>("PlayerLeft", state => OnPlayerLeft?.Invoke(state));
            _connection.On<GameServerInfo>("GameAllocated", info => OnGameAllocated?.Invoke(info));
        }

        /// <summary>
        /// Connects without blocking the caller; a failed connection is logged and never raises
        /// OnConnectedToServices.
        /// </summary>
        public async void Init()
        {
            try
            {
                await _connection.StartAsync();
                // Raised only after StartAsync succeeds; the await resumes on the caller's
                // SynchronizationContext if there was one.
                OnConnectedToServices?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Returns at once without waiting for the connection to close.
        /// </summary>
        public void Stop() => _connection.StopAsync();

        /// <summary>
        /// InvokeAsync faults the task if the connection isn't active, so these calls need the
        /// connection started by Init first.
        /// </summary>
        public Task<CreateResultDto> CreateLobby() => _connection.InvokeAsync<CreateResultDto>("CreateLobby");

        public Task<LobbyListDto> GetLobbyList() => _connection.InvokeAsync<LobbyListDto>("GetLobbyList");

        public Task<JoinResultDto> JoinLobby(Guid lobbyId) => _connection.InvokeAsync<JoinResultDto>("JoinLobby", lobbyId);

        public Task<LeaveResultDto> LeaveLobby() => _connection.InvokeAsync<LeaveResultDto>("LeaveLobby");

        public async Task<StartGameResult> StartGame()
        {
            var result = await _connection.InvokeAsync<StartGameResult>("StartGame");
            // A failed reply or a thrown invocation leaves OnHostStarted unraised; on success it
            // fires before the caller's await resumes.
            if (result.Success)
                OnHostStarted?.Invoke();
            return result;
        }
    }
}
