/*
 * Finds one rock material in the game's prefab lists and caches it for the dome, the ground and
 * the runestones.
 */
using System.Linq;
using UnityEngine;

namespace Agartha
{
    /// <summary>Reuses a vanilla rock material taken from the first rock-named prefab (by name) that has one.</summary>
    internal static class MaterialFinder
    {
        private static Material _rock;

        public static Material RockMaterial()
        {
            // A null result is not remembered as a failure, so every call searches again while
            // nothing is found. Before ZNetScene exists, it returns null without searching.
            if (_rock != null || ZNetScene.instance == null)
            {
                return _rock;
            }

            _rock = ZNetScene.instance.m_prefabs.Concat(ZNetScene.instance.m_nonNetViewPrefabs)
                .Where(p => p != null && p.name.ToLowerInvariant().Contains("rock"))
                .OrderBy(p => p.name)
                .Select(p => p.GetComponentInChildren<MeshRenderer>(true))
                .Where(r => r != null && r.sharedMaterial != null)
                .Select(r => r.sharedMaterial)
                .FirstOrDefault();

            if (_rock == null)
            {
                Plugin.WarnOnce("rock", "No vanilla rock material found; Agartha dome/fallback will use the default material.");
            }
            return _rock;
        }
    }
}
