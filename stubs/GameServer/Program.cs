// Stand-in for the game's server: a console program on 127.0.0.1 answering every path that NetManager posts to.
// Start: dotnet run --project stubs/GameServer -- PORT   (prints "listening on http://127.0.0.1:PORT/")
// Requests are form posts (session, deviceid, lat, lon, data, boxes, name, product); replies are JSON.
// Status: 0 ok, 1 bad request, 2 not enough gold or items, 3 refused (unknown or used object, game rule),
// 4 unknown session. Players, their monsters and the map objects handed out live in memory.
// Shop prices, gold per item; a shop button "Type_Amount_Gold" names Amount * price:
//   balls 10 (Ball_10_100), expbooks 5 (Book_20_100), bait 50 (Lure_1_50), shoes 100 (Boot_1_100), picks 20 (Pick_5_100).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

class Mon
{
    public int id, monid, rarity, chance, skill_times, catch_rate, run_rate, exp, level, ch;
    public string name;
    public float height, weight, life, attack, skill_hurt;
    /// <summary>
    /// MemberwiseClone is shallow, but every field is a value or a string, so the copy shares
    /// nothing mutable with its source.
    /// </summary>
    public Mon Copy(int newId) { Mon m = (Mon)MemberwiseClone(); m.id = newId; return m; }
}

class Box
{
    public int id, pick_per_box, number, extra_ball, extra_candy, extra_exp;
    public int[] prize_ball, prize_candy, prize_exp;
}

class Ad { public int id, picks; }

class Npc
{
    public int id, isplayer, userid, cups, level, model;
    public string name;
    public List<Mon> monsters = new List<Mon>();
}

class Player
{
    public string deviceid, session, name = "player";
    public int userid, model, gold, level = 1, exp, cups, balls, picks, bait, candy, expbooks, shoes, task, gifts;
    public int[] team = { -1, -1, -1 };
    public double lat, lon;
    public DateTime lastGift;
    public Dictionary<int, Mon> mons = new Dictionary<int, Mon>();
    public HashSet<int> used = new HashSet<int>(); // map objects this player has caught, dug, fought or fled
}

static class Program
{
    // Species ids 1..12: name, rarity, life, attack, skill hurt, skill times, catch rate, run rate, height m, weight kg.
    record Species(string Name, int Rarity, int Life, int Attack, int Skill, int Times, int Catch, int Run, float Height, float Weight);
    /// <summary>
    /// A species id is the 1-based index into this array. Every rarity 1..3 needs at least one
    /// entry, or PickSpecies fails.
    /// </summary>
    static readonly Species[] Kinds =
    {
        new("Emberkit", 1, 100, 20, 35, 1, 30, 10, 0.4f, 6), new("Leafling", 1, 110, 18, 30, 1, 30, 10, 0.5f, 5),
        new("Ripplefin", 1, 95, 21, 36, 1, 30, 10, 0.6f, 9), new("Pebblepup", 1, 120, 16, 28, 2, 28, 12, 0.5f, 20),
        new("Breezeling", 1, 90, 22, 38, 1, 32, 10, 0.3f, 2), new("Thornback", 2, 150, 26, 50, 2, 15, 20, 1.0f, 40),
        new("Tidecrab", 2, 140, 28, 52, 2, 15, 20, 0.8f, 30), new("Cinderhorn", 2, 160, 25, 48, 2, 14, 22, 1.2f, 55),
        new("Mistowl", 2, 130, 30, 55, 2, 15, 20, 0.7f, 8), new("Voltmouse", 2, 120, 32, 60, 2, 16, 18, 0.4f, 4),
        new("Stonehorn", 3, 220, 38, 80, 3, 6, 30, 2.0f, 210), new("Frostwing", 3, 200, 42, 90, 3, 6, 30, 1.8f, 120),
    };
    static readonly string[] TrainerNames = { "Ava", "Ben", "Cleo", "Dario", "Elin", "Farid", "Greta", "Hugo", "Ines", "Jonas", "Kira", "Lev" };
    static readonly Dictionary<string, int> Prices = new() { ["balls"] = 10, ["expbooks"] = 5, ["bait"] = 50, ["shoes"] = 100, ["picks"] = 20 };
    static readonly Dictionary<string, int> GoldPacks = new()
    { ["100gold"] = 100, ["600gold"] = 600, ["2800gold"] = 2800, ["7500gold"] = 7500, ["13500gold"] = 13500, ["18000gold"] = 18000 };
    const int MaxLevel = 30, Tasks = 30, MonMaxLevel = 30, GiftDue = 3600, AdGold = 50, FleeCups = 5, TileMax = 1 << 17;

