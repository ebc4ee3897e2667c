// MainScene's achievement part: the icon window and the hint window of AchievementRecord, each with its own
// input and UI canvas, the analytics object (kept across scenes) and Achievement_Web with its two text assets.
using System;
using System.IO;
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    internal static class MainSceneAchievements
    {
        /// <summary>
        /// Sets up the two windows of the scene's AchievementRecord, hides the icon button and the
        /// hint background until shown, then adds the analytics and web objects.
        /// </summary>
        public static void Add(Wiring w, GameObject canvas)
        {
            var record = w.Get<AchievementRecord>(canvas);
            var icon = record.achievementIcon;
            // The start animation plays once rather than looping.
            icon.startAnim.Loop = false;
            icon.UIInput = Scenes.Window(icon.cameraController, icon.openAchievementHintButton.gameObject);
            // The Image gives the button a graphic for the UI raycast to hit.
            icon.openAchievementHintButton.gameObject.AddComponent<Image>();

            var hint = record.achievementHint;
            hint.cameraController.MascotFormSize = new MascotSize(400, 300);
            hint.UIInput = Scenes.Window(hint.cameraController, hint.background);
            Scenes.Button(hint.background, hint.view.closeButton, new Vector2(170, 120), new Vector2(40, 40));
            Scenes.Button(hint.background, hint.view.copyLinkButton, new Vector2(-100, -100), new Vector2(160, 60));
            Scenes.Button(hint.background, hint.view.achievementDirectButton, new Vector2(100, -100), new Vector2(160, 60));
            Scenes.Hide(icon.openAchievementHintButton.transform, hint.background.transform);

            // The analytics object is kept across scenes, so when this scene is built again the
            // existing one is found and no second is added.
            if (UnityEngine.Object.FindObjectOfType<AnalyticsController>() == null)
                w.Root("Analytics").AddComponent<AnalyticsController>();
            var web = w.Root("AchievementWeb").AddComponent<Achievement_Web>();
            web.achievementData = Data("achievement_data");
            web.achieve_string = Data("achieve_string");
        }

        static TextAsset Data(string name)
        {
            // Reads data/<name>.json under the application's base directory; a missing file throws
            // while the scene is being built.
            return new TextAsset(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name + ".json")));
        }
    }
}
