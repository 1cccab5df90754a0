// Stand-in for the game's level server: the level files (.seq, .seb) uploaded by SeqUpload are kept in the folder's
// leveldata.
using System.IO;

public static class LevelServer
{
    public static void Register(StandInServer server)
    {
        // Each file comes as the multipart field "file" to <base>/uploads/upload.php; the base ends in /leveldata/.
        server.Route("POST", "/leveldata/", r =>
        {
            if (!r.Files.TryGetValue("file", out var file)) return StandInServer.Reply.Text("no file", 400);
            string folder = Path.Combine(server.Folder, "leveldata");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(file.fileName)), file.data);
            return StandInServer.Reply.Text("OK");
        });
    }
}
