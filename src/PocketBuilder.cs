/*
 * Builds the pocket's contents once, when the component wakes, from the PocketTerrain held by
 * Arrival. It builds the ground mesh first, then places the ascend door on the terrain at its
 * layout X and Z. After that come the rim collider, the inverted rock dome, the sun, a
 * LifeSpawner, grass seeded from the world seed and the Shamballa city. Everything is parented to
 * this object in local space, so layout values are offsets from the pocket origin. With no terrain
 * yet it builds nothing and warns once.
 */
using Agartha.Core;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace Agartha
{
    /// <summary>Lives on the interior pocket; builds ground, wall, dome, sun and return gate.</summary>
    internal class PocketBuilder : MonoBehaviour
    {
        private void Awake()
        {
            PocketTerrain terrain = Arrival.Terrain;
            if (terrain == null)
            {
                Plugin.WarnOnce("noseed", "Agartha interior spawned before the world generator existed; not built.");
                return;
            }

            BuildGround(terrain);

            float doorY = terrain.Height(AgarthaLayout.AscendDoorX, AgarthaLayout.AscendDoorZ);
            Doorway.CreateDoor(transform, new Vector3(AgarthaLayout.AscendDoorX, doorY, AgarthaLayout.AscendDoorZ), DoorKind.Ascend);

            BuildWall();
            BuildDome();
            BuildSun();
            gameObject.AddComponent<LifeSpawner>();
            GrassBuilder.Build(transform, terrain, WorldGenerator.instance.GetSeed());
            ShamballaBuilder.Build(transform);
        }

        /// <summary>The collider around the rim: a thin vertical strip of mesh (no floating slabs).</summary>
        private void BuildWall()
        {
            // The wall is 72 quads around a circle of GroundRadius, each spanning 5 degrees. They
            // run from 10 below local zero up to WallHeight.
            const int segments = 72;
            var vertices = new Vector3[segments * 2];
            var triangles = new int[segments * 6];

            for (int i = 0; i < segments; i++)
            {
                float a = i * Mathf.PI * 2f / segments;
                float cx = Mathf.Cos(a) * AgarthaLayout.GroundRadius;
                float cz = Mathf.Sin(a) * AgarthaLayout.GroundRadius;

                vertices[i * 2] = new Vector3(cx, -10f, cz);
                vertices[i * 2 + 1] = new Vector3(cx, AgarthaLayout.WallHeight, cz);

                // The modulo wraps the last segment back to the first: for i = 71, i1 is 0, which
                // closes the ring.
                int i0 = i * 2, i1 = (i + 1) % segments * 2;
                int o = i * 6;
                triangles[o]     = i0;     triangles[o + 1] = i1;     triangles[o + 2] = i0 + 1;
                triangles[o + 3] = i0 + 1; triangles[o + 4] = i1;     triangles[o + 5] = i1 + 1;
            }

            var mesh = new Mesh { name = "Agartha_Wall", vertices = vertices, triangles = triangles };
            mesh.RecalculateBounds();

            // Only a MeshCollider is added, with no renderer, so the wall blocks movement without
            // being drawn.
            var go = new GameObject("EdgeWall") { layer = LayerMask.NameToLayer("static_solid") };
            go.transform.SetParent(transform, false);
            var mc = go.AddComponent<MeshCollider>();
            mc.sharedMesh = mesh;
        }

        /// <summary>Sphere with inverted faces and normals so its inside renders, dressed in vanilla rock.</summary>
        private void BuildDome()
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            Object.DestroyImmediate(go.GetComponent<Collider>());
            go.name = "Dome";
            go.transform.SetParent(transform, false);
            // The primitive sphere has a diameter of 1, so scaling by twice DomeRadius gives a
            // sphere of radius DomeRadius.
            go.transform.localScale = Vector3.one * AgarthaLayout.DomeRadius * 2f;

            Mesh inverted = Object.Instantiate(go.GetComponent<MeshFilter>().sharedMesh);
            var tris = inverted.triangles;
            // Swapping the first two indices of each triangle reverses its winding, so back-face
            // culling now keeps the inner faces. The normals are negated below so lighting matches
            // the inward-facing surface.
            for (int t = 0; t < tris.Length; t += 3)
            {
                (tris[t], tris[t + 1]) = (tris[t + 1], tris[t]);
            }
            inverted.triangles = tris;
            inverted.normals = inverted.normals.Select(n => -n).ToArray();
            go.GetComponent<MeshFilter>().sharedMesh = inverted;

            var mr = go.GetComponent<MeshRenderer>();
            mr.sharedMaterial = MaterialFinder.RockMaterial();
            mr.shadowCastingMode = ShadowCastingMode.Off;
        }

        /// <summary>Fake sun: warm point light plus a camera-facing glow.</summary>
        private void BuildSun()
        {
            var sun = new GameObject("InnerSun");
            sun.transform.SetParent(transform, false);
            sun.transform.localPosition = new Vector3(0f, AgarthaLayout.SunHeight, 0f);

            SunGlow.Attach(sun.transform);

            var light = sun.AddComponent<Light>();
            light.type = LightType.Point;
            light.range = 300f;
            light.intensity = 1.4f;
            light.color = new Color(1f, 0.9f, 0.7f);
            light.renderMode = LightRenderMode.ForcePixel;
            light.shadows = LightShadows.Soft;
        }

        /// <summary>Ground mesh from the generated pocket terrain, with a collider and the live terrain look.</summary>
        private void BuildGround(PocketTerrain terrain)
        {
            TerrainMeshData data = terrain.BuildMesh();

            // 32-bit indices let the ground mesh go past the 65,535 vertices that the default
            // 16-bit index format allows.
            var mesh = new Mesh
            {
                name = "Agartha_Ground",
                indexFormat = IndexFormat.UInt32
            };
            mesh.vertices = data.Vertices.Select(p => new Vector3(p.X, p.Y, p.Z)).ToArray();
            // U and V are separate arrays paired by index, so V must be at least as long as U.
            mesh.uv = data.U.Select((u, i) => new Vector2(u, data.V[i])).ToArray();
            mesh.triangles = data.Triangles;

            Color32 biomeColor = Heightmap.GetBiomeColor(Heightmap.Biome.Meadows);
            mesh.colors32 = Enumerable.Repeat(biomeColor, data.Vertices.Length).ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();

            var go = new GameObject("Ground") { layer = LayerMask.NameToLayer("static_solid") };
            go.transform.SetParent(transform, false);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            // The rock material shows until TerrainLook on this object swaps in the captured
            // terrain material. The same mesh also serves as the collider.
            mr.sharedMaterial = MaterialFinder.RockMaterial();
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            go.AddComponent<TerrainLook>();
        }
    }
}
