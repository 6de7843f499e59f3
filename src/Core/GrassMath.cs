using System;

namespace Agartha.Core
{
    public static class GrassMath
    {
        private const float PlazaSoftness = 0.15f;

        /// <summary>
        /// Amount per patch that gives the same instances-per-square-metre as the vanilla activation,
        /// times a density multiplier, softened inside the plaza.
        /// </summary>
        public static int AmountPerPatch(int vanillaAmount, float amountScale, float vanillaPatch, float ourPatch, float density, bool plaza)
        {
            // Area ratio scales the count by patch size; patch sizes below 1 are treated as 1 to
            // avoid dividing by zero.
            float areaRatio = ourPatch * ourPatch / Math.Max(1f, vanillaPatch * vanillaPatch);
            // Example: 10 × 1 × (20²/10² = 4) × 1 gives 40; inside the plaza it becomes 6.
            return (int)Math.Round(vanillaAmount * amountScale * areaRatio * density * (plaza ? PlazaSoftness : 1f));
        }
    }
}
