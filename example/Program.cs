// Starts the game as Unity would: the bootstrap scene first, then frames until `quit`.
using UnityEngine;
using UnityEngine.SceneManagement;

Scenes.Register();
Engine.Reset();
SceneManager.LoadScene("Bootstrap");
Engine.Run();
