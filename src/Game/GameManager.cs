using System.Collections.Generic;
using System.Linq;
using Elbevo.Core.ECS;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.Networking;
using Elbevo.Core.Networking.Types.Types;
using Elbevo.Networking.Sessions;
using Elbevo.Services.Interfaces;
using Reflex.Attributes;
using UnityEngine;

namespace Elbevo.Game
{
    /// <summary>
    /// Drives the game scene: connects to the game server, builds the world when the match starts,
    /// then runs one simulation step a frame and hands its state to the HUD and the map.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        #region Injected fields

        [Inject] private NetworkManager _networkManager;
        [Inject] private IInputHandler _inputHandler;
        [Inject] private IConnectionInfoProvider _connectionInfo;

        #endregion

        #region Serialized fields

        [SerializeField] private HUD hud;
        [SerializeField] private MapRenderer mapRenderer;
        [SerializeField] private Camera gameCamera;
        [SerializeField] private string mapName = "TestMap";
        [SerializeField] private byte startBuddies = 3;

        #endregion

        private readonly IntentBuilder _intentBuilder = new();
        private readonly Simulation _simulation = new();
        private readonly IIdProvider _idProvider = new IdProvider();
        private World _world;
        private int _playerId;

        #region Initializations

        /// <summary>
        /// With an address from the lobby it connects at once; without one the HUD asks for it.
        /// </summary>
        private void Start()
        {
            _networkManager.OnConnected += hud.SwitchToStartButton;
            _networkManager.OnMatchStarted += OnMatchStarted;
            hud.connectButtonClick.AddListener(Connect);

            var server = _connectionInfo.GameServerInfo;
            hud.ShowIpPortInput(server == null);
            hud.ShowStartButton(false);
            if (server != null)
                _networkManager.Connect(server.Ip, server.Port);

            hud.ShowInputDeviceText(!_inputHandler.PlayerInput);
            if (!_inputHandler.PlayerInput)
            {
                _inputHandler.OnInputConnected += OnInputConnected;
                _inputHandler.SetAcceptInput(true);
            }
        }

        private void OnDestroy()
        {
            _inputHandler.OnInputConnected -= OnInputConnected;
            _intentBuilder.UnregisterEvents();
        }

        #endregion

        #region Frame

        private void Update()
        {
            _networkManager.Poll();
            if (_world == null)
                return;

            var intent = _intentBuilder.CollectInput(_world, gameCamera);
            SimulationStep.Run(_simulation, _idProvider, _playerId, _world, intent);
            _world.GetBaseById((byte)_playerId, out var @base);
            hud.BaseState = @base;
            hud.Buddies = @base._buddyIds.Select(id => _world.GetBuddyById(id, out var buddy) ? buddy : default).ToArray();
            mapRenderer.DrawMap(_world._heightMap);
        }

        #endregion

        #region Event Listeners

        /// <summary>
        /// The start button's click: asks the server to start the match.
        /// </summary>
        public void StartMatch() => _networkManager.RequestStart();

        /// <summary>
        /// Takes "host:port" as typed into the HUD.
        /// </summary>
        private void Connect(string hostPort)
        {
            var parts = hostPort.Split(':');
            _networkManager.Connect(parts[0], int.Parse(parts[1]));
        }

        private void OnInputConnected() => hud.ShowInputDeviceText(false);

        private void OnMatchStarted(int playerId, List<PlayerData> players)
        {
            MatchData.Instance.PlayerData = players;
            _playerId = playerId;
            _world = WorldFactory.Build(mapName, players.Count, startBuddies);
            _intentBuilder.Init(_inputHandler.PlayerInput, playerId);
            mapRenderer.DrawMap(_world._heightMap);
            hud.HideDebugUi();
        }

        #endregion
    }
}
