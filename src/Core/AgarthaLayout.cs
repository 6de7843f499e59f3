/*
 * Fixed dimensions and positions for the interior, in world units: the terrain grid, hill and rim
 * heights, landmark and pad locations, and vegetation limits. PocketTerrain reads the grid, rim,
 * flattening and landmark values to build its height field and mesh.
 */
namespace Agartha.Core
{
    public static class AgarthaLayout
    {
        public const float InteriorHeight = 5000f;
        public const float Size = 250f;
        public const float GridSpacing = 2f;
        /// <summary>
        /// 126 vertices at a GridSpacing of 2 span 125 steps, or 250 units, which matches Size, so
        /// the grid runs from -125 to 125, the GroundRadius.
        /// </summary>
        public const int VertsPerSide = 126;
        public const float HillHeight = 10f;
        public const float RimStart = 0.65f;
        public const float RimEnd = 1.1f;
        public const float RimHeight = 35f;
        public const float GroundRadius = 125f;
        public const float WallHeight = 100f;
        public const float DomeRadius = 150f;
        public const float SunHeight = 90f;
        public const float ArrivalX = 0f;
        public const float ArrivalZ = -20f;
        public const float AscendDoorX = 0f;
        public const float AscendDoorZ = -26f;
        public const float ShamballaX = 0f;
        public const float ShamballaZ = 45f;
        public const float ShamballaRadius = 28f;
        public const float PlazaHeight = 4f;
        public const float FlattenBand = 8f;
        public const float ArrivalPadZ = -23f;
        public const float ArrivalPadRadius = 10f;
        public const float ArrivalPadHeight = 3f;
        public const int VegetationCap = 600;
        public const float VegetationZones = 12f;
        public const float GrassPatch = 16f;
        public const float GrassDensity = 1.5f;
        public const int MaxGrassPerRenderer = 1000;
    }
}
