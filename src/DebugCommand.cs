/*
 * Builds one report in a StringBuilder: a player line, a gate-and-seed line, an environment line,
 * then two lines for each PocketBuilder in the loaded scene. The file is overwritten on every run.
 * Only the player line and the file path reach the console.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Agartha;

// Cheat. Dumps live world-state: where the player and the gate are, what
// the interior object tree looks like, which environment is active.
// Writes to BepInEx/agartha_debug.txt and prints the first line to the console.
internal class DebugCommand : CheatCommand
{
    public override string Name => "agartha_debug";
    public override string Help => "agartha_debug - write Agartha state to BepInEx/agartha_debug.txt";

    protected override void RunCheat(string[] args)
    {
        Player p = Player.m_localPlayer;
        var sb = new StringBuilder();

        // With no local player the position falls back to the world origin, so the gate lookup and
        // the inside check still run against (0,0,0).
        Vector3 pos = p != null ? p.transform.position : Vector3.zero;
        bool found = GateLocation.TryFindGate(pos, out Vector3 gate);
        // InInterior is the game's own check.
        sb.AppendLine($"player {pos:F1} inside={LocalPocket.IsInside(pos)} InInterior={p != null && Character.InInterior(p.transform)}");
        // With no WorldGenerator the null-conditional chain yields null and "?" is printed instead
        // of a seed.
        sb.AppendLine($"gate {(found ? gate.ToString("F1") : "NONE")} seed {WorldGenerator.instance?.GetSeed().ToString() ?? "?"}");
        sb.AppendLine($"env '{EnvMan.instance?.GetCurrentEnvironment()?.m_name}' DungeonBuild={ZoneSystem.instance?.GetGlobalKey(GlobalKeys.DungeonBuild)}");
        // FindObjectsSortMode.None gives no fixed order, so several interiors may be listed in any
        // order.
        foreach (var pb in UnityEngine.Object.FindObjectsByType<PocketBuilder>(FindObjectsSortMode.None))
        {
            // Inactive children are included, so a disabled Ground still reports ground=True.
            MeshRenderer g = pb.GetComponentsInChildren<MeshRenderer>(true).FirstOrDefault(r => r.name == "Ground");
            sb.AppendLine($"interior {pb.transform.position:F1} ground={g != null} material='{g?.sharedMaterial?.name}'");
            ZNetView zn = pb.GetComponentInParent<ZNetView>();
            // Prints "?" when no valid ZNetView sits above the builder; otherwise shows whether
            // LifeSpawner has recorded its spawn.
            sb.AppendLine("  life flag=" + (zn != null && zn.IsValid() ? zn.GetZDO().GetBool(LifeSpawner.FlagKey, false).ToString() : "?")
                + $" shamballa={pb.transform.Find("Shamballa") != null} grassRenderers={pb.GetComponentsInChildren<InstanceRenderer>(true).Length}");
        }

        string path = Path.Combine(BepInEx.Paths.BepInExRootPath, "agartha_debug.txt");
        File.WriteAllText(path, sb.ToString());
        // Only the first report line, the player summary, is echoed; the rest stays in the file.
        Print(sb.ToString().Split('\n')[0]);
        Print("agartha_debug: written to " + path);
    }
}
