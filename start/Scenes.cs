// The scenes, built in code as the scene files would hold them (art is blank). Each scene's windows
// start hidden where the game shows them itself.
using System;
using System.IO;
using AK.UI;
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Start
{
    public static class Scenes
    {
        public const string Boot = "BootScene";

        public static void Register()
        {
            SceneManager.Register(Boot, BuildBoot);
            SceneManager.Register("LoginScene", BuildLogin);
            SceneManager.Register("AIScene", AIScene.Build);
            SceneManager.Register("MainScene", MainScene.Build);
            SceneManager.Register("TutorialScene", TutorialScene.Build);
        }

        /// <summary>The table files shipped beside the program.</summary>
        public static string TableFile(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tables", name + ".json"); }

        /// <summary>What every scene holds: the scene loader and the web API (both kept across scenes), and a UI canvas.</summary>
        internal static GameObject Common(Wiring w)
        {
            var managers = w.Root("Managers");
            managers.AddComponent<LoadScenesManager>();
            managers.AddComponent<WebApiManager>();
            w.Root("EventSystem").AddComponent<EventSystem>();
            var canvas = w.Root("Canvas");
            canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            canvas.AddComponent<GraphicRaycaster>();
            w.concrete[typeof(Graphic)] = typeof(TextMeshProUGUI);
            w.concrete[typeof(TMP_Text)] = typeof(TextMeshProUGUI);
            return canvas;
        }

        /// <summary>An input field with its placeholder text.</summary>
        static void Placeholder(params TMP_InputField[] fields)
        {
            foreach (var f in fields)
                if (f.placeholder == null) f.placeholder = Child<TextMeshProUGUI>(f.gameObject, "Placeholder");
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Part<RectTransform>(parent, name).gameObject.AddComponent<T>();
        }

        internal static T Part<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>A window hidden until the game shows it, with its UI canvas and an input of its own.</summary>
        internal static CapooInput Window(CharacterCameraController window, GameObject ui)
        {
            window.enabled = false;
            ui.AddComponent<Canvas>();
            var rect = (RectTransform)ui.transform;
            rect.SetParent(window.transform, false);
            rect.sizeDelta = new Vector2(window.MascotFormSize.x, window.MascotFormSize.y);
            rect.localPosition = new Vector3(window.MascotFormSize.x / 2, window.MascotFormSize.y / 2, 0);
            var input = window.gameObject.AddComponent<CapooInput>();
            input.mascotmaker = window;
            input.raycaster = ui.AddComponent<GraphicRaycaster>();
            return input;
        }

        /// <summary>
        /// A window whose buttons lie in rows across its canvas from the top left, in place of the input the scene
        /// gave it (a new UI canvas when ui is null).
        /// </summary>
        internal static CapooInput Window(CapooInput old, CharacterCameraController window, GameObject ui, params UIPointerEventHandler[] buttons)
        {
            if (old) UnityEngine.Object.DestroyImmediate(old.gameObject);
            var input = Window(window, ui ?? Part<RectTransform>(window.gameObject, "UICanvas").gameObject);
            var size = window.MascotFormSize;
            int i = 0, columns = (int)size.x / 60;
            foreach (var button in buttons)
            {
                Button(input.raycaster.gameObject, button, new Vector2(30 - size.x / 2 + 60 * (i % columns), size.y / 2 - 30 - 60 * (i / columns)), new Vector2(50, 50));
                i++;
            }
            return input;
        }

        /// <summary>A button of a window's canvas: an image at a position from the canvas's middle.</summary>
        internal static void Button(GameObject ui, UIPointerEventHandler button, Vector2 position, Vector2 size)
        {
            if (!button.transform.IsChildOf(ui.transform)) button.transform.SetParent(ui.transform, false);
            ((RectTransform)button.transform).sizeDelta = size;
            button.transform.localPosition = position;
            button.gameObject.AddComponent<Image>();
        }

        internal static void Hide(params Component[] components) { foreach (var c in components) c.gameObject.SetActive(false); }

        static void BuildBoot()
        {
            var w = new Wiring();
            var canvas = Common(w);
            var boot = w.Add<GameBoot>(canvas);
            boot.tablesUrl = Program.TablesUrl;
            foreach (var logo in boot.fadingScreen.fadingCanvasLogos) logo.alpha = 0;
            Hide(boot.fadingScreen.LoadingPanel.transform, boot.defaultLanguageSelectController, boot.hintSimpleView);
            w.Activate();
        }

        static void BuildLogin()
        {
            var w = new Wiring();
            var canvas = Common(w);
            var login = w.Add<LoginController>(canvas);
            login.countryCodeTable = new TextAsset(File.ReadAllText(TableFile("countrycodes")));
            var popup = w.Add<UIForgetKeyPopup>(canvas);
            login.forgetKeyView = popup.view;
            var view = popup.view;
            Placeholder(login.view.accountInputText, login.view.passwordInputText, view.accountInputText, view.phoneInputText);
            view.countryCodeText.text = "TW+886";
            login.view.loginConfirmButton.interactable = false;
            view.WebsiteButton.transform.SetParent(view.WebsiteButtonLayout.transform, false);
            // The country picker's opener, and the list's item template (a scene object, so it can point into the popup).
            var picker = Child<Button>(view.gameObject, "CountryCodeButton");
            picker.onClick.AddListener(popup.SetCountryListData);
            var item = Child<CountryListAdapterItem>(view.countryListAdapter.gameObject, "CountryItem");
            item.button = item.gameObject.AddComponent<Button>();
            item.countryText = view.countryCodeText;
            item.selectCountryPopupView = view.selectCountryPopupView;
            Child<TextMeshProUGUI>(item.gameObject, "CountryNameText");
            Child<TextMeshProUGUI>(item.gameObject, "CountryCodeText");
            item.gameObject.SetActive(false);
            view.countryListAdapter.Parameters.ItemPrefab = (RectTransform)item.transform;
            view.countryListAdapter.Parameters.Content = (RectTransform)Child<RectTransform>(view.countryListAdapter.gameObject, "Content").transform;
            // The scene's one hint (the login's and the key recovery's): a UI button on its confirm hides it.
            var hint = login.view.hintSimpleView;
            hint.confirmButton.gameObject.AddComponent<Button>().onClick.AddListener(() => hint.gameObject.SetActive(false));
            Hide(view, view.SendButton, view.WebsiteButtonLayout.transform, login.loadingBlockController, login.view.hintSimpleView, login.view.hintConfirmView, popup.sentKeyPopup, popup.sentKeyPopup.sendAgainButton);
            w.Activate();
        }
    }
}
