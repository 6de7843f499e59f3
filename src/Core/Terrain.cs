using System.Collections.Generic;

namespace Agartha.Core
{
    /// Classic improved-noise 2D Perlin, seeded by a seeded shuffle of the 256-entry
    /// permutation table (doubled to avoid wrapping).
    public sealed class Perlin2D
    {
        /// <summary>
        /// Doubling the table lets _p[_p[X + 1] + Y + 1] reach index 511 without masking a second
        /// time.
        /// </summary>
        private readonly int[] _p = new int[512];

        public Perlin2D(int seed)
        {
            var perm = new int[256];
            for (int i = 0; i < 256; i++) perm[i] = i;

            var rng = new System.Random(seed);
            // Fisher-Yates shuffle: the same seed always gives the same permutation, so the
            // terrain can be rebuilt identically.
            for (int i = 255; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                (perm[i], perm[j]) = (perm[j], perm[i]);
            }
            for (int i = 0; i < 512; i++) _p[i] = perm[i & 255];
        }

        public float Noise(float x, float y)
        {
            float xi = (float)System.Math.Floor(x);
            float yi = (float)System.Math.Floor(y);
            // Masking with 255 makes the lattice repeat every 256 units; negative cells still map
            // into 0..255.
            int X = (int)xi & 255;
            int Y = (int)yi & 255;
            float xf = x - xi;
            float yf = y - yi;
            // Quintic fade has zero first and second derivatives at 0 and 1, so the gradient stays
            // continuous across cell edges.
            float u = Fade(xf);
            float v = Fade(yf);

            int aa = _p[_p[X] + Y];
            int ab = _p[_p[X] + Y + 1];
            int ba = _p[_p[X + 1] + Y];
            int bb = _p[_p[X + 1] + Y + 1];

            float x1 = Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
            float x2 = Lerp(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
            return Lerp(x1, x2, v);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);
        private static float Lerp(float a, float b, float t) => a + t * (b - a);

        private static float Grad(int hash, float x, float y)
        {
            // Only four diagonal gradients are used, so the output stays within about -1..1.
            switch (hash & 3)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                default: return -x - y;
            }
        }
    }

