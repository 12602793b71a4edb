// The start: does the Unity player's part. It sets up the engine stand-in (data folder with the
// PlayerPrefs file, invariant culture), registers the scene and prefab builders, loads build scene 0
// (the login scene) and then runs the player's commands (Commands.cs) from stdin or a file.
//
//   dotnet run --project host -- [--data DIR] [--script FILE] [--server-map FROM=TO,...] [--facebook-user ID]
//     --data DIR     persistentDataPath and PlayerPrefs.json (default: ./save, or $GAME_DATA)
//     --script FILE  read the commands from FILE instead of stdin
//     --server-map   WWW sends what the code addresses to host[:port] FROM to host:port TO
//     --facebook-user ID   the Facebook stand-in signs in as the user ID
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? "save";
        string script = null;
        string serverMap = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
            else if (args[i] == "--server-map" && i + 1 < args.Length) serverMap = args[++i];
            else if (args[i] == "--facebook-user" && i + 1 < args.Length) FB.signInUser = args[++i];
            else
            {
                Console.Error.WriteLine("usage: Host [--data DIR] [--script FILE] [--server-map FROM=TO,...] [--facebook-user ID]");
                return 2;
            }
        }

        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

        Start(Path.GetFullPath(data), serverMap);

        TextReader input = script != null ? new StreamReader(script) : Console.In;
        Commands.Run(input, Console.Out);
        return 0;
    }

    /// <summary>
    /// A fresh engine on the data folder, the printing hooks, the builders, then level 0.
    /// </summary>
    public static void Start(string dataFolder, string serverMap = null)
    {
        EngineHost.Reset(persistentDataPath: dataFolder);
        foreach (string pair in (serverMap ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            EngineHost.MapServer(pair.Split('=')[0], pair.Split('=')[1]);
        }
        EngineHost.SceneLoaded = name => Console.Out.WriteLine("[Scene] " + name + " (level " + Application.loadedLevel + ")");
        PlayMakerFSM.EventSent = (fsm, name) => Console.Out.WriteLine("[Event] " + fsm.gameObject.name + " " + fsm.FsmName + ": " + name);

        Scenes.Register();
        Prefabs.Register();

        // Runs the scene's first frame: its Starts run before the first command.
        EngineHost.LoadLevel(0);
    }
}
