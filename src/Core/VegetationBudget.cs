using System;
using System.Linq;

namespace Agartha.Core
{
    /// Scales wanted counts down to a cap: every positive class keeps at least one,
    /// the rest is shared in proportion.
    public static class VegetationBudget
    {
        public static int[] Share(int[] wanted, int cap)
        {
            int total = wanted.Sum();
            // The clone keeps callers from sharing the input array.
            if (total <= cap) return (int[])wanted.Clone();

            int classes = wanted.Count(w => w > 0);
            // The cap minus one per class is shared out; e.g. wanted {300, 500, 0}, cap 600: scale
            // 598/800, giving {225, 374, 0}.
            double scale = (double)Math.Max(0, cap - classes) / total;
            // Floor keeps the sum at or below cap while cap >= classes; if cap < classes, each
            // class still gets 1 and the sum exceeds cap.
            return wanted.Select(w => w <= 0 ? 0 : 1 + (int)Math.Floor(w * scale)).ToArray();
        }
    }
}
