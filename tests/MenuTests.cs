/*
 * Menu tests against the running lobby and game servers from ServerTest. Each test starts in an
 * opened menu and drives it by Engine commands, and some add a second LobbyClient that acts as
 * another player against the same hub. Asynchronous calls and events are awaited by running engine
 * frames until a condition holds, never by blocking.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Elbevo.Services;
using Elbevo.Services.Interfaces;
using Elbevo.Services.Models;
using Reflex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;
using static Elbevo.Tests.TestScene;

namespace Elbevo.Tests
{
    public class MenuTests : ServerTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a freshly opened
        /// menu.
        /// </summary>
        public MenuTests()
        {
            OpenMenu();
        }

        /// <summary>
        /// Counts rendered player rows by their prefix, two spaces included.
        /// </summary>
        private static int PlayerRows() => Engine.Screen().Split(Environment.NewLine).Count(l => l.StartsWith("[ui]  Player "));

        /// <summary>
        /// The list counts as empty when its ListView holds no Label.
        /// </summary>
        private static bool CurrentLobbyListEmpty() => SceneManager.GetSceneByName("MainMenu").GetRootGameObjects()
            .Single(o => o.name == "Menu").GetComponent<UIDocument>().rootVisualElement.Q<ListView>("currentLobbyList").Q<Label>() == null;

        private LobbyClient OtherClient()
        {
            var other = new LobbyClient(Url);
            var connected = false;
            other.OnConnectedToServices += () => connected = true;
            other.Init();
            Assert.True(Engine.RunUntil(() => connected));
            return other;
        }

        private static T Wait<T>(Task<T> call)
        {
            // Frames keep running until the task completes, so Result returns at once instead of
            // blocking.
            Assert.True(Engine.RunUntil(() => call.IsCompleted));
            return call.Result;
        }

        [Fact]
        public void HostShowsTheLobbyInHostModeWithThisPlayer()
        {
            Engine.Command("click hostButton");

            Until("startGameButton");
            Assert.True(Engine.RunUntil(() => PlayerRows() == 1));
        }

        [Fact]
        public void ListJoinAndLeaveAnotherPlayersLobby()
        {
            var other = OtherClient();
            LobbyStateDto left = null;
            other.OnPlayerLeft += state => left = state;
            Wait(other.CreateLobby());

            Engine.Command("click lobbyListButton");
            Until("Player ");
            // The other player's lobby shows one member out of four.
            Assert.Contains(" (1/4)", Engine.Screen());
            Engine.Command("click Join");
            Assert.True(Engine.RunUntil(() => PlayerRows() == 2), Engine.Screen());
            // Only the host gets the start button, so a joined player must not see it.
            Assert.DoesNotContain("startGameButton", Engine.Screen());

            Engine.Command("click leaveCurrentLobbyButton");
            Assert.True(Engine.RunUntil(() => left != null));
            // The remaining member receives PlayerLeft with a single player left, which shows the
            // leave reached the server.
            Assert.Single(left.Players);
            Assert.True(Engine.RunUntil(() => !Engine.Screen().Contains("currentLobby")));
            Assert.True(CurrentLobbyListEmpty());
            other.Stop();
        }

        [Fact]
        public void LeaveClosesTheLobbyEvenWhenTheCallFails()
        {
            Engine.Command("click hostButton");
            Until("startGameButton");
            // With the servers stopped, the leave call fails; the menu must still close the lobby
            // view.
            Task.Run(() => _servers.StopAsync()).Wait();

            Engine.Command("click leaveCurrentLobbyButton");

            Assert.True(Engine.RunUntil(() => !Engine.Screen().Contains("currentLobby")));
            Assert.True(CurrentLobbyListEmpty());
        }

        [Fact]
        public void StartKeepsTheServerAddressAndLoadsTheGameScene()
        {
            var asked = false;
            SceneManager.Register("GameScene", () => asked = true);
            Engine.Command("click hostButton");
            Until("startGameButton");
            var other = OtherClient();
            GameServerInfo allocated = null;
            other.OnGameAllocated += info => allocated = info;
            // The only listed lobby is the one this menu hosts.
            Wait(other.JoinLobby(Wait(other.GetLobbyList()).Lobbies.Keys.Single()));

            Engine.Command("click startGameButton");

            Assert.True(Engine.RunUntil(() => asked && SceneManager.GetSceneByName("MainMenu") == null));
            var kept = SceneInjector.Project.Resolve<IConnectionInfoProvider>().GameServerInfo;
            // The address kept for the game scene must match the one the other member received.
            Assert.Equal(("localhost", GamePort), (kept.Ip, kept.Port));
            Assert.True(Engine.RunUntil(() => allocated != null));
            Assert.Equal(GamePort, allocated.Port);
            // The unloaded menu leaves no handler on the lobby client, which lives on.
            Assert.All(typeof(LobbyClient).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.Name.StartsWith("On")),
                f => Assert.Null(f.GetValue(SceneInjector.Project.Resolve<ILobbyClient>())));
            other.Stop();
        }
    }
}
