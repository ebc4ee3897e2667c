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

        /// <summary>Every table, as the boot would have downloaded it.</summary>
        public static void LoadTables()
        {
            foreach (NORNERIO.Table.TableManager.TableName name in Enum.GetValues(typeof(NORNERIO.Table.TableManager.TableName)))
            {
                NORNERIO.Table.TableManager.Apply(name, File.ReadAllText(Path.Combine(TablesDir, NORNERIO.Table.TableManager.GetTableFileName(name) + ".json")));
                NORNERIO.Table.TableManager.SetHelper(name);
            }
        }

        /// <summary>Loads a scene of the start program and runs its first frame.</summary>
        public static void LoadScene(string name)
        {
            Start.Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(name);
            EngineLoop.Step(0.02f);
            EngineLoop.Step(0.02f);
        }

        /// <summary>What a login leaves behind (tries behind the login begin here; the licence check itself always refuses).</summary>
        public static void LoggedIn(string token = "test-token")
        {
            LocalDataRecord.SetLoginTokenRecordInfo(token);
            LocalDataRecord.SetTutorialDoneInfo(true);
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
