/*
 * Builds a scaled cube carrying a Doorway component that the player can hover and use. Using it
 * teleports the local player, either into the pocket or back to the gate's surface exit. The gate
 * position comes from an enclosing Location when there is one, and otherwise from the nearest-gate
 * lookup.
 */
using UnityEngine;

namespace Agartha;

// A stylized doorway: a tall, thin stone monolith that can be read from a
// distance.
internal class Doorway : MonoBehaviour, Hoverable, Interactable
{
    private static readonly Vector3 DescendSize = new(4.4f, 12f, 0.8f);
    private static readonly Vector3 AscendSize = new(2.2f, 3f, 0.4f);
    public DoorKind Kind;

    // Static so GateVisuals can create a doorway under any parent.
    public static GameObject CreateDoor(Transform parent, Vector3 localPos, DoorKind kind)
    {
        // The cube primitive already carries a collider and a MeshRenderer, which the layer and
        // material below rely on.
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = kind == DoorKind.Descend ? "DescendDoor" : "AscendDoor";
        go.layer = LayerMask.NameToLayer("static_solid"); // Solid within your reach.
        go.transform.SetParent(parent, false);
        Vector3 size = kind == DoorKind.Descend ? DescendSize : AscendSize;
        // The cube is centred on its pivot, so lifting it by half its height puts its base at
        // localPos; for example, the 12 m descend door is raised 6 m.
        go.transform.localPosition = localPos + new Vector3(0f, size.y / 2f, 0f);
        go.transform.localScale = size;

        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        Material rock = MaterialFinder.RockMaterial();
        // If no rock material is found, the primitive keeps its default material.
        if (rock != null) mr.sharedMaterial = rock;          // Reads as stone at a distance.

        go.AddComponent<Doorway>().Kind = kind;
        return go;
    }

    public string GetHoverText() =>
        Localization.instance.Localize($"{GetHoverName()}\n[<color=yellow><b>$KEY_Use</b></color>] {(Kind == DoorKind.Descend ? "Descend" : "Ascend")}");

    public string GetHoverName() => Kind == DoorKind.Descend ? "Descend into Agartha" : "Ascend";

    public float GetHoverOffset() => 0f;

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        // Held use, non-players and remote players are refused, so only a single press by the
        // local player teleports.
        if (hold || user is not Player p || p != Player.m_localPlayer) return false;

        // Used from the gate, or from Agartha.
        Location loc = GetComponentInParent<Location>();
        Vector3 gate;
        if (loc != null) gate = loc.transform.position;
        else if (!GateLocation.TryFindGate(transform.position, out gate))
        {
            Plugin.WarnOnce("doorgate", "Doorway could not find its Polar Gate.");
            return false;
        }

        // Descend aims at the pocket arrival point above the gate; any other kind goes to the
        // surface exit beside it.
        Vector3 target = Kind == DoorKind.Descend ? Arrival.InsideTarget(gate) : GateExit.Target(gate);
        p.TeleportTo(target, p.transform.rotation, true);
        return true;
    }

    /// <summary>
    /// Using an item on the door does nothing.
    /// </summary>
    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}
