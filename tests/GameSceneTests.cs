/*
 * End-to-end tests against the servers ServerTest provides. One goes from the menu through a
 * hosted lobby into the game, and the other types the game server's address, brings in a second
 * NetworkManager client and starts the match.
 */
using System.Linq;
using Elbevo.Core.Networking;
using Elbevo.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Elbevo.Tests.TestScene;

namespace Elbevo.Tests
{
    public class GameSceneTests : ServerTest
    {
        [Fact]
        public void MenuStartConnectsToTheAllocatedServer()
        {
            OpenMenu();
            Engine.Command("click hostButton");
            Until("startGameButton");

            Engine.Command("click startGameButton");

            // The HUD appears without the address field or the device prompt, so the client
            // connected on its own to the address the lobby allocated.
            Until("[button] startButton");
            Assert.DoesNotContain("ipPort", Engine.Screen());
            Assert.DoesNotContain("pickDeviceText", Engine.Screen());
        }

        [Fact]
        public void ConnectStartAndPlayThroughGameManager()
        {
            SceneManager.LoadScene("GameScene");
            SceneManager.LoadScene("Bootstrap", LoadSceneMode.Additive);
            Until("pickDeviceText");

            Engine.Command("join Gamepad");
            Engine.Command($"type ipPort localhost:{GamePort}");
            Engine.Command("click connectButton");
            Until("[button] startButton");
            Assert.DoesNotContain("pickDeviceText", Engine.Screen());
            // A second client on the same game server; it only advances when Poll is called, so
            // each RunUntil step polls it.
            var other = new NetworkManager(new LiteNetTransport());
            var (connected, otherId) = (false, -1);
            other.OnConnected += () => connected = true;
            other.OnMatchStarted += (id, players) => otherId = id;
            other.Connect("localhost", GamePort);
            Assert.True(Engine.RunUntil(() =>
            {
                other.Poll();
                return connected;
            }));

            Engine.Command("click startButton");
            Until("Kein Bauauftrag");
            Assert.True(Engine.RunUntil(() =>
            {
                other.Poll();
                // Ids follow connection order on the game server, so the second client gets 1 and
                // MatchData lists 0 and 1.
                return otherId == 1;
            }));
            Assert.Equal(new[] { 0, 1 }, MatchData.Instance.PlayerData.Select(p => p.PlayerId));
            Assert.Contains("[mesh] Map: 1985 vertices", Engine.Screen());
            Assert.Equal(3, Engine.Screen().Split('\n').Count(l => l.StartsWith("[label] Health: 100")));

            Engine.Command("press SwitchTask");
            Until("Pistole");
        }
    }
}
