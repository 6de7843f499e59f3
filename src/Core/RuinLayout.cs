/*
 * Fixed placement tables for the plaza's ruins, where each entry is a prefab name with an offset,
 * height, yaw, tilt and scale. Build lays out the floor, column ring, walls, arches, pillars and
 * lanterns by fixed rules with no randomness, so Pieces comes out the same on every run. Crystals
 * is a separate table written out by hand.
 */
using System;
using System.Collections.Generic;

namespace Agartha.Core
{
    public struct RuinPiece
    {
        public string Prefab;
        public float X, Z, Y;
        public float Yaw, Tilt, Scale;

        public RuinPiece(string prefab, float x, float z, float y = 0f, float yaw = 0f, float tilt = 0f, float scale = 1f)
        {
            Prefab = prefab;
            X = x;
            Z = z;
            Y = y;
            Yaw = yaw;
            Tilt = tilt;
            Scale = scale;
        }
    }

    /// The plaza's ruins, relative to its centre.
    public static class ShamballaLayout
    {
        private static RuinPiece[] Build()
        {
            // The floor loop lays a 7 by 7 grid of 2-unit tiles from -6 to 6. It drops a tile
            // wherever gx and gz are congruent mod 5; for example, (1,1) gives 10 % 5 = 0. That
            // drops ten tiles once the centre is exempted, leaving 39.
            var pieces = new List<RuinPiece>();

            // a cracked floor: some tiles missing, never the centre one
            for (int gx = -3; gx <= 3; gx++)
                for (int gz = -3; gz <= 3; gz++)
                    if ((gx * 7 + gz * 3) % 5 != 0 || (gx == 0 && gz == 0))
                        pieces.Add(new RuinPiece("blackmarble_floor", gx * 2f, gz * 2f));

            pieces.Add(new RuinPiece("blackmarble_base_1", 0f, 0f));

            // a ring of ten columns, two fallen, every third one broken short
            for (int i = 0; i < 10; i++)
            {
                // Steps of 36 degrees, converted to radians, space the ten columns evenly around a
                // circle of radius 11.
                float angle = i * 36f * (float)Math.PI / 180f;
                float x = (float)Math.Cos(angle) * 11f;
                float z = (float)Math.Sin(angle) * 11f;
                bool fallen = i == 2 || i == 7;
                // Indices 0, 3, 6 and 9 are scaled to 0.6, so four columns stand short.
                float scale = i % 3 == 0 ? 0.6f : 1f;
                // Yaw follows the column's angle, and the two fallen columns get an 85 degree
                // tilt.
                pieces.Add(new RuinPiece("blackmarble_column_1", x, z, 0f, i * 36f, fallen ? 85f : 0f, scale));
            }

            // Each tuple is (x, z, yaw), and the walls along x = ±16 are turned 90 degrees.
            var walls = new (float x, float z, float yaw)[]
            {
                (-16f, -16f, 0f), (-12f, -16f, 0f), (12f, -16f, 0f),
                (16f, -12f, 90f), (16f, 4f, 90f),
                (-16f, -8f, 90f), (-16f, 8f, 90f),
                (-8f, 18f, 0f), (10f, 18f, 0f),
            };
            foreach (var w in walls)
                pieces.Add(new RuinPiece("stone_wall_4x2", w.x, w.z, 0f, w.yaw));

            pieces.Add(new RuinPiece("stone_wall_2x1", -4f, -16f));
            pieces.Add(new RuinPiece("stone_wall_2x1", 6f, -16f, 0f, 0f, 0f, 0.8f));
            pieces.Add(new RuinPiece("stone_wall_1x1", 16f, -4f, 0f, 90f));
            pieces.Add(new RuinPiece("stone_wall_1x1", 2f, 18f));
            pieces.Add(new RuinPiece("blackmarble_arch", 0f, -16f));
            pieces.Add(new RuinPiece("stone_arch", 0f, 18f));
            pieces.Add(new RuinPiece("stone_stair", 0f, -9f, 0f, 180f));
            pieces.Add(new RuinPiece("stone_pillar", 20f, 12f));
            pieces.Add(new RuinPiece("stone_pillar", -21f, 10f, 0f, 0f, 70f));
            pieces.Add(new RuinPiece("stone_pillar", 22f, -14f, 0f, 0f, 0f, 0.7f));
            pieces.Add(new RuinPiece("stone_pillar", -22f, -14f));

            pieces.Add(new RuinPiece("piece_dvergr_lantern", 7f, 7f));
            pieces.Add(new RuinPiece("piece_dvergr_lantern", -7f, 7f));
            pieces.Add(new RuinPiece("piece_dvergr_lantern", 7f, -7f));
            pieces.Add(new RuinPiece("piece_dvergr_lantern", -7f, -7f));

            return pieces.ToArray();
        }

        /// <summary>
        /// Built once when the class is first used, so every reader gets the same array instance.
        /// </summary>
        public static readonly RuinPiece[] Pieces = Build();

        /// <summary>
        /// Scales range from 1.6 to 3, with the largest crystal at the plaza centre.
        /// </summary>
        public static readonly RuinPiece[] Crystals =
        {
            new RuinPiece("crystal_wall_1x1", 0f, 0f, 0f, 0f, 0f, 3f),
            new RuinPiece("crystal_wall_1x1", 14f, 8f, 0f, 30f, 12f, 2f),
            new RuinPiece("crystal_wall_1x1", -14f, 8f, 0f, -30f, -10f, 2f),
            new RuinPiece("crystal_wall_1x1", 18f, -9f, 0f, 60f, 18f, 1.6f),
            new RuinPiece("crystal_wall_1x1", -18f, -9f, 0f, -60f, -15f, 1.6f),
            new RuinPiece("crystal_wall_1x1", 6f, 22f, 0f, 10f, 8f, 2.2f),
            new RuinPiece("crystal_wall_1x1", -8f, 21f, 0f, -20f, -6f, 1.8f),
        };
    }
}
