/*
 * Connects the screen layer to the lobby service. Button events from ScreenManager become awaited
 * lobby calls, and lobby events become screen updates. Startup runs from the loading screen to an
 * input prompt after services connect, then to the main menu after input connects. Lobby updates
 * can arrive off the main thread, so most are passed through UnityMainThreadDispatcher. Game
 * allocation records the server endpoint and swaps MainMenu for GameScene.
 */
using System;
using Elbevo.Services;
using Elbevo.Services.Interfaces;
using Elbevo.Services.Models;
using Reflex.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elbevo.UI.Screens
{
    public class UIManager : MonoBehaviour
    {
        #region Serialized fields

        [SerializeField] private ScreenManager screenManager;
        [SerializeField] private TextMeshProUGUI inputText;

        #endregion

        #region Injected fields

        [Inject] private ILobbyClient _lobbyClient;
        [Inject] private IInputHandler _inputHandler;
        [Inject] private IConnectionInfoProvider _currentGameServer;

        #endregion

        /// <summary>
        /// The lambdas are kept in fields so OnDestroy can unsubscribe the same delegate instances
        /// that were added.
        /// </summary>
        private Action<LobbyStateDto> _onPlayerJoined, _onPlayerLeft, _onLobbyCreated;
        private Action _onHostStarted;
        private Action<GameServerInfo> _onGameAllocated;

        #region Initializations

        private void Awake()
        {
            screenManager.onHostClicked.AddListener(OnHostClicked);
            screenManager.onLobbiesClicked.AddListener(OnShowOpenGamesClicked);
            screenManager.onCloseLobbies.AddListener(OnCloseLobbiesClicked);
            screenManager.onJoinClicked.AddListener(OnJoinClicked);
            screenManager.onLeaveCurrentLobbyClicked.AddListener(OnLeaveCurrentLobbyClicked);
            screenManager.onStartGameClicked.AddListener(OnStartGameClicked);

            _lobbyClient.OnConnectedToServices += OnConnectedToServices;
            _inputHandler.OnInputConnected += OnInputConnected;

            RegisterLobbyEvents();
        }

        /// <summary>
        /// The screen switches to the Join layout only if JoinLobby completes without throwing. A
        /// failure is logged and the lobby list stays open.
        /// </summary>
        async void OnJoinClicked(Guid lobbyId)
        {
            try
            {
                await _lobbyClient.JoinLobby(lobbyId);
                screenManager.ShowLobbies(false);
                screenManager.ShowCurrentLobby(CurrentLobbyConfig.Join);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        async void OnStartGameClicked()
        {
            try
            {
                // No screen change happens here; the host's layout changes when the lobby client
                // raises OnHostStarted.
                await _lobbyClient.StartGame();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        async void OnLeaveCurrentLobbyClicked()
        {
            try
            {
                await _lobbyClient.LeaveLobby();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            finally
            {
                // Runs whether or not LeaveLobby succeeded, so the panel is always hidden and its
                // player list cleared.
                screenManager.ShowCurrentLobby(CurrentLobbyConfig.None);
                screenManager.UpdateCurrentLobby(null);
            }
        }

        private void Start()
        {
            // The loading screen stays up until the lobby client reports OnConnectedToServices.
            screenManager.ShowLoadingScreen(true);
        }

        private void OnDestroy()
        {
            screenManager.onHostClicked.RemoveListener(OnHostClicked);
            screenManager.onLobbiesClicked.RemoveListener(OnShowOpenGamesClicked);
            screenManager.onCloseLobbies.RemoveListener(OnCloseLobbiesClicked);
            screenManager.onJoinClicked.RemoveListener(OnJoinClicked);
            screenManager.onLeaveCurrentLobbyClicked.RemoveListener(OnLeaveCurrentLobbyClicked);
            screenManager.onStartGameClicked.RemoveListener(OnStartGameClicked);

            _inputHandler.OnInputConnected -= OnInputConnected;
            _lobbyClient.OnConnectedToServices -= OnConnectedToServices;
            _lobbyClient.OnPlayerJoined -= _onPlayerJoined;
            _lobbyClient.OnPlayerLeft -= _onPlayerLeft;
            _lobbyClient.OnLobbyCreated -= _onLobbyCreated;
            _lobbyClient.OnHostStarted -= _onHostStarted;
            _lobbyClient.OnGameAllocated -= _onGameAllocated;
        }

        #endregion

        #region Button Clicked Events

        async void OnHostClicked()
        {
            // The Host layout appears only after CreateLobby finishes. The player list itself is
            // filled later, when OnLobbyCreated arrives.
            await _lobbyClient.CreateLobby();
            screenManager.ShowCurrentLobby(CurrentLobbyConfig.Host);
        }

        async void OnShowOpenGamesClicked()
        {
            // The panel opens at once, and passing null blanks any stale rows while GetLobbyList
            // is awaited.
            screenManager.ShowLobbies(true);
            screenManager.SetLobbyList(null);
            var data = await _lobbyClient.GetLobbyList();
            screenManager.SetLobbyList(data);
        }

        void OnCloseLobbiesClicked()
        {
            screenManager.ShowLobbies(false);
        }

        #endregion

        #region Event Listeners

        void OnInputConnected()
        {
            // Second startup step: once input is connected, the prompt is hidden and the main menu
            // shown.
            inputText.gameObject.SetActive(false);
            screenManager.ShowMainMenu(true);
        }

        void OnConnectedToServices()
        {
            // First startup step: the loading screen is replaced by the input prompt, and the
            // input handler starts accepting input.
            screenManager.ShowLoadingScreen(false);
            inputText.gameObject.SetActive(true);
            _inputHandler.SetAcceptInput(true);
        }

        void RegisterLobbyEvents()
        {
            // The assignment inside += both stores the delegate for later removal and subscribes
            // it. The UI update is queued to the main thread, which requires
            // UnityMainThreadDispatcher.Instance to exist when the event fires.
            _lobbyClient.OnPlayerJoined += _onPlayerJoined = lobbyState =>
            {
                UnityMainThreadDispatcher.Instance.Enqueue(
                    () => { screenManager.UpdateCurrentLobby(lobbyState); });
            };

            _lobbyClient.OnPlayerLeft += _onPlayerLeft = lobbyState =>
            {
                UnityMainThreadDispatcher.Instance.Enqueue(
                    () => { screenManager.UpdateCurrentLobby(lobbyState); });
            };

            _lobbyClient.OnLobbyCreated += _onLobbyCreated = lobbyState =>
            {
                UnityMainThreadDispatcher.Instance.Enqueue(() => { screenManager.UpdateCurrentLobby(lobbyState); });
            };

            // Calls ScreenManager directly without the dispatcher, switching to the HostStarted
            // layout that hides both lobby buttons.
            _lobbyClient.OnHostStarted += _onHostStarted = () =>
            {
                screenManager.ShowCurrentLobby(CurrentLobbyConfig.HostStarted);
            };

            // Stores the server info and logs "ip:port" on the raising thread. The scene swap is
            // queued on the main thread: GameScene is added and MainMenu is then unloaded.
            _lobbyClient.OnGameAllocated += _onGameAllocated = serverInfo =>
            {
                _currentGameServer.SetGameServerInfo(serverInfo);
                Debug.Log(serverInfo.Ip + ":" + serverInfo.Port);
                UnityMainThreadDispatcher.Instance.Enqueue(() =>
                {
                    SceneManager.LoadScene("GameScene", LoadSceneMode.Additive);
                    SceneManager.UnloadSceneAsync("MainMenu");
                });
            };
        }

        #endregion
    }
}
