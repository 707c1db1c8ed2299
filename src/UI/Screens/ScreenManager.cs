/*
 * Drives a UI Toolkit document: it finds named panels, buttons and list views once in Awake and
 * turns button clicks into UnityEvents for other components to handle. Callers switch panels on
 * and off through the Show methods. They refill the two ListViews through SetLobbyList and
 * UpdateCurrentLobby, which mutate the backing lists in place and rebuild. Each lobby row's Join
 * button carries its lobby Guid in userData, and a click raises onJoinClicked with that Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elbevo.Services.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace Elbevo.UI.Screens
{
    public class ScreenManager : MonoBehaviour
    {
        #region Aliases

        private VisualElement _root;
        private VisualElement _loadingScreen;
        private VisualElement _mainMenu;
        private VisualElement _currentLobby;
        private VisualElement _lobbies;
        private VisualElement _settingsPanel;
        private VisualElement _unsavedChangesPanel;
        private VisualElement _confirmExitPanel;

        private ListView _lobbiesList;
        private ListView _currentLobbyList;

        private Button _lobbyListButton;
        private Button _hostButton;
        private Button _settingsButton;
        private Button _exitButton;
        private Button _closeLobbiesButton;
        private Button _refreshLobbiesButton;
        private Button _leaveCurrentLobbyButton;
        private Button _startGameButton;

        #endregion

        /// <summary>
        /// Backing list for the lobbies ListView, holding (Guid, LobbyDto) pairs in the order
        /// SetLobbyList copied them from the dictionary.
        /// </summary>
        private readonly List<(Guid lobbyId, LobbyDto)> _lobbyData = new();
        /// <summary>
        /// Backing list for the current-lobby ListView; cleared and refilled on every lobby update.
        /// </summary>
        private readonly List<PlayerDto> _currentLobbyPlayers = new();

        #region Initializations

        private void Awake()
        {
            // Requires a UIDocument on the same GameObject. Q returns null for a missing name, and
            // the subscriptions below would then throw.
            _root = GetComponent<UIDocument>().rootVisualElement;
            _loadingScreen = _root.Q<VisualElement>("loadingScreen");
            _mainMenu = _root.Q<VisualElement>("mainMenu");
            _currentLobby = _root.Q<VisualElement>("currentLobby");
            _lobbies = _root.Q<VisualElement>("lobbies");
            _settingsPanel = _root.Q<VisualElement>("settingsPanel");
            _unsavedChangesPanel = _root.Q<VisualElement>("unsavedChangesPanel");
            _confirmExitPanel = _root.Q<VisualElement>("confirmExitPanel");

            _closeLobbiesButton = _root.Q<Button>("closeLobbiesButton");
            _refreshLobbiesButton = _root.Q<Button>("refreshLobbiesButton");
            _leaveCurrentLobbyButton = _root.Q<Button>("leaveCurrentLobbyButton");
            _startGameButton = _root.Q<Button>("startGameButton");

            _lobbiesList = _root.Q<ListView>("lobbiesList");
            _currentLobbyList = _root.Q<ListView>("currentLobbyList");

            _lobbyListButton = _root.Q<Button>("lobbyListButton");
            _hostButton = _root.Q<Button>("hostButton");
            _settingsButton = _root.Q<Button>("settingsButton");
            _exitButton = _root.Q<Button>("exitButton");

            _hostButton.clicked += OnHostClicked;
            _lobbyListButton.clicked += OnLobbyListButtonClicked;
            _closeLobbiesButton.clicked += OnCloseLobbiesButtonClicked;
            _leaveCurrentLobbyButton.clicked += OnLeaveCurrentLobbyClicked;
            _startGameButton.clicked += OnStartGameButtonClicked;

            // The ListViews hold these exact list instances, so later updates must mutate them and
            // call Rebuild rather than assign new lists.
            _lobbiesList.itemsSource = _lobbyData;
            _currentLobbyList.itemsSource = _currentLobbyPlayers;

            // Each row is a horizontal flex box with a label on the left and a Join button on the
            // right.
            _lobbiesList.makeItem = () =>
            {
                var root = new VisualElement
                {
                    style =
                    {
                        display = DisplayStyle.Flex, flexDirection = FlexDirection.Row, justifyContent = Justify.SpaceBetween
                    }
                };
                root.Add(new Label());
                var button = new Button { text = "Join" };
                // userData is read when the button is clicked, not when the row is made. A
                // recycled row therefore joins whichever lobby bindItem last wrote into it.
                button.clicked += () => onJoinClicked?.Invoke((Guid)button.userData);
                root.Add(button);
                return root;
            };
            _lobbiesList.bindItem = (item, index) =>
            {
                var (lobbyId, dto) = _lobbyData[index];
                var label = item.Q<Label>();
                var button = item.Q<Button>();
                // Host names are cut to at most 10 characters, and the player count is shown out
                // of a fixed 4. E.g. "LongHostName99" with 2 players gives "LongHostNa (2/4)";
                // "Ann" stays whole because Math.Min picks 3.
                label.text = dto.HostName[..Math.Min(10, dto.HostName.Length)] + " (" + dto.NumPlayers + "/4)";
                button.userData = lobbyId;
                // Binding row 0 moves focus to its Join button, so navigation starts on the first
                // lobby after each rebuild.
                if (index == 0)
                {
                    button.Focus();
                }
            };

            // Player rows are a bare container with one label, with no button.
            _currentLobbyList.makeItem = () =>
            {
                var root = new VisualElement();
                root.Add(new Label());
                return root;
            };
            _currentLobbyList.bindItem = (item, index) =>
            {
                var dto = _currentLobbyPlayers[index];
                var label = item.Q<Label>();
                // Player names use the same 10-character cut as host names.
                label.text = dto.PlayerName[..Math.Min(10, dto.PlayerName.Length)];
            };
        }

        /// <summary>
        /// Each unsubscription checks its button first, so teardown does not throw when a button
        /// was never found.
        /// </summary>
        private void OnDestroy()
        {
            if (_lobbyListButton != null)
            {
                _lobbyListButton.clicked -= OnLobbyListButtonClicked;
            }

            if (_hostButton != null)
            {
                _hostButton.clicked -= OnHostClicked;
            }

            if (_closeLobbiesButton != null)
            {
                _closeLobbiesButton.clicked -= OnCloseLobbiesButtonClicked;
            }

            if (_leaveCurrentLobbyButton != null)
            {
                _leaveCurrentLobbyButton.clicked -= OnLeaveCurrentLobbyClicked;
            }

            if (_startGameButton != null)
            {
                _startGameButton.clicked -= OnStartGameButtonClicked;
            }
        }

        #endregion

        #region Button Clicked Events

        /// <summary>
        /// These UnityEvents are only raised here. Listeners come from the inspector or from code
        /// such as UIManager.
        /// </summary>
        [SerializeField] public UnityEvent onCloseLobbies;

        private void OnStartGameButtonClicked()
        {
            onStartGameClicked?.Invoke();
        }

        [SerializeField] public UnityEvent onLeaveCurrentLobbyClicked;

        private void OnLeaveCurrentLobbyClicked()
        {
            onLeaveCurrentLobbyClicked?.Invoke();
            // After leaving, focus returns to the host button on the main menu.
            _hostButton.Focus();
        }

        [SerializeField] public UnityEvent onStartGameClicked;

        private void OnCloseLobbiesButtonClicked()
        {
            onCloseLobbies?.Invoke();
        }

        [SerializeField] public UnityEvent onLobbiesClicked;

        private void OnLobbyListButtonClicked()
        {
            onLobbiesClicked?.Invoke();
        }

        [SerializeField] public UnityEvent onHostClicked;

        private void OnHostClicked()
        {
            onHostClicked?.Invoke();
        }

        #endregion

        /// <summary>
        /// Raised by a lobby row's Join button with the Guid stored in that row's userData.
        /// </summary>
        [SerializeField] public UnityEvent<Guid> onJoinClicked;

        public void ShowLoadingScreen(bool value)
        {
            _loadingScreen.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        public void ShowMainMenu(bool value)
        {
            _mainMenu.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// Showing resets the root's display to its initial value instead of forcing Flex as the
        /// other panels do.
        /// </summary>
        public void ShowUI(bool value)
        {
            _root.style.display = value ? new StyleEnum<DisplayStyle>(StyleKeyword.Initial) : DisplayStyle.None;
        }

        /// <summary>
        /// Sets up the current-lobby panel per mode. None hides the panel. Host shows start and
        /// leave and focuses start. Join hides start, shows leave and focuses it. HostStarted keeps
        /// the panel but hides both buttons. Any undefined enum value throws.
        /// </summary>
        public void ShowCurrentLobby(CurrentLobbyConfig value)
        {
            switch (value)
            {
                case CurrentLobbyConfig.None:
                    _currentLobby.style.display = DisplayStyle.None;
                    break;
                case CurrentLobbyConfig.Host:
                    _currentLobby.style.display = DisplayStyle.Flex;
                    _startGameButton.style.display = new StyleEnum<DisplayStyle>(StyleKeyword.Initial);
                    _leaveCurrentLobbyButton.style.display = new StyleEnum<DisplayStyle>(StyleKeyword.Initial);
                    _startGameButton.Focus();
                    break;
                case CurrentLobbyConfig.Join:
                    _currentLobby.style.display = DisplayStyle.Flex;
                    _startGameButton.style.display = DisplayStyle.None;
                    _leaveCurrentLobbyButton.style.display = new StyleEnum<DisplayStyle>(StyleKeyword.Initial);
                    _leaveCurrentLobbyButton.Focus();
                    break;
                case CurrentLobbyConfig.HostStarted:
                    _currentLobby.style.display = DisplayStyle.Flex;
                    _startGameButton.style.display = DisplayStyle.None;
                    _leaveCurrentLobbyButton.style.display = DisplayStyle.None;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        public void ShowLobbies(bool value)
        {
            _lobbies.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        public void ShowSettingsPanel(bool value)
        {
            _settingsPanel.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        public void ShowUnsavedChangesPanel(bool value)
        {
            _unsavedChangesPanel.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        public void ShowConfirmExitPanel(bool value)
        {
            _confirmExitPanel.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// Clears first, so a null argument or a null Lobbies dictionary leaves the list empty.
        /// UIManager uses this to blank the list while a fetch is pending. The dictionary is
        /// snapshotted with ToList before copying, then the rows are rebuilt.
        /// </summary>
        public void SetLobbyList(LobbyListDto lobbyData)
        {
            _lobbyData.Clear();
            lobbyData?.Lobbies?.ToList().ForEach(n => _lobbyData.Add((n.Key, n.Value)));
            _lobbiesList.Rebuild();
        }

        /// <summary>
        /// A null state or a null Players list clears the displayed players. Otherwise the list is
        /// replaced with the given players in order.
        /// </summary>
        public void UpdateCurrentLobby(LobbyStateDto lobbyState)
        {
            _currentLobbyPlayers.Clear();
            _currentLobbyPlayers.AddRange(lobbyState?.Players ?? new List<PlayerDto>());
            _currentLobbyList.Rebuild();
        }
    }
}
