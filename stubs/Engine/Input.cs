// Stand-in for the Unity Input System package (not rebuilt): actions read from a .inputactions file;
// the devices are the typed commands of `Engine.Command`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset
    {
        private readonly List<InputActionMap> _maps = new();

        /// <summary>
        /// Reads only map and action names; Unity's FromJson also builds bindings and control
        /// schemes, which are dropped here.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            foreach (var map in JsonDocument.Parse(json).RootElement.GetProperty("maps").EnumerateArray())
            {
                var actionMap = new InputActionMap { name = map.GetProperty("name").GetString() };
                foreach (var action in map.GetProperty("actions").EnumerateArray())
                    actionMap._actions.Add(new InputAction { name = action.GetProperty("name").GetString(), _map = actionMap });
                asset._maps.Add(actionMap);
            }

            return asset;
        }

        /// <summary>
        /// Matches the name only; Unity's version also accepts the map's ID.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            _maps.FirstOrDefault(m => m.name == nameOrId) ??
            (throwIfNotFound ? throw new ArgumentException($"No action map '{nameOrId}'") : null);

        public InputAction this[string actionNameOrId] =>
            _maps.SelectMany(m => m._actions).FirstOrDefault(a => a.name == actionNameOrId) ??
            throw new KeyNotFoundException($"No action '{actionNameOrId}'");
    }

    public class InputActionMap
    {
        internal readonly List<InputAction> _actions = new();
        internal bool _enabled;
        public string name { get; internal set; }
        public void Enable() => _enabled = true;
    }

    /// <summary>
    /// An action of a disabled map neither fires nor reads a value, as in Unity.
    /// </summary>
    public class InputAction
    {
        internal InputActionMap _map;
        internal Vector2 _value;
        public string name { get; internal set; }
        public event Action<CallbackContext> performed;

        public readonly struct CallbackContext
        {
        }

        public T ReadValue<T>() where T : struct
        {
            var value = _map._enabled ? _value : default;
            // Only float, read from x, and Vector2 work here; Unity reads whatever type the bound
            // control gives.
            return typeof(T) == typeof(float) ? (T)(object)value.x : (T)(object)value;
        }

        internal void Perform()
        {
            if (_map._enabled)
                performed?.Invoke(new CallbackContext());
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; set; }
        public string currentControlScheme { get; set; }
    }

    /// <summary>
    /// A device that joins while joining is enabled gets a player object with a PlayerInput on the
    /// actions asset.
    /// </summary>
    public class PlayerInputManager : MonoBehaviour
    {
        private bool _joining;
        public InputActionAsset actions;
        public event Action<PlayerInput> onPlayerJoined;

        public void EnableJoining() => _joining = true;
        public void DisableJoining() => _joining = false;

        internal void Join(string controlScheme)
        {
            if (!_joining)
                return;
            var player = new GameObject("Player").AddComponent<PlayerInput>();
            // Every joined player shares this one asset, while Unity gives each further player its
            // own copy of the actions.
            player.actions = actions;
            player.currentControlScheme = controlScheme;
            onPlayerJoined?.Invoke(player);
        }
    }

    public class Vector2Control
    {
        internal Vector2 _value;
        public Vector2 ReadValue() => _value;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new();
        public Vector2Control position { get; } = new();
    }
}
