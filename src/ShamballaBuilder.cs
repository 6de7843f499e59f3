/*
 * Builds the city under one child of the pocket, placed at the layout's city position and plaza
 * height. It clones each ruin piece and crystal prefab by name, gives each placed crystal a cyan
 * point light, then adds one runestone per lore stone. Missing prefabs are skipped with one
 * warning per name, so the logged count can fall below the layout size.
 */
using Agartha.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Agartha
{
    internal static class ShamballaBuilder
    {
        public static void Build(Transform interior)
        {
            var city = new GameObject("Shamballa");
            city.transform.SetParent(interior, false);
            city.transform.localPosition = new Vector3(AgarthaLayout.ShamballaX, AgarthaLayout.PlazaHeight, AgarthaLayout.ShamballaZ);

            int placed = 0;
            foreach (RuinPiece p in ShamballaLayout.Pieces)
            {
                if (Place(city.transform, p) != null)
                {
                    placed++;
                }
            }

            foreach (RuinPiece c in ShamballaLayout.Crystals)
            {
                if (Place(city.transform, c) == null)
                {
                    continue;
                }
                placed++;
                // Clones carry no behaviour, so each crystal gets its own point light.
                var glow = new GameObject("CrystalLight");
                glow.transform.SetParent(city.transform, false);
                // The light sits 1.5 units above the crystal's origin, scaled with the crystal. A
                // crystal at Y 2 with scale 2 gets its light at Y 5.
                glow.transform.localPosition = new Vector3(c.X, c.Y + 1.5f * c.Scale, c.Z);
                var light = glow.AddComponent<Light>();
                light.type = LightType.Point;
                light.color = CrystalLight;
                light.range = 8f;
                light.intensity = 1.2f;
            }

            foreach (LoreStone stone in Lore.Stones)
            {
                if (PlaceRunestone(city.transform, stone))
                {
                    placed++;
                }
            }

            Plugin.Log.LogInfo($"Shamballa: placed {placed} pieces.");
        }

        private static GameObject Place(Transform city, RuinPiece p)
        {
            // Without ZNetScene, every prefab is treated as missing.
            GameObject prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(p.Prefab) : null;
            if (prefab == null)
            {
                Plugin.WarnOnce("ruin_" + p.Prefab, $"Shamballa: vanilla '{p.Prefab}' not found; skipped.");
                return null;
            }

            GameObject go = VisualClone.Create(prefab, city);
            go.transform.localPosition = new Vector3(p.X, p.Y, p.Z);
            // Tilt is the pitch about X and Yaw the turn about Y, with no roll.
            go.transform.localRotation = Quaternion.Euler(p.Tilt, p.Yaw, 0f);
            go.transform.localScale = Vector3.one * p.Scale;
            return go;
        }

        /// <summary>Runestone: a solid rock-textured block with the vanilla runestone reading.</summary>
        private static bool PlaceRunestone(Transform city, LoreStone s)
        {
            var stone = GameObject.CreatePrimitive(PrimitiveType.Cube);
            stone.name = "Runestone_" + s.Title;
            // The cube keeps its primitive box collider on the static_solid layer, so the
            // runestone is solid.
            stone.layer = LayerMask.NameToLayer("static_solid");
            stone.transform.SetParent(city, false);
            // A height of 1.1 is half of the block's 2.2 height, so its base rests at the city
            // root's level.
            stone.transform.localPosition = new Vector3(s.X, 1.1f, s.Z);
            stone.transform.localRotation = Quaternion.Euler(0f, s.Yaw, 0f);
            stone.transform.localScale = new Vector3(1.2f, 2.2f, 0.4f);

            Material rock = MaterialFinder.RockMaterial();
            if (rock != null)
            {
                stone.GetComponent<MeshRenderer>().sharedMaterial = rock;
            }

            var rune = stone.AddComponent<RuneStone>();
            rune.m_name = "Ancient runestone";
            rune.m_topic = s.Title;
            rune.m_label = s.Title;
            rune.m_text = s.Text;
            rune.m_randomTexts = new List<RuneStone.RandomRuneText>();

            // A runestone is always created, so each lore stone adds exactly one to the placed
            // count.
            return true;
        }

        private static readonly Color CrystalLight = new Color(0.45f, 0.85f, 1f);
    }
}
