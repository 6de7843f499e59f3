// Stand-in host data: the small vanilla world that the game would load, built in code with blank
// placeholders for art. Seeded from the command line; flat at ZoneSystem.SurfaceHeight; the player at
// the spawn with a camera following it; a multiplayer client's server is a peer in this process.
using UnityEngine;

public static class VanillaWorld
{
    public const long ServerUid = 1, ClientUid = 2;

    /// <summary>Unloads the last world and builds a new one for the seed.</summary>
    public static void Build(int seed, bool client)
    {
        Engine.UnloadScene();
        WorldGenerator.instance = new WorldGenerator(seed);
        Console.instance = new Console();
        var main = new GameObject("_GameMain");

        ZRoutedRpc.instance = new ZRoutedRpc();
        ZNet server = main.AddComponent<ZNet>();
        server.m_uid = ServerUid;
        server.m_isServer = true;
        ZRoutedRpc.instance.m_peers[ServerUid] = server;
        ZNet.instance = server;
        if (client)
        {
            ZNet local = new GameObject("_ClientNet").AddComponent<ZNet>();
            local.m_uid = ClientUid;
            local.m_serverPeer = new ZNetPeer { m_uid = ServerUid };
            ZRoutedRpc.instance.m_peers[ClientUid] = local;
            ZNet.instance = local;
        }

        ZNetScene.instance = main.AddComponent<ZNetScene>();
        var rockMaterial = new Material(new Shader("Custom/Rock"), "_MainTex", "_Color") { name = "rock_mat" };
        foreach (string name in new[] { "rock1", "rock3", "Rock_7" })
        {
            GameObject rock = Prefab(name, rockMaterial, typeof(ZNetView), typeof(Destructible));
            rock.AddComponent<Rigidbody>();
            rock.transform.localScale = new Vector3(2f, 3f, 2f);
            ZNetScene.instance.m_prefabs.Add(rock);
        }
        foreach (string name in new[] { "blackmarble_floor", "blackmarble_base_1", "blackmarble_column_1", "blackmarble_arch",
                     "stone_wall_4x2", "stone_wall_2x1", "stone_wall_1x1", "stone_arch", "stone_stair", "stone_pillar",
                     "piece_dvergr_lantern", "crystal_wall_1x1" })
            ZNetScene.instance.m_prefabs.Add(Prefab(name, null, typeof(ZNetView)));
        var mist = Engine.CreateAsset(new GameObject("vfx_swamp_mist"));
        var particles = new GameObject("particles");
        particles.transform.SetParent(mist.transform, false);
        particles.AddComponent<ParticleSystemRenderer>().sharedMaterial =
            new Material(new Shader("Particles/Standard Unlit"), "_MainTex", "_Color") { name = "swamp_mist_mat" };
        ZNetScene.instance.m_nonNetViewPrefabs.Add(mist);

        ZoneSystem.instance = main.AddComponent<ZoneSystem>();
        const Heightmap.Biome meadows = Heightmap.Biome.Meadows, forest = Heightmap.Biome.BlackForest;
        AddVegetation("Beech1", meadows, 20, 40, 1, 3, typeof(TreeBase), typeof(StaticPhysics));
        AddVegetation("FirTree", forest, 20, 40, 1, 3, typeof(TreeBase), typeof(StaticPhysics));
        AddVegetation("RaspberryBush", meadows | forest, 10, 20, 2, 4, typeof(Pickable));
        AddVegetation("Deposit_Copper", forest, 5, 10, 1, 1, typeof(MineRock));
        AddVegetation("Pickable_Mushroom", meadows, 10, 20, 1, 3, typeof(PickableItem));
        AddVegetation("Spawner_GreydwarfNest", forest, 5, 10, 1, 1, typeof(Destructible), typeof(SpawnArea));
        AddVegetation("Reeds_Water", meadows, 5, 10, 1, 1, typeof(Pickable)).m_snapToWater = true;
        AddVegetation("Cloudberry", Heightmap.Biome.Plains, 5, 10, 1, 1, typeof(Pickable));

        ClutterSystem.instance = main.AddComponent<ClutterSystem>();
        foreach (var (name, biome) in new[] { ("grass_meadows", meadows), ("heather", Heightmap.Biome.Plains) })
            ClutterSystem.instance.m_clutter.Add(new ClutterSystem.Clutter
            {
                m_name = name, m_biome = biome, m_instanced = true, m_amount = 20, m_scaleMin = 0.8f, m_scaleMax = 1.2f,
                m_prefab = Prefab(name, null, typeof(InstanceRenderer)),
            });

        EnvMan.instance = main.AddComponent<EnvMan>();
        EnvMan.instance.m_environments.Add(new EnvSetup { m_name = "Clear", m_default = true, m_windMax = 0.4f, m_psystems = new[] { mist },
            m_ambColorDay = new Color(0.6f, 0.6f, 0.6f), m_ambColorNight = new Color(0.1f, 0.1f, 0.2f), m_lightIntensityDay = 1.2f, m_lightIntensityNight = 0.2f });
        EnvMan.instance.m_environments.Add(new EnvSetup { m_name = "Rain", m_isWet = true, m_windMax = 0.8f });

        var terrainMaterial = new Material(new Shader("Custom/Heightmap"), "_DiffuseArrayTex", "_ClearedMaskTex") { name = "Heightmap_mat" };
        terrainMaterial.SetTexture("_DiffuseArrayTex", new Texture2D(4, 4) { name = "diffuse_array" });
        foreach (var (name, distant) in new[] { ("Terrain_distant", true), ("Terrain_0_0", false) })
        {
            var chunk = new GameObject(name);
            chunk.transform.position = new Vector3(0f, ZoneSystem.SurfaceHeight, 0f);
            chunk.AddComponent<Heightmap>().IsDistantLod = distant;
            chunk.AddComponent<MeshRenderer>().sharedMaterial = terrainMaterial;
            var block = new MaterialPropertyBlock();
            block.SetFloat("_ChunkSeed", distant ? 0f : seed);
            chunk.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        }

        var player = new GameObject("Player");
        player.transform.position = new Vector3(0f, ZoneSystem.SurfaceHeight, 0f);
        Player.m_localPlayer = player.AddComponent<Player>();
        player.AddComponent<Rigidbody>();
        var camera = new GameObject("Main Camera");
        camera.transform.SetParent(player.transform, false);
        camera.transform.localPosition = new Vector3(0f, 3f, -6f);
        camera.AddComponent<Camera>();
    }

