// Stand-in for the game's own server (login and settings, the community's tracks, follows and notifications): a plain
// server that lets the game's code run. Players are kept in the folder's players.json (a player has an account once
// registered), shared tracks in tracks.json and tracks/<id>.seq|.seb, follows (uid -> names) in follows.json and
// notifications (uid -> list) in notifications.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public static class GameServer
{
    public static void Register(StandInServer server)
    {
        // Login: a JSON array with the player's account, or "null" when the player has none.
        server.Route("POST", "/lih/connect.php", r =>
        {
            Dictionary<string, Dictionary<string, string>> players = Players(server);
            string key = r.Form.GetValueOrDefault("authType") + ":" + r.Form.GetValueOrDefault("playerId");
            Dictionary<string, string> player;
            if (!players.TryGetValue(key, out player)) return StandInServer.Reply.Text("null");
            return StandInServer.Reply.Json("[" + JsonSerializer.Serialize(player) + "]");
        });
        server.Route("POST", "/lih/changeSettings.php", r => StandInServer.Reply.Text("ok"));
        // Licence reports are answered and never grant the licence.
        server.Route("POST", "/lih/check.php", r => StandInServer.Reply.Text("refused"));
        // Purchase verification always refuses.
        server.Route("POST", "/lih/iapVerification.php", r => StandInServer.Reply.Text("refused"));
        // Notifications: the player's list, "[]" when there is none.
        server.Route("GET", "/belladex/notifications.php", r => StandInServer.Reply.Json((Load(server, "notifications.json", "{}")[r.Query.GetValueOrDefault("uid", "")] ?? new JsonArray()).ToJsonString()));

        // Track lists: the most played, the newest, the newest of the authors uid follows, or the one whose id is arg.
        server.Route("GET", "/belladex/tracks.php", r =>
        {
            IEnumerable<JsonNode> tracks = Load(server, "tracks.json", "[]").AsArray();
            string[] followed = Followed(server, r.Query.GetValueOrDefault("uid", ""));
            switch (r.Query.GetValueOrDefault("list"))
            {
                case "top": tracks = tracks.OrderByDescending(t => (int)t["nbPlays"]); break;
                case "new": tracks = tracks.Reverse(); break;
                case "following": tracks = tracks.Where(t => followed.Contains((string)t["creatorName"])).Reverse(); break;
                case "track": tracks = tracks.Where(t => t["id_musicTrack"].ToString() == r.Query.GetValueOrDefault("arg")); break;
                default: tracks = new JsonNode[0]; break;
            }
            return StandInServer.Reply.Json(new JsonArray(tracks.Select(t => t.DeepClone()).ToArray()).ToJsonString());
        });
        // A shared track's file (file=seq or seb); each download of the sequence counts as a play.
        server.Route("GET", "/belladex/download.php", r =>
        {
            string id = Path.GetFileName(r.Query.GetValueOrDefault("id", "")), file = r.Query.GetValueOrDefault("file");
            string path = Path.Combine(server.Folder, "tracks", id + "." + file);
            if ((file != "seq" && file != "seb") || !File.Exists(path)) return StandInServer.Reply.NotFound();
            if (file == "seq")
            {
                JsonNode tracks = Load(server, "tracks.json", "[]");
                JsonNode track = tracks.AsArray().First(t => t["id_musicTrack"].ToString() == id);
                track["nbPlays"] = (int)track["nbPlays"] + 1;
                Save(server, "tracks.json", tracks);
            }
            return StandInServer.Reply.Text(File.ReadAllText(path));
        });
        // Upload by a player with an account: the files are kept, the track is described from the sequence's header,
        // the uploader's followers are notified (type 7), and the answer is the new id.
        server.Route("POST", "/belladex/upload.php", r =>
        {
            string name = Name(server, r.Form.GetValueOrDefault("uid"));
            if (name == null || !r.Files.ContainsKey("seq") || !r.Files.ContainsKey("seb")) return StandInServer.Reply.Text("refused", 403);
            Dictionary<string, string> header = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Encoding.UTF8.GetString(r.Files["seq"].data), "\"(\\w+)\":\"([^\"]*)\"")) header.TryAdd(m.Groups[1].Value, m.Groups[2].Value);
            string Header(string key) => header.GetValueOrDefault(key, "");
            JsonNode tracks = Load(server, "tracks.json", "[]");
            int id = tracks.AsArray().Select(t => (int)t["id_musicTrack"]).DefaultIfEmpty(0).Max() + 1;
            bool store = Header("SoundCloudID") == "" && Header("iTunesTrackID") != "";
            tracks.AsArray().Add(new JsonObject
            {
                ["id_musicTrack"] = id, ["id_origine"] = store ? 2 : 1, ["musicName"] = Header("Title"), ["artistName"] = Header("Artist"), ["creatorName"] = name,
                ["link"] = store ? Header("iTunesTrackID") : Header("SoundCloudID"), ["nbPlays"] = 0, ["bestScore"] = 0, ["bestName"] = "", ["progress"] = "new",
                ["genre"] = Header("Genre"), ["duration"] = Header("Duration"), ["contributor"] = Header("SCContributor"), ["artwork"] = Header("artWorkURL"),
            });
            Directory.CreateDirectory(Path.Combine(server.Folder, "tracks"));
            File.WriteAllBytes(Path.Combine(server.Folder, "tracks", id + ".seq"), r.Files["seq"].data);
            File.WriteAllBytes(Path.Combine(server.Folder, "tracks", id + ".seb"), r.Files["seb"].data);
            Save(server, "tracks.json", tracks);
            foreach (KeyValuePair<string, JsonNode> f in Load(server, "follows.json", "{}").AsObject())
                if (Followed(server, f.Key).Contains(name)) Notify(server, f.Key, 7, name, Header("Title"), id.ToString());
            return StandInServer.Reply.Text(id.ToString());
        });
        // Follow (the followed player is notified, type 1) and unfollow; the answer is the authors now followed.
        foreach (bool follow in new[] { true, false })
        {
            server.Route("POST", follow ? "/belladex/follow.php" : "/belladex/unfollow.php", r =>
            {
                string uid = r.Form.GetValueOrDefault("uid", ""), me = Name(server, uid), author = r.Form.GetValueOrDefault("userName", "");
                if (me == null) return StandInServer.Reply.Text("refused", 403);
                List<string> followed = Followed(server, uid).Where(n => n != author).ToList();
                if (follow)
                {
                    followed.Add(author);
                    string authorUid = Players(server).Values.FirstOrDefault(p => p.GetValueOrDefault("userName") == author)?.GetValueOrDefault("uid");
                    if (authorUid != null) Notify(server, authorUid, 1, me);
                }
                JsonNode follows = Load(server, "follows.json", "{}");
                follows[uid] = new JsonArray(followed.Select(n => (JsonNode)n).ToArray());
                Save(server, "follows.json", follows);
                return StandInServer.Reply.Json(new JsonArray(followed.Select(n => (JsonNode)new JsonObject { ["userName"] = n }).ToArray()).ToJsonString());
            });
        }
    }

    static Dictionary<string, Dictionary<string, string>> Players(StandInServer server)
    {
        return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(Read(server, "players.json", "{}"));
    }

    // The user name of the account with this uid, or null.
    static string Name(StandInServer server, string uid)
    {
        return Players(server).Values.FirstOrDefault(p => p.GetValueOrDefault("uid") == uid)?.GetValueOrDefault("userName");
    }

    static string[] Followed(StandInServer server, string uid)
    {
        return (Load(server, "follows.json", "{}")[uid]?.AsArray() ?? new JsonArray()).Select(n => (string)n).ToArray();
    }

    static void Notify(StandInServer server, string uid, int type, params string[] values)
    {
        JsonNode all = Load(server, "notifications.json", "{}");
        if (all[uid] == null) all[uid] = new JsonArray();
        // The date is the notification's key in the game's cache, so it is kept unique.
        all[uid].AsArray().Add(new JsonObject { ["id_type"] = type, ["values"] = new JsonArray(values.Select(v => (JsonNode)v).ToArray()), ["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff") });
        Save(server, "notifications.json", all);
    }

    static JsonNode Load(StandInServer server, string name, string fallback)
    {
        return JsonNode.Parse(Read(server, name, fallback));
    }

    static void Save(StandInServer server, string name, JsonNode node)
    {
        File.WriteAllText(Path.Combine(server.Folder, name), node.ToJsonString());
    }

    public static string Read(StandInServer server, string name, string fallback)
    {
        string path = Path.Combine(server.Folder, name);
        return File.Exists(path) ? File.ReadAllText(path) : fallback;
    }
}
