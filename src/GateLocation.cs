using Agartha.Core;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace Agartha;

// Registers the Polar Gate location type: the gate visuals on the surface
// and an interior pocket root with its PocketBuilder high above it.
internal static class GateLocation
{
    public const string LocationName = "Agartha_PolarGate";

    private static bool _registered;

    public static void Register()
    {
        // The location is added only once ZoneManager has the vanilla locations.
        ZoneManager.OnVanillaLocationsAvailable += AddLocation;
    }

    private static void AddLocation()
    {
        // The event may fire more than once, for example per world load, but the location must be
        // added only once.
        if (_registered) return;
        _registered = true;

        GameObject container = ZoneManager.Instance.CreateLocationContainer(LocationName);

        GameObject gateRoot = new("Gate");
        gateRoot.transform.SetParent(container.transform, false);
        GateVisuals.Build(gateRoot.transform);

        // Pocket root with the builder that fills it.
        GameObject interior = new("Interior");
        interior.transform.SetParent(container.transform, false);
        // Must match InteriorOrigin's offset, or arrivals miss the built pocket.
        interior.transform.localPosition = new Vector3(0f, AgarthaLayout.InteriorHeight, 0f);
        interior.AddComponent<PocketBuilder>();

        // One gate per world, in the Deep North.
        var locConfig = new LocationConfig
        {
            Biome = Heightmap.Biome.DeepNorth,
            Quantity = 1,
            Priotized = true,
            Unique = true,
            ExteriorRadius = 15f,
            ClearArea = true,
            RandomRotation = false,
            MinAltitude = 2f,
            MaxTerrainDelta = 10f,
            IconPlaced = false,     // Never on the map.
            IconAlways = false,
        };
        ZoneManager.Instance.AddCustomLocation(new CustomLocation(container, false, locConfig));

        Location loc = container.GetComponent<Location>();
        // Clearing the no-build flag lets players build at the gate.
        if (loc != null) loc.m_noBuild = false;
        else Plugin.WarnOnce("noloc", "Polar Gate container has no Location component; cannot clear its no-build flag.");

        Plugin.Log.LogInfo($"Registered location '{LocationName}'.");
    }

    // Nearest Polar Gate. A multiplayer client uses the position the server sent.
    // This returns the world entrance, not whether the player is inside the pocket.
    public static bool TryFindGate(Vector3 near, out Vector3 gatePos)
    {
        // Only the server knows the gate; clients receive its solved position.
        if (ZNet.instance != null && !ZNet.instance.IsServer()) return GateNet.TryGet(out gatePos);
        return TryFindGateLocal(near, out gatePos);
    }

    // Server-side lookup or a single-player/offline copy.
    public static bool TryFindGateLocal(Vector3 near, out Vector3 gatePos)
    {
        gatePos = Vector3.zero;
        if (ZoneSystem.instance == null) return false;
        // False if the world was generated without this location.
        if (!ZoneSystem.instance.FindClosestLocation(LocationName, near, out var loc)) return false;
        gatePos = loc.m_position;
        return true;
    }

    // Interior pocket root for a gate's surface position.
    public static Vector3 InteriorOrigin(Vector3 gatePos)
        => gatePos + new Vector3(0f, AgarthaLayout.InteriorHeight, 0f);
}
