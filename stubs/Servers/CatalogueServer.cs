// Stand-in for the music catalogue API (search, a track's JSON, its stream) and the music store's search,
// both answered from the few tracks in catalogue/tracks.json beside this server; every track streams catalogue/<file>.
// The game's addresses keep their host as the first part of the path here: /api.soundcloud.com/..., /itunes.apple.com/...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class CatalogueServer
{
    public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "catalogue");

    public static void Register(StandInServer server)
    {
        // Search: the tracks (streamable or not) whose title or artist holds every word of q, at most limit.
        server.Route("GET", "/api.soundcloud.com/tracks.json", r =>
        {
            var found = Find(r.Query.GetValueOrDefault("q"), "title", "artist").Take(int.Parse(r.Query.GetValueOrDefault("limit", "50")));
            return StandInServer.Reply.Json(new JsonArray(found.Select(t => (JsonNode)Track(server, t)).ToArray()).ToJsonString());
        });
        // One track: /tracks/<id>.json, or the API's error reply for an unknown id.
        server.Route("GET", "/api.soundcloud.com/tracks/", r =>
        {
            JsonObject t = Tracks().FirstOrDefault(x => x["id"] + ".json" == Path.GetFileName(r.Path));
            if (t == null) return new StandInServer.Reply { Status = 404, ContentType = "application/json", Body = System.Text.Encoding.UTF8.GetBytes("{\"errors\":[{\"error_message\":\"404 - Not Found\"}]}") };
            return StandInServer.Reply.Json(Track(server, t).ToJsonString());
        });
        // Streams and artwork.
        server.Route("GET", "/catalogue/", r =>
        {
            string path = Path.Combine(Folder, Path.GetFileName(r.Path));
            if (!File.Exists(path)) return StandInServer.Reply.NotFound();
            return StandInServer.Reply.Bytes(File.ReadAllBytes(path), path.EndsWith(".mp3") ? "audio/mpeg" : "image/png");
        });
        // Store search: every word of term in the artist, title or album.
        server.Route("GET", "/itunes.apple.com/search", r =>
        {
            var results = Find(r.Query.GetValueOrDefault("term"), "title", "artist", "album").Select(t => (JsonNode)new JsonObject
            {
                ["trackId"] = (int)t["id"],
                ["trackName"] = (string)t["title"],
                ["artistName"] = (string)t["artist"],
                ["collectionName"] = (string)t["album"],
                ["artworkUrl100"] = server.Url + "/catalogue/" + ((string)t["artwork"] ?? "art.png"),
                ["collectionViewUrl"] = server.Url + "/itunes.apple.com/album/" + t["id"] + "?i=" + t["id"],
            }).ToArray();
            return StandInServer.Reply.Json(new JsonObject { ["resultCount"] = results.Length, ["results"] = new JsonArray(results) }.ToJsonString());
        });
    }

    static JsonObject[] Tracks()
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "tracks.json"))).AsArray().Select(t => t.AsObject()).ToArray();
    }

    static IEnumerable<JsonObject> Find(string words, params string[] fields)
    {
        string[] w = (words ?? string.Empty).Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries);
        return Tracks().Where(t => w.All(word => fields.Any(f => ((string)t[f] ?? string.Empty).Contains(word, StringComparison.OrdinalIgnoreCase))));
    }

    // A track as the catalogue API gives it.
    static JsonObject Track(StandInServer server, JsonObject t)
    {
        string art = (string)t["artwork"];
        return new JsonObject
        {
            ["id"] = (int)t["id"],
            ["title"] = (string)t["title"],
            ["duration"] = (int)t["duration"],
            ["streamable"] = (bool)t["streamable"],
            ["stream_url"] = server.Url + "/catalogue/" + t["file"],
            ["artwork_url"] = art == null ? null : server.Url + "/catalogue/" + art,
            ["user"] = new JsonObject { ["username"] = (string)t["artist"], ["avatar_url"] = server.Url + "/catalogue/art.png" },
        };
    }
}
