// The start: does the engine's part for the boot scene and plays it headless.
// Usage: dotnet run --project stubs/Player [-- --seconds N] [--platform Android|IPhonePlayer|...] [--server http://127.0.0.1:PORT]
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 5;
        string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:5080";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--seconds": seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                case "--platform": Headless.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]); break;
                case "--server": server = args[i + 1]; break;
            }
        }
        // The game's server addresses stay their defaults in the code; here they point at this machine.
        LihServerCommunication.lihServerMain = server + "/lih";
        BelladexServerCommunication.belladexServerMain = server + "/belladex";
        SoundCloudCommunication.serverOverride = server;

        LoadingScene.Register();
        Headless.LoadScene(LoadingScene.Name);
        Headless.Run(seconds);
        Debug.Log("Active scene after " + seconds + " s: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        PlayerPrefs.Save();
        return Headless.Exceptions.Count == 0 ? 0 : 1;
    }
}
