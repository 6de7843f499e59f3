// The host's part: builds the small vanilla world, loads the plugin the way BepInEx does, raises
// Jotunn's OnVanillaLocationsAvailable, lets the world place the location, then takes typed lines from
// standard input until its end. Arguments: an optional seed and --client.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using Jotunn.Managers;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        int seed = args.Select(a => int.TryParse(a, out int s) ? s : (int?)null).FirstOrDefault(s => s != null) ?? 42;
        Host.Start(seed, args.Contains("--client"));
        string line;
        while ((line = System.Console.ReadLine()) != null) Host.Run(line);
    }
}

public static class Host
{
    private static GameObject _manager;

    /// <summary>Loads the plugins once per process, then builds the world for the seed and places its locations.</summary>
    public static void Start(int seed, bool client)
    {
        if (_manager == null)
        {
            _manager = new GameObject("BepInEx_Manager");
            Object.DontDestroyOnLoad(_manager);
            foreach (Type type in Assembly.Load("Agartha").GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
                _manager.AddComponent(type);
        }
        VanillaWorld.Build(seed, client);
        ZoneManager.VanillaLocationsAvailable();
        ZoneSystem.instance.PlaceLocations();
    }

    /// <summary>One typed line, then one second of frames (a wait adds its own seconds).</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Player player = Player.m_localPlayer;
        float seconds = 1f;
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "pos":
                global::Console.instance.Print(player.transform.position.ToString("F1"));
                break;
            case "goto":
                float[] v = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                player.transform.position = new Vector3(v[0], v[1], v[2]);
                break;
            case "use":
                Use(player);
                break;
            case "wait":
                seconds += float.Parse(words[1], CultureInfo.InvariantCulture);
                break;
            default:
                global::Console.instance.TryRunCommand(line);
                break;
        }
        for (int frame = 0; frame < Math.Round(seconds * 10f); frame++) Engine.Step(0.1f);
    }

    /// <summary>Use on the nearest Interactable within 10 m: its hover text, then Interact.</summary>
    private static void Use(Player player)
    {
        Interactable target = Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None).OfType<Interactable>()
            .Select(i => (i, d: Vector3.Distance(((Component)i).transform.position, player.transform.position)))
            .Where(x => x.d <= 10f).OrderBy(x => x.d).Select(x => x.i).FirstOrDefault();
        if (target == null)
        {
            global::Console.instance.Print("Nothing to use here.");
            return;
        }
        if (target is Hoverable hoverable) global::Console.instance.Print(hoverable.GetHoverText());
        target.Interact(player, false, false);
    }
}
