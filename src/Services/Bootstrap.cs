/*
 * Hands the scene's PlayerInputManager and AudioPlayer to the injected input and audio services
 * when the object wakes. It adds the main menu on top of this scene only when this scene is the
 * active one. The lobby client's lifetime runs from Init in Awake to Stop in OnDestroy.
 */
using Elbevo.Game;
using Elbevo.Services.Interfaces;
using Reflex.Attributes;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Elbevo.Services
{
    public class Bootstrap : MonoBehaviour
    {
        #region Injected fields

        [Inject] private IInputHandler _inputHandler;
        [Inject] private ILobbyClient _lobbyClient;
        [Inject] private IAudioManager _audioManager;

        #endregion

        #region Serialized fields

        [SerializeField] private PlayerInputManager playerInputManager;
        [SerializeField] private AudioPlayer audioPlayer;

        #endregion

        #region Initializations

        /// <summary>
        /// Awake dereferences all three injected services, so they must already be set when it
        /// runs.
        /// </summary>
        private void Awake()
        {
            _inputHandler.SetPlayerInputManager(playerInputManager);
            _audioManager.SetAudioPlayer(audioPlayer);
            // MainMenu is added only when this object's scene is the active scene. Additive mode
            // keeps this scene and its objects loaded beside the menu.
            if (SceneManager.GetActiveScene() == gameObject.scene)
            {
                SceneManager.LoadScene("MainMenu", LoadSceneMode.Additive);
            }

            _lobbyClient.Init();
        }

        #endregion

        #region Stoppings

        private void OnDestroy()
        {
            _lobbyClient.Stop();
        }

        #endregion
    }
}
