/*
 * Extension that gives a GameObject and every descendant, recursively, the same layer.
 */
using UnityEngine;
public static class ExtentionClass
{
    public static void SetLayerRecursive(this GameObject o, int layer)
    {
        o.layer = layer;

        foreach (Transform t in o.transform)
        {
            t.gameObject.SetLayerRecursive(layer);
        }
    }
}
