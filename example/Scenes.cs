// The engine's part of the game: composes the scenes as Unity's scene files would.
using System;
using System.IO;
using Elbevo.Game;
using Elbevo.Services;
using Elbevo.Services.Installers;
using Elbevo.UI.Screens;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public static class Scenes
{
    private static string Asset(string path) => Path.Combine(AppContext.BaseDirectory, path);

    /// <summary>
    /// Registers the scene builders; lobbyUrl, where given, replaces ProjectInstaller's setting.
    /// </summary>
    public static void Register(string lobbyUrl = null)
    {
        SceneManager.Register("Bootstrap", () =>
        {
            var project = new GameObject("ProjectInstaller");
            UnityEngine.Object.DontDestroyOnLoad(project);
            var installer = project.AddComponent<ProjectInstaller>();
            if (lobbyUrl != null)
                installer.SetField("lobbyUrl", lobbyUrl);

            var players = new GameObject("PlayerInputManager").AddComponent<PlayerInputManager>();
            players.actions = InputActionAsset.FromJson(File.ReadAllText(Asset("Input/PlayerControls.inputactions")));
            var sources = new[] { new GameObject("Sfx1").AddComponent<AudioSource>(), new GameObject("Sfx2").AddComponent<AudioSource>() };
            var audio = new GameObject("AudioPlayer").AddComponent<AudioPlayer>().SetField("sfxSources", sources);
            new GameObject("Bootstrap").AddComponent<Bootstrap>()
                .SetField("playerInputManager", players).SetField("audioPlayer", audio);
            new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        });

        SceneManager.Register("MainMenu", () =>
        {
            var menu = new GameObject("Menu");
            menu.AddComponent<UIDocument>().uxmlPath = Asset("UI/Screens/MainMenu.uxml");
            var screens = menu.AddComponent<ScreenManager>();
            var prompt = new GameObject("inputText").AddComponent<TextMeshProUGUI>();
            prompt.text = "Press a button on the device you want to play with";
            prompt.gameObject.SetActive(false);
            new GameObject("UIManager").AddComponent<UIManager>()
                .SetField("screenManager", screens).SetField("inputText", prompt);
        });
    }
}
