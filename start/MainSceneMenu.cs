// MainScene's menu part: the entrance window, the menu window (the collection with its nodes and the character
// preview prefab, the settings tab with the credits, the user manual and the confirm dialog), the receive window
// and the error window. Each window has an input of its own, its buttons on its UI canvas, and opens when the game
// shows it.
using System.Reflection;
using AK.UI;
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    internal static class MainSceneMenu
    {
        public static void Add(Wiring w, GameObject canvas)
        {
            var system = w.Get<MainSystemController>(canvas);
            var menu = system.mainMenuController;
            var entrance = system.mainMenuEntranceController;
            var receive = system.receiveHintController;
            var error = system.errorHandleHintController;
            var settings = menu.systemSettingController.view;
            entrance.loadingBlockController = w.Add<LoadingBlockController>(entrance.gameObject);

            // The preview a collection node and the receive window build a character into.
            var holder = new GameObject("MenuPrefabs");
            holder.SetActive(false);
            var preview = Scenes.Part<ResourceController>(holder, "CapooPreview");
            preview.capooView = Scenes.Part<CapooView>(preview.gameObject, "CapooView");
            Prefab(receive, preview.gameObject);
            foreach (var node in menu.collectionController.view.collectionNodes)
            {
                Prefab(node, preview.gameObject);
                Scenes.Hide(node.lockIcon.transform, node.summonedBackground.transform, node.recycleButton, node.bugcatName.transform, node.questionIconObject.transform);
            }

            // The collection's nodes build their previews while the enter effect hides the collection tab, so they lie beside
            // it on the view; the settings controller lives in its tab and sets itself up when the tab first shows.
            menu.collectionController.transform.SetParent(menu.view.transform, false);
            menu.systemSettingController.transform.SetParent(menu.view.systemSettingTab.transform, false);
            // The manual's view closes its own object: the one of the manual.
            var manual = settings.userManualController;
            Object.DestroyImmediate(manual.view.gameObject);
            manual.view = manual.gameObject.AddComponent<UserManualView>();
            w.Fill(manual.view);
            manual.clientVersion = new ClientVersion { versionInfo = { clientVersion = Application.version } };
            // A button's click reaches both its pointer events and its UI button (which greys it out).
            entrance.mainUIButton = Same(entrance.mainButton, entrance.mainUIButton);
            var collection = menu.collectionController.view;
            Scenes.Hide(menu.view.systemSettingTab.transform, settings.creditView.transform, settings.hintConfirmView, settings.userManualController,
                menu.loadingBlockController, entrance.loadingBlockController, menu.view.couponNumberAnimPlayer, entrance.couponNumberAnimPlayer, collection.countBackwardsDisplayObject.transform, receive.confirmButton);

            // Each window's buttons lie on its own canvas (the menu's on its view).
            menu.cameraController.MascotFormSize = new MascotSize(480, 480);
            menu.UIInput = Scenes.Window(menu.UIInput, menu.cameraController, menu.view.gameObject, menu.view.GetComponentsInChildren<UIPointerEventHandler>(true));
            entrance.UIInput = Scenes.Window(entrance.UIInput, entrance.cameraController, null, entrance.mainButton);
            receive.UIInput = Scenes.Window(receive.UIInput, receive.thisCamera, null, receive.confirmButton);
            error.UIInput = Scenes.Window(error.UIInput, error.cameraController, error.hintSimpleView.gameObject, error.hintSimpleView.confirmButton);
        }

        static Button Same(UIPointerEventHandler handler, Button button)
        {
            Object.DestroyImmediate(button.gameObject);
            return handler.gameObject.AddComponent<Button>();
        }

        static void Prefab(Component owner, GameObject prefab)
        {
            var field = owner.GetType().GetField("capooPrefab", BindingFlags.Instance | BindingFlags.NonPublic);
            Object.DestroyImmediate((GameObject)field.GetValue(owner));
            field.SetValue(owner, prefab);
        }
    }
}
