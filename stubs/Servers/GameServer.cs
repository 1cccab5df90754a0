// Stand-in for the game's own server (login and settings): a plain server that lets the game's code run.
// Players are kept in the folder's players.json; a player has an account once registered.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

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
        // Licence reports are kept; the licence is never granted here.
        server.Route("POST", "/lih/check.php", r => StandInServer.Reply.Text("refused"));
        // Purchase verification always refuses.
        server.Route("POST", "/lih/iapVerification.php", r => StandInServer.Reply.Text("refused"));
        // Notifications: the folder's notifications.json, "[]" when there is none.
        server.Route("GET", "/belladex/notifications.php", r => StandInServer.Reply.Json(Read(server, "notifications.json", "[]")));
    }

    static Dictionary<string, Dictionary<string, string>> Players(StandInServer server)
    {
        return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(Read(server, "players.json", "{}"));
    }

    public static string Read(StandInServer server, string name, string fallback)
    {
        string path = Path.Combine(server.Folder, name);
        return File.Exists(path) ? File.ReadAllText(path) : fallback;
    }
}
