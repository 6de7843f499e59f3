using System;
using System.Linq;
using UnityEngine;

namespace Agartha;

// The Polar Gate world object: a circle of natural rocks, and one door
// that descends to Agartha.
internal static class GateVisuals
{
    private const int RingCount = 10;
    private const float RingRadius = 9f;

    public static void Build(Transform parent)
    {
        BuildRockRing(parent);
        Doorway.CreateDoor(parent, Vector3.zero, DoorKind.Descend);
    }

    // Rock_* vanilla prefabs only exist once ZNetScene is loaded; without
    // it the ring is skipped.
    private static void BuildRockRing(Transform parent)
    {
        // Up to four rock prefabs, sorted by name, so every client builds the same ring.
        GameObject[] rocks = ZNetScene.instance == null ? Array.Empty<GameObject>()
            : ZNetScene.instance.m_prefabs
                .Where(p => p != null && p.name.ToLowerInvariant().StartsWith("rock")
                    && p.GetComponentInChildren<MeshRenderer>(true) != null)
                // Deterministic order.
                .OrderBy(p => p.name).Take(4).ToArray();
        if (rocks.Length == 0)
        {
            Plugin.WarnOnce("gaterocks", "No vanilla rock prefabs found; Polar Gate has no rock ring.");
            return;
        }

        for (int i = 0; i < RingCount; i++)
        {
            // Ten rocks 36 degrees apart on a 9 m circle; rock i is prefab i mod the count found.
            float a = i * Mathf.PI * 2f / RingCount;
            GameObject rock = VisualClone.Create(rocks[i % rocks.Length], parent);
            rock.transform.localPosition = new Vector3(Mathf.Cos(a) * RingRadius, 0f, Mathf.Sin(a) * RingRadius);
            // Yaw steps of 37 degrees keep neighbouring rocks from looking identical.
            rock.transform.localRotation = Quaternion.Euler(0f, i * 37f, 0f);
        }
    }

}
