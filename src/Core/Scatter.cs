/*
 * Rejection sampling: each try draws x and z uniformly in the square around the origin, drops
 * points outside the radius, then drops any that lie strictly inside a keepClear disc. The same
 * seed and inputs give the same points.
 */
using System;
using System.Collections.Generic;

namespace Agartha.Core
{
    public struct Disc
    {
        public float X, Z, R;
        public Disc(float x, float z, float r) { X = x; Z = z; R = r; }
    }

    /// Seeded, deterministic points inside a disc, skipping any that fall in a keepClear disc.
    public static class Scatter
    {
        public static List<(float x, float z)> Points(int seed, int count, float radius, Disc[] keepClear)
        {
            var rng = new Random(seed);
            var result = new List<(float, float)>(count);
            int tries = 0;
            // Stops after count × 20 tries, so crowded keepClear discs can yield fewer than count
            // points, and a count of 0 returns an empty list.
            while (result.Count < count && tries < count * 20)
            {
                tries++;
                float x = (float)(rng.NextDouble() * 2d - 1d) * radius;
                float z = (float)(rng.NextDouble() * 2d - 1d) * radius;
                if (x * x + z * z > radius * radius) continue;

                bool blocked = false;
                foreach (var k in keepClear)
                {
                    float dx = x - k.X, dz = z - k.Z;
                    if (dx * dx + dz * dz < k.R * k.R) { blocked = true; break; }
                }
                if (!blocked) result.Add((x, z));
            }
            return result;
        }
    }
}
