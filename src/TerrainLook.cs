/*
 * Gives the pocket ground the look of the loaded world terrain. Each instance retries once a
 * second until a non-distant Heightmap whose material has a diffuse array texture is loaded. The
 * first success copies that material once for all instances, gives it an all-black cleared mask
 * and copies that heightmap's property block. Every instance then applies both on its next Update
 * and stops checking.
 */
using UnityEngine;

namespace Agartha
{
    /// <summary>
    /// Dresses the pocket ground with a copy of the live world's terrain material,
    /// captured from a loaded heightmap.
    /// </summary>
    internal class TerrainLook : MonoBehaviour
    {
        private static Material s_material;
        private static MaterialPropertyBlock s_block;

        private MeshRenderer _renderer;
        private bool _applied;
        private float _nextTry;

        private void Awake()
        {
            _renderer = GetComponent<MeshRenderer>();
        }

        private void Update()
        {
            if (_applied)
            {
                return;
            }

            if (s_material == null && Time.time >= _nextTry)
            {
                // The throttle is per instance, but the captured material is static, so one
                // success serves every ground.
                _nextTry = Time.time + 1f;
                TryCapture();
            }

            if (s_material == null)
            {
                return;
            }

            _renderer.sharedMaterial = s_material;
            _renderer.SetPropertyBlock(s_block);
            _applied = true;
        }

        private static void TryCapture()
        {
            Heightmap[] all = Object.FindObjectsByType<Heightmap>(FindObjectsSortMode.None);
            Heightmap hm = null;
            MeshRenderer mr = null;
            foreach (Heightmap h in all)
            {
                if (h.IsDistantLod)
                {
                    continue;
                }
                MeshRenderer r = h.GetComponent<MeshRenderer>();
                if (r != null && r.sharedMaterial != null && r.sharedMaterial.GetTexture("_DiffuseArrayTex") != null)
                {
                    hm = h;
                    mr = r;
                    break;
                }
            }
            if (mr == null)
            {
                return;
            }

            s_material = new Material(mr.sharedMaterial) { name = "Agartha_Terrain" };

            // Cleared mask: every pixel black.
            var mask = new Texture2D(65, 65)
            {
                wrapMode = TextureWrapMode.Clamp,
                name = "Agartha_Mask"
            };
            var clear = new Color[mask.width * mask.height];
            for (int i = 0; i < clear.Length; i++)
            {
                clear[i] = new Color(0f, 0f, 0f, 1f);
            }
            mask.SetPixels(clear);
            mask.Apply();
            s_material.SetTexture("_ClearedMaskTex", mask);

            s_block = new MaterialPropertyBlock();
            // The block is read from the chosen heightmap's renderer, so its per-renderer values
            // are copied as they stood at capture time.
            mr.GetPropertyBlock(s_block);
            Plugin.Log.LogInfo($"Captured live terrain material from '{hm.name}'.");
        }
    }
}
