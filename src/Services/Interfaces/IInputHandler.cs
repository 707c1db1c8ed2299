using System;
using UnityEngine.InputSystem;

namespace Elbevo.Services.Interfaces
{
    public interface IInputHandler
    {
        event Action OnInputConnected;

        /// <summary>
        /// The first player that joined, or null before one has.
        /// </summary>
        PlayerInput PlayerInput { get; }

        void SetPlayerInputManager(PlayerInputManager playerInputManager);
        void SetAcceptInput(bool value);
    }
}
