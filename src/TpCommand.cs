using UnityEngine;

namespace Agartha;

// Cheat. Teleport to the Polar Gate (where Doorway.Interact puts you when
// you ascend) or straight into Agartha (where Arrival.InsideTarget puts you
// on descend). Uses Character.TeleportTo, the normal safe teleport.
internal class TpCommand : CheatCommand
{
    public override string Name => "agartha_tp";
    public override string Help => "agartha_tp gate|inside - teleport to the Polar Gate or into Agartha";

    protected override void RunCheat(string[] args)
    {
        Player player = Player.m_localPlayer;
        // Any missing player, wrong argument count or unknown mode prints the usage line and does
        // nothing.
        if (player == null || args.Length != 1 || (args[0] != "gate" && args[0] != "inside"))
        {
            Print(Help);
            return;
        }

        // The gate is looked up from the player's own position, so the nearest gate is the one
        // used.
        if (!GateLocation.TryFindGate(player.transform.position, out Vector3 gatePos))
        {
            Print("agartha_tp: no Polar Gate in this world");
            return;
        }

        // "gate" = the same spot a Doorway ascend lands you;
        // "inside" = straight into Agartha at arrival height.
        Vector3 target = args[0] == "gate" ? GateExit.Target(gatePos) : Arrival.InsideTarget(gatePos);
        // The rotation is kept, so the player faces the same way after arriving.
        player.TeleportTo(target, player.transform.rotation, true);
        Print("agartha_tp: teleporting to " + args[0]);
    }
}
