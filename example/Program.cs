// Starts the game as Unity would: the bootstrap scene first, or with --game the game scene as the
// active scene and the bootstrap beside it; then frames until `quit`.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

Scenes.Register();
Engine.Reset();
if (args.Contains("--game"))
    SceneManager.LoadScene("GameScene");
SceneManager.LoadScene("Bootstrap", args.Contains("--game") ? LoadSceneMode.Additive : LoadSceneMode.Single);
Engine.Run();
