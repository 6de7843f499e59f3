using HarmonyLib;

namespace Agartha.Patches
{
    /// Static physics objects placed high up (in the interior) check for solids.
    [HarmonyPatch(typeof(StaticPhysics), "Awake")]
    internal static class StaticPhysicsPatch
    {
        private static void Postfix(StaticPhysics __instance)
        {
            // Only objects above 3000 are changed, which leaves everything on the normal world
            // surface as it was.
            if (__instance.transform.position.y > 3000f)
                __instance.m_checkSolids = true;
        }
    }
}
