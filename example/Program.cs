// The host's part: starts the game the way Unity's player would, at its first scene, and runs
// frames until the game quits or the time limit (simulated seconds, first argument) passes.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        float limit = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 60f;
        string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "game-data");
        // OnBoardingForm starts CHROME.EXE: its stand-in is in stubs/, found on PATH.
        string root = AppContext.BaseDirectory;
        while (root != null && !File.Exists(Path.Combine(root, "stubs", "CHROME.EXE"))) root = Path.GetDirectoryName(root);
        if (root != null) Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        StandIns.GameServer server = StandIns.GameServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
        // "saved-login": a trial user signed up in an earlier session on this data folder.
        if (Array.IndexOf(args, "saved-login") >= 0) Scenes.SignUpEarlier(dataPath);
        Scenes.Start(dataPath);
        Loop.RunUntil(() => Application.quitRequested, limit);
        Console.WriteLine("[host] stopped at " + Time.time.ToString("F1") + " s, scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        server.Stop();
        return 0;
    }
}