    // Tables sent at sign-in. levelinfo: cumulative exp to reach a level (1: 0, 2: 100, 3: 300, ...).
    static readonly Dictionary<string, int> LevelInfo = Enumerable.Range(1, MaxLevel).ToDictionary(l => l.ToString(), l => 50 * (l - 1) * l);
    // monlevels: per rarity, entry i = books spent in total to reach level i + 1 (0, 10, 30, 60, ... for rarity 1).
    static readonly Dictionary<string, int[]> MonLevels = new[] { 1, 2, 3 }.ToDictionary(r => r.ToString(),
        r => Enumerable.Range(0, MonMaxLevel).Select(i => (int)(5 * i * (i + 1) * (1 + 0.5 * (r - 1)))).ToArray());
    // taskprize: paid on winning task level n for the first time.
    record Prize(int gold, int balls, int candy);
    /// <summary>
    /// Example: task 5 pays 250 gold, 10 balls and 4 candy, because 5 / 2 is integer division.
    /// </summary>
    static readonly Dictionary<string, Prize> TaskPrize = Enumerable.Range(1, Tasks).ToDictionary(n => n.ToString(), n => new Prize(50 * n, 5 + n, 2 + n / 2));

    static readonly Dictionary<string, Player> Players = new();    // by device id
    static readonly Dictionary<string, Player> Sessions = new();
    /// <summary>
    /// Monsters, boxes, crates and trainers all take ids from nextId, so no entry overwrites
    /// another.
    /// </summary>
    static readonly Dictionary<int, object> Objects = new();        // map creatures, boxes, ad crates, trainers by id
    static readonly Dictionary<string, List<(string sub, object obj)>> Tiles = new();
    static readonly Dictionary<int, Mon[]> TaskMons = new();
    static readonly Random Rng = new Random();
    /// <summary>
    /// IncludeFields is needed because the reply types use public fields, which System.Text.Json
    /// skips by default.
    /// </summary>
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };
    static int nextId = 1, nextUser = 1;
    static string baseUrl;

    static void Main(string[] args)
    {
        int port = 0;
        if (args.Length < 1 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: GameServer PORT");
            Environment.Exit(2);
        }
        baseUrl = "http://127.0.0.1:" + port + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(baseUrl);
        listener.Start();
        Console.WriteLine("listening on " + baseUrl);
        // Requests are answered one at a time on this thread, so the static dictionaries and
        // counters are never touched concurrently.
        while (true)
        {
            HttpListenerContext c = listener.GetContext();
            // A failure while answering is logged, and the loop goes on to the next request.
            try { Answer(c); }
            catch (Exception e) { Console.Error.WriteLine(e.Message); }
        }
    }

    static void Answer(HttpListenerContext c)
    {
        string body;
        using (StreamReader rd = new StreamReader(c.Request.InputStream, Encoding.UTF8)) body = rd.ReadToEnd();
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            // A pair without '=' or with an empty name is dropped. A repeated name keeps its last
            // value.
            if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        string[] path = c.Request.Url.AbsolutePath.Trim('/').Split('/');
        object reply;
        // Any exception in a handler (a missing form field, a bad number, a short path) becomes
        // status 1.
        try { reply = Handle(path, form); }
        catch (Exception e) { Console.Error.WriteLine(c.Request.Url.AbsolutePath + ": " + e.Message); reply = Status(1); }
        if (reply == null) c.Response.StatusCode = 404;
        else
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, Json));
            c.Response.ContentType = "application/json";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        c.Response.Close();
    }

    static Dictionary<string, object> Status(int s) => new Dictionary<string, object> { ["status"] = s };

    static Dictionary<string, object> Ok(params object[] kv)
    {
        Dictionary<string, object> r = Status(0);
        for (int i = 0; i < kv.Length; i += 2) r[(string)kv[i]] = kv[i + 1];
        return r;
    }

    static object Handle(string[] p, Dictionary<string, string> f)
    {
        if (p.Length < 2) return null;
        string route = p[0] + "/" + p[1];
        if (route == "user/init") return SignIn(f);
        // Every route but user/init needs a live session, so an unknown route without one gets
        // status 4, not 404.
        if (!f.TryGetValue("session", out string s) || s == null || !Sessions.TryGetValue(s, out Player u)) return Status(4);
        // A missing or non-numeric path segment throws, which Answer turns into status 1.
        int P(int i) => int.Parse(p[i]);
        switch (route)
        {
            case "map/tiles": return MapTiles(u, f["data"]);
            case "user/box": return DigBox(u, P(2), P(3), f.TryGetValue("boxes", out string b) ? b : "");
            case "user/adbox":
                {
                    // The crate's id goes into used, so each player can open it once.
                    if (!(Objects.TryGetValue(P(2), out object o) && o is Ad ad) || !u.used.Add(ad.id)) return Status(3);
                    u.picks += ad.picks;
                    return Ok("picks", u.picks);
                }
            case "user/adui":
                u.gold += AdGold;
                return Ok("gold", u.gold);
            case "user/model":
                // Model ids are 0..21, the same range MakeNpc draws from.
                if (P(2) < 0 || P(2) > 21) return Status(1);
                u.model = P(2);
                return Ok("model", u.model);
            case "user/name2":
                {
                    string name = (f.TryGetValue("name", out string n) ? n : "").Trim();
                    if (name.Length == 0 || name.Length > 20) return Status(1);
                    // "player" is the default name of every new player, so it is refused as a
                    // chosen one.
                    if (name.Equals("player", StringComparison.OrdinalIgnoreCase)) return Status(3);
                    u.name = name;
                    return Ok("name", u.name);
                }
            case "store/buy": return Store(u, p[2], P(3));
            case "user/flyshoe":
                if (u.shoes < 1) return Status(2);
                u.shoes--;
                return Ok("shoes", u.shoes);
            case "map/catch": return Catch(u, P(2), p[3] == "1", P(4), P(5));
            case "fight/fight": return FindOpponent(u);
            case "user/mon": return SetTeam(u, new[] { P(2), P(3), P(4) });
            case "fight/fightnpc": return FightNpc(u, P(2));
            case "fight/flee":
                // Fleeing marks the trainer used, so it can no longer be fought, and costs up to
                // FleeCups cups without going below zero.
                if (!(Objects.TryGetValue(P(2), out object fo) && fo is Npc) || !u.used.Add(P(2))) return Status(3);
                u.cups -= Math.Min(u.cups, FleeCups);
                return Ok("cups", u.cups);
            case "map/monexp": return LevelUp(u, P(2));
            case "map/dissmiss": return SetFree(u, P(2));
            case "map/lure": return Lure(u, P(2), P(3));
            case "appstore/buy":
                if (!f.TryGetValue("product", out string prod) || prod == null || !GoldPacks.TryGetValue(prod, out int g)) return Status(1);
                u.gold += g;
                return Ok("gold", u.gold);
            case "user/giftbox": return Gift(u);
            case "task/mon":
                {
                    int n = P(2);
                    // A player may view any task already won and the next one, but none beyond.
                    if (n < 1 || n > Tasks || n > u.task + 1) return Status(3);
                    Mon[] m = TaskTeam(n);
                    return Ok("task", u.task, "mon1", m[0], "mon2", m[1], "mon3", m[2]);
                }
            case "task/fight": return TaskFight(u, P(2));
            case "top/toplist":
                {
                    // userid is unique, so the order is total and ranks among equal cups and
                    // levels stay stable.
                    List<Player> sorted = Players.Values.OrderByDescending(o => o.cups).ThenByDescending(o => o.level).ThenBy(o => o.userid).ToList();
                    return Ok("rank", sorted.IndexOf(u) + 1, "top", sorted.Take(20).Select(o => new { name = o.name, level = o.level, cups = o.cups, monsters = Team(o) }));
                }
        }
        return null;
    }

    // ---- sign-in ----

    static object SignIn(Dictionary<string, string> f)
    {
        if (!f.TryGetValue("deviceid", out string dev) || string.IsNullOrEmpty(dev)) return Status(1);
        if (!Players.TryGetValue(dev, out Player u))
        {
            // Starting stock: enough to shop, catch, dig, lure, walk, level up, and one starter monster in the team.
            u = new Player { deviceid = dev, userid = nextUser++, gold = 500, cups = 100, balls = 30, candy = 10, picks = 10, bait = 3, shoes = 2, expbooks = 20 };
            u.lastGift = DateTime.UtcNow.AddSeconds(-GiftDue); // the first gift is due at once
            // Seeded by the user id, so a player's starter always gets the same size and weight
            // rolls.
            Mon starter = MakeMon(1, 1, new Random(u.userid));
            u.mons[starter.id] = starter;
            u.team[0] = starter.id;
            Players[dev] = u;
        }
        // Only the latest sign-in's session stays valid.
        if (u.session != null) Sessions.Remove(u.session);
        u.session = Guid.NewGuid().ToString("N");
        Sessions[u.session] = u;
        // Both coordinates must parse and lie in range (1000 does not), or the stored location is
        // kept.
        if (Coord(f, "lat", 90, out double lat) && Coord(f, "lon", 180, out double lon)) { u.lat = lat; u.lon = lon; }
        return Ok("session", u.session, "name", u.name, "model", u.model, "gold", u.gold, "level", u.level, "exp", u.exp,
            "cups", u.cups, "balls", u.balls, "picks", u.picks, "bait", u.bait, "candy", u.candy, "expbooks", u.expbooks,
            "lat", u.lat, "lon", u.lon, "shoes", u.shoes, "mon1", u.team[0], "mon2", u.team[1], "mon3", u.team[2],
            "task", u.task, "map_url", baseUrl, "giftbox_due", GiftDue, "giftbox_time", GiftTime(u), "monsters", u.mons.Values,
            "viewrange", 1, "levelinfo", LevelInfo, "monlevels", MonLevels, "taskprize", TaskPrize);
    }

    // The client writes floats in its own culture: "48.85" or "48,85"; 1000 means no location.
    static bool Coord(Dictionary<string, string> f, string key, double limit, out double v)
    {
        v = 0;
        return f.TryGetValue(key, out string s) && s != null
            && double.TryParse(s.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v)
            && Math.Abs(v) <= limit;
    }

    // ---- monsters ----

    static int PickSpecies(Random r)
    {
        // The rarity split is 70 / 25 / 5 percent, the same values MakeMon stores as chance.
        int k = r.Next(100), rarity = k < 70 ? 1 : k < 95 ? 2 : 3;
        int[] ids = Enumerable.Range(1, Kinds.Length).Where(i => Kinds[i - 1].Rarity == rarity).ToArray();
        return ids[r.Next(ids.Length)];
    }

    static Mon MakeMon(int monid, int level, Random r)
    {
        Species s = Kinds[monid - 1];
        // Height and weight vary from 0.8 to 1.2 times the species value: Emberkit's 0.4 m becomes
        // 0.32..0.48 m.
        Mon m = new Mon
        {
            id = nextId++, monid = monid, name = s.Name, rarity = s.Rarity, level = level,
            chance = s.Rarity == 1 ? 70 : s.Rarity == 2 ? 25 : 5, skill_times = s.Times, catch_rate = s.Catch, run_rate = s.Run,
            height = MathF.Round(s.Height * (0.8f + 0.4f * (float)r.NextDouble()), 2),
            weight = MathF.Round(s.Weight * (0.8f + 0.4f * (float)r.NextDouble()), 1), ch = r.Next(8),
        };
        // Stats grow 10% per level: at level 5 the factor is 1.4, giving Emberkit life 140, attack
        // 28 and skill hurt 49.
        SetStats(m, 1 + 0.1f * (level - 1));
        return m;
    }

    static void SetStats(Mon m, float k)
    {
        Species s = Kinds[m.monid - 1];
        m.life = MathF.Round(s.Life * k);
        m.attack = MathF.Round(s.Attack * k);
        m.skill_hurt = MathF.Round(s.Skill * k);
    }

    /// <summary>
    /// Skips -1 and ids no longer owned, so the list may hold fewer than three.
    /// </summary>
    static List<Mon> Team(Player u) => u.team.Where(id => u.mons.ContainsKey(id)).Select(id => u.mons[id]).ToList();

    static object SetTeam(Player u, int[] ids)
    {
        // -1 may repeat, but any other id must be owned and appear once. A refusal leaves the old
        // team unchanged.
        foreach (int id in ids)
            if (id != -1 && (!u.mons.ContainsKey(id) || ids.Count(x => x == id) > 1)) return Status(3);
        u.team = ids;
        return Ok("mon1", ids[0], "mon2", ids[1], "mon3", ids[2]);
    }

    static object LevelUp(Player u, int id)
    {
        if (!u.mons.TryGetValue(id, out Mon m)) return Status(3);
        int[] costs = MonLevels[m.rarity.ToString()];
        // A monster stops at MonMaxLevel and never rises above the player's level.
        if (m.level >= costs.Length || m.level + 1 > u.level) return Status(3);
        // The cost is the step between cumulative totals: rarity 1 from level 2 to 3 costs 30 - 10
        // = 20 books.
        int cost = costs[m.level] - costs[m.level - 1];
        if (u.expbooks < cost) return Status(2);
        u.expbooks -= cost;
        m.level++;
        m.exp = costs[m.level - 1];
        SetStats(m, 1 + 0.1f * (m.level - 1));
        return Ok("expbooks", u.expbooks, "monster", m);
    }

    // Books returned: 5, 10 or 20 by rarity, plus half the books spent on the monster's levels.
    static object SetFree(Player u, int id)
    {
        // Team members cannot be freed.
        if (!u.mons.TryGetValue(id, out Mon m) || u.team.Contains(id)) return Status(3);
        // Example: rarity 1 at level 3 gives 5 + 30 * 0.5 = 20 books. Math.Max keeps the index at
        // 0 or above for level 0.
        int books = (m.rarity == 1 ? 5 : m.rarity == 2 ? 10 : 20) + (int)(MonLevels[m.rarity.ToString()][Math.Max(m.level, 1) - 1] * 0.5f);
        u.mons.Remove(id);
        u.expbooks += books;
        return Ok("expbooks", u.expbooks, "monid", id);
    }

    /// <summary>
    /// One gain may raise several levels, up to MaxLevel. newlevel is sent only when the level
    /// changed.
    /// </summary>
    static void AddExp(Player u, int gain, Dictionary<string, object> r)
    {
        int before = u.level;
        u.exp += gain;
        while (u.level < MaxLevel && u.exp >= LevelInfo[(u.level + 1).ToString()]) u.level++;
        r["exp"] = u.exp;
        if (u.level != before) r["newlevel"] = u.level;
    }

    // ---- map ----

    // A stable seed from the tile's coordinates, so a tile's content never depends on the run.
    static int Seed(long x, long y, long salt)
    {
        // The multiply and shift steps spread nearby inputs apart, and the mask leaves a
        // non-negative int.
        ulong h = (ulong)(x * 73856093L) ^ (ulong)(y * 19349663L) ^ (ulong)(salt * 83492791L);
        h ^= h >> 33; h *= 0xff51afd7ed558ccdUL; h ^= h >> 33; h *= 0xc4ceb9fe1a85ec53UL; h ^= h >> 33;
        return (int)(h & 0x7fffffff);
    }

    static Npc MakeNpc(Random r, int level, int count)
    {
        Npc n = new Npc { id = nextId++, name = TrainerNames[r.Next(TrainerNames.Length)], level = level, model = r.Next(22), cups = 20 * level + r.Next(100) };
        for (int i = 0; i < count; i++) n.monsters.Add(MakeMon(PickSpecies(r), Math.Max(1, level - r.Next(3)), r));
        return n;
    }

    static Box MakeBox(Random r)
    {
        int[] numbers = { 1, 3, 6 };
        Box b = new Box { id = nextId++, pick_per_box = 1 + r.Next(3), number = numbers[r.Next(3)], extra_ball = 2 + r.Next(4), extra_candy = 1 + r.Next(3), extra_exp = 20 + r.Next(31) };
        b.prize_ball = Enumerable.Range(0, b.number).Select(_ => r.Next(4)).ToArray();
        b.prize_candy = Enumerable.Range(0, b.number).Select(_ => r.Next(3)).ToArray();
        b.prize_exp = Enumerable.Range(0, b.number).Select(_ => 5 + r.Next(16)).ToArray();
        return b;
    }

    static int IdOf(object o) => o switch { Mon m => m.id, Box b => b.id, Ad a => a.id, Npc n => n.id, _ => 0 };

    // A tile holds 2..4 creatures and maybe a box, an ad crate and a trainer, each in its own subtile "sx_sy".
    // The content follows from x and y alone; ids are given the first time a tile is asked for and kept.
    static List<(string sub, object obj)> Tile(int x, int y)
    {
        string key = x + "_" + y;
        // The tile is cached after the first call, so ids and used marks stay tied to the same
        // objects.
        if (Tiles.TryGetValue(key, out List<(string, object)> list)) return list;
        // Salt 1 keeps tile seeds apart from task seeds (salt 2). The draws from r must keep their
        // order, or every tile's content changes.
        Random r = new Random(Seed(x, y, 1));
        List<int> free = Enumerable.Range(0, 64).ToList();
        list = new List<(string, object)>();
        void Put(object o)
        {
            // Each subtile holds at most one object. The 64 cells form an 8 x 8 grid: cell 19 is
            // "3_2".
            int s = free[r.Next(free.Count)];
            free.Remove(s);
            list.Add((s % 8 + "_" + s / 8, o));
            // Registered so the other routes can find the object by its id.
            Objects[IdOf(o)] = o;
        }
        int creatures = 2 + r.Next(3);
        for (int i = 0; i < creatures; i++) Put(MakeMon(PickSpecies(r), 1 + r.Next(5), r));
        if (r.Next(2) == 0) Put(MakeBox(r));
        if (r.Next(3) == 0) Put(new Ad { id = nextId++, picks = 1 + r.Next(5) });
        if (r.Next(2) == 0) Put(MakeNpc(r, 1 + r.Next(5), 1 + r.Next(3)));
        Tiles[key] = list;
        return list;
    }

    static object MapTiles(Player u, string data)
    {
        Dictionary<string, object> tiles = new Dictionary<string, object>();
        foreach (JsonNode t in JsonNode.Parse(data)["tiledata"].AsArray())
        {
            string[] xy = t.GetValue<string>().Split('_');
            int x = int.Parse(xy[0]), y = int.Parse(xy[1]);
            // A bad coordinate refuses the whole request, though the tiles before it are already
            // made and cached.
            if (x < 0 || y < 0 || x >= TileMax || y >= TileMax) return Status(1);
            JsonObject subs = new JsonObject();
            foreach ((string sub, object obj) in Tile(x, y))
            {
                // Objects this player has used are hidden from this player only.
                if (u.used.Contains(IdOf(obj))) continue;
                JsonNode node = JsonSerializer.SerializeToNode(obj, Json);
                node["type"] = obj is Mon ? "monster" : obj is Box ? "box" : obj is Ad ? "ad" : "npc";
                subs[sub] = node;
            }
            tiles[x + "_" + y] = subs;
        }
        return Ok("tiledata", tiles);
    }

    static object DigBox(Player u, int boxid, int picks, string boxes)
    {
        // All checks come before any change, so a refused dig costs nothing.
        if (!(Objects.TryGetValue(boxid, out object o) && o is Box b) || u.used.Contains(boxid)) return Status(3);
        List<int> opened = boxes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        // Indices must be distinct, lie within 0..number-1 and be no more than the picks paid. All
        // paid picks are spent even when fewer boxes are opened.
        if (picks < 0 || opened.Distinct().Count() != opened.Count || opened.Any(i => i < 0 || i >= b.number) || opened.Count > picks) return Status(1);
        if (picks > u.picks) return Status(2);
        u.used.Add(boxid);
        u.picks -= picks;
        int exp = 0;
        foreach (int i in opened) { u.balls += b.prize_ball[i]; u.candy += b.prize_candy[i]; exp += b.prize_exp[i]; }
        // Opening every box adds the extra prizes on top.
        if (opened.Count == b.number) { u.balls += b.extra_ball; u.candy += b.extra_candy; exp += b.extra_exp; }
        Dictionary<string, object> r = Ok("picks", u.picks, "balls", u.balls, "candy", u.candy);
        AddExp(u, exp, r);
        return r;
    }

    // balls and candy are what the player spent on this creature; a success adds a copy of it with a new id.
    static object Catch(Player u, int id, bool success, int balls, int candy)
    {
        if (!(Objects.TryGetValue(id, out object o) && o is Mon wild) || u.used.Contains(id)) return Status(3);
        if (balls < 0 || candy < 0 || (success && balls < 1)) return Status(1);
        if (balls > u.balls || candy > u.candy) return Status(2);
        // Past the checks, a failed catch still spends the balls and candy and uses up the
        // creature.
        u.used.Add(id);
        u.balls -= balls;
        u.candy -= candy;
        Dictionary<string, object> r = Ok("balls", u.balls, "candy", u.candy);
        // A catch gives 25 + 25 * rarity exp: 50 for rarity 1, 100 for rarity 3. A miss gives
        // none.
        AddExp(u, success ? 25 + 25 * wild.rarity : 0, r);
        if (success)
        {
            // The new id keeps the player's monster apart from the map object, whose id stays in
            // used.
            Mon m = wild.Copy(nextId++);
            u.mons[m.id] = m;
            r["monster"] = m;
            // Fills the first empty team slot. The team is returned only when a slot changed.
            int slot = Array.IndexOf(u.team, -1);
            if (slot >= 0)
            {
                u.team[slot] = m.id;
                r["mon1"] = u.team[0]; r["mon2"] = u.team[1]; r["mon3"] = u.team[2];
            }
        }
        return r;
    }

    // x and y are the avatar's latitude and longitude cut to whole degrees; the lure draws 2..3 creatures.
    static object Lure(Player u, int lat, int lon)
    {
        if (Math.Abs(lat) > 90 || Math.Abs(lon) > 180) return Status(1);
        if (u.bait < 1) return Status(2);
        u.bait--;
        List<Mon> mons = new List<Mon>();
        // Draws from the shared Rng, so lures are not reproducible. Levels are 1..5, but never
        // above the player's level.
        for (int i = 2 + Rng.Next(2); i > 0; i--)
        {
            Mon m = MakeMon(PickSpecies(Rng), Math.Min(u.level, 1 + Rng.Next(5)), Rng);
            // Registered in Objects so map/catch can take them, though they sit on no tile.
            Objects[m.id] = m;
            mons.Add(m);
        }
        return Ok("bait", u.bait, "monsters", mons);
    }

    // ---- fights ----

    // The front monsters trade hits (the first side strikes first); a hit deals skill_hurt for a monster's
    // first skill_times hits, then attack. Each turn ends when one falls: winner 0 = the player's side, the
    // winning monster's id and its remaining life. The survivor carries its damage into the next turn.
    static List<object> Battle(List<Mon> a, List<Mon> b, out int winner)
    {
        List<object> turns = new List<object>();
        int ia = 0, ib = 0, ha = 0, hb = 0;
        float la = a.Count > 0 ? a[0].life : 0, lb = b.Count > 0 ? b[0].life : 0;
        // Every hit deals at least 1, so each fight ends. Example: skill_hurt 35, skill_times 1
        // and attack 20 give hits of 35, 20, 20, ...
        float Hit(Mon m, ref int n) => ++n <= m.skill_times ? Math.Max(m.skill_hurt, 1) : Math.Max(m.attack, 1);
        while (ia < a.Count && ib < b.Count)
        {
            lb -= Hit(a[ia], ref ha);
            if (lb <= 0)
            {
                turns.Add(new { winner = 0, id = a[ia].id, remain_life = (int)Math.Ceiling(la) });
                // Only the incoming monster's life and hit count are reset, and the survivor keeps
                // both.
                if (++ib < b.Count) { lb = b[ib].life; hb = 0; }
                // The new defender does not strike back this round, so side a opens the next
                // exchange again.
                continue;
            }
            la -= Hit(b[ib], ref hb);
            if (la <= 0)
            {
                turns.Add(new { winner = 1, id = b[ib].id, remain_life = (int)Math.Ceiling(lb) });
                if (++ia < a.Count) { la = a[ia].life; ha = 0; }
            }
        }
        // Side a wins while it still has a monster, including when b was empty from the start.
        winner = ia < a.Count ? 0 : 1;
        return turns;
    }

    // A random opponent: another player's team when there is one, else a trainer made for this player.
    static object FindOpponent(Player u)
    {
        List<Player> others = Players.Values.Where(o => o != u && Team(o).Count > 0).ToList();
        Npc n;
        if (others.Count > 0)
        {
            Player o = others[Rng.Next(others.Count)];
            n = new Npc { id = nextId++, name = o.name, isplayer = 1, userid = o.userid, cups = o.cups, level = o.level, model = o.model, monsters = Team(o).Select(m => m.Copy(m.id)).ToList() };
        }
        else n = MakeNpc(Rng, u.level, Math.Max(1, Team(u).Count));
        // Registered so fight/fightnpc and fight/flee accept this opponent.
        Objects[n.id] = n;
        return Ok("npc", n);
    }

    static object FightNpc(Player u, int id)
    {
        if (!(Objects.TryGetValue(id, out object o) && o is Npc n) || u.used.Contains(id)) return Status(3);
        List<Mon> team = Team(u);
        if (team.Count == 0) return Status(3);
        // The trainer is marked used before the fight, so it can be fought once, win or lose.
        u.used.Add(id);
        List<object> turns = Battle(team, n.monsters, out int winner);
        int exp, cups, books;
        if (winner == 0)
        {
            exp = 20 + 10 * n.level;
            // Integer division, clamped to 5..30: a trainer 200 cups above the player gives 20,
            // one 200 below gives 5.
            cups = Math.Clamp(10 + (n.cups - u.cups) / 20, 5, 30);
            // 5 books per rarity point: three rarity-1 monsters give 15.
            books = 5 * n.monsters.Sum(m => m.rarity);
        }
        else
        {
            exp = 5;
            cups = -Math.Min(u.cups, 5);
            books = 0;
        }
        u.cups += cups;
        u.expbooks += books;
        Dictionary<string, object> r = Ok("winner", winner, "cups", u.cups, "expbooks", u.expbooks,
            "prize_exp", exp, "prize_cups", cups, "prize_expbooks", books, "turns", turns);
        AddExp(u, exp, r);
        return r;
    }

    // Task level n: three monsters at level n whose strength grows with n (level 1 is within a starter's reach).
    static Mon[] TaskTeam(int n)
    {
        // Cached per level. The seed depends on n alone, so species and sizes match on every run.
        if (TaskMons.TryGetValue(n, out Mon[] t)) return t;
        Random r = new Random(Seed(n, 0, 2));
        t = new Mon[3];
        for (int i = 0; i < 3; i++)
        {
            t[i] = MakeMon(PickSpecies(r), n, r);
            // Overrides MakeMon's level scaling: the factor 0.3 + 0.1 * n is 0.4 at level 1
            // (Emberkit life 40) and 3.3 at level 30.
            SetStats(t[i], 0.3f + 0.1f * n);
        }
        return TaskMons[n] = t;
    }

    static object TaskFight(Player u, int n)
    {
        List<Mon> team = Team(u);
        // Only the next task can be fought. Since task only moves forward, each prize is paid
        // once.
        if (n != u.task + 1 || n > Tasks || team.Count == 0) return Status(3);
        List<object> turns = Battle(team, TaskTeam(n).ToList(), out int winner);
        // A loss changes nothing but still returns the turns.
        if (winner == 0)
        {
            Prize prize = TaskPrize[n.ToString()];
            u.task = n;
            u.gold += prize.gold;
            u.balls += prize.balls;
            u.candy += prize.candy;
        }
        return Ok("winner", winner, "gold", u.gold, "task", u.task, "balls", u.balls, "candy", u.candy, "turns", turns);
    }

    // ---- shop and gifts ----

    static object Store(Player u, string product, int count)
    {
        // count is capped at 1000, so price * count is at most 100000 and cannot overflow.
        if (!Prices.TryGetValue(product, out int price) || count < 1 || count > 1000) return Status(1);
        if (u.gold < price * count) return Status(2);
        u.gold -= price * count;
        Dictionary<string, object> r = Ok("gold", u.gold);
        switch (product)
        {
            case "balls": u.balls += count; r["balls"] = u.balls; break;
            case "expbooks": u.expbooks += count; r["expbooks"] = u.expbooks; break;
            case "bait": u.bait += count; r["bait"] = u.bait; break;
            case "shoes": u.shoes += count; r["shoes"] = u.shoes; break;
            case "picks": u.picks += count; r["picks"] = u.picks; break;
        }
        return r;
    }

    /// <summary>
    /// Capped at GiftDue, so it reads 3600 however long ago the last gift was.
    /// </summary>
    static int GiftTime(Player u) => (int)Math.Min(GiftDue, (DateTime.UtcNow - u.lastGift).TotalSeconds);

    // One gift per GiftDue seconds. The first gift of a player gives balls, candy and bait, later ones balls,
    // candy and shoes; the reply carries the four counts as totals either way.
    static object Gift(Player u)
    {
        Dictionary<string, object> r = Ok("nogift", 1);
        if (GiftTime(u) >= GiftDue)
        {
            u.gifts++;
            u.lastGift = DateTime.UtcNow;
            r["nogift"] = 0;
            // firstgift is 1 on the first gift and 2 on every later one.
            r["firstgift"] = u.gifts == 1 ? 1 : 2;
            if (u.gifts == 1) { u.balls += 10; u.candy += 5; u.bait += 2; }
            else { u.balls += 5 + u.level; u.candy += 3; u.shoes += 1; }
        }
        r["giftbox_due"] = GiftDue;
        r["giftbox_time"] = GiftTime(u);
        r["balls"] = u.balls; r["candy"] = u.candy; r["bait"] = u.bait; r["shoes"] = u.shoes;
        return r;
    }
}
