using System;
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
    }
}
