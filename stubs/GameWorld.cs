// Stand-in for the game's world classes (global namespace): the zone system that places and loads
// locations, environments, the world generator's seed, heightmaps and biomes, and clutter. The world is
// flat at SurfaceHeight; locations are placed in the far north from the seed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;

    /// <summary>The height of the flat world's surface.</summary>
    public const float SurfaceHeight = 30f;
    private const float LoadDistance = 128f;

    public List<ZoneVegetation> m_vegetation = new List<ZoneVegetation>();
    internal readonly List<(string name, GameObject prefab)> m_locations = new List<(string, GameObject)>();
    private readonly List<Placed> _placed = new List<Placed>();

    private class Placed
    {
        public string Name;
        public GameObject Prefab, Proxy;
        public Vector3 Position;
        public ZDO Zdo;
    }

    public class ZoneVegetation
    {
        public string m_name = "";
        public GameObject m_prefab;
        public bool m_enable = true;
        public Heightmap.Biome m_biome;
        public float m_min, m_max = 1f;
        public int m_groupSizeMin = 1, m_groupSizeMax = 1;
        public float m_groupRadius;
        public float m_minAltitude = -1000f, m_maxAltitude = 1000f;
        public bool m_snapToWater;
        public float m_groundOffset, m_randTilt;
        public float m_scaleMin = 1f, m_scaleMax = 1f;
    }

    public struct LocationInstance
    {
        public Vector3 m_position;
    }

    /// <summary>Stand-in only: places each location not placed yet at one spot in the far north, from the seed.</summary>
    public void PlaceLocations()
    {
        foreach (var (name, prefab) in m_locations.Where(l => _placed.All(p => p.Name != l.name)))
        {
            var rng = new System.Random(WorldGenerator.instance.GetSeed() + _placed.Count);
            var position = new Vector3(rng.Next(-2000, 2000), SurfaceHeight, rng.Next(8000, 9500));
            _placed.Add(new Placed { Name = name, Prefab = prefab, Position = position });
            System.Console.WriteLine($"ZoneSystem: placed {name} at {position:F1}");
        }
    }

    public bool FindClosestLocation(string name, Vector3 point, out LocationInstance closest)
    {
        Placed best = _placed.Where(p => p.Name == name).OrderBy(p => Vector3.Distance(p.Position, point)).FirstOrDefault();
        closest = new LocationInstance { m_position = best?.Position ?? Vector3.zero };
        return best != null;
    }

    /// <summary>The first collider straight down from 1000 m above the surface, else the surface.</summary>
    public float GetSolidHeight(Vector3 p)
    {
        int mask = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain");
        return Physics.Raycast(new Vector3(p.x, SurfaceHeight + 1000f, p.z), Vector3.down, out RaycastHit hit, 2000f, mask, QueryTriggerInteraction.Ignore)
            ? hit.point.y : SurfaceHeight;
    }

    /// <summary>The host's new world has no global key set.</summary>
    public bool GetGlobalKey(GlobalKeys key) => false;

    /// <summary>
    /// At the end of each frame a placed location loads while the player is within LoadDistance of it
    /// horizontally and unloads beyond: a proxy with the location's lasting ZDO, the prefab under it.
    /// </summary>
    private void LateUpdate()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return;
        foreach (Placed p in _placed)
        {
            Vector3 d = player.transform.position - p.Position;
            bool near = new Vector2(d.x, d.z).magnitude <= LoadDistance;
            if (near && p.Proxy == null)
            {
                p.Proxy = new GameObject(p.Name);
                p.Proxy.transform.position = p.Position;
                ZNetView view = p.Proxy.AddComponent<ZNetView>();
                if (p.Zdo == null) p.Zdo = view.GetZDO();
                else view.SetZDO(p.Zdo);
                Instantiate(p.Prefab, p.Proxy.transform, false);
            }
            else if (!near && p.Proxy != null)
            {
                Destroy(p.Proxy);
                p.Proxy = null;
            }
        }
    }
}

public class EnvSetup
{
    public string m_name = "";
    public bool m_default;
    public bool m_isWet, m_isFreezing, m_isFreezingAtNight, m_isCold, m_isColdAtNight, m_alwaysDark;
    public GameObject[] m_psystems = new GameObject[0];
    public float m_windMin, m_windMax = 1f;
    public Color m_ambColorDay, m_ambColorNight;
    public Color m_fogColorDay, m_fogColorMorning, m_fogColorEvening, m_fogColorNight;
    public Color m_fogColorSunDay, m_fogColorSunMorning, m_fogColorSunEvening, m_fogColorSunNight;
    public float m_fogDensityDay, m_fogDensityMorning, m_fogDensityEvening, m_fogDensityNight;
    public Color m_sunColorDay, m_sunColorMorning, m_sunColorEvening, m_sunColorNight;
    public float m_lightIntensityDay = 1f, m_lightIntensityNight;
    public float m_aoIntensityDay, m_aoIntensityMorning, m_aoIntensityEvening, m_aoIntensityNight;

    public EnvSetup Clone() => (EnvSetup)MemberwiseClone();
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;

    public List<EnvSetup> m_environments = new List<EnvSetup>();
    private string _forced = "";

    public void AppendEnvironment(EnvSetup env) => m_environments.Add(env);

    /// <summary>"" clears the forced environment.</summary>
    public void SetForceEnvironment(string env) => _forced = env ?? "";

    /// <summary>The forced environment, else the default one.</summary>
    public EnvSetup GetCurrentEnvironment()
        => m_environments.FirstOrDefault(e => _forced != "" && e.m_name == _forced) ?? m_environments.FirstOrDefault(e => e.m_default);
}

public class WorldGenerator
{
    public static WorldGenerator instance;

    private readonly int _seed;

    public WorldGenerator(int seed) { _seed = seed; }

    public int GetSeed() => _seed;
}

public class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome { None = 0, Meadows = 1, BlackForest = 8, Plains = 16, DeepNorth = 64 }

    public bool IsDistantLod { get; set; }

    /// <summary>The stand-in's vertex colour for a biome: its flag bits in red and green.</summary>
    public static Color32 GetBiomeColor(Biome biome) => new Color32((byte)((int)biome & 0xFF), (byte)((int)biome >> 8), 0, 255);
}

public class ClutterSystem : MonoBehaviour
{
    public static ClutterSystem instance;

    public List<Clutter> m_clutter = new List<Clutter>();
    public float m_amountScale = 1f;
    public float m_grassPatchSize = 10f;
    public float m_distance = 40f;

    public class Clutter
    {
        public string m_name = "";
        public bool m_enabled = true;
        public Heightmap.Biome m_biome;
        public bool m_instanced;
        public GameObject m_prefab;
        public int m_amount = 10;
        public float m_scaleMin = 1f, m_scaleMax = 1f;
    }
}

/// <summary>Keeps the instances it is given; the stand-in draws nothing.</summary>
public class InstanceRenderer : MonoBehaviour
{
    public float m_lodMaxDistance = 50f;
    private List<(Vector3 position, Quaternion rotation, float scale)> m_instances = new List<(Vector3, Quaternion, float)>();

    public int InstanceCount => m_instances.Count;

    public void AddInstance(Vector3 pos, Quaternion rot, float scale) => m_instances.Add((pos, rot, scale));
}
