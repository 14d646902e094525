using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from a clean engine with its own saved-data folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();

        protected EngineTest()
        {
            EngineLoop.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>Loads a scene of the example's table the way the start does.</summary>
        protected void Start(string scene) { Host.Start(scene, Output); }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(Application.persistentDataPath, true); } catch (IOException) { }
        }
    }
}
