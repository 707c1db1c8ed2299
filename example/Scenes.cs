// The engine's part of the game: composes the scenes as Unity's scene files would.
using System;
using System.IO;
using Elbevo.Game;
using Elbevo.Game.Gameplay;
using Elbevo.Game.Gameplay.Buddy;
using Elbevo.Services;
using Elbevo.Services.Installers;
using Elbevo.UI.Screens;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

/// <summary>
/// Each builder is registered under the scene name that Program passes to SceneManager.LoadScene,
/// and fills by name the serialized fields that a scene file would otherwise hold.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Resolves asset paths against the application's base directory, so the UXML and input files
    /// are found whatever the working directory is.
    /// </summary>
    private static string Asset(string path) => Path.Combine(AppContext.BaseDirectory, path);

    /// <summary>
    /// Registers the scene builders; lobbyUrl, where given, replaces ProjectInstaller's setting.
    /// </summary>
    public static void Register(string lobbyUrl = null)
    {
        SceneManager.Register("Bootstrap", () =>
        {
            var project = new GameObject("ProjectInstaller");
            // Only this object is marked DontDestroyOnLoad, so the ProjectInstaller survives later
            // scene loads in Single mode while the other objects built here do not.
            UnityEngine.Object.DontDestroyOnLoad(project);
            var installer = project.AddComponent<ProjectInstaller>();
            // Only a non-null lobbyUrl replaces the serialized default; Program calls Register
            // without one, so the installer keeps its own value.
            if (lobbyUrl != null)
                installer.SetField("lobbyUrl", lobbyUrl);

            var players = new GameObject("PlayerInputManager").AddComponent<PlayerInputManager>();
            // The actions are read from the JSON input asset when the scene is built; if the file
            // is missing, File.ReadAllText throws out of the builder.
            players.actions = InputActionAsset.FromJson(File.ReadAllText(Asset("Input/PlayerControls.inputactions")));
            // Two separate AudioSources are handed to AudioPlayer together as its sfxSources
            // array.
            var sources = new[] { new GameObject("Sfx1").AddComponent<AudioSource>(), new GameObject("Sfx2").AddComponent<AudioSource>() };
            var audio = new GameObject("AudioPlayer").AddComponent<AudioPlayer>().SetField("sfxSources", sources);
            // Bootstrap receives the same PlayerInputManager and AudioPlayer created above, wired
            // here as direct references.
            new GameObject("Bootstrap").AddComponent<Bootstrap>()
                .SetField("playerInputManager", players).SetField("audioPlayer", audio);
            new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        });

        SceneManager.Register("MainMenu", () =>
        {
            var menu = new GameObject("Menu");
            // The menu's UIDocument loads the MainMenu UXML from disk, and ScreenManager sits on
            // the same object.
            menu.AddComponent<UIDocument>().uxmlPath = Asset("UI/Screens/MainMenu.uxml");
            var screens = menu.AddComponent<ScreenManager>();
            var prompt = new GameObject("inputText").AddComponent<TextMeshProUGUI>();
            prompt.text = "Press a button on the device you want to play with";
            // The device prompt starts hidden; UIManager is given it along with the ScreenManager.
            prompt.gameObject.SetActive(false);
            new GameObject("UIManager").AddComponent<UIManager>()
                .SetField("screenManager", screens).SetField("inputText", prompt);
        });

        SceneManager.Register("GameScene", () =>
        {
            new GameObject("GameSceneInstaller").AddComponent<GameSceneInstaller>();
            var camera = new GameObject("Camera").AddComponent<Camera>();
            camera.gameObject.AddComponent<CameraManager>();
            // The camera starts at x 16, half the width of the 32-cell test map, raised and pulled
            // back, then tilted 50 degrees down so it looks across the map.
            camera.transform.position = new Vector3(16, 30, -10);
            camera.transform.rotation = Quaternion.Euler(50, 0, 0);
            var map = new GameObject("Map");
            var mapRenderer = map.AddComponent<MapRenderer>()
                .SetField("meshFilter", map.AddComponent<MeshFilter>()).SetField("meshRenderer", map.AddComponent<MeshRenderer>());
            var pickDevice = new GameObject("pickDeviceText").AddComponent<TextMeshProUGUI>();
            pickDevice.text = "Press a button on the device you want to play with";
            var startButton = new GameObject("startButton").AddComponent<UnityEngine.UI.Button>();
            var hud = new GameObject("HUD").AddComponent<HUD>()
                .SetField("ipPort", new GameObject("ipPort").AddComponent<TMP_InputField>())
                .SetField("connectButton", new GameObject("connectButton").AddComponent<UnityEngine.UI.Button>())
                .SetField("startButton", startButton).SetField("pickDeviceText", pickDevice.gameObject);
            ObjectPool();
            new GameObject("MatchData").AddComponent<MatchData>();
            var manager = new GameObject("GameManager").AddComponent<GameManager>()
                .SetField("hud", hud).SetField("mapRenderer", mapRenderer).SetField("gameCamera", camera);
            // The start button calls GameManager.StartMatch, which sends the start request to the
            // server.
            startButton.onClick.AddListener(manager.StartMatch);
        });
    }

    /// <summary>
    /// The object pool with its prefabs, which stay inactive.
    /// </summary>
    public static ObjectPool ObjectPool()
    {
        T Prefab<T>() where T : Component, new()
        {
            var prefab = new GameObject(typeof(T).Name);
            // The object is deactivated before the component is added, so each prefab component is
            // added to an already inactive object.
            prefab.SetActive(false);
            return prefab.AddComponent<T>();
        }

        // Each of the seven prefabs gets its own inactive GameObject named after its component
        // type.
        return new GameObject("ObjectPool").AddComponent<ObjectPool>()
            .SetField("boxScript", Prefab<BoxScript>()).SetField("buddyController", Prefab<BuddyController>())
            .SetField("itemPrefab", Prefab<Item>()).SetField("projectile", Prefab<ProjectileScript>())
            .SetField("hitScan", Prefab<HitScanScript>()).SetField("vehicle", Prefab<VehicleScript>())
            .SetField("baseManager", Prefab<BaseManager>());
    }
}
