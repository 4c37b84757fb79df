using UnityEngine;

public class UtilLayerTags
{
    /// <summary>
    /// Moves the object and all its children to the named layer, e.g. "UI" for a model shown in a
    /// view.
    /// </summary>
    public static void SetLayer(Transform trans, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        foreach (Transform t in trans.GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = layer;
        }
    }
}
