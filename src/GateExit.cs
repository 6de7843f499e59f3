using UnityEngine;

namespace Agartha;

// Ascend from the pocket back to the Polar Gate side. Doorway's ascend
// branch and TpCommand's agartha_tp gate both use this spot, so
// stepping into the gate and dev-teleporting land in the same place.
internal static class GateExit
{
    public static Vector3 Target(Vector3 gatePos)
    {
        // The landing spot is 4 m along +Z from the gate origin.
        Vector3 p = gatePos + new Vector3(0f, 0f, 4f);
        float solid = ZoneSystem.instance != null ? ZoneSystem.instance.GetSolidHeight(p) : p.y;
        // Example: gate at y 30 with solid height 28 gives y 30.5; solid 33 gives 33.5.
        p.y = Mathf.Max(solid, gatePos.y) + 0.5f; // Always land ON the gate's ground, never embedded.
        return p;
    }
}
