using Agartha.Core;
using System.Linq;
using UnityEngine;

namespace Agartha;

// Meadows grass for the pocket, built from the game's own instanced
// clutter prefabs (ClutterSystem.m_clutter): each square patch gets its own
// InstanceRenderer, filled with randomly placed, scaled and rotated
// instances on the pocket terrain.
internal static class GrassBuilder
{
    public static void Build(Transform interior, PocketTerrain terrain, int seed)
    {
        ClutterSystem cs = ClutterSystem.instance;
        if (cs == null) { Plugin.WarnOnce("clutter", "ClutterSystem missing; Agartha has no grass."); return; }

        // Meadows grass is Biome.Meadows (1).
        var types = cs.m_clutter
            .Where(c => c != null && c.m_enabled && c.m_instanced && c.m_prefab != null
                && (c.m_biome & Heightmap.Biome.Meadows) != 0
                && c.m_prefab.GetComponent<InstanceRenderer>() != null)
            .ToList();
        if (types.Count == 0) { Plugin.WarnOnce("grass", "No instanced Meadows clutter found; Agartha has no grass."); return; }

        // Seeded from the world seed, so every client places the same grass.
        var rng = new System.Random(seed ^ 0x6A55);
        const float patch = AgarthaLayout.GrassPatch;
        // Radius of the grassed disc.
        const float halfExtent = 123f;

        int patches = 0;
        // Patches step 16 m from -123; any patch whose centre is outside the 123 m disc is
        // skipped.
        for (float x0 = -halfExtent; x0 <= halfExtent; x0 += patch)
            for (float z0 = -halfExtent; z0 <= halfExtent; z0 += patch)
            {
                float cx = x0 + patch / 2f, cz = z0 + patch / 2f;
                if (cx * cx + cz * cz > halfExtent * halfExtent) continue; // Circular grass boundary.
                float dx = cx - AgarthaLayout.ShamballaX, dz = cz - AgarthaLayout.ShamballaZ;
                // Patches whose centre lies in the plaza's inner part (within 60% of its squared
                // radius, about 21.7 m) get AmountPerPatch's softened plaza amount.
                bool inPlaza = dx * dx + dz * dz < AgarthaLayout.ShamballaRadius * AgarthaLayout.ShamballaRadius * 0.6f;
                foreach (var type in types)
                {
                    int count = GrassMath.AmountPerPatch(type.m_amount, cs.m_amountScale, cs.m_grassPatchSize, patch, AgarthaLayout.GrassDensity, inPlaza);
                    if (count <= 0) continue;
                    InstanceRenderer patchIr = null;
                    int placed = 0;
                    for (int i = 0; i < count; i++)
                    {
                        float lx = x0 + (float)rng.NextDouble() * patch;
                        float lz = z0 + (float)rng.NextDouble() * patch;
                        // Patch members outside the disc are skipped.
                        if (lx * lx + lz * lz > halfExtent * halfExtent) continue;
                        // A new renderer is started every 1000 instances, so one patch can have
                        // several renderers.
                        if (patchIr == null || placed >= AgarthaLayout.MaxGrassPerRenderer)
                        {
                            placed = 0;
                            // The renderer sits at the patch center.
                            GameObject go = UnityEngine.Object.Instantiate(type.m_prefab,
                                interior.TransformPoint(new Vector3(cx, terrain.Height(cx, cz), cz)),
                                Quaternion.identity, interior);
                            patchIr = go.GetComponent<InstanceRenderer>();
                            // Cap the draw distance to the clutter system's.
                            patchIr.m_lodMaxDistance = Mathf.Min(patchIr.m_lodMaxDistance,
                                cs.m_distance - patch / 2f);
                            patches++;
                        }
                        Vector3 world = interior.TransformPoint(new Vector3(lx, terrain.Height(lx, lz), lz));
                        float scale = type.m_scaleMin + (float)rng.NextDouble() * (type.m_scaleMax - type.m_scaleMin);
                        patchIr.AddInstance(world, Quaternion.Euler(0f, (float)rng.NextDouble() * 360f, 0f), scale);
                        placed++;
                    }
                }
            }
        Plugin.Log.LogInfo($"Agartha grass: {patches} patches from {types.Count} clutter types.");
    }
}
