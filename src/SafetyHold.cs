using Agartha.Core;
using UnityEngine;

namespace Agartha
{
    /// <summary>Holds a player still inside their own pocket until its terrain has collision below them.</summary>
    internal static class SafetyHold
    {
        /// <summary>
        /// After 20 s without ground the hold gives up, so the player is never frozen forever.
        /// </summary>
        private const float MaxHoldSeconds = 20f;

        private static bool _holding;
        private static bool _gaveUp;
        private static Vector3 _holdPos;
        private static float _holdStart;

        private static int SolidMask => LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain");

        public static void Tick()
        {
            Player me = Player.m_localPlayer;
            if (me == null)
            {
                return;
            }

            Vector3 pos = me.transform.position;
            bool originKnown = LocalPocket.TryGetOrigin(out Vector3 origin);

            // Detection: high in the sky with no known origin, or inside our pocket volume.
            bool inPocket = !originKnown && pos.y > 4000f && !Physics.Raycast(pos + Vector3.up, Vector3.down, 1000f, SolidMask, QueryTriggerInteraction.Ignore);
            inPocket = inPocket || (originKnown && LocalPocket.IsInside(pos));
            if (!inPocket)
            {
                _holding = false;
                _gaveUp = false;
                return;
            }

            RaycastHit hit = default;
            // The ray starts 200 m above the origin and runs 600 m down, covering the whole pocket
            // height.
            bool groundLoaded = originKnown
                             && Physics.Raycast(new Vector3(pos.x, origin.y + 200f, pos.z), Vector3.down,
                                                out hit, 600f, SolidMask, QueryTriggerInteraction.Ignore);

            var rb = me.GetComponent<Rigidbody>();
            // Once the hold has given up, it starts again only after the player has left this volume.
            if (!groundLoaded && !_gaveUp)
            {
                if (!_holding)
                {
                    _holding = true;
                    _holdPos = pos;
                    _holdStart = Time.time;
                    Plugin.Log.LogInfo($"Safety hold: Agartha ground not loaded yet, holding player at {pos:F0}.");
                }

                if (Time.time - _holdStart > MaxHoldSeconds)
                {
                    // Give up and eject (nearest gate exit if we know our origin, else leave in place).
                    _holding = false;
                    _gaveUp = true;
                    Plugin.Log.LogWarning($"Safety hold timed out after {MaxHoldSeconds}s at {pos:F0}.");
                    if (originKnown)
                    {
                        // The origin sits InteriorHeight above its gate, so subtracting it recovers the
                        // gate position for the exit.
                        me.TeleportTo(GateExit.Target(origin - new Vector3(0f, AgarthaLayout.InteriorHeight, 0f)), me.transform.rotation, distantTeleport: true);
                    }
                    return;
                }

                // Position is reset every frame and velocity zeroed so gravity cannot build up
                // while the ground loads.
                me.transform.position = _holdPos;
                if (rb != null)
                {
                    rb.linearVelocity = Vector3.zero;
                }
                return;
            }

            if (_holding)
            {
                _holding = false;
                // The player is snapped down only when floating more than 1 m above ground;
                // someone already lower is not moved up.
                if (pos.y > hit.point.y + 1f)
                {
                    me.transform.position = hit.point + Vector3.up * 0.5f;
                }
                if (rb != null)
                {
                    rb.linearVelocity = Vector3.zero;
                }
                Plugin.Log.LogInfo($"Safety hold released: ground at {hit.point:F0}.");
            }
        }
    }
}
