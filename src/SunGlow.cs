/*
 * Draws a round glow around the inner sun on a quad that faces the camera. The material is built
 * once: it copies the renderer material of a named particle effect's prefab, swaps in a generated
 * radial texture and tints it warm. Every Attach then reuses that copy. If the source is missing,
 * Attach adds nothing and the sun keeps only its light.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace Agartha
{
    /// <summary>
    /// A circular glow around the inner sun, drawn with a copy of a vanilla effect's
    /// sprite material and a generated radial texture.
    /// Disposable clone, material instance and generated texture: the prefab is never touched.
    /// </summary>
    internal class SunGlow : MonoBehaviour
    {
        private static readonly Color Warm = new Color(1f, 0.86f, 0.6f, 1f);
        private const string SourceEffect = "vfx_swamp_mist";                   // soft round puff
        private const float Size = 40f;                                        // world diameter of the glow quad
        private static Material s_material;
        /// <summary>
        /// s_searched records that a search took place, so a failed search is never retried and
        /// s_material stays null.
        /// </summary>
        private static bool s_searched;

        public static void Attach(Transform sun)
        {
            Material mat = GetMaterial();
            if (mat == null) return;

            var go = new GameObject("SunGlow");
            go.transform.SetParent(sun, false);
            // The quad spans -0.5 to 0.5, so this scale makes it Size units across.
            go.transform.localScale = Vector3.one * Size;
            go.AddComponent<MeshFilter>().sharedMesh = Quad();
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = mat;
            mr.shadowCastingMode = ShadowCastingMode.Off;
            mr.receiveShadows = false;
            go.AddComponent<SunGlow>();
        }

        private void LateUpdate()
        {
            // Always face the camera.
            Camera cam = Camera.main;
            if (cam != null)
            {
                // LookRotation turns the quad's forward axis away from the camera, so its face
                // lies across the view line each frame after other updates.
                transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position, Vector3.up);
            }
        }

        private static Material GetMaterial()
        {
            if (s_searched)
            {
                return s_material;
            }
            s_searched = true;

            // Only objects without a valid scene are accepted, meaning loaded assets rather than
            // scene instances, matched by their root object's name.
            GameObject src = Resources.FindObjectsOfTypeAll<ParticleSystemRenderer>()
                                      .Select(r => r.transform.root.gameObject)
                                      .FirstOrDefault(go => !go.scene.IsValid() && go.name == SourceEffect);
            ParticleSystemRenderer pr = src != null ? src.GetComponentInChildren<ParticleSystemRenderer>(true) : null;
            if (pr == null || pr.sharedMaterial == null)
            {
                Plugin.WarnOnce("sunglow", $"'{SourceEffect}' material not found; the inner sun shows only its light.");
                return null;
            }

            // A new material copy leaves the prefab's own material unchanged, and the render queue
            // puts the copy into the transparent pass.
            var mat = new Material(pr.sharedMaterial)
            {
                name = "Agartha_SunGlow",
                renderQueue = (int)RenderQueue.Transparent
            };
            Texture2D tex = RadialTexture();
            // Several property names are tried because the copied shader may use either naming.
            // Only the names that exist on it are set.
            foreach (string prop in new[] { "_MainTex", "_BaseMap" })
            {
                if (mat.HasProperty(prop))
                {
                    mat.SetTexture(prop, tex);
                }
            }
            foreach (string prop in new[] { "_Color", "_TintColor", "_BaseColor" })
            {
                if (mat.HasProperty(prop))
                {
                    mat.SetColor(prop, Warm);
                }
            }
            if (mat.HasProperty("_EmissionColor"))
            {
                mat.EnableKeyword("_EMISSION");
                mat.SetColor("_EmissionColor", Warm * 2f);
            }
            Plugin.Log.LogInfo($"Inner sun glow uses a copy of '{pr.sharedMaterial.name}' (shader '{mat.shader.name}').");
            s_material = mat;
            return mat;
        }

        /// <summary>Soft disc plus a wide low-opacity falloff, generated once (no side-effect into vanilla assets).</summary>
        private static Texture2D RadialTexture()
        {
            const int size = 128;
            var tex = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp,
                name = "Agartha_SunGlowTex"
            };
            var px = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Pixel centres map to -1..1, so r is 0 at the centre and 1 at the edge
                    // midpoints. At r 0 the alpha is 1, and the core fades out by r 0.35. At r 0.5
                    // the alpha is 0.8 × 0.5^2.2 ≈ 0.17, and from r 1 outward, as in the corners,
                    // it is 0.
                    float nx = (x + 0.5f) / size * 2f - 1f;
                    float ny = (y + 0.5f) / size * 2f - 1f;
                    float r = Mathf.Sqrt(nx * nx + ny * ny);
                    float core = Mathf.Clamp01(1f - r / 0.35f);             // tight bright core
                    float halo = Mathf.Pow(Mathf.Clamp01(1f - r), 2.2f);    // wide soft bloom
                    px[y * size + x] = new Color(1f, 1f, 1f, Mathf.Clamp01(core + halo * 0.8f));
                }
            }
            tex.SetPixels(px);
            tex.Apply();
            return tex;
        }

        private static Mesh Quad()
        {
            // The twelve indices draw both triangles in both windings, so the quad shows from
            // either side.
            var mesh = new Mesh
            {
                name = "Agartha_SunQuad",
                vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
                colors = new[] { Color.white, Color.white, Color.white, Color.white },
                triangles = new[] { 0, 2, 1, 0, 3, 2, 0, 1, 2, 0, 2, 3 }
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
