// Stand-in for the game's own classes that the mod calls (global namespace, as the game has them):
// the player, hover and use, the console, runestones, locations, static physics and the vegetation
// markers. Written from the mod's calls; the console runs Jotunn's registered commands.
using System.Collections.Generic;
using System.Linq;
using Jotunn.Managers;
using UnityEngine;

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData { }
}

public class Character : MonoBehaviour
{
    /// <summary>Interiors stand high above the world, as the mod's pocket does.</summary>
    public static bool InInterior(Transform transform) => transform.position.y > 3000f;
}

public class Humanoid : Character { }

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public bool TeleportTo(Vector3 pos, Quaternion rot, bool distantTeleport)
    {
        transform.position = pos;
        transform.rotation = rot;
        return true;
    }
}

public class Localization
{
    public static Localization instance { get; } = new Localization();

    /// <summary>The text as it is: the stand-in has no translations.</summary>
    public string Localize(string text) => text;
}

/// <summary>The in-game console: prints to standard output and runs the commands registered with Jotunn.</summary>
public class Console
{
    public static Console instance;

    private bool _cheats;

    public void Print(string text) => System.Console.WriteLine(text);

    /// <summary>A typed line: devcommands turns cheats on or off; a cheat command waits for it.</summary>
    public void TryRunCommand(string line)
    {
        string[] words = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "devcommands")
        {
            _cheats = !_cheats;
            Print("Dev commands: " + _cheats);
            return;
        }
        Jotunn.Entities.ConsoleCommand command = CommandManager.Instance.Commands.FirstOrDefault(c => c.Name == words[0]);
        if (command == null) Print($"Unknown command '{words[0]}'");
        else if (command.IsCheat && !_cheats) Print($"'{words[0]}' is a cheat: type devcommands first");
        else command.Run(words.Skip(1).ToArray());
    }
}

public class Location : MonoBehaviour
{
    public bool m_noBuild = true;
}

public class RuneStone : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "Runestone";
    public string m_topic = "";
    public string m_label = "";
    public string m_text = "";
    public List<RandomRuneText> m_randomTexts;

    public class RandomRuneText { }

    public string GetHoverText() => Localization.instance.Localize(m_name + "\n[<color=yellow><b>$KEY_Use</b></color>] Read");
    public string GetHoverName() => m_name;

    /// <summary>Reading prints the label and the text.</summary>
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold) return false;
        Console.instance.Print(m_label);
        Console.instance.Print(m_text);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

public class StaticPhysics : MonoBehaviour
{
    public bool m_checkSolids;

    private void Awake() { }
}

public enum GlobalKeys { DungeonBuild }

public class SpawnArea : MonoBehaviour { }
public class CreatureSpawner : MonoBehaviour { }
public class Container : MonoBehaviour { }
public class OfferingBowl : MonoBehaviour { }
public class TreeBase : MonoBehaviour { }
public class Pickable : MonoBehaviour { }
public class PickableItem : MonoBehaviour { }
public class MineRock : MonoBehaviour { }
public class MineRock5 : MonoBehaviour { }
public class Destructible : MonoBehaviour { }
