/*
 * Registers one NetworkManager built over a LiteNetTransport as a container singleton, resolved
 * eagerly so it exists once the container is built.
 */
using Elbevo.Core.Networking;
using Elbevo.Services.Interfaces;
using Reflex.Core;
using Reflex.Enums;
using UnityEngine;

namespace Elbevo.Services.Installers
{
    public class GameSceneInstaller : MonoBehaviour, IInstaller
    {
        public void InstallBindings(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterFactory(c => new NetworkManager(new LiteNetTransport()), Lifetime.Singleton, Resolution.Eager);
        }
    }
}
