using Agartha.Core;
using UnityEngine;

namespace Agartha;

// The seed-derived pocket terrain, shared by the arrival landing and
// LifeSpawner (which places vegetation on it). Seed is WorldGenerator's.
//
// Cached per seed because landing and spawning evaluate it far more often
// than the seed changes.
internal static class TerrainCache
{
    private static int _seed;
    private static PocketTerrain _terrain;

    public static PocketTerrain Get(int seed)
    {
        // A null terrain or a different seed rebuilds it; otherwise the same instance is reused.
        if (_terrain == null || _seed != seed)
        {
            _seed = seed;
            _terrain = new PocketTerrain(seed);
        }
        return _terrain;
    }
}

internal static class Arrival
{
    /// <summary>
    /// Null while no WorldGenerator exists, for example before a world is loaded.
    /// </summary>
    public static PocketTerrain Terrain
        => WorldGenerator.instance == null ? null : TerrainCache.Get(WorldGenerator.instance.GetSeed());

    public static Vector3 InsideTarget(Vector3 gatePos)
    {
        PocketTerrain t = Terrain;
        // The arrival point is 20 m south of the pocket centre, at local (0, h, -20).
        float h = t != null ? t.ArrivalHeight(AgarthaLayout.ArrivalX, AgarthaLayout.ArrivalZ) : 15f; // default when no generator is around
        return GateLocation.InteriorOrigin(gatePos) + new Vector3(AgarthaLayout.ArrivalX, h, AgarthaLayout.ArrivalZ);
    }
}