    /// <summary>A blank cube prefab asset with the given components.</summary>
    private static GameObject Prefab(string name, Material material, params System.Type[] components)
    {
        GameObject go = Engine.CreateAsset(GameObject.CreatePrimitive(PrimitiveType.Cube));
        go.name = name;
        if (material != null) go.GetComponent<MeshRenderer>().sharedMaterial = material;
        foreach (System.Type t in components) go.AddComponent(t);
        return go;
    }

    private static ZoneSystem.ZoneVegetation AddVegetation(string name, Heightmap.Biome biome, float min, float max, int groupMin, int groupMax, params System.Type[] components)
    {
        GameObject prefab = Prefab(name, null, components);
        prefab.AddComponent<ZNetView>();
        ZNetScene.instance.m_prefabs.Add(prefab);
        var v = new ZoneSystem.ZoneVegetation
        {
            m_name = name, m_prefab = prefab, m_biome = biome, m_min = min, m_max = max, m_groupSizeMin = groupMin,
            m_groupSizeMax = groupMax, m_groupRadius = 3f, m_minAltitude = 0f, m_maxAltitude = 500f, m_randTilt = 5f,
            m_scaleMin = 0.8f, m_scaleMax = 1.3f,
        };
        ZoneSystem.instance.m_vegetation.Add(v);
        return v;
    }
}
