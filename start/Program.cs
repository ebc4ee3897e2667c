// The start: does the engine's part. It registers the code that builds each scene, loads the first one,
// and runs the frame loop (pumping the windows' events) until Application.Quit.
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        /// <summary>The table server's address: the second argument, else STANDIN_TABLES_URL, else this machine's stand-in.</summary>
        public static string TablesUrl = "http://127.0.0.1:5080/tables/";

        [STAThread]
        public static int Main(string[] args)
        {
            var scene = args.Length > 0 ? args[0] : Scenes.Boot;
            // What lies behind the login opens only from the login.
            var scenes = new[] { Scenes.Boot, "LoginScene", "AIScene" };
            if (Array.IndexOf(scenes, scene) < 0)
            {
                Console.Error.WriteLine("The scene argument takes " + string.Join(", ", scenes) + ".");
                return 2;
            }
            TablesUrl = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("STANDIN_TABLES_URL") ?? TablesUrl;
            var quit = false;
            UnityEngine.Application.quitting += () => quit = true;
            EngineLoop.BeforeFrame += System.Windows.Forms.Application.DoEvents;
            Scenes.Register();
            SceneManager.LoadScene(scene);
            var clock = Stopwatch.StartNew();
            var last = 0.0;
            while (!quit)
            {
                var now = clock.Elapsed.TotalSeconds;
                EngineLoop.Step((float)Math.Min(now - last, 0.1));
                last = now;
                System.Threading.Thread.Sleep(16);
            }
            return 0;
        }
    }
}
