/*
 * Caches the local player's pocket origin from the nearest gate, and tests whether a point lies
 * within that pocket.
 */
using Agartha.Core;
using UnityEngine;

namespace Agartha
{
    /// <summary>Where the local player's pocket is (its floor centre), derived from their nearest gate.</summary>
    internal static class LocalPocket
    {
        private static float _nextLookup;
        private static bool _known;
        private static Vector3 _origin;

        public static bool TryGetOrigin(out Vector3 origin)
        {
            Player me = Player.m_localPlayer;
            if (me != null && Time.time >= _nextLookup)
            {
                _known = GateLocation.TryFindGate(me.transform.position, out Vector3 gate);
                _origin = GateLocation.InteriorOrigin(gate);
                // Once a gate is found the lookup is repeated only every 5 seconds, and every 0.25
                // seconds while none is found. For example, a success at time 100 means no new
                // search until 105. When the player is missing, the last cached values are
                // returned.
                _nextLookup = Time.time + (_known ? 5f : 0.25f);
            }
            origin = _origin;
            return _known;
        }

        public static bool IsInside(Vector3 pos)
        {
            if (!TryGetOrigin(out Vector3 origin))
            {
                return false;
            }
            // A point counts as inside when it is less than 300 below the origin and its
            // horizontal distance from it is under DomeRadius. There is no upper height limit.
            bool inside = pos.y > origin.y - 300f
                          && new Vector2(pos.x - origin.x, pos.z - origin.z).magnitude < AgarthaLayout.DomeRadius;
            return inside;
        }
    }
}
