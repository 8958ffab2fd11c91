/*
 * Makes a temporary folder for each test, points GAME_DATA_PATH at it and boots the start scene.
 * Engine log lines go into the log writer. Dispose resets the engine and then deletes the folder.
 */
using System;
using System.IO;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each test gets a fresh engine, its own data folder and the menu loaded by the start's own boot.
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataPath;
        protected readonly StringWriter log = new StringWriter();

        protected GameTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            // The environment variable is shared by the whole process, which is why the assembly
            // turns off parallel test runs.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
            Boot();
        }

        protected void Boot()
        {
            Scenes.Boot();
            // Boot sets this again on each call, so a reboot inside a test still sends lines to
            // the same writer.
            EngineHost.LogSink = line => log.WriteLine(line);
        }

        protected string SavePath
        {
            get { return Path.Combine(dataPath, "quick.json"); }
        }

        protected static T Find<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            // Unity's bool conversion is false for a missing or destroyed object, and
            // GameObject.Find only sees active objects.
            Assert.True(go, "no active object " + name);
            return go.GetComponent<T>();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
            Directory.Delete(dataPath, true);
        }
    }
}
