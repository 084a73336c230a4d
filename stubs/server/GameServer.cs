// Stand-in for the game's servers: the ranking server (NetworkControl's *.php paths), the promotion
// server (promotion.php, clickpromotion.php and the image it names) and the ad service's conversion
// path (PluginsControl). One small HTTP server on a loopback port keeps the players (in a file when
// it is given one, read at the start and written when they change) and computes every answer from
// what was sent, on a clock that the host or a test may set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace StandIn
{
    /// <summary>The server's settings, with defaults; null promotion fields leave their key out.
    /// Set(NAME, VALUE) sets one from its text.</summary>
    public class ServerSettings
    {
        public int GiftEventPoint = 100;
        public int SpecialEventPoint = 0;
        public int TimeEventPoint = 50;
        public int TimeEventSeconds = 21600;
        public string PromotionUrlLink = "market://details?id=com.example.othergame";
        public string PromotionClickGameId = "2";
        public bool PromotionImage = true;
        public int BannerType = 0;
        public int NativeGameOver = 0;
        public string Country = "KR";

        public void Set(string name, string value)
        {
            var field = GetType().GetField(name);
            if (field == null) throw new ArgumentException("no server setting " + name);
            field.SetValue(this, Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class Player
    {
        public long Uid;
        public string FbId = "0", FbName = "", Country, AdId;
        public int Best, DogIndex, Plays, CharCount, FriendCount, GachaCount, TapjoyPoints;
        public bool GiftClaimed, SpecialClaimed;
        public DateTime TimeEventDue;
        public List<string> Bought = new List<string>();
    }

    public class GameServer : IDisposable
    {
        // A 1x1 PNG: the promotion image.
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public readonly ServerSettings Settings = new ServerSettings();
        public readonly List<Player> Players = new List<Player>();
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> Conversions = new List<string>();
        public int PromotionClicks;
        /// <summary>While set, every game request is answered with RESULT FAIL.</summary>
        public bool Failing;
        public string Url { get; private set; }
        /// <summary>The server's time; the host and the tests set it to the game's clock.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        readonly HttpListener listener = new HttpListener();
        readonly string dataFile;
        string saved;
        long nextUid = 10000001;

        public GameServer(int port = 0, string dataFile = null)
        {
            this.dataFile = dataFile;
            if (dataFile != null && File.Exists(dataFile))
            {
                saved = File.ReadAllText(dataFile);
                Players.AddRange(JsonMapper.ToObject<List<Player>>(saved));
                nextUid = Players.Select(p => p.Uid + 1).DefaultIfEmpty(nextUid).Max();
            }
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Close(); }

        /// <summary>Forgets the players and what was received, and restores the default settings.</summary>
        public void Reset()
        {
            lock (this)
            {
                Players.Clear(); Requests.Clear(); Conversions.Clear();
                PromotionClicks = 0; Failing = false;
                ServerSettings d = new ServerSettings();
                foreach (var f in typeof(ServerSettings).GetFields()) f.SetValue(Settings, f.GetValue(d));
            }
        }

        public Player Find(long uid) { lock (this) return Players.FirstOrDefault(p => p.Uid == uid); }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception e) { Write(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path.StartsWith("/pagead/conversion/"))
            {
                lock (this) Conversions.Add(ctx.Request.Url.PathAndQuery);
                Write(ctx, 200, "text/plain", new byte[0]);
                return;
            }
            if (path.EndsWith("/promotion.png"))
            {
                Write(ctx, 200, "image/png", Png);
                return;
            }
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            JsonData reply;
            lock (this)
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                Requests.Add(name);
                reply = Handle(name, Decode(body));
                if (dataFile != null)
                {
                    string players = JsonMapper.ToJson(Players);
                    if (players != saved) File.WriteAllText(dataFile, saved = players);
                }
            }
            Write(ctx, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToJson()));
        }

        static void Write(HttpListenerContext ctx, int status, string type, byte[] data)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        /// <summary>Reads NetworkLib's body: "cont=", then base64 (with "+" sent as "%2B") of the
        /// JSON plus "&amp;sum=checksum", XORed with 21. Null when the body or its checksum is wrong.</summary>
        public static JsonData Decode(string body)
        {
            try
            {
                if (!body.StartsWith("cont=")) return null;
                byte[] data = Convert.FromBase64String(body.Substring(5).Replace("%2B", "+"));
                for (int i = 0; i < data.Length; i++) data[i] ^= 21;
                string text = Encoding.UTF8.GetString(data);
                int at = text.LastIndexOf("&sum=", StringComparison.Ordinal);
                string json = text.Substring(0, at);
                int sum = Encoding.UTF8.GetBytes(json).Sum(b => (int)b) % 1000;
                if (sum.ToString() != text.Substring(at + 5)) return null;
                return JsonMapper.ToObject(json);
            }
            catch (Exception) { return null; }
        }

        static JsonData Fail(string why)
        {
            JsonData r = new JsonData();
            r["RESULT"] = "FAIL";
            r["ERROR"] = why;
            return r;
        }

        JsonData Handle(string name, JsonData q)
        {
            if (q == null) return Fail("bad body or checksum");
            if (Failing) return Fail("server failing");
            JsonData r = new JsonData();
            r["RESULT"] = "SUCCESS";
            switch (name)
            {
                case "regist.php":
                    Players.Add(new Player { Uid = nextUid, Country = Settings.Country, TimeEventDue = Clock().AddSeconds(Settings.TimeEventSeconds) });
                    r["UID"] = nextUid++;
                    return r;
                case "get_ad_type.php":
                    r["BANNER_TYPE"] = Settings.BannerType;
                    r["NATIVE_GAMEOVER"] = Settings.NativeGameOver;
                    return r;
                case "promotion.php":
                    if (Settings.PromotionUrlLink != null) r["URLLINK"] = Settings.PromotionUrlLink;
                    if (Settings.PromotionImage) r["IMAGELINK"] = Url + "promotion.png";
                    if (Settings.PromotionClickGameId != null) r["CLICKGAMEID"] = Settings.PromotionClickGameId;
                    return r;
                case "clickpromotion.php":
                    PromotionClicks++;
                    return r;
                case "facebook_info.php":
                    Player friend = Players.FirstOrDefault(p => p.FbId != "0" && p.FbId == q["FB_ID"].ToString());
                    r["DATA"] = friend == null ? null : Row(friend);
                    return r;
            }

            Player me = q.Keys.Contains("UID") ? Find(Convert.ToInt64(q["UID"].ToString())) : null;
            if (me == null) return Fail("unknown UID");
            switch (name)
            {
                case "score.php":
                    me.Plays++;
                    me.DogIndex = (int)q["DOG_INDEX"];
                    int score = (int)q["SCORE"];
                    r["BEST"] = false;
                    if ((bool)q["BEST"] && score > me.Best)
                    {
                        r["BEST"] = true;
                        r["BEFORE_RANK"] = RankOf(me, Players);
                        r["BEFORE_SCORE"] = me.Best;
                        me.Best = score;
                        r["AFTER_RANK"] = RankOf(me, Players);
                        r["AFTER_SCORE"] = me.Best;
                    }
                    return r;
                case "highscore_fix.php":
                    me.Best = Math.Max(me.Best, (int)q["SCORE"]);
                    return r;
                case "get_ranking.php":
                    List<Player> country = Players.Where(p => p.Country == me.Country).ToList();
                    r["MY_DATA"] = Row(me);
                    r["GLOBAL_RANK"] = Rows(Players);
                    r["COUNTRY_RANK"] = Rows(country);
                    r["MY_GLOBAL_RANK"] = RankOf(me, Players);
                    r["MY_COUNTRY_RANK"] = RankOf(me, country);
                    return r;
                case "facebook_set.php":
                    me.FbId = q["FB_ID"].ToString();
                    me.FbName = q["FB_NAME"].ToString();
                    r["FB_ID"] = me.FbId;
                    return r;
                case "facebook_delete.php":
                    me.FbId = "0";
                    me.FbName = "";
                    r["FB_ID"] = me.FbId;
                    return r;
                case "buydog.php":
                    JsonData signed = JsonMapper.ToObject(q["SIGNEDDATA"].ToString());
                    if (signed["productId"].ToString() != q["PRODUCTID"].ToString()) return Fail("signed data names another product");
                    me.Bought.Add(q["PRODUCTID"].ToString());
                    return r;
                case "restoredogios.php":
                    if (q["STORE"].ToString() != "GooglePlay") return Fail("unknown store");
                    string product = JsonMapper.ToObject(JsonMapper.ToObject(q["PAYLOAD"].ToString())["json"].ToString())["productId"].ToString();
                    if (!me.Bought.Contains(product)) me.Bought.Add(product);
                    r["DATA"] = new JsonData();
                    r["DATA"].Add(product);
                    return r;
                case "set_char_count.php": me.CharCount = (int)q["DATA"]; return r;
                case "set_friend_count.php": me.FriendCount = (int)q["DATA"]; return r;
                case "set_gacha_count.php": me.GachaCount = (int)q["DATA"]; return r;
                case "set_tapjoy.php": me.TapjoyPoints += (int)q["POINT"]; return r;
                case "set_adid.php": me.AdId = q["ADID"].ToString(); return r;
                case "get_event.php":
                    r["GIFT_EVENT"] = me.GiftClaimed ? 0 : Settings.GiftEventPoint;
                    r["SPECIAL_EVENT"] = me.SpecialClaimed ? 0 : Settings.SpecialEventPoint;
                    r["TIME_EVENT_SECOND"] = SecondsLeft(me);
                    return r;
                case "set_gift_event.php":
                    if (!me.GiftClaimed && Settings.GiftEventPoint > 0) { me.GiftClaimed = true; r["EVENT_POINT"] = Settings.GiftEventPoint; }
                    return r;
                case "set_special_event.php":
                    if (!me.SpecialClaimed && Settings.SpecialEventPoint > 0) { me.SpecialClaimed = true; r["EVENT_POINT"] = Settings.SpecialEventPoint; }
                    return r;
                case "set_time_event.php":
                    // The game counts down on its own one-second tick, so it may send its claim at
                    // its zero up to a second before this clock gets there.
                    if (SecondsLeft(me) <= 1)
                    {
                        me.TimeEventDue = Clock().AddSeconds(Settings.TimeEventSeconds);
                        r["EVENT_POINT"] = Settings.TimeEventPoint;
                    }
                    r["EVENT_SECOND"] = SecondsLeft(me);
                    return r;
            }
            return Fail("unknown path " + name);
        }

        int SecondsLeft(Player p) { return Math.Max(0, (int)Math.Ceiling((p.TimeEventDue - Clock()).TotalSeconds)); }

        static List<Player> Ranked(IEnumerable<Player> players) { return players.OrderByDescending(p => p.Best).ThenBy(p => p.Uid).ToList(); }

        static int RankOf(Player me, IEnumerable<Player> players) { return Ranked(players).IndexOf(me) + 1; }

        static JsonData Rows(IEnumerable<Player> players)
        {
            JsonData rows = new JsonData();
            rows.SetJsonType(JsonType.Array);
            foreach (Player p in Ranked(players).Take(100)) rows.Add(Row(p));
            return rows;
        }

        static JsonData Row(Player p)
        {
            JsonData row = new JsonData();
            row["FB_ID"] = p.FbId;
            row["FB_NAME"] = p.FbName;
            row["TEMP_NAME"] = p.Uid.ToString();
            row["COUNTRY"] = p.Country;
            row["DOG_INDEX"] = p.DogIndex;
            row["SCORE"] = p.Best;
            return row;
        }
    }
}
