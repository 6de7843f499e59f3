using Agartha.Core;
using System.Linq;
using UnityEngine;

namespace Agartha;

// Trees, bushes, berries, mushrooms and stones for the pocket, picked from
// the game's Meadows and Black Forest vegetation list.
//
// Spawned once by the owner of the pocket's ZNetView; a ZDO flag records
// that it was done so saved objects are never spawned again.
//
// Only vegetation safe in any world: no SpawnArea, no CreatureSpawner,
// no Container, no OfferingBowl, and not snapped to water.
internal class LifeSpawner : MonoBehaviour
{
    /// <summary>
    /// Renaming this key makes every pocket spawn its vegetation again.
    /// </summary>
    public const string FlagKey = "agartha_life_v1";
    private const float Altitude = 5f; // altitude the vegetation's allowed range must cover

    private float _nextTry;
    private bool _done;

    private void Update()
    {
        // Retries every 2 s until the pocket's ZNetView is ready.
        if (_done || Time.time < _nextTry) return;
        _nextTry = Time.time + 2f;

        ZNetView znv = GetComponentInParent<ZNetView>();
        if (znv == null || !znv.IsValid() || ZoneSystem.instance == null) return;
        ZDO zdo = znv.GetZDO();
        // The flag is on the shared ZDO, so any client sees that the spawn was done.
        if (zdo.GetBool(FlagKey, false)) { _done = true; return; } // already spawned in a previous session
        if (!znv.IsOwner()) return;                                 // owner only (see class summary)

        PocketTerrain t = Arrival.Terrain;
        if (t == null) return;

        // The flag is set before spawning, so a failure partway through never leads to a second
        // spawn.
        zdo.Set(FlagKey, true);
        _done = true;
        int count = Spawn(t);
        Plugin.Log.LogInfo($"Agartha life: spawned {count} vegetation objects.");
    }

    // Positions are in the pocket's local space.
    private int Spawn(PocketTerrain t)
    {
        // The seed fixes the scatter order, but the spawned objects persist as ordinary network
        // objects.
        System.Random rng = new(WorldGenerator.instance.GetSeed() ^ 0x4C1FE);
        // Clearings are kept free around (0, 45) with radius 32 and around (0, -23) with radius
        // 16; the arrival point at z -20 lies in the second.
        var clearings = new[] { new Disc(AgarthaLayout.ShamballaX, AgarthaLayout.ShamballaZ, 32f), new Disc(AgarthaLayout.ArrivalX, AgarthaLayout.ArrivalPadZ, 16f) };
        const float halfExtent = 119f;

        var picks = ZoneSystem.instance.m_vegetation
            .Where(v => v != null && v.m_enable && v.m_prefab != null
                    && v.m_prefab.GetComponent<ZNetView>() != null)
            .Where(v => IsPeacefulNature(v.m_prefab))
            .Where(v => (v.m_biome & (Heightmap.Biome.Meadows | Heightmap.Biome.BlackForest)) != 0)
            .Where(v => !v.m_snapToWater && v.m_minAltitude <= Altitude && v.m_maxAltitude >= Altitude)
            .ToList();
        int[] plannedPoints = new int[picks.Count], plannedInstances = new int[picks.Count];
        for (int i = 0; i < picks.Count; i++)
        {
            var v = picks[i];
            float amountPerZone = v.m_min + (float)rng.NextDouble() * (v.m_max - v.m_min);
            // Group points first, then the instance count they expand to.
            plannedPoints[i] = Mathf.RoundToInt(amountPerZone * AgarthaLayout.VegetationZones / 4f);
            float averageGroup = (Mathf.Max(1, v.m_groupSizeMin) + Mathf.Max(1, v.m_groupSizeMax)) / 2f;
            plannedInstances[i] = Mathf.RoundToInt(plannedPoints[i] * averageGroup);
        }
        // Planned instances are shared out from a total of 600.
        int[] budget = VegetationBudget.Share(plannedInstances, AgarthaLayout.VegetationCap);
        int placed = 0;
        for (int k = 0; k < picks.Count; k++)
        {
            ZoneSystem.ZoneVegetation vz = picks[k];
            int emitted = 0;
            // One clustered draw per group point; collisions stay stochastic.
            foreach (var (x, z) in Scatter.Points(rng.Next(), plannedPoints[k], halfExtent, clearings))
            {
                // budget[k] caps each prefab, even if its groups would produce more.
                if (emitted >= budget[k]) break;
                int gmin = Mathf.Max(1, vz.m_groupSizeMin), gmax = Mathf.Max(gmin, vz.m_groupSizeMax);
                // Next's upper bound is exclusive, so +1 includes gmax.
                int n = rng.Next(gmin, gmax + 1);
                for (int j = 0; j < n && emitted < budget[k]; j++)
                {
                    float x0 = x + ((float)rng.NextDouble() * 2f - 1f) * vz.m_groupRadius;
                    float z0 = z + ((float)rng.NextDouble() * 2f - 1f) * vz.m_groupRadius;
                    // Group members can fall outside the disc or into a clearing and are dropped
                    // without replacement.
                    if (x0 * x0 + z0 * z0 > halfExtent * halfExtent) continue;
                    if (clearings.Any(d => (x0 - d.X) * (x0 - d.X) + (z0 - d.Z) * (z0 - d.Z) < d.R * d.R)) continue; // clearing

                    Vector3 pos = transform.TransformPoint(new Vector3(x0, t.Height(x0, z0) + vz.m_groundOffset, z0));
                    Quaternion rot = Quaternion.Euler((float)(rng.NextDouble() * 2 - 1) * vz.m_randTilt, (float)rng.NextDouble() * 360f,
                        (float)(rng.NextDouble() * 2 - 1) * vz.m_randTilt);
                    // Spawned without a parent, at a world position, as a standalone networked
                    // object.
                    GameObject go = UnityEngine.Object.Instantiate(vz.m_prefab, pos, rot);
                    float scale = vz.m_scaleMin + (float)rng.NextDouble() * (vz.m_scaleMax - vz.m_scaleMin);
                    ZNetView nv = go.GetComponent<ZNetView>();   // runs Awake as a normal new prefab instance
                    if (nv != null && !Mathf.Approximately(scale, 1f)) nv.SetLocalScale(Vector3.one * scale);
                    placed++;
                    emitted++;
                }
            }
        }
        return placed;
    }

    // Spawner/loot/offering pieces are vegetation prefabs too, but a wolf
    // den, rat nest or troll cache in Agartha is exactly the kind of side
    // effect the pocket should avoid.
    private static bool IsPeacefulNature(GameObject prefab)
    {
        // Any spawner, container or offering part, even on a child, rules the prefab out.
        if (prefab.GetComponentInChildren<SpawnArea>(true) != null
            || prefab.GetComponentInChildren<CreatureSpawner>(true) != null
            || prefab.GetComponentInChildren<Container>(true) != null
            || prefab.GetComponentInChildren<OfferingBowl>(true) != null)
            return false;
        return prefab.GetComponent<TreeBase>() != null
            || prefab.GetComponent<Pickable>() != null
            || prefab.GetComponent<PickableItem>() != null
            || prefab.GetComponent<MineRock>() != null
            || prefab.GetComponent<MineRock5>() != null
            || prefab.GetComponent<Destructible>() != null;
    }
}
