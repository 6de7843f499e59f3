/*
 * Tests for the interior that PocketBuilder makes once the player enters: ground, Ascend door,
 * edge wall, dome, inner sun and its glow, grass, vegetation, the Shamballa ruins and static
 * physics. Most start with EnterPocket, which builds a fresh world, teleports inside and waits two
 * seconds so the build and spawning have run. Positions are then checked relative to the builder's
 * transform through Local.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Agartha.Tests.World;

namespace Agartha.Tests
{
    public class PocketTests
    {
        /// <summary>
        /// Returns the log of entering so tests can check what the build printed.
        /// </summary>
        private static string EnterPocket()
        {
            New();
            return Run("devcommands", "agartha_tp inside", "wait 2");
        }

        private static Vector3 Local(Component c) => c.transform.position - Pocket.transform.position;

        [Fact]
        public void PocketBuilderBuildsGroundDoorWallDomeAndSun()
        {
            string log = EnterPocket();
            Transform pocket = Pocket.transform;
            Near(Gate + new Vector3(0f, 5000f, 0f), pocket.position);
            Transform ground = pocket.Find("Ground");
            // This vertex count matches the core mesh test, so the ground uses PocketTerrain's
            // mesh. Rendering and collision share that one mesh instance.
            Assert.Equal(126 * 126, ground.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.Same(ground.GetComponent<MeshFilter>().sharedMesh, ground.GetComponent<MeshCollider>().sharedMesh);
            var door = pocket.GetComponentsInChildren<Doorway>().Single();
            Assert.Equal(DoorKind.Ascend, door.Kind);
            // The door stands at local z -26, 6 m beyond the arrival spot at z -20.
            Assert.Equal(-26f, Local(door).z, 3);
            Assert.NotNull(pocket.Find("EdgeWall").GetComponent<MeshCollider>());
            Transform dome = pocket.Find("Dome");
            // The dome has no collider and casts no shadow.
            Assert.Null(dome.GetComponent<Collider>());
            Assert.Equal(ShadowCastingMode.Off, dome.GetComponent<MeshRenderer>().shadowCastingMode);
            Assert.Equal("rock_mat", dome.GetComponent<MeshRenderer>().sharedMaterial.name);
            Mesh domeMesh = dome.GetComponent<MeshFilter>().sharedMesh;
            // Vertex 1 is a single sample. A negative dot of its normal with its position means
            // the normal points back towards the dome's centre.
            Assert.True(Vector3.Dot(domeMesh.normals[1], domeMesh.vertices[1]) < 0f, "dome normals face inwards");
            Light sun = pocket.Find("InnerSun").GetComponent<Light>();
            Assert.Equal(LightType.Point, sun.type);
            // The point-light sun hangs 90 m above the pocket origin.
            Assert.Equal(90f, Local(sun).y, 3);
            Assert.Contains("Agartha grass:", log);
            Assert.Contains("Shamballa: placed", log);
            Assert.Contains("Agartha life: spawned", log);
        }

        [Fact]
        public void WithNoWorldGeneratorThePocketWarnsAndBuildsNothing()
        {
            New();
            // Clearing the generator before the pocket loads makes the builder warn and skip
            // building, so no Ground child exists.
            WorldGenerator.instance = null;
            string log = Run("devcommands", "agartha_tp gate");
            Assert.Contains("interior spawned before the world generator existed; not built.", log);
            Assert.Null(Pocket.transform.Find("Ground"));
        }

        [Fact]
        public void GroundTakesACopyOfTheLoadedTerrainChunksLook()
        {
            EnterPocket();
            MeshRenderer ground = Pocket.transform.Find("Ground").GetComponent<MeshRenderer>();
            MeshRenderer chunk = GameObjectNamed("Terrain_0_0").GetComponent<MeshRenderer>();
            Assert.Equal("Agartha_Terrain", ground.sharedMaterial.name);
            // The ground gets its own named material instance, separate from the chunk's, yet
            // still carrying the diffuse array texture.
            Assert.NotSame(chunk.sharedMaterial, ground.sharedMaterial);
            Assert.NotNull(ground.sharedMaterial.GetTexture("_DiffuseArrayTex"));
            var block = new MaterialPropertyBlock();
            ground.GetPropertyBlock(block);
            // The property block carries the world seed 42.
            Assert.Equal(42f, block.GetFloat("_ChunkSeed"));
        }

        private static GameObject GameObjectNamed(string name)
            => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).First(t => t.name == name).gameObject;

        [Fact]
        public void SunGlowUsesACopyOfTheMistMaterialAndFacesTheCamera()
        {
            EnterPocket();
            Transform glow = Pocket.transform.Find("InnerSun").Find("SunGlow");
            Material mat = glow.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Agartha_SunGlow", mat.name);
            Assert.Equal((int)RenderQueue.Transparent, mat.renderQueue);
            var tex = (Texture2D)mat.GetTexture("_MainTex");
            // The glow texture is nearly opaque at pixel (64, 64) and nearly transparent at pixel
            // (0, 0).
            Assert.True(tex.GetPixel(64, 64).a > 0.9f && tex.GetPixel(0, 0).a < 0.01f);
            Vector3 near = Gate + new Vector3(10f, 5040f, -30f);
            Run($"goto {near.x} {near.y} {near.z}");
            Vector3 toCamera = (Camera.main.transform.position - glow.position).normalized;
            // After moving near the sun, the glow's forward must point directly away from the
            // camera, within 0.001.
            Near(-toCamera, glow.rotation * Vector3.forward, 0.001f);
        }

        [Fact]
        public void LifeSpawnsPeacefulVegetationOnceOutsideTheClearings()
        {
            string log = EnterPocket();
            // Only objects above 3000 m count, which keeps surface objects out.
            ZNetView[] spawned = Object.FindObjectsByType<ZNetView>(FindObjectsSortMode.None).Where(v => v.transform.position.y > 3000f).ToArray();
            int count = int.Parse(System.Text.RegularExpressions.Regex.Match(log, @"spawned (\d+) vegetation").Groups[1].Value);
            Assert.Equal(spawned.Length, count);
            Assert.InRange(count, 1, 600);
            Assert.All(spawned, v => Assert.Contains(v.name, new[] { "Beech1", "FirTree", "RaspberryBush", "Deposit_Copper", "Pickable_Mushroom" }));
            foreach (ZNetView v in spawned)
            {
                Vector3 p = Local(v);
                // These are the same clearings as ScatterTests: radius 32 around (0, 45) and
                // radius 16 around (0, -23), in local XZ.
                Assert.True(new Vector2(p.x, p.z - 45f).magnitude >= 32f && new Vector2(p.x, p.z + 23f).magnitude >= 16f);
            }
            // The spawn flag is stored on the ZDO of the pocket's parent network view.
            Assert.True(Pocket.GetComponentInParent<ZNetView>().GetZDO().GetBool(LifeSpawner.FlagKey));
            // Leaving and re-entering prints no life message and leaves the count unchanged, so
            // the stored flag stops a second spawn.
            string again = Run("goto 0 30 0", "agartha_tp inside", "wait 3");
            Assert.DoesNotContain("Agartha life", again);
            Assert.Equal(count, Object.FindObjectsByType<ZNetView>(FindObjectsSortMode.None).Count(v => v.transform.position.y > 3000f));
        }

        [Fact]
        public void GrassFillsPatchesFromInstancedMeadowsClutter()
        {
            string log = EnterPocket();
            InstanceRenderer[] patches = Pocket.GetComponentsInChildren<InstanceRenderer>();
            Assert.Contains($"Agartha grass: {patches.Length} patches from 1 clutter types.", log);
            Assert.All(patches, p => Assert.Equal("grass_meadows", p.name));
            // Each patch has instances and a draw distance at least 8 m short of the clutter
            // system's range.
            Assert.All(patches, p => Assert.True(p.InstanceCount > 0 && p.m_lodMaxDistance <= ClutterSystem.instance.m_distance - 8f));
        }

        [Fact]
        public void ShamballaIsBuiltAndItsRunestonesRead()
        {
            string log = EnterPocket();
            Transform city = Pocket.transform.Find("Shamballa");
            // Objects carrying a Light are subtracted so the count matches the placed pieces in
            // the log.
            int pieces = city.childCount - city.GetComponentsInChildren<Light>().Length;
            Assert.Contains($"Shamballa: placed {pieces} pieces.", log);
            Assert.Equal(5, city.GetComponentsInChildren<RuneStone>().Length);
            // This runestone sits at (3, 0, -11) in the city's local space. Using it prints its
            // text.
            Vector3 stone = city.TransformPoint(new Vector3(3f, 0f, -11f));
            string read = Run($"goto {stone.x} {stone.y} {stone.z}", "use");
            Assert.Contains("The Inner Sun\nBeneath the ice of the world's crown", read);
        }

        [Fact]
        public void AMissingRuinPrefabIsWarnedOnceAndSkipped()
        {
            New();
            ZNetScene.instance.m_prefabs.RemoveAll(p => p.name == "stone_arch");
            // Entering twice with the prefab removed must warn only once.
            string log = Run("devcommands", "agartha_tp inside", "wait 2", "goto 0 30 0", "agartha_tp inside", "wait 2");
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "vanilla 'stone_arch' not found; skipped."));
            Assert.DoesNotContain(Pocket.transform.Find("Shamballa").GetComponentsInChildren<Transform>(), t => t.name == "stone_arch");
        }

        [Fact]
        public void StaticPhysicsChecksSolidsOnlyHighUp()
        {
            EnterPocket();
            StaticPhysics[] trees = Object.FindObjectsByType<StaticPhysics>(FindObjectsSortMode.None);
            Assert.NotEmpty(trees);
            Assert.All(trees, t => Assert.True(t.m_checkSolids));
            var surface = new GameObject("tree");
            surface.transform.position = new Vector3(0f, 30f, 0f);
            // Static physics in the pocket all check solids. A new one added at height 30 on the
            // surface does not.
            Assert.False(surface.AddComponent<StaticPhysics>().m_checkSolids);
        }
    }
}
