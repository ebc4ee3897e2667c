// MainScene's achievement part: the icon window and the hint window of AchievementRecord, each with its own
// input and UI canvas, the analytics object (kept across scenes) and Achievement_Web with its two text assets.
using System;
using System.IO;
using AK.UI;
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    internal static class MainSceneAchievements
    {
        public static void Add(Wiring w, GameObject canvas)
        {
            var record = w.Get<AchievementRecord>(canvas);
            var icon = record.achievementIcon;
            icon.startAnim.Loop = false;
            icon.UIInput = Window(icon.cameraController, icon.openAchievementHintButton.gameObject);
            icon.openAchievementHintButton.gameObject.AddComponent<Image>();

            var hint = record.achievementHint;
            hint.cameraController.MascotFormSize = new MascotSize(400, 300);
            hint.UIInput = Window(hint.cameraController, hint.background);
            Button(hint.background, hint.view.closeButton, new Vector2(170, -120), new Vector2(40, 40));
            Button(hint.background, hint.view.copyLinkButton, new Vector2(-100, 100), new Vector2(160, 60));
            Button(hint.background, hint.view.achievementDirectButton, new Vector2(100, 100), new Vector2(160, 60));

            if (UnityEngine.Object.FindObjectOfType<AnalyticsController>() == null)
                w.Root("Analytics").AddComponent<AnalyticsController>();
            var web = w.Root("AchievementWeb").AddComponent<Achievement_Web>();
            web.achievementData = Data("achievement_data");
            web.achieve_string = Data("achieve_string");
        }

        static TextAsset Data(string name)
        {
            return new TextAsset(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name + ".json")));
        }

        /// <summary>A window hidden until the game shows it, its UI canvas (hidden too) and an input of its own.</summary>
        static CapooInput Window(CharacterCameraController window, GameObject ui)
        {
            window.enabled = false;
            ui.AddComponent<Canvas>();
            var rect = (RectTransform)ui.transform;
            rect.SetParent(window.transform, false);
            rect.sizeDelta = new Vector2(window.MascotFormSize.x, window.MascotFormSize.y);
            rect.localPosition = new Vector3(window.MascotFormSize.x / 2, window.MascotFormSize.y / 2, 0);
            ui.SetActive(false);
            var input = window.gameObject.AddComponent<CapooInput>();
            input.mascotmaker = window;
            input.raycaster = ui.AddComponent<GraphicRaycaster>();
            return input;
        }

        /// <summary>A button of a window's canvas: an image at a position from the canvas's middle.</summary>
        static void Button(GameObject ui, UIPointerEventHandler button, Vector2 position, Vector2 size)
        {
            button.transform.SetParent(ui.transform, false);
            ((RectTransform)button.transform).sizeDelta = size;
            button.transform.localPosition = position;
            button.gameObject.AddComponent<Image>();
        }
    }
}
