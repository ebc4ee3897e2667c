// The tutorial scene: the tutorial's system with its windows (dialog, hint, main menu with the collection and
// settings tabs, its entrance, the receive window), the sounds, the characters' generator with one prefab per
// character of the tutorial's collection, and those characters' previews as the build's Resources.
using System.Linq;
using AK.UI;
using DesktopMascotMaker;
using Spine.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Start
{
    public static class TutorialScene
    {
        static GameObject previews;

        public static void Build()
        {
            var w = new Wiring();
            var canvas = Scenes.Common(w);
            w.Get<SoundManager>(canvas).sounds = null;
            var system = w.Add<MainSystemControllerTutorial>(canvas);
            var ids = system.tutorialCollectionData.Select(c => c.collect_id).ToList();
            Previews(ids);
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var generate = w.Root("GenerateCapoo").AddComponent<GenerateCapooControllerTutorial>();
            generate.capooParent = w.Root("Capoos").transform;
            generate.capooPrefabs = ids.Select(id => Character(holder, id)).ToList();

            var menu = system.mainMenuController;
            var receive = system.receiveHintController;
            var settings = menu.systemSettingController.view;
            system.dialogController.cameraController.enabled = false;
            // Each tab's controller lives in its tab; the done view holds its confirm button; the menu's buttons lie on its view.
            menu.collectionController.transform.SetParent(menu.view.collectionTab.transform, false);
            menu.systemSettingController.transform.SetParent(menu.view.systemSettingTab.transform, false);
            menu.tutorialDoneConfirmButton.transform.SetParent(menu.tutorialDoneView.transform, false);
            foreach (var part in new[] { menu.tutorialCloseButton.transform, menu.tutorialDoneView.transform, menu.hintMessageView.transform })
                part.SetParent(menu.view.transform, false);
            menu.cameraController.MascotFormSize = new MascotSize(480, 480);
            menu.UIInput = Scenes.Window(menu.UIInput, menu.cameraController, menu.view.gameObject, menu.view.GetComponentsInChildren<UIPointerEventHandler>(true));
            var entrance = system.mainMenuEntranceController;
            entrance.UIInput = Scenes.Window(entrance.UIInput, entrance.cameraController, null, entrance.mainButton);
            receive.UIInput = Scenes.Window(receive.UIInput, receive.thisCamera, null, receive.confirmButton);
            system.hintController.UIInput = Scenes.Window(system.hintController.UIInput, system.hintController.cameraController, null, system.hintController.confirmButton);
            settings.userManualController.clientVersion = new ClientVersion { versionInfo = { clientVersion = Application.version } };
            var hidden = new Component[] { system.dialogController.capooAvatar02, receive.confirmButton, menu.hintMessageView, settings.hintConfirmView, settings.userManualController }
                .Select(c => c.gameObject).Concat(new[] { menu.view.collectionTab, menu.view.systemSettingTab, settings.creditView });
            foreach (var node in menu.collectionController.view.collectionNodes)
                hidden = hidden.Concat(new[] { node.summonedBackground, node.recycleButton.gameObject });
            foreach (var go in hidden) go.SetActive(false);
            w.Activate();
        }

        /// <summary>
        /// A desktop character: its body and collider on the controller's object, the view's parts (the hat and
        /// back objects are their skeletons' objects), its window (opens when the copy wakes), the UI window with
        /// its input, and the mouse hint hidden until the tutorial plays it.
        /// </summary>
        static GameObject Character(GameObject holder, string id)
        {
            var w = new Wiring { listCount = 5 };
            // The tutorial's view is driven by CapooControllerTutorial, not by a CapooController.
            w.concrete[typeof(CapooController)] = typeof(Object);
            var go = new GameObject(id);
            go.transform.SetParent(holder.transform, false);
            var capoo = go.AddComponent<CapooControllerTutorial>();
            capoo.characterRigidbody = go.AddComponent<Rigidbody2D>();
            capoo.characterRigidbody.gravityScale = 0;
            capoo.characterCollider = go.AddComponent<CapsuleCollider2D>();
            capoo.characterCollider.size = new Vector2(100, 150);
            capoo.capooMove = go.AddComponent<CapooMove>();
            capoo.actionPlayer = go.AddComponent<ActionPlayer>();
            var view = capoo.capooView = Scenes.Part<CapooViewTutorial>(go, "CapooView");
            view.hatAnimation = Scenes.Part<SkeletonAnimation>(view.gameObject, "Hat");
            view.backAnimation = Scenes.Part<SkeletonAnimation>(view.gameObject, "Back");
            view.hatObject = view.hatAnimation.gameObject;
            view.backObject = view.backAnimation.gameObject;
            w.Fill(capoo);
            view.feedButton = Scenes.Part<RectTransform>(view.gameObject, "FeedButton").gameObject.AddComponent<UIPointerEventHandler>();
            view.cleanPooButton = Scenes.Part<RectTransform>(view.gameObject, "CleanPooButton").gameObject.AddComponent<UIPointerEventHandler>();
            w.Fill(view);
            capoo.UIInput = Scenes.Window(capoo.UIInput, capoo.UIcameraController, null, view.feedButton, view.cleanPooButton);
            capoo.mouse.gameObject.SetActive(false);
            return go;
        }

        /// <summary>What Resources.Load(collectID) gives: the character's skeleton with its talk bubble (off until a new gain shows it).</summary>
        static void Previews(System.Collections.Generic.IEnumerable<string> ids)
        {
            if (previews) return;
            previews = new GameObject("Resources");
            previews.SetActive(false);
            Object.DontDestroyOnLoad(previews);
            foreach (var id in ids)
            {
                var preview = Scenes.Part<SkeletonAnimation>(previews, id).gameObject;
                Scenes.Part<SkeletonAnimation>(preview, "Spine GameObject (char_talk)").GetComponent<MeshRenderer>().enabled = false;
                Resources.Register(id, () => preview);
            }
        }
    }
}
