/*
 * Tracks the first player to join through the PlayerInputManager and reports that player once
 * through OnInputConnected. SetPlayerInputManager has to run before SetAcceptInput, since the
 * latter switches joining on or off on the stored manager.
 */
using System;
using Elbevo.Services.Interfaces;
using UnityEngine.InputSystem;

namespace Elbevo.Services
{
    public class InputHandler : IInputHandler
    {
        private PlayerInputManager _playerInputManager;

        public event Action OnInputConnected;
        public PlayerInput PlayerInput { get; private set; }

        public void SetPlayerInputManager(PlayerInputManager playerInputManager)
        {
            _playerInputManager = playerInputManager;
            _playerInputManager.onPlayerJoined += OnPlayerJoined;
        }

        public void SetAcceptInput(bool value)
        {
            if (value)
                _playerInputManager.EnableJoining();
            else
                _playerInputManager.DisableJoining();
        }

        /// <summary>
        /// Only the first player to join is kept.
        /// </summary>
        private void OnPlayerJoined(PlayerInput playerInput)
        {
            // A UnityEngine.Object tests false when it is null or destroyed, so a destroyed first
            // player lets the next join take its place.
            if (PlayerInput)
                return;
            PlayerInput = playerInput;
            OnInputConnected?.Invoke();
        }
    }
}
