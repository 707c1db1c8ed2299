using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elbevo.Tests
{
    /// <summary>
    /// The engine stand-in is one global engine, so tests run one at a time, each in fresh scenes.
    /// </summary>
    public static class TestScene
    {
        public static void Load(Action build)
        {
            Engine.Reset();
            SceneManager.Register("Test", build);
            SceneManager.LoadScene("Test");
            Engine.Frame();
        }

        public static void Until(string shown) => Assert.True(Engine.RunUntil(() => Engine.Screen().Contains(shown)), Engine.Screen());
    }

    /// <summary>
    /// The example's scenes against the lobby and game server stand-ins on free loopback ports,
    /// started and stopped off the engine's main thread.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        protected readonly WebApplication _servers =
            Task.Run(() => LobbyServer.Start(new[] { "--urls", "http://127.0.0.1:0", "--GameServer:Port", "0" })).Result;
        protected string Url => _servers.Urls.First() + "/lobby";
        protected int GamePort => _servers.Services.GetRequiredService<GameServer>().Port;

        protected ServerTest()
        {
            Scenes.Register(Url);
            Engine.Reset();
        }

        /// <summary>
        /// Starts from the bootstrap scene and joins a gamepad, which shows the main menu.
        /// </summary>
        protected static void OpenMenu()
        {
            SceneManager.LoadScene("Bootstrap");
            TestScene.Until("inputText");
            Engine.Command("join Gamepad");
            TestScene.Until("hostButton");
        }

        public void Dispose()
        {
            Engine.Reset();
            Task.Run(() => _servers.StopAsync()).Wait();
        }
    }
}
