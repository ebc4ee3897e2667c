/*
 * Drives the start flow end to end in the engine under xUnit: the boot scene with logo fading and
 * table loading, the first language choice, login refusals, key recovery with its country picker
 * and resend countdown, and the shared dialog and animation components. Each test instance brings
 * up the shared test server and tables, sets English and clears the saved login token, and records
 * every engine log message so assertions can search for markers such as "Login initial Done!".
 * Tests press UI elements by sending pointer events and advance time through EngineLoop, polling
 * with Until. Error cases point the account server URL at a local listener that answers 400 with a
 * chosen error_code, or at a port where nothing listens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alien;
using NORNERIO.Table;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Issue 6: the start (boot, first language choice), the login and the key recovery, and their dialogs.</summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Expected hint text when a request cannot reach its server; Hint returns it for the cases
        /// that have no display key.
        /// </summary>
        const string Net = "網路連線異常，請確認網路狀況。\r\nNetwork disconnect";
        /// <summary>
        /// Every log message received through OnLog since this instance was built; xUnit builds a
        /// new instance per test, so each test sees only its own messages.
        /// </summary>
        readonly List<string> log = new List<string>();
        /// <summary>
        /// Listeners opened by AccountServer; closing them in Dispose makes a pending GetContext
        /// throw, which ends each background responder thread.
        /// </summary>
        readonly List<HttpListener> listeners = new List<HttpListener>();
        /// <summary>
        /// Captured at construction so Dispose can restore it after
        /// Job1_TableServerDownShowsTheNetworkHint points the tables URL at a dead port.
        /// </summary>
        readonly string tablesUrl = Program.TablesUrl;

        /// <summary>
        /// Every test starts from the same state: English, so expected display texts and the first
        /// language shown match, and no saved login token, so boot only sends a token when Job1
        /// stores one.
        /// </summary>
        public StartTests()
        {
            TestHost.EnsureServer();
            TestHost.LoadTables();
            LocalDataRecord.SetLanguageSetting("en");
            LocalDataRecord.RemoveLoginTokenRecordInfo();
            // Subscribed here and removed in Dispose; without the removal each finished test would
            // leave a handler adding to a list nobody reads.
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Program.TablesUrl = tablesUrl;
            // Closing stops the responder threads and frees the ports taken by AccountServer.
            foreach (var l in listeners) l.Close();
        }

        void OnLog(string text, string stack, LogType type) { log.Add(text); }

        /// <summary>
        /// Builds pointer data on the current EventSystem and runs handler f on the component's
        /// GameObject; the default button 0 is the left button.
        /// </summary>
        static void Send<T>(Component c, ExecuteEvents.EventFunction<T> f, PointerEventData.InputButton b = 0) where T : IEventSystemHandler
        {
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current) { button = b }, f);
        }

        static void Click(Component c) { Send(c, ExecuteEvents.pointerClickHandler); }

        /// <summary>
        /// Steps the engine in 0.1 s steps until condition holds or the limit is reached; it
        /// returns false on timeout, so each use is wrapped in Assert.True.
        /// </summary>
        static bool Until(Func<bool> condition) { return EngineLoop.RunUntil(condition, 0.1f, 20000); }

        /// <summary>
        /// Binding port 0 makes the OS pick an unused loopback port; the listener is stopped at
        /// once, so the port is free but not reserved. A URL on it with nothing bound gives refused
        /// connections, which is how the "down" case works.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The account server becomes one that answers 400 with the code ("down": none).</summary>
        void AccountServer(string code)
        {
            // The URL gets a fresh port on every call, so a second AccountServer in one test never
            // collides with the first.
            var url = "http://127.0.0.1:" + FreePort();
            if (code != "down")
            {
                var l = new HttpListener();
                l.Prefixes.Add(url + "/");
                l.Start();
                listeners.Add(l);
                // Answers every request with status 400 and a JSON body holding the code, e.g.
                // code "10009" gives {"error_code":"10009"}; the loop exits when Dispose closes
                // the listener and GetContext throws.
                new Thread(() =>
                {
                    while (true)
                    {
                        try
                        {
                            var c = l.GetContext();
                            var body = Encoding.UTF8.GetBytes("{\"error_code\":\"" + code + "\"}");
                            c.Response.StatusCode = 400;
                            c.Response.OutputStream.Write(body, 0, body.Length);
                            c.Response.Close();
                        }
                        catch (Exception) { return; }
                    }
                }) { IsBackground = true }.Start();
            }
            // Written for both branches, so for "down" the client is sent to a port where nothing
            // listens.
            TableManager.Instance.appsettingsTable.Public[0].accountServerUrl = url;
        }

        /// <summary>
        /// With no key the expected text is Net; otherwise it is the key's display text, a CRLF and
        /// the code in brackets, e.g. ("RequestsOverloadHint", "10010") gives that text followed by
        /// "\r\n[10010]".
        /// </summary>
        static string Hint(string key, string code) { return key == null ? Net : CommonUtility.GetDisplayText(key) + "\r\n[" + code + "]"; }

        /// <summary>
        /// Loads the login scene directly, skipping boot, and returns its single LoginController.
        /// </summary>
        static LoginController OpenLogin()
        {
            TestHost.LoadScene("LoginScene");
            return Object.FindObjectOfType<LoginController>();
        }

        /// <summary>
        /// Runs once with no saved token and once with a stored one to compare what boot sends.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Job1_BootPlaysLogosLoadsTablesThenLogin(bool savedToken)
        {
            if (savedToken) LocalDataRecord.SetLoginTokenRecordInfo("old-token");
            // Empties the GameTime table so the NotEmpty check below can only pass if boot loads
            // the tables again.
            TableManager.Apply(TableManager.TableName.GameTime, "[]");
            TestHost.LoadScene(Scenes.Boot);
            var fading = Object.FindObjectOfType<GameBoot>().fadingScreen;
            var logos = fading.fadingCanvasLogos;
            // After 1 s the first logo is fully shown and the second hidden; at 3.3 s the order is
            // reversed, matching the 2.3 s per logo seen in the fading check of Job5.
            EngineLoop.RunFor(1f, 0.1f);
            Assert.Equal(new[] { 1f, 0f }, logos.Select(l => l.alpha));
            EngineLoop.RunFor(2.3f, 0.1f);
            Assert.Equal(new[] { 0f, 1f }, logos.Select(l => l.alpha));
            Assert.True(Until(() => log.Contains("Login initial Done!")));
            Assert.Equal("LoginScene", LoadScenesManager.Instance.GetActiveSceneName());
            // Both logos end at alpha 0 once the login scene is up.
            Assert.Equal(new[] { 0f, 0f }, logos.Select(l => l.alpha));
            Assert.NotEmpty(TableManager.Instance.gametimeTable);
            // The 401 log must appear exactly when a token was saved, so boot does not make that
            // call without one.
            Assert.Equal(savedToken, log.Any(l => l.StartsWith("WebAPI error 401")));
        }

        [Fact]
        public void Job1_TableServerDownShowsTheNetworkHint()
        {
            // A free port with no listener makes the table download fail.
            Program.TablesUrl = "http://127.0.0.1:" + FreePort() + "/tables/";
            TestHost.LoadScene(Scenes.Boot);
            var boot = Object.FindObjectOfType<GameBoot>();
            Assert.True(Until(() => boot.hintSimpleView.gameObject.activeSelf));
            Assert.Equal(Net, boot.hintSimpleView.messageText.text);
            // The loading panel must be hidden while the network hint shows.
            Assert.False(boot.fadingScreen.LoadingPanel.activeSelf);
            // One more second in boot without a scene change or a login marker shows that a failed
            // table load does not go on to login.
            EngineLoop.RunFor(1f, 0.1f);
            Assert.Equal(Scenes.Boot, SceneManager.GetActiveScene().name);
            Assert.DoesNotContain("Login initial Done!", log);
        }

        [Fact]
        public void StartOpensNoSceneBehindTheLogin()
        {
            // Main writes its refusal to standard error, so the stream is swapped for a writer and
            // restored in finally even if the assertion throws.
            var said = new System.IO.StringWriter();
            var error = Console.Error;
            Console.SetError(said);
            try { Assert.NotEqual(0, Program.Main(new[] { "MainScene" })); }
            finally { Console.SetError(error); }
            // The message must name the scenes Main accepts; "MainScene" is not among them and
            // Main returns non-zero.
            Assert.Contains("BootScene, LoginScene, AIScene", said.ToString());
        }

        [Fact]
        public void Job2_FirstLanguageChoice()
        {
            // Removing the saved system setting makes boot show the language picker before login.
            PlayerPrefs.DeleteKey("LocalSystemSetting");
            TestHost.LoadScene(Scenes.Boot);
            var pick = Object.FindObjectOfType<GameBoot>().defaultLanguageSelectController;
            Assert.True(Until(() => pick.gameObject.activeSelf));
            // Checks the shown language name and whether each arrow is visible; at either end of
            // the list its arrow is hidden.
            Action<string, bool, bool> shows = (name, prev, next) =>
            {
                Assert.Equal(name, pick.languageNameText.text);
                Assert.Equal(prev, pick.languagePreviousButton.gameObject.activeSelf);
                Assert.Equal(next, pick.languageNextButton.gameObject.activeSelf);
            };
            // Two entries: the first has only a next arrow, the second only a previous one, and
            // moving back restores the first state.
            shows("English", false, true);
            Click(pick.languageNextButton);
            shows("繁體中文", true, false);
            Click(pick.languagePreviousButton);
            shows("English", false, true);
            Click(pick.languageNextButton);
            // Confirming on the second entry hides the picker and stores "zh_tw", which the login
            // scene then uses for its texts.
            Click(pick.confirmButton);
            Assert.False(pick.gameObject.activeSelf);
            Assert.Equal("zh_tw", LocalDataRecord.RefreshLocalSystemSetting().languageSetting);
            Assert.True(Until(() => log.Contains("Login initial Done!")));
            var login = Object.FindObjectOfType<LoginController>();
            Assert.Equal(ConstStringHelper.GetByID("ForgetKeyTitle").zh_tw, login.view.forgotPasswordButtonText.text);
        }

        /// <summary>
        /// Rows with served null use the shared test server's accounts; other rows replace the
        /// account server with one returning that code, or with nothing for "down".
        /// </summary>
        [Theory]
        [InlineData("nobody@example.com", null, "LoginAccountIncorrect", "10002")]
        [InlineData("player@example.com", null, "LoginPasswordIncorrect", "10003")]
        [InlineData("a", "10017", "LoginInputIncorrect", "10017")]
        [InlineData("a", "10009", "AccountDeactivatedHint", "10009")]
        [InlineData("a", "10010", "RequestsOverloadHint", "10010")]
        [InlineData("a", "40404", "AccountServerErrorCommonHint", "40404")]
        [InlineData("a", "down", null, null)]
        public void Job3_LoginSendsOnceAndShowsTheRefusalsHint(string account, string served, string key, string code)
        {
            var login = OpenLogin();
            if (served != null) AccountServer(served);
            var v = login.view;
            v.accountInputText.text = account;
            // The confirm button is enabled only once both account and key fields hold text.
            Assert.False(v.loginConfirmButton.interactable);
            v.passwordInputText.text = "AAAA-BBBB";
            Assert.True(v.loginConfirmButton.interactable);
            // With the account cleared again, a click must not start a request, so the loading
            // block stays hidden.
            v.accountInputText.text = "";
            Click(v.loginConfirmButton);
            Assert.False(login.loadingBlockController.gameObject.activeSelf);
            v.accountInputText.text = account;
            // Two clicks in a row must still send once: the single "Logining." log below proves
            // it.
            Click(v.loginConfirmButton);
            Click(v.loginConfirmButton);
            Assert.True(login.loadingBlockController.gameObject.activeSelf);
            Assert.True(Until(() => v.hintSimpleView.gameObject.activeSelf));
            // The loading block is hidden again once the refusal's hint appears.
            Assert.False(login.loadingBlockController.gameObject.activeSelf);
            Assert.Single(log, "LoginController OnLogin Logining.");
            Assert.Equal(Hint(key, code), v.hintSimpleView.messageText.text);
            Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
            // After dismissing the hint the same login can be sent again and leads to a hint
            // again.
            Click(v.hintSimpleView.confirmButton);
            Assert.False(v.hintSimpleView.gameObject.activeSelf);
            Click(v.loginConfirmButton);
            Assert.True(Until(() => v.hintSimpleView.gameObject.activeSelf));
        }

        [Fact]
        public void Job4_KeyRecoveryPickerSendAndResend()
        {
            var login = OpenLogin();
            var popup = Object.FindObjectOfType<UIForgetKeyPopup>();
            var v = popup.view;
            Click(login.view.forgotPasswordButton);
            Assert.True(v.gameObject.activeSelf);
            v.accountInputText.text = "tester@example.com";
            // Send stays hidden until a phone number is given as well.
            Assert.False(v.SendButton.gameObject.activeSelf);
            // With the default country, a number with a leading 0 is cleared, while the same
            // number without it is kept.
            v.phoneInputText.text = "0312";
            Assert.Equal("", v.phoneInputText.text);
            v.phoneInputText.text = "312345678";
            Assert.True(v.SendButton.gameObject.activeSelf);
            // Changing the account, even to one starting with digits, leaves the phone field as it
            // was.
            v.accountInputText.text = "0800shop@example.com";
            Assert.Equal("312345678", v.phoneInputText.text);
            v.accountInputText.text = "tester@example.com";

            // The country button is found by child name, as the view exposes no field for it.
            Click(v.transform.Find("CountryCodeButton"));
            Assert.True(v.selectCountryPopupView.activeSelf);
            // Steps one frame so the list adapter can rebuild, then lists the codes shown in
            // order.
            Func<string> listed = () =>
            {
                EngineLoop.Step(0.02f);
                return string.Join(",", v.countryListAdapter.Parameters.Content.GetComponentsInChildren<CountryListAdapterItem>().Select(i => i.countryCode.abbreviation));
            };
            Assert.Equal("TW,HK,JP,US,GB", listed());
            // Digits match against dial codes ("8" gives three entries, "88" one), text against
            // names, and case matters: "united" finds none while "United" finds two; an empty
            // search restores all five.
            foreach (var (search, expect) in new[] { ("8", "TW,HK,JP"), ("88", "TW"), ("United", "US,GB"), ("united", ""), ("", "TW,HK,JP,US,GB") })
            {
                v.searchCountryCodeInputText.text = search;
                Assert.Equal(expect, listed());
            }
            // "Jap" leaves Japan as the first item, whose row shows "+81"; picking it sets "JP+81"
            // and closes the picker.
            v.searchCountryCodeInputText.text = "Jap";
            listed();
            var japan = v.countryListAdapter.Parameters.Content.GetComponentInChildren<CountryListAdapterItem>();
            Assert.Equal("+81", japan.transform.Find("CountryCodeText").GetComponent<TMPro.TMP_Text>().text);
            Click(japan.button);
            Assert.Equal("JP+81", v.countryCodeText.text);
            Assert.False(v.selectCountryPopupView.activeSelf);
            // Under this country a leading 0 is kept, unlike under the default, so the field is
            // reset to the number without it for the send below.
            v.phoneInputText.text = "0312345678";
            Assert.Equal("0312345678", v.phoneInputText.text);
            v.phoneInputText.text = "312345678";

            var sent = popup.sentKeyPopup;
            // A send shows the loading block, then the sent popup with a countdown starting at
            // 60S.
            Click(v.SendButton);
            Assert.True(popup.loadingBlockController.gameObject.activeSelf);
            Assert.True(Until(() => sent.gameObject.activeSelf));
            Assert.False(popup.loadingBlockController.gameObject.activeSelf);
            Assert.StartsWith("60S", sent.sendRemainingTime.text);
            // 1.05 s later it reads 59S and after 30.05 s it reads 30S; the resend button stays
            // hidden until the countdown ends just past 60 s.
            EngineLoop.RunFor(1.05f, 0.1f);
            Assert.StartsWith("59S", sent.sendRemainingTime.text);
            EngineLoop.RunFor(29f, 0.1f);
            Assert.StartsWith("30S", sent.sendRemainingTime.text);
            Assert.False(sent.sendAgainButton.gameObject.activeSelf);
            EngineLoop.RunFor(30.2f, 0.1f);
            Assert.True(sent.sendAgainButton.gameObject.activeSelf);
            // A resend hides the button again, goes through the loading block with no error hint,
            // and restarts at 60S; 31 s later the button is still hidden.
            Click(sent.sendAgainButton);
            Assert.False(sent.sendAgainButton.gameObject.activeSelf);
            Assert.True(popup.loadingBlockController.gameObject.activeSelf);
            Assert.True(Until(() => !popup.loadingBlockController.gameObject.activeSelf));
            Assert.False(popup.hintView.gameObject.activeSelf);
            Assert.StartsWith("60S", sent.sendRemainingTime.text);
            EngineLoop.RunFor(31f, 0.1f);
            Assert.False(sent.sendAgainButton.gameObject.activeSelf);
            Click(sent.returnButton);
            Assert.False(sent.gameObject.activeSelf);
            // This account gets a refusal whose hint leaves the website button visible, the 10034
            // case of the next test.
            v.accountInputText.text = "player@example.com";
            Click(v.SendButton);
            Assert.True(Until(() => popup.hintView.gameObject.activeSelf));
            Assert.True(v.WebsiteButton.gameObject.activeInHierarchy);
            Click(v.ReturnButton);
            Assert.False(v.gameObject.activeSelf);
        }

        /// <summary>
        /// Same source of answers as the login theory: null rows use the shared server, the others
        /// a forced code or a dead port.
        /// </summary>
        [Theory]
        [InlineData("nobody@example.com", null, "AccountErrorHint", "10037")]
        [InlineData("player@example.com", null, "PhoneInconsistentHint", "10034")]
        [InlineData("a", "10032", "SetPhoneNumberHint", "10032")]
        [InlineData("a", "10035", "AppKeyNotExistHint", "10035")]
        [InlineData("a", "20020", "SMSSentFailHint", "20020")]
        [InlineData("a", "10010", "RequestsOverloadHint", "10010")]
        [InlineData("a", "40404", "AccountServerErrorCommonHint", "40404")]
        [InlineData("a", "down", null, null)]
        public void Job4_KeyRecoveryErrorsShowTheirHints(string account, string served, string key, string code)
        {
            var login = OpenLogin();
            if (served != null) AccountServer(served);
            var popup = Object.FindObjectOfType<UIForgetKeyPopup>();
            var v = popup.view;
            Click(login.view.forgotPasswordButton);
            v.accountInputText.text = account;
            v.phoneInputText.text = "911111111";
            Click(v.SendButton);
            Assert.True(Until(() => popup.hintView.gameObject.activeSelf));
            Assert.Equal(Hint(key, code), popup.hintView.messageText.text);
            Assert.False(popup.sentKeyPopup.gameObject.activeSelf);
            Click(popup.hintView.confirmButton);
            Assert.False(popup.hintView.gameObject.activeSelf);
            // Only the 10034 refusal leaves the website button visible, and pressing it logs the
            // OpenURL call.
            Assert.Equal(code == "10034", v.WebsiteButton.gameObject.activeInHierarchy);
            if (code == "10034")
            {
                Click(v.WebsiteButton);
                Assert.Contains("OpenURL: https://www.developer.example", log);
            }
        }

        [Fact]
        public void Job5_DialogsAndAnimations()
        {
            // Builds every dialog and animation component under one root; the finally below
            // destroys it so nothing leaks into later tests.
            var w = new Wiring();
            var root = w.Root("Dialogs");
            var simple = w.Add<HintSimpleView>(root);
            var confirm = w.Add<HintConfirmView>(root);
            // A second confirm view with both Button fields nulled, so only its UI-button wiring
            // can handle clicks.
            var uiOnly = w.Add<HintConfirmView>(root);
            uiOnly.confirmButton = uiOnly.cancelButton = null;
            var scroll = w.Add<HintScrollView>(root);
            var message = w.Add<HintMessageView>(root);
            var block = w.Add<LoadingBlockController>(root);
            var player = w.Add<SpriteAnimPlayer>(root);
            var serial = w.Add<SerialSpriteAnimator>(root);
            var fading = w.Add<FadingScreen>(root);
            w.Activate();
            // One engine step before any call, so the components have run a frame before being
            // used.
            EngineLoop.Step(0.02f);
            try
            {
                var calls = new List<string>();
                // Simple hint: the last action runs on confirm, it stays open; a left press scales up.
                simple.Initial("one", () => calls.Add("first"));
                simple.Initial("two", () => calls.Add("simple"));
                Click(simple.confirmButton);
                Assert.Equal("two", simple.messageText.text);
                Assert.True(simple.gameObject.activeSelf);
                var scale = simple.confirmButtonEffectController.mainItem;
                // A right press leaves the scale unchanged; only the left press scales to 1.1 and
                // its release restores it.
                Send(simple.confirmButton, ExecuteEvents.pointerDownHandler, PointerEventData.InputButton.Right);
                Assert.Equal(Vector3.one, scale.localScale);
                Send(simple.confirmButton, ExecuteEvents.pointerDownHandler);
                Assert.Equal(new Vector3(1.1f, 1.1f, 1), scale.localScale);
                Send(simple.confirmButton, ExecuteEvents.pointerUpHandler);
                Assert.Equal(Vector3.one, scale.localScale);

                // Confirm hint: both run their actions and leave it open; with no cancel action, cancel hides it.
                confirm.Initial("sure?", () => calls.Add("confirm"), () => calls.Add("cancel"));
                Click(confirm.confirmButton);
                Click(confirm.cancelButton);
                Assert.True(confirm.gameObject.activeSelf);
                // Initial with no cancel action: cancel now hides the view instead of running
                // anything.
                confirm.Initial("sure?", () => calls.Add("confirm2"));
                Click(confirm.cancelButton);
                Assert.False(confirm.gameObject.activeSelf);
                // Wired with the UI buttons only: the confirm runs its action, the cancel hides.
                uiOnly.Initial("sure?", () => calls.Add("ui"), delegate { });
                // The UI confirm runs "ui"; the UI cancel, though given an empty action, hides the
                // view.
                uiOnly.confirmUIButton.onClick.Invoke();
                uiOnly.cancelUIButton.onClick.Invoke();
                Assert.False(uiOnly.gameObject.activeSelf);

                // Scroll hint: shows itself at the top; confirm runs the action, then hides.
                scroll.gameObject.SetActive(false);
                // Scrolled away from the top while hidden; Initial must show it and reset the
                // position to 1.
                scroll.scrollRect.verticalNormalizedPosition = 0.3f;
                scroll.Initial("title", "long text", () => calls.Add("scroll"));
                Assert.True(scroll.gameObject.activeSelf);
                Assert.Equal(1f, scroll.scrollRect.verticalNormalizedPosition);
                Assert.Equal("long text", scroll.mainMessageText.text);
                Click(scroll.confirmButton);
                Assert.False(scroll.gameObject.activeSelf);

                // Message hint: close hides.
                message.Initial("note");
                Assert.Equal("note", message.messageText.text);
                Click(message.closeButton);
                Assert.False(message.gameObject.activeSelf);
                // "first" is missing because the second Initial replaced it, and "confirm2"
                // because only cancel was pressed after it.
                Assert.Equal(new[] { "simple", "confirm", "cancel", "ui", "scroll" }, calls);

                // Loading block: shown, loops its frames from the first.
                var frames = block.loadingAnimPlayer.imgs;
                var image = block.loadingAnimPlayer.renderer;
                block.gameObject.SetActive(false);
                // Displaying a hidden block activates it and starts its frame loop: frame 0 at 0.1
                // s, frame 1 at 0.7 s, frame 0 again at 1.3 s.
                block.DisplayLoadingBlock(true);
                Assert.True(block.gameObject.activeSelf);
                EngineLoop.Step(0.1f);
                Assert.Same(frames[0], image.sprite);
                EngineLoop.RunFor(0.6f, 0.1f);
                Assert.Same(frames[1], image.sprite);
                EngineLoop.RunFor(0.6f, 0.1f);
                Assert.Same(frames[0], image.sprite);
                Assert.True(image.enabled);
                block.DisplayLoadingBlock(false);
                Assert.False(block.gameObject.activeSelf);

                // Sprite player: one clip without Loop, then hidden; a Duration stops it.
                player.Loop = false;
                var start = Time.time;
                Assert.True(TestHost.Run(player.Play()));
                Assert.False(player.renderer.enabled);
                Assert.InRange(Time.time - start, 1f, 1.1f);
                player.Loop = true;
                player.Duration = 2.5f;
                start = Time.time;
                Assert.True(TestHost.Run(player.Play()));
                Assert.InRange(Time.time - start, 2.5f, 2.6f);

                // Serial animator: frame by time, display size, last frame kept without PlayEnd, delay, Stop hides.
                var sprites = Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray();
                serial.Anims = new[] { new SerialSpriteAnimator.SpriteAnim { imgs = sprites, ClipDuration = 1, PlayEnd = false, DisplaySize = new Vector2(50, 60) } };
                serial.Play();
                EngineLoop.RunFor(0.6f, 0.1f);
                Assert.Same(sprites[2], serial.renderer.sprite);
                Assert.Equal(new Vector2(50, 60), serial.renderer.GetComponent<RectTransform>().sizeDelta);
                EngineLoop.RunFor(1f, 0.1f);
                Assert.Same(sprites[3], serial.renderer.sprite);
                Assert.True(serial.renderer.enabled);
                // With a 0.5 s delay the old frame 3 holds at 0.3 s, and at 0.6 s the clip is 0.1
                // s in, showing frame 0.
                serial.PlayAnim(serial.Anims[0], 0.5f);
                EngineLoop.RunFor(0.3f, 0.1f);
                Assert.Same(sprites[3], serial.renderer.sprite);
                EngineLoop.RunFor(0.3f, 0.1f);
                Assert.Same(sprites[0], serial.renderer.sprite);
                serial.Stop();
                Assert.False(serial.renderer.enabled);
                // A second Play replaces the first, so Pause halts both.
                serial.Play();
                serial.Play();
                serial.Pause();
                EngineLoop.RunFor(0.6f, 0.1f);
                Assert.Same(sprites[0], serial.renderer.sprite);

                // Fading screen: each logo in, hold, out, gap (2.3 s each).
                var done = false;
                // Both logos start at alpha 0: at 0.25 s the first is partly faded in, at 1.25 s
                // full, at 2.55 s out, before the callback; the second is full at 3.15 s and done
                // with it out at 4.75 s.
                foreach (var l in fading.fadingCanvasLogos) l.alpha = 0;
                fading.StartCoroutine(fading.DoFade(fading.fadingCanvasLogos, () => done = true));
                EngineLoop.RunFor(0.25f, 0.05f);
                Assert.InRange(fading.fadingCanvasLogos[0].alpha, 0.3f, 0.9f);
                EngineLoop.RunFor(1f, 0.05f);
                Assert.Equal(1f, fading.fadingCanvasLogos[0].alpha);
                EngineLoop.RunFor(1.3f, 0.05f);
                Assert.Equal(0f, fading.fadingCanvasLogos[0].alpha);
                Assert.False(done);
                EngineLoop.RunFor(0.6f, 0.05f);
                Assert.Equal(1f, fading.fadingCanvasLogos[1].alpha);
                EngineLoop.RunFor(1.6f, 0.05f);
                Assert.True(done);
                Assert.Equal(0f, fading.fadingCanvasLogos[1].alpha);
            }
            finally { Object.DestroyImmediate(root); }
        }
    }
}
