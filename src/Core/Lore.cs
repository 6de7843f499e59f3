/*
 * Holds the fixed set of readable stones for the pocket city. Each entry pairs a title and body
 * text with a placement given as X, Z and a yaw. ShamballaBuilder turns every entry into a
 * runestone block under the city root, so X and Z are offsets from that root, not world
 * coordinates.
 */
namespace Agartha.Core
{
    /// <summary>A readable stone inside the pocket.</summary>
    public struct LoreStone
    {
        public string Title;
        public string Text;
        /// <summary>
        /// Yaw is a rotation about the vertical axis in degrees. Height is not stored here; the
        /// placing code sets it.
        /// </summary>
        public float X, Z, Yaw;

        public LoreStone(string title, string text, float x, float z, float yaw)
        {
            Title = title; Text = text; X = x; Z = z; Yaw = yaw;
        }
    }

    public static class Lore
    {
        /// <summary>
        /// Readonly only stops the field from being reassigned, and its elements can still be
        /// replaced. Order decides only the order in which the stones are created.
        /// </summary>
        public static readonly LoreStone[] Stones =
        {
            new LoreStone("The Inner Sun",
                "Beneath the ice of the world's crown there burns a second sun. It does not rise and it does not set. Those who found it called it the Smoky God, and under its light no winter ever came.",
                3f, -12f, 180f),
            new LoreStone("The Builders",
                "The first people of this hollow land did not carve stone; they asked it, and the stone agreed. From its answers they raised Shamballa, a city of black marble and singing crystal.",
                -12f, 2f, 90f),
            new LoreStone("The Polar Gate",
                "One door alone was left open to the world above, far in the frozen north where no ship dares. The builders sealed every other path, for they had seen what walks on the surface.",
                12f, 2f, -90f),
            new LoreStone("The Silence",
                "The crystals sang for a thousand years and then, in a single night, fell quiet. No enemy came. No fire. The builders simply laid down their tools and walked into the light of the sun.",
                -6f, 14f, 160f),
            new LoreStone("To The One Who Descends",
                "You have come a long way through the cold to stand here, traveller. The city is yours now. Build if you must, but walk softly. Some say the builders are only sleeping.",
                6f, 14f, 200f)
        };
    }
}
