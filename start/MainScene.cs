// The main scene: the characters on the desktop, each in its own borderless window, with the system that
// runs them, the sounds and the common managers. The character prefab is a template kept under an inactive
// holder; GenerateCapooController copies it. Other parts (menu, achievements) are added from their own files.
using AK.UI;
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class MainScene
    {
        public static void Build()
        {
            var w = new Wiring();
            var canvas = Scenes.Common(w);
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var generate = w.Root("GenerateCapoo").AddComponent<GenerateCapooController>();
            generate.capooParent = w.Root("Capoos").transform;
            generate.capooPrefab = Character(w, holder);
            w.Get<SoundManager>(canvas).sounds = null; // its Awake makes the full list of blank clips
            w.Get<AchievementRecord>(canvas);
            w.Get<MainSystemController>(canvas);
            // The other parts' builders go here, one line each, e.g. MainSceneMenu.Add(w, canvas); they reach the
            // scene's instances through w.Get<T>(canvas).
            MainSceneAchievements.Add(w, canvas);
            MainSceneMenu.Add(w, canvas);
            w.Activate();
        }

        /// <summary>A button of the UI window: an image with its pointer events, hidden until the game shows it.</summary>
        static void UIButton(GameObject canvas, string name)
        {
            var image = Scenes.Part<Image>(canvas, name);
            ((RectTransform)image.transform).sizeDelta = new Vector2(64, 64);
            image.transform.localPosition = new Vector3(0, -60, 0);
            image.gameObject.AddComponent<UIPointerEventHandler>();
            image.gameObject.SetActive(false);
        }

        /// <summary>
        /// The character: controller, view (the parts load into it), move, action player (started by the
        /// controller once built), resource loader, body and collider, its window, and the UI window with the
        /// feed and clean buttons (children 0 and 1 of its raycaster), its input, and what keeps it at the character's
        /// window. Windows open when the controller enables them.
        /// </summary>
        static GameObject Character(Wiring w, GameObject holder)
        {
            var go = new GameObject("Capoo");
            go.transform.SetParent(holder.transform, false);
            var body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0;
            var collider = go.AddComponent<CapsuleCollider2D>();
            collider.size = new Vector2(100, 150);
            go.AddComponent<AudioSource>();
            var capoo = go.AddComponent<CapooController>();
            var player = go.AddComponent<ActionPlayer>();
            player.enabled = false;
            player.actions.AddRange(new BaseAction[] { new CapooRandomWait(), new CapooRandomMove(), new CapooRandomHungry() });
            var view = Scenes.Part<CapooView>(go, "CapooView");
            view.controller = capoo;
            var resources = go.AddComponent<ResourceController>();
            resources.capooView = view;
            resources.Collider = collider;
            typeof(ResourceController).GetField("capooController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(resources, capoo);

            var window = Scenes.Part<CharacterCameraController>(go, "CharacterCamera");
            window.enabled = false;
            var ui = Scenes.Part<CharacterCameraController>(go, "UICamera");
            ui.enabled = false;
            ui.DragMove = false;
            var uiCanvas = Scenes.Part<GraphicRaycaster>(ui.gameObject, "UICanvas");
            var rect = (RectTransform)uiCanvas.transform;
            rect.sizeDelta = new Vector2(ui.MascotFormSize.x, ui.MascotFormSize.y);
            rect.localPosition = new Vector3(ui.MascotFormSize.x / 2, ui.MascotFormSize.y / 2, 0);
            UIButton(uiCanvas.gameObject, "FeedButton");
            UIButton(uiCanvas.gameObject, "CleanPooButton");
            var input = ui.gameObject.AddComponent<CapooInput>();
            input.mascotmaker = ui;
            input.raycaster = uiCanvas;
            var follow = ui.gameObject.AddComponent<UIController>();
            follow.selfCameraController = ui;
            follow.raycaster = uiCanvas;
            follow.input = input;
            follow.targetCameraController = window;

            capoo.cameraController = window;
            capoo.characterRigidbody = body;
            capoo.characterCollider = collider;
            capoo.capooView = view;
            capoo.capooMove = go.AddComponent<CapooMove>();
            capoo.actionPlayer = player;
            capoo.resourceController = resources;
            capoo.UIcameraController = ui;
            capoo.UIInput = input;

            var status = Scenes.Part<SimpleCapooStatusView>(go, "StatusView");
            status.capoo = capoo;
            w.Fill(status);
            status.debugText.gameObject.SetActive(false);
            status.animationDebugText.gameObject.SetActive(false);
            return go;
        }
    }
}
