/*
 * Makes a visual-only copy of a prefab. It instantiates the copy under an inactive holder, so the
 * copy's scripts never receive Awake or OnEnable. It strips every MonoBehaviour and Rigidbody over
 * three passes, then reparents the copy and activates it.
 */
using UnityEngine;

namespace Agartha
{
    /// <summary>Visual-only copies of vanilla pieces: every behaviour is destroyed before the object goes active.</summary>
    internal static class VisualClone
    {
        public static GameObject Create(GameObject source, Transform parent)
        {
            var holder = new GameObject("Agartha_CloneHolder");
            holder.SetActive(false);
            GameObject go = Object.Instantiate(source, holder.transform, false);
            for (int pass = 0; pass < 3; pass++)
            {
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (b != null) Object.DestroyImmediate(b);
                }
                foreach (Rigidbody rb in go.GetComponentsInChildren<Rigidbody>(true))
                {
                    if (rb != null) Object.DestroyImmediate(rb);
                }
            }
            go.transform.SetParent(parent, false);
            // The holder is destroyed only after the copy has been moved out of it.
            Object.Destroy(holder);
            go.SetActive(true);
            return go;
        }
    }
}
