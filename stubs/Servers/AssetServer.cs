// Stand-in for the asset-bundle server: serves the bundle files kept in the folder's AssetBundles/ by name.
using System.IO;

public static class AssetServer
{
    public static void Register(StandInServer server)
    {
        server.Route("GET", "/GameContent/AssetBundles/", r =>
        {
            string path = Path.Combine(server.Folder, "AssetBundles", Path.GetFileName(r.Path));
            return File.Exists(path) ? StandInServer.Reply.Bytes(File.ReadAllBytes(path), "application/octet-stream") : StandInServer.Reply.NotFound();
        });
    }
}
