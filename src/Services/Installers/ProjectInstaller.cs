/*
 * Registers the four project-wide services with the Reflex container, each as a singleton created
 * eagerly. The lobby client is built with lobbyUrl, a serialized field that Scenes can replace.
 */
using Elbevo.Services.Interfaces;
using Reflex.Core;
using Reflex.Enums;
using UnityEngine;

namespace Elbevo.Services.Installers
{
    public class ProjectInstaller : MonoBehaviour, IInstaller
    {
        [SerializeField] private string lobbyUrl = "http://localhost:5080/lobby";

        public void InstallBindings(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterFactory<ILobbyClient>(c => new LobbyClient(lobbyUrl), Lifetime.Singleton, Resolution.Eager);
            containerBuilder.RegisterFactory<IInputHandler>(c => new InputHandler(), Lifetime.Singleton, Resolution.Eager);
            containerBuilder.RegisterFactory<IAudioManager>(c => new AudioManager(), Lifetime.Singleton, Resolution.Eager);
            containerBuilder.RegisterFactory<IConnectionInfoProvider>(c => new ConnectionInfoProvider(), Lifetime.Singleton, Resolution.Eager);
        }
    }
}
