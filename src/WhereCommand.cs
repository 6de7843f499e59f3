using UnityEngine;

namespace Agartha;

// Cheat. Where is the Polar Gate, and how far away are we?
// Doesn't change anything, just prints.
internal class WhereCommand : CheatCommand
{
    public override string Name => "agartha_where";
    public override string Help => "agartha_where - where is the Polar Gate in this world";

    protected override void RunCheat(string[] args)
    {
        Player player = Player.m_localPlayer;
        // With no local player the search and the distance are measured from the world origin.
        Vector3 origin = player != null ? player.transform.position : Vector3.zero;

        // On a client this is the server-sent position, so the distance is from the player to that
        // single gate.
        if (GateLocation.TryFindGate(origin, out Vector3 gatePos))
        {
            Print($"agartha_where: Polar Gate at {gatePos:F0} ({Vector3.Distance(origin, gatePos):F0} m away)");
        }
        else
        {
            Print("agartha_where: this world has no Polar Gate (created before Agartha was installed?)");
        }
    }
}
