/*
 * Tests of single components and services, each built in a scene through TestScene.Load and then
 * driven by Engine frames and commands or by direct calls. Assertions read component state or the
 * text Engine.Screen renders, so the expected strings must match exactly, padding and markers
 * included. The last two tests need no scene: one resolves from a Reflex container filled by
 * GameSceneInstaller, the other validates a token from AccessTokenGenerator.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text;
using Elbevo.Core.ECS.Entities;
using Elbevo.Core.Networking;
using Elbevo.Game;
using Elbevo.Services;
using Elbevo.Services.Installers;
using Elbevo.Services.Mock;
using Microsoft.IdentityModel.Tokens;
using Reflex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elbevo.Tests
{
    public class GameObjectTests
    {
        [Fact]
        public void HudDrawsBuddyRowsAndOrderAndHandsOnTypedAddress()
        {
            HUD hud = null;
            TestScene.Load(() =>
            {
                var input = new GameObject("ipPort").AddComponent<TMP_InputField>();
                // SetField returns the component it was called on, so the references chain and hud
                // ends up as the HUD itself.
                hud = new GameObject("HUD").AddComponent<HUD>().SetField("ipPort", input)
                    .SetField("connectButton", new GameObject("connectButton").AddComponent<UnityEngine.UI.Button>())
                    .SetField("startButton", new GameObject("startButton").AddComponent<UnityEngine.UI.Button>())
                    .SetField("pickDeviceText", new GameObject("pickDeviceText"));
            });
            hud.BaseState = new BaseState { _activeBuddyIndex = 2 };
            // The middle slot is default and draws no row, so only two Health labels appear.
            // Active index 2 points at the third slot, so that row carries the marker, and values
            // are padded to three digits: an ammo of 7 prints as 007.
            hud.Buddies = new[] { new BuddyState { _id = 1, _health = 100 }, default, new BuddyState { _id = 3, _ammo = 7 } };
            string typed = null;
            hud.connectButtonClick.AddListener(text => typed = text);

            Engine.Frame();
            Engine.Command("type ipPort localhost:9050");
            Engine.Command("click connectButton");

            var labels = Engine.Screen().Split(Environment.NewLine).Where(l => l.StartsWith("[label]")).ToArray();
            // Rows come in order: the buddies, a divider, then the build-order row, here with no
            // order set in BaseState.
            Assert.Equal(new[]
            {
                "[label] Health: 100, Ammo: 000, None", "[label] Health: 000, Ammo: 007, None<-",
                "[label] -------------------", "[label] Kein Bauauftrag"
            }, labels);
            Assert.Equal("localhost:9050", typed);
        }

        [Fact]
        public void ObjectPoolFillsItsPoolsInactiveAndEventPoolHandsObjectsOut()
        {
            ObjectPool pool = null;
            TestScene.Load(() => pool = Scenes.ObjectPool());

            // Pool objects are found by the (Clone) suffix Unity gives instantiated copies:
            // 100+16+50+20+64+16+4 = 270, and each must start inactive.
            var clones = SceneManager.GetActiveScene().GetRootGameObjects().Where(o => o.name.EndsWith("(Clone)")).ToList();
            Assert.Equal(100 + 16 + 50 + 20 + 64 + 16 + 4, clones.Count);
            Assert.All(clones, c => Assert.False(c.activeSelf));

            var shot = pool.HitScanPool.AllocateFreeObject();
            Assert.True(shot.gameObject.activeSelf);
            Assert.Same(shot, Assert.Single(pool.HitScanPool.GetAllActive()));
            pool.HitScanPool.Release(shot);
            Assert.False(shot.gameObject.activeSelf);
            Assert.Empty(pool.HitScanPool.GetAllActive());
        }

        [Fact]
        public void AudioPlayerTakesSourcesInTurn()
        {
            AudioSource first = null, second = null;
            AudioPlayer player = null;
            TestScene.Load(() =>
            {
                first = new GameObject("Sfx1").AddComponent<AudioSource>();
                second = new GameObject("Sfx2").AddComponent<AudioSource>();
                player = new GameObject("Audio").AddComponent<AudioPlayer>().SetField("sfxSources", new[] { first, second });
            });
            var clip = new AudioClip { name = "shot" };

            // Two sources taken in turn give first, second, first: the third call moves the first
            // source from (1,0,0) to (3,0,0), while the second keeps (2,0,0) and volume 0.5.
            player.PlaySFX(clip, new Vector3(1, 0, 0));
            player.PlaySFX(clip, new Vector3(2, 0, 0), 0.5f);
            player.PlaySFX(clip, new Vector3(3, 0, 0));

            Assert.Equal(new Vector3(3, 0, 0), first.transform.position);
            Assert.Equal(new Vector3(2, 0, 0), second.transform.position);
            Assert.Equal(0.5f, second.volume);
        }

        [Fact]
        public void BoxRotatorSpinsEachFrameAndStops()
        {
            BoxRotator box = null;
            TestScene.Load(() => box = new GameObject("Box").AddComponent<BoxRotator>());

            box.Rotate();
            Engine.Frame();
            Assert.True(box.IsRotating);
            Assert.NotEqual(Vector3.zero, box.transform.eulerAngles);

            box.StopRotation(true);
            Engine.Frame();
            Assert.False(box.IsRotating);
            Assert.Equal(Vector3.zero, box.transform.eulerAngles);
        }

        [Fact]
        public void SingletonsKeepTheFirstInstanceAndDispatcherSurvivesAThrowingAction()
        {
            MatchData second = null;
            TestScene.Load(() =>
            {
                new GameObject("Match").AddComponent<MatchData>();
                second = new GameObject("Match2").AddComponent<MatchData>();
                new GameObject("Dispatcher").AddComponent<UnityMainThreadDispatcher>();
            });
            // Unity's bool conversion is false for a destroyed object, so the duplicate was
            // removed and Instance still holds the first.
            Assert.False(second.gameObject);
            Assert.NotSame(second, MatchData.Instance);

            var ran = false;
            // The throwing action is queued first, so ran becoming true shows that the queue kept
            // draining past the exception in the same frame.
            UnityMainThreadDispatcher.Instance.Enqueue(() => throw new InvalidOperationException());
            UnityMainThreadDispatcher.Instance.Enqueue(() => ran = true);
            Engine.Frame();
            Assert.True(ran);
        }

        [Fact]
        public void GameSceneInstallerGivesOneNetworkManager()
        {
            var builder = new ContainerBuilder();
            new GameSceneInstaller().InstallBindings(builder);
            var container = builder.Build(null);

            Assert.Same(container.Resolve<NetworkManager>(), container.Resolve<NetworkManager>());
        }

        [Fact]
        public void AccessTokenCarriesSubjectNameAndExpiryAndVerifiesWithItsKey()
        {
            var token = AccessTokenGenerator.CreateAccessToken();

            // With MapInboundClaims false, sub and name keep their short claim types, so FindFirst
            // below finds them. Validation passes only if the token was signed with this key and
            // has not expired.
            var principal = new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token,
                new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("YOUR_JWT_SIGNING_KEY_PLACEHOLDER_AT_LEAST_32_BYTES"))
                }, out var validated);

            var subject = principal.FindFirst("sub").Value;
            Assert.True(Guid.TryParse(subject, out _));
            // For a subject starting "3f2a" the name must be "Player 3f2a".
            Assert.Equal("Player " + subject[..4], principal.FindFirst("name").Value);
            Assert.InRange(validated.ValidTo, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
        }
    }
}
