using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>One stand-in server and one saved-data folder for the whole run; the engine is stepped by hand.</summary>
    public static class TestHost
    {
        public const int Port = 5080;
        public static readonly string TablesDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tables"));
        static StandIn.StandInServer server;

        public static void EnsureServer()
        {
            if (Environment.GetEnvironmentVariable("STANDIN_DATA_DIR") == null)
            {
                var dir = Path.Combine(Path.GetTempPath(), "standin-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("STANDIN_DATA_DIR", dir);
            }
            if (server == null) server = StandIn.StandInServer.Start(Port, TablesDir);
        }

        class Runner : MonoBehaviour { }

        /// <summary>Runs a coroutine on the frame loop until it ends; false when it did not end in time.</summary>
        public static bool Run(IEnumerator routine, int timeoutMs = 15000)
        {
            var done = false;
            var go = new GameObject("test runner");
            go.AddComponent<Runner>().StartCoroutine(Wrap(routine, () => done = true));
            var ended = EngineLoop.RunUntil(() => done, 0.02f, timeoutMs);
            UnityEngine.Object.DestroyImmediate(go);
            return ended;
        }

        static IEnumerator Wrap(IEnumerator routine, Action end)
        {
            yield return routine;
            end();
        }
    }
}
