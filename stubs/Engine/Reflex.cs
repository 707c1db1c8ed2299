// Stand-in for the Reflex DI package (no registry serves it): installers, singleton factories and
// [Inject] fields filled before Awake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Reflex.Attributes;
using Reflex.Enums;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Reflex.Attributes
{
    /// <summary>
    /// Fields only here; Reflex's Inject also marks properties and methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute { }
}

namespace Reflex.Enums
{
    public enum Lifetime { Singleton }

    public enum Resolution { Eager }
}

namespace Reflex.Core
{
    public interface IInstaller
    {
        void InstallBindings(ContainerBuilder containerBuilder);
    }

    public class ContainerBuilder
    {
        internal readonly Dictionary<Type, Func<Container, object>> _factories = new();

        /// <summary>
        /// One instance of T, made when the container is built.
        /// </summary>
        public ContainerBuilder RegisterFactory<T>(Func<Container, T> factory, Lifetime lifetime, Resolution resolution)
        {
            // The lifetime and resolution arguments are ignored here.
            _factories[typeof(T)] = c => factory(c);
            return this;
        }

        public Container Build(Container parent)
        {
            var container = new Container(parent, _factories);
            foreach (var type in _factories.Keys)
                container.Resolve(type);
            return container;
        }
    }

    public class Container
    {
        private readonly Dictionary<Type, Func<Container, object>> _factories;
        private readonly Dictionary<Type, object> _instances = new();
        public Container Parent { get; }

        internal Container(Container parent, Dictionary<Type, Func<Container, object>> factories) =>
            (Parent, _factories) = (parent, factories);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_instances.TryGetValue(type, out var instance))
                return instance;
            if (_factories.TryGetValue(type, out var factory))
                return _instances[type] = factory(this);
            return Parent != null ? Parent.Resolve(type) : throw new InvalidOperationException($"{type} is not registered");
        }
    }

    /// <summary>
    /// The project container is built once from the installers kept with DontDestroyOnLoad; each
    /// scene's container from that scene's installers, with the project container as its parent.
    /// </summary>
    public static class SceneInjector
    {
        internal static Container _project;
        public static Container Project => _project;

        internal static void Inject(Scene scene)
        {
            _project ??= Build(SceneManager._dontDestroyOnLoad, null);
            var container = Build(scene, _project);
            foreach (var behaviour in scene._objects.SelectMany(o => o._components).OfType<MonoBehaviour>())
            foreach (var field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.IsDefined(typeof(InjectAttribute)))
                    field.SetValue(behaviour, container.Resolve(field.FieldType));
        }

        private static Container Build(Scene scene, Container parent)
        {
            var builder = new ContainerBuilder();
            foreach (var installer in scene._objects.SelectMany(o => o._components).OfType<IInstaller>())
                installer.InstallBindings(builder);
            return builder.Build(parent);
        }
    }
}
