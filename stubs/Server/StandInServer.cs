// Stands in for the game's table file host, its account server (a licence server) and its game server,
// all in one HttpListener on loopback: http://127.0.0.1:{port}/ (port: 1st argument, env STANDIN_PORT, 5080).
// Tables folder: 2nd argument, env STANDIN_TABLES, or game/tables found upward from here.
//
// Contract (JSON bodies; "Bearer" = header Authorization: Bearer <token>, a token is any non-empty text):
// Tables   GET /tables/<any>/<file>.json, GET /tables/<file>.json -> the file from the tables folder, else 404.
// Account server: every reply body carries error_code; "200" comes with HTTP 200, any other with HTTP 4xx.
//   POST /login/appkey        {"account":s,..} (only account is read) -> ALWAYS 401 {"error_code":"10002","message":..}
//                             for an account not in the list, else 401 {"error_code":"10003",..}. No key, no token.
//   POST /verify/token        {"token":s} (and/or Bearer) -> ALWAYS 401 {"error_code":"10003","message":..}
//   POST /account/sendappkey  {"email":s,"phone":s} (phone = country code + number, e.g. "886912345678")
//                             -> 200 {"error_code":"200","message":..} when the pair is in the list (no key is sent),
//                             400 {"error_code":"10037",..} unknown account, 400 {"error_code":"10034",..} phone differs.
//   POST /logout  (Bearer)    -> 200 {"error_code":"200"}
//   POST /app     (Bearer) {"app":s,"enabled":b} -> 200 {"error_code":"200","app":s,"enabled":b}
// Game server (Bearer; state per token, in memory; a new token starts with 1 coupon and the first capooinfo
// character acquired). Replies are NormalResponse: {"success":b,"error_code":s,"message":s,"data":..}, HTTP 200.
//   GET  /cppals/user/info             -> data {"gacha_count":coupons}
//   GET  /cppals/user/collection       -> data [{"collect_id":id,"acquired":b}, ..] every capooinfo row, in order
//   POST /cppals/user/count       {}   -> adds the time since the token's previous count (at most MaxGapSeconds)
//                                         to its played time; each gametime[0].GameTime minutes played give
//                                         1 coupon; data = whole minutes left to the next coupon, as a string
//   POST /cppals/user/collection/gacha {} -> uses 1 coupon, acquires the first capooinfo character not yet
//                                         acquired, data = its id; no coupon: success false, "30001";
//                                         all acquired: success false, "30002" (coupon kept)
// Token-needing calls without a token: 401 {"success":false,"error_code":"10006","message":"account auth fail"}.
// Unknown path: 404 {"error_code":"404"}. A POST must carry a body or Content-Length: 0 (else Mono answers 411).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public class StandInServer
    {
        /// <summary>A longer gap between two counts of a token is not play.</summary>
        public const int MaxGapSeconds = 120;

        static readonly Dictionary<string, string> Accounts = new Dictionary<string, string>
        {
            { "player@example.com", "886912345678" },
            { "tester@example.com", "81312345678" },
        };

        class Player
        {
            public int coupons = 1;
            public HashSet<string> acquired = new HashSet<string>();
            public double playedSeconds;
            public DateTime? lastCount;
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        public readonly int Port;
        public readonly string TablesDir;
        /// <summary>The clock played time is counted by.</summary>
        public Func<DateTime> Now = () => DateTime.UtcNow;

        StandInServer(int port, string tablesDir)
        {
            Port = port;
            TablesDir = tablesDir;
        }

        public static StandInServer Start(int port = 5080, string tablesDir = null)
        {
            var server = new StandInServer(port, tablesDir ?? FindTables());
            server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.listener.Start();
            new Thread(server.Loop) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STANDIN_PORT");
            var dir = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("STANDIN_TABLES");
            var server = Start(string.IsNullOrEmpty(port) ? 5080 : int.Parse(port), string.IsNullOrEmpty(dir) ? null : dir);
            Console.WriteLine($"Stand-in server on http://127.0.0.1:{server.Port}/ serving {server.TablesDir}");
            Thread.Sleep(Timeout.Infinite);
        }

        static string FindTables()
        {
            foreach (var start in new[] { Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "game", "tables");
                    if (Directory.Exists(path))
                        return path;
                }
            throw new DirectoryNotFoundException("game/tables not found");
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (ObjectDisposedException) { } // Mono has answered already (411 for a POST with no length)
                catch (Exception e) { Reply(context, 500, new { error_code = "500", message = e.Message }); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/tables/") && path.EndsWith(".json"))
            {
                var file = Path.Combine(TablesDir, Path.GetFileName(path));
                if (File.Exists(file))
                    Reply(context, 200, File.ReadAllBytes(file));
                else
                    Reply(context, 404, new { error_code = "404" });
                return;
            }

            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var request = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            var auth = context.Request.Headers["Authorization"] ?? "";
            var token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";

            switch (path)
            {
                case "/login/appkey":
                    var known = Accounts.ContainsKey((string)request["account"] ?? "");
                    Reply(context, 401, new { error_code = known ? "10003" : "10002", message = known ? "app key not valid" : "account not found" });
                    return;
                case "/verify/token":
                    Reply(context, 401, new { error_code = "10003", message = "token not valid" });
                    return;
                case "/account/sendappkey":
                    if (!Accounts.TryGetValue((string)request["email"] ?? "", out var phone))
                        Reply(context, 400, new { error_code = "10037", message = "account not found" });
                    else if (phone != (string)request["phone"])
                        Reply(context, 400, new { error_code = "10034", message = "phone does not match" });
                    else
                        Reply(context, 200, new { error_code = "200", message = "key sent" });
                    return;
            }

            if (token == "")
            {
                Reply(context, 401, new { success = false, error_code = "10006", message = "account auth fail" });
                return;
            }
            switch (path)
            {
                case "/logout":
                    Reply(context, 200, new { error_code = "200" });
                    return;
                case "/app":
                    Reply(context, 200, new { error_code = "200", app = (string)request["app"], enabled = (bool?)request["enabled"] ?? false });
                    return;
            }

            var ids = ReadTable("capooinfo").Select(row => (string)row["id"]).ToList();
            if (!players.TryGetValue(token, out var player))
            {
                player = new Player();
                player.acquired.Add(ids.First());
                players[token] = player;
            }
            switch (path)
            {
                case "/cppals/user/info":
                    Normal(context, true, "200", new { gacha_count = player.coupons });
                    return;
                case "/cppals/user/collection":
                    Normal(context, true, "200", ids.Select(id => new { collect_id = id, acquired = player.acquired.Contains(id) }));
                    return;
                case "/cppals/user/count":
                    var now = Now();
                    if (player.lastCount != null)
                        player.playedSeconds += Math.Min((now - player.lastCount.Value).TotalSeconds, MaxGapSeconds);
                    player.lastCount = now;
                    var need = double.Parse((string)ReadTable("gametime")[0]["GameTime"]) * 60;
                    for (; player.playedSeconds >= need; player.playedSeconds -= need)
                        player.coupons++;
                    Normal(context, true, "200", Math.Ceiling((need - player.playedSeconds) / 60).ToString());
                    return;
                case "/cppals/user/collection/gacha":
                    var next = ids.FirstOrDefault(id => !player.acquired.Contains(id));
                    if (player.coupons < 1)
                        Normal(context, false, "30001", null, "no gacha coupon");
                    else if (next == null)
                        Normal(context, false, "30002", null, "every character acquired");
                    else
                    {
                        player.coupons--;
                        player.acquired.Add(next);
                        Normal(context, true, "200", next);
                    }
                    return;
            }
            Reply(context, 404, new { error_code = "404" });
        }

        JArray ReadTable(string name)
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(TablesDir, name + ".json")));
        }

        static void Normal(HttpListenerContext context, bool success, string code, object data, string message = "")
        {
            Reply(context, 200, new { success, error_code = code, message, data });
        }

        static void Reply(HttpListenerContext context, int status, object reply)
        {
            var bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
