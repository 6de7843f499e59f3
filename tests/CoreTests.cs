/*
 * Tests for the pure core math, run without a game world: pocket terrain heights and ground mesh,
 * point scatter around clearings, sharing a vegetation budget between classes, and grass per
 * patch. Each test builds the core type directly from a seed or plain numbers and checks the
 * results.
 */
using System.Linq;
using Agartha.Core;
using Xunit;

namespace Agartha.Tests
{
    public class PocketTerrainTests
    {
        [Fact]
        public void SameSeedGivesTheSameHeights()
        {
            var a = new PocketTerrain(42);
            var b = new PocketTerrain(42);
            var c = new PocketTerrain(43);
            Assert.Equal(a.Height(17.5f, -60f), b.Height(17.5f, -60f));
            // Equality is checked on Height and inequality on RawHeight, both at the same spot
            // (17.5, -60).
            Assert.NotEqual(a.RawHeight(17.5f, -60f), c.RawHeight(17.5f, -60f));
        }

        [Fact]
        public void PlazaAndArrivalPadAreFlatAtTheirLevels()
        {
            var t = new PocketTerrain(5);
            // (20, 60) lies 25 m from (0, 45), inside the 32 m plaza clearing used in
            // ScatterTests, so it is held at the same level 4. The last argument allows 4 decimal
            // places.
            Assert.Equal(4f, t.Height(0f, 45f), 4);
            Assert.Equal(4f, t.Height(20f, 60f), 4);
            // (5, -20) is about 5.8 m from (0, -23), inside the 16 m pad clearing, so it is flat
            // at 3 too.
            Assert.Equal(3f, t.Height(0f, -23f), 4);
            Assert.Equal(3f, t.Height(5f, -20f), 4);
            // ArrivalHeight on the pad gives 4, one more than the pad's ground level of 3.
            Assert.Equal(4f, t.ArrivalHeight(0f, -20f), 4);
        }

        [Fact]
        public void RimRisesTowardsTheEdge()
        {
            var t = new PocketTerrain(9);
            // The height at radius 120 must exceed the height at 70 by more than 20. The second
            // check looks along another axis.
            Assert.True(t.RawHeight(0f, 120f) > t.RawHeight(0f, 70f) + 20f);
            Assert.True(t.RawHeight(-120f, 0f) > 25f);
        }

        [Fact]
        public void MeshKeepsOnlyQuadsInsideTheGroundDisc()
        {
            TerrainMeshData mesh = new PocketTerrain(1).BuildMesh();
            // 126 × 126 vertices is a grid of 125 × 125 quads.
            Assert.Equal(126 * 126, mesh.Vertices.Length);
            Assert.NotEmpty(mesh.Triangles);
            // Every vertex that any triangle uses must lie within 125 m of the centre on the XZ
            // plane.
            Assert.All(mesh.Triangles, i => Assert.True(mesh.Vertices[i].X * mesh.Vertices[i].X + mesh.Vertices[i].Z * mesh.Vertices[i].Z <= 125f * 125f));
            // A full grid would use 6 indices per quad. Staying under 80% of that shows the corner
            // quads are dropped.
            Assert.True(mesh.Triangles.Length < 125 * 125 * 6 * 0.8);
        }
    }

    public class ScatterTests
    {
        [Fact]
        public void NoPointFallsInAClearingOrOutsideTheDisc()
        {
            var clear = new[] { new Disc(0f, 45f, 32f), new Disc(0f, -23f, 16f) };
            var points = Scatter.Points(3, 400, 119f, clear);
            // All 400 points are found, so the tries cap is not reached with these clearings.
            Assert.Equal(400, points.Count);
            Assert.All(points, p => Assert.True(p.x * p.x + p.z * p.z <= 119f * 119f));
            // The check is ">=", so a point exactly on a clearing's edge still passes.
            Assert.All(points, p => Assert.All(clear, d => Assert.True((p.x - d.X) * (p.x - d.X) + (p.z - d.Z) * (p.z - d.Z) >= d.R * d.R)));
        }

        [Fact]
        public void TheTriesCapEndsANearlyBlockedDisc()
        {
            // A 99.9 m clearing leaves only a thin ring of the 100 m disc. The call must still
            // return, with fewer than the 50 points asked for.
            var points = Scatter.Points(3, 50, 100f, new[] { new Disc(0f, 0f, 99.9f) });
            Assert.True(points.Count < 50);
        }
    }

    public class VegetationBudgetTests
    {
        [Fact]
        public void UnderTheCapTheWantedCountsStand()
        {
            int[] wanted = { 100, 0, 200 };
            int[] shared = VegetationBudget.Share(wanted, 600);
            Assert.Equal(wanted, shared);
            Assert.NotSame(wanted, shared);
        }

        [Fact]
        public void OverTheCapEachClassKeepsOneAndTheRestIsSharedInProportion()
        {
            // The expected values fit this reading: set aside one for each class that wants any
            // (2), share the remaining 598 as 300/800 and 500/800 rounded down (224 and 373), then
            // add the one back. That gives 225 and 374, 599 in all. The class wanting 0 stays at
            // 0.
            Assert.Equal(new[] { 225, 374, 0 }, VegetationBudget.Share(new[] { 300, 500, 0 }, 600));
            Assert.True(VegetationBudget.Share(new[] { 1000, 1, 7 }, 600).Sum() <= 600);
        }

        [Fact]
        public void ACapBelowTheClassCountStillGivesEachClassOne()
        {
            // With a cap of 2 and three classes, each class still gets 1, so the total of 3
            // exceeds the cap.
            Assert.Equal(new[] { 1, 1, 1 }, VegetationBudget.Share(new[] { 10, 20, 30 }, 2));
        }
    }

    public class GrassMathTests
    {
        [Fact]
        public void AmountScalesWithTheAreaRatioAndSoftensInThePlaza()
        {
            Assert.Equal(40, GrassMath.AmountPerPatch(10, 1f, 10f, 20f, 1f, false));
            Assert.Equal(6, GrassMath.AmountPerPatch(10, 1f, 10f, 20f, 1f, true));
            Assert.Equal(1600, GrassMath.AmountPerPatch(1, 1f, 0.5f, 40f, 1f, false));
        }
    }
}