    public struct Point3
    {
        public float X, Y, Z;
        public Point3(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    public sealed class TerrainMeshData
    {
        public Point3[] Vertices;
        public float[] U;
        public float[] V;
        public int[] Triangles;
    }

    /// The interior's terrain generator. The mesh is built from the same Height() that
    /// every other caller reads.
    public sealed class PocketTerrain
    {
        private readonly Perlin2D _large;    // frequency 0.02, weight 0.8
        private readonly Perlin2D _small;    // frequency 0.08, weight 0.2

        public PocketTerrain(int seed)
        {
            _large = new Perlin2D(seed);
            // XOR with a constant gives the second layer a different permutation from the same
            // seed.
            _small = new Perlin2D(seed ^ 0x5BD1E995); // same law, different hills
        }

        /// The world height at (x, z): noise and rim, then flattened for the plaza and
        /// the arrival pad.
        public float Height(float x, float z)
        {
            float h = RawHeight(x, z);
            // The plaza is flattened before the pad; where their bands overlap, the pad level
            // wins.
            h = Flatten(h, x, z, AgarthaLayout.ShamballaX, AgarthaLayout.ShamballaZ,
                        AgarthaLayout.ShamballaRadius, AgarthaLayout.PlazaHeight);
            h = Flatten(h, x, z, AgarthaLayout.ArrivalX, AgarthaLayout.ArrivalPadZ,
                        AgarthaLayout.ArrivalPadRadius, AgarthaLayout.ArrivalPadHeight);
            return h;
        }

        private static float Flatten(float h, float x, float z, float cx, float cz, float radius, float level)
        {
            float dist = (float)System.Math.Sqrt((x - cx) * (x - cx) + (z - cz) * (z - cz));
            // t is 0 inside the radius and 1 at radius + FlattenBand, e.g. plaza 28 to 36 units
            // from its centre.
            float t = Clamp01((dist - radius) / AgarthaLayout.FlattenBand);
            float blend = 1f - t * t * (3f - 2f * t); // smoothstep
            // With blend 1 the height is exactly level; with blend 0 the raw height is untouched.
            return h + (level - h) * blend;
        }

        public float RawHeight(float x, float z)
        {
            // the noise surface, normalised to 0..1, scaled by HillHeight
            float large = (_large.Noise(x * 0.02f, z * 0.02f) * 0.5f + 0.5f) * 0.8f;
            // The 0.8 and 0.2 weights sum to 1, so the clamp below only trims noise beyond -1..1.
            float small = (_small.Noise(x * 0.08f, z * 0.08f) * 0.5f + 0.5f) * 0.2f;
            float noise = Clamp01(large + small) * AgarthaLayout.HillHeight;

            // the rim: a smoothstep over 0.65-1.1 of the ground radius, rising by RimHeight
            float r = (float)System.Math.Sqrt(x * x + z * z) / AgarthaLayout.GroundRadius;
            float rimT = Clamp01((r - AgarthaLayout.RimStart) / (AgarthaLayout.RimEnd - AgarthaLayout.RimStart));
            float rim = rimT * rimT * (3f - 2f * rimT) * AgarthaLayout.RimHeight;

            // beyond RimEnd it simply stays at the rim top — the ramp does not keep climbing
            return noise + rim;
        }

        /// One unit above the ground.
        public float ArrivalHeight(float x, float z) => Height(x, z) + 1f;

        public TerrainMeshData BuildMesh()
        {
            // 126 squared is 15876 vertices, well below 65535, so 16-bit indices suffice.
            const int n = AgarthaLayout.VertsPerSide; // 126, a single chunk under Unity's 65k limit
            float half = AgarthaLayout.Size / 2f;
            var mesh = new TerrainMeshData
            {
                Vertices = new Point3[n * n],
                U = new float[n * n],
                V = new float[n * n],
            };

            for (int row = 0; row < n; row++)
            {
                for (int col = 0; col < n; col++)
                {
                    int idx = row * n + col;
                    // col runs 0..125 at spacing 2, so x spans -125..125, exactly Size.
                    float x = -half + col * AgarthaLayout.GridSpacing;
                    float z = -half + row * AgarthaLayout.GridSpacing;
                    mesh.Vertices[idx] = new Point3(x, Height(x, z), z);
                    mesh.U[idx] = col / (float)(n - 1);
                    mesh.V[idx] = row / (float)(n - 1);
                }
            }

            // a quad is kept only when all four corners are inside the ground circle
            var tris = new List<int>((n - 1) * (n - 1) * 6);
            for (int row = 0; row < n - 1; row++)
            {
                for (int col = 0; col < n - 1; col++)
                {
                    int a = row * n + col;
                    int b = a + 1;
                    int c = a + n;
                    int d = c + 1;
                    if (!InsideDisc(mesh.Vertices[a]) || !InsideDisc(mesh.Vertices[b]) ||
                        !InsideDisc(mesh.Vertices[c]) || !InsideDisc(mesh.Vertices[d]))
                        continue;
                    // Winding a, c, b then b, c, d keeps both triangles facing the same way.
                    tris.Add(a); tris.Add(c); tris.Add(b);
                    tris.Add(b); tris.Add(c); tris.Add(d);
                }
            }
            mesh.Triangles = tris.ToArray();
            return mesh;
        }

        private static bool InsideDisc(Point3 p)
            => p.X * p.X + p.Z * p.Z <= AgarthaLayout.GroundRadius * AgarthaLayout.GroundRadius;

        private static float Clamp01(float v) => v < 0f ? 0f : (v > 1f ? 1f : v);
    }
}
