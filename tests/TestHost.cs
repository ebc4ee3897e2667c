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

        /// <summary>The account a login leaves in memory (the managers are kept across scenes).</summary>
        public static void Account(string id = "player")
        {
            if (WebApiManager.Instance == null) LoadScene("LoginScene");
            WebApiManager.Instance.login.loginInfo.id = id;
        }

        const System.Reflection.BindingFlags Own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        /// <summary>A window's form, once shown.</summary>
        public static System.Windows.Forms.Form Form(DesktopMascotMaker.CharacterCameraController window)
        {
            return (System.Windows.Forms.Form)typeof(DesktopMascotMaker.CharacterCameraController).GetField("form", Own).GetValue(window);
        }

        /// <summary>Raises a mouse event of a window's form, as the desktop would.</summary>
        public static void Mouse(DesktopMascotMaker.CharacterCameraController window, string name, System.Windows.Forms.MouseButtons button, int x = 100, int y = 100)
        {
            typeof(System.Windows.Forms.Control).GetMethod("On" + name, Own, null, new[] { typeof(System.Windows.Forms.MouseEventArgs) }, null)
                .Invoke(Form(window), new object[] { new System.Windows.Forms.MouseEventArgs(button, 1, x, y, 0) });
        }

        /// <summary>Clicks a window's button where it lies on the window's form (y from its top), as the desktop would.</summary>
        public static void Click(Component button, System.Windows.Forms.MouseButtons mouse = System.Windows.Forms.MouseButtons.Left, string name = "MouseClick")
        {
            var window = button.GetComponentInParent<DesktopMascotMaker.CharacterCameraController>();
            var at = button.transform.position - window.transform.position;
            Mouse(window, name, mouse, (int)at.x, window.MascotFormSize.Height - (int)at.y);
        }

        /// <summary>Summons a character in the main scene and runs until it stands in its window.</summary>
        public static CapooController Summon(string id = "capoo_001")
        {
            GenerateCapooController.Instance.OnGenerateCapoo(id);
            var c = System.Linq.Enumerable.Last(GenerateCapooController.Instance.capooParent.GetComponentsInChildren<CapooController>());
            Assert.True(EngineLoop.RunUntil(() => c.cameraController.IsRender() && c.status == CapooStatus.idle, 0.02f, 5000));
            return c;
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
