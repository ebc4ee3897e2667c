/*
 * Runs WebApiManager calls against the local test server and checks their Result objects, error
 * codes, retries and error handlers. It also checks the local records kept in the playerprefs.json
 * file under STANDIN_DATA_DIR, SaveSystem's stores, and the dictionaries serialized by
 * JsonUtility. The constructor loads the tables and the login scene so the manager singleton
 * exists, and Dispose removes the login token so each test starts logged out. Calls go through
 * Call, which runs the coroutine to its end and reads the result it left behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Alien;
using NORNERIO.Table;
using UnityEngine;
using Xunit;
using Color = UnityEngine.Color;
using Quaternion = UnityEngine.Quaternion;

namespace Tests
{
    /// <summary>Issue 5: the web API against the stand-in servers, the local records, SaveSystem and the serializable dictionaries.</summary>
    public class WebApiTests : IDisposable
    {
        readonly WebApiManager api;

        public WebApiTests()
        {
            TestHost.EnsureServer();
            TestHost.LoadTables();
            TestHost.LoadScene("LoginScene");
            // The manager is kept across scenes, so it is the same instance in every test.
            api = WebApiManager.Instance;
        }

        public void Dispose() { LocalDataRecord.RemoveLoginTokenRecordInfo(); }

        /// <summary>
        /// Fails the test when the coroutine does not end within TestHost.Run's timeout, and
        /// otherwise returns the typed result.
        /// </summary>
        static WebApiManager.Result<T> Call<T>(IEnumerator op)
        {
            Assert.True(TestHost.Run(op));
            return op.GetResult<T>();
        }

        [Theory]
        [InlineData("Login", "player@example.com", "", false, "10003")]
        [InlineData("Login", "nobody@example.com", "", false, "10002")]
        [InlineData("ForgetAppKey", "player@example.com", "886912345678", true, "200")]
        [InlineData("ForgetAppKey", "nobody@example.com", "886912345678", false, "10037")]
        [InlineData("ForgetAppKey", "player@example.com", "81312345678", false, "10034")]
        public void AccountServerAnswersInTheClientsErrorCodes(string call, string account, string phone, bool success, string code)
        {
            if (call == "Login")
            {
                // Every login row expects failure. The error code is parsed from the message text,
                // and no token is returned.
                var result = Call<LoginInfo>(api.Login(account, "any-product-key", "capoopals"));
                Assert.Equal(success, (bool)result);
                Assert.Equal(code, CommonUtility.FromJson<LoginInfo>(result.message).error_code);
                Assert.True(string.IsNullOrEmpty(result.data.token));
            }
            else
            {
                var result = Call<ForgetKeyResponse>(api.ForgetAppKey(account, phone));
                Assert.Equal(success, (bool)result);
                Assert.Equal(code, result.data.error_code);
            }
        }

        [Theory]
        [InlineData(nameof(WebApiManager.VerifyToken))]
        [InlineData(nameof(WebApiManager.RefreshAppUserInfo))]
        [InlineData(nameof(WebApiManager.CountGameTime))]
        [InlineData(nameof(WebApiManager.RefreshCapooCollection))]
        [InlineData(nameof(WebApiManager.GainNewCapoo))]
        public void TokenCallsWithoutATokenYieldNothing(string call)
        {
            // Without a stored token, each call must end without sending a request.
            LocalDataRecord.RemoveLoginTokenRecordInfo();
            int sent = 0;
            WebApiManager.OnRequestStartDel onStart = r => sent++;
            api.OnRequestStart += onStart;
            // Each listed method takes no arguments, so it is invoked by reflection with none.
            var op = (IEnumerator)typeof(WebApiManager).GetMethod(call).Invoke(api, null);
            Assert.True(TestHost.Run(op));
            api.OnRequestStart -= onStart;
            Assert.Null(op.GetResult());
            Assert.Null(op.GetResult<object>());
            // A missing result still reads as false.
            Assert.False(op.GetResult());
            Assert.Equal(0, sent);
        }

        [Fact]
        public void GameServerAnswersForTheTokensUser()
        {
            // A fresh token each run means a new user on the server, who starts with one gacha
            // coupon.
            TestHost.LoggedIn(Guid.NewGuid().ToString("N"));
            var ids = TableManager.Instance.capooinfoTable.Select(c => c.id).ToArray();

            Assert.Equal(1, Call<CapooAppUserInfo>(api.RefreshAppUserInfo()).data.gacha_count);
            var gacha = Call<NormalResponse<string>>(api.GainNewCapoo());
            Assert.True(gacha.data.success);
            // The first gacha yields the second table id, and the coupon count drops to 0.
            Assert.Equal(ids[1], gacha.data.data);
            Assert.Equal(0, Call<CapooAppUserInfo>(api.RefreshAppUserInfo()).data.gacha_count);
            var noCoupon = Call<NormalResponse<string>>(api.GainNewCapoo());
            // The request itself succeeds, but with no coupon left the payload reports failure.
            Assert.True(noCoupon);
            Assert.False(noCoupon.data.success);

            var list = Call<List<CharacterCollection>>(api.RefreshCapooCollection()).data;
            // The collection lists every table id in table order, and only the first two are
            // acquired.
            Assert.Equal(ids, list.Select(c => c.collect_id));
            Assert.Equal(ids.Take(2), list.Where(c => c.acquired).Select(c => c.collect_id));
            // The manager keeps the very list it returned.
            Assert.Same(list, api.collection.characterCollections);

            // The server answers with the game time from the first row of the game time table.
            Assert.Equal(TableManager.Instance.gametimeTable[0].GameTime, Call<NormalResponse<string>>(api.CountGameTime()).data.data);
            var app = Call<AppActive>(api.ActiveApp("capoopals", true)).data;
            Assert.Equal(("capoopals", true), (app.app, app.enabled));

            var verify = Call<LoginInfo>(api.VerifyToken());
            Assert.NotNull(verify);
            // The result object exists but reads as false, because this token does not pass
            // verification.
            Assert.False(verify);

            // Logout yields a plain Result: GetResult<T> wraps it, keeping success, with no data.
            var logout = Call<object>(api.Logout());
            Assert.True(logout);
            Assert.Null(logout.data);
            Assert.Equal("", LocalDataRecord.GetLoginTokenRecordInfo());
        }

        [Theory]
        [InlineData(true, 11)]
        [InlineData(false, 1)]
        public void FailedRequestRetriesThenRaisesOnError(bool serverDown, int requests)
        {
            // The account server refuses this token, which gives the 401 case.
            TestHost.LoggedIn("refused-token");
            // This is the shared table row, so the URL change must be undone in the finally block.
            var settings = TableManager.Instance.appsettingsTable.Public[0];
            var url = settings.accountServerUrl;
            if (serverDown)
                settings.accountServerUrl = "http://127.0.0.1:1";
            var events = new List<string>();
            var starts = new List<string>();
            WebApiManager.OnRequestStartDel onStart = r => starts.Add(r.GetRequestHeader("Authorization") + " " + r.timeout);
            WebApiManager.OnErrorDel onError = e => events.Add("handler " + e.respCode);
            Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) events.Add(text); };
            api.OnRequestStart += onStart;
            api.OnError += onError;
            Application.logMessageReceived += onLog;
            var began = Time.time;
            var op = api.VerifyToken();
            try
            {
                api.StartCoroutine(op);
                // Frames of 0.5 s move the retry waits along quickly in real time.
                Assert.True(EngineLoop.RunUntil(() => op.GetResult() != null, 0.5f, 15000));
            }
            finally
            {
                settings.accountServerUrl = url;
                api.OnRequestStart -= onStart;
                api.OnError -= onError;
                Application.logMessageReceived -= onLog;
            }

            Assert.False(op.GetResult());
            // Every request, retries included, carries the bearer token and a timeout of 50. A
            // connection failure makes 11 requests in total, while a refused token makes only one.
            Assert.Equal(Enumerable.Repeat("Bearer refused-token 50", requests), starts);
            // Retries are at least one second of game time apart: 11 requests take at least 10 s.
            Assert.True(Time.time - began >= requests - 1);
            var code = serverDown ? 0 : 401;
            // Exactly one error is logged, and it comes before the handler runs.
            Assert.Equal(2, events.Count);
            Assert.StartsWith("WebAPI error " + code, events[0]);
            Assert.Equal("handler " + code, events[1]);
            // An event's delegate is held in a private field of the same name, read here to list
            // its handlers in order.
            var handlers = ((Delegate)typeof(WebApiManager).GetField("OnError", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(api)).GetInvocationList();
            Assert.Equal(new[] { "ErrorHandle", "OnMainSceneWebAPIError" }, handlers.Take(2).Select(h => h.Method.Name));
        }

        [Fact]
        public void LocalRecordsPersistInThePlayerPrefsFileAcrossARestart()
        {
            // Records go to a folder of their own under the run's data folder, and the variable is
            // restored in the finally block.
            var saved = Environment.GetEnvironmentVariable("STANDIN_DATA_DIR");
            var first = Path.Combine(saved, "records-" + Guid.NewGuid().ToString("N"));
            var restarted = first + "-restarted";
            var account = "account-" + Path.GetFileName(first);
            var login = api.login;
            try
            {
                Environment.SetEnvironmentVariable("STANDIN_DATA_DIR", first);
                login.loginInfo = new LoginInfo { id = account };
                TestHost.LoggedIn("kept-token");
                LocalDataRecord.GetNewCapooRecord();
                LocalDataRecord.AddNewCapooRecord("capoo_002");
                // The language set here is the one read back after the restart, not the "zh"
                // inside the setting object written next.
                LocalDataRecord.SetLanguageSetting("en");
                LocalDataRecord.SetLocalSystemSetting(new LocalSystemSetting { BgmVolumeSetting = 40, languageSetting = "zh", displayLayerSetting = true });
                LocalDataRecord.SetCacheClearRecord(true);
                var achievements = LocalDataRecord.RefreshAchievementData().achievements;
                achievements["Roll"] = 3;
                // A removed achievement comes back as zero after reloading, and the keys match the
                // distinct achievement types in the table.
                achievements.Remove("WalkDistance");
                LocalDataRecord.SetAchievementData(achievements);

                // A restart: a new process reads the same file.
                Directory.CreateDirectory(restarted);
                // Copying only the prefs file into a new folder and pointing the variable at it
                // shows the records come from that file alone.
                File.Copy(Path.Combine(first, "playerprefs.json"), Path.Combine(restarted, "playerprefs.json"));
                Environment.SetEnvironmentVariable("STANDIN_DATA_DIR", restarted);
                login.loginInfo = new LoginInfo { id = account };

                Assert.Equal("kept-token", LocalDataRecord.GetLoginTokenRecordInfo());
                Assert.True(LocalDataRecord.RefreshTutorialDoneInfo().tutorialIsDone);
                Assert.Equal(new[] { "capoo_002" }, LocalDataRecord.GetNewCapooRecord().newCapoos);
                var setting = LocalDataRecord.RefreshLocalSystemSetting();
                Assert.Equal(("en", 40, true), (setting.languageSetting, setting.BgmVolumeSetting, setting.displayLayerSetting));
                Assert.True(LocalDataRecord.RefreshCacheClearRecord().isCacheClear);
                var back = LocalDataRecord.RefreshAchievementData().achievements;
                Assert.Equal(new BigInteger(3), back["Roll"]);
                Assert.Equal(BigInteger.Zero, back["WalkDistance"]);
                Assert.Equal(TableManager.Instance.achievementnamesTable.Select(a => a.type).Distinct().OrderBy(t => t), back.Keys.OrderBy(t => t));

                // New-character and achievement records are kept per account, so another id sees
                // none of them.
                login.loginInfo = new LoginInfo { id = "other-" + account };
                Assert.Empty(LocalDataRecord.GetNewCapooRecord().newCapoos);
                Assert.All(LocalDataRecord.RefreshAchievementData().achievements.Values, v => Assert.Equal(BigInteger.Zero, v));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_DATA_DIR", saved);
                login.loginInfo = new LoginInfo();
            }
        }

        [Fact]
        public void SaveSystemKeepsAClassInPlayerPrefsAndAValueInABinaryFile()
        {
            // Round-trips a class through PlayerPrefs, then a list through a binary file at a
            // unique path.
            SaveSystem.SaveToPlayerPref("SaveSystemTest", new LocalSystemSetting { BgmVolumeSetting = 7, languageSetting = "en" });
            var loaded = SaveSystem.LoadFromPlayerPref<LocalSystemSetting>("SaveSystemTest");
            Assert.Equal((7, "en"), (loaded.BgmVolumeSetting, loaded.languageSetting));

            var path = Path.Combine(Application.persistentDataPath, "save-" + Guid.NewGuid().ToString("N") + ".bin");
            SaveSystem.SaveBinary(new List<NewCapooRecord> { new NewCapooRecord { account = "a", newCapoos = new List<string> { "capoo_002" } } }, path);
            var value = SaveSystem.LoadBinary<List<NewCapooRecord>>(path);
            Assert.Equal(("a", "capoo_002"), (value[0].account, value[0].newCapoos.Single()));

            // A save that cannot be written throws, so the caller knows it failed.
            Assert.ThrowsAny<Exception>(() => SaveSystem.SaveBinary(value, Path.Combine(path, "x.bin")));
        }

        [Fact]
        public void SerializableDictionariesKeepTheirEntriesThroughTheEngineSerializer()
        {
            // A live GameObject serves as a key for the object-keyed dictionary and is destroyed
            // once the loop ends.
            var key = new GameObject("key");
            var dictionaries = new IDictionary[]
            {
                new StringStringDictionary { ["a"] = "b", ["c"] = "d" },
                new StringColorArrayDictionary { ["reds"] = new[] { Color.red, new Color(0.5f, 0, 0) }, ["none"] = new Color[0] },
                new ObjectColorDictionary { [key] = Color.red },
                new QuaternionMyClassDictionary { [Quaternion.identity] = new MyClass { i = 1, str = "x" }, [new Quaternion(0, 1, 0, 0)] = new MyClass { i = 2 } },
            };
            foreach (var dictionary in dictionaries)
            {
                var json = JsonUtility.ToJson(dictionary);
                // Entries are stored in an m_keys list, which JsonUtility can write.
                Assert.Contains("\"m_keys\"", json);
                var back = (IDictionary)JsonUtility.FromJson(json, dictionary.GetType());
                Assert.Equal(dictionary.Count, back.Count);
                // Key order must survive the round trip, and writing the copy again must give
                // identical JSON, including the empty colour array.
                Assert.Equal(dictionary.Keys.Cast<object>(), back.Keys.Cast<object>());
                Assert.Equal(json, JsonUtility.ToJson(back));
            }
            UnityEngine.Object.DestroyImmediate(key);
        }
    }
}
