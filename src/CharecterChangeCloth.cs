/*
 * Puts a role's texture on every MeshRenderer under this object, loading it from Resources under
 * the fixed folder plus the name that UtilPath returns for the role index.
 */
using UnityEngine;

public class CharecterChangeCloth : MonoBehaviour
{
    private string Path = "Models/Player/2rd/";
    // Use this for initialization
    void Start()
    {
    }
    // 角色对应的服装。
    public void SetCloth(int index)
    {
        MeshRenderer[] renderers = this.transform.GetComponentsInChildren<MeshRenderer>();
        string thePath = UtilPath.GetPlayerCloth(index);
        Texture texture = Resources.Load<Texture>(Path + thePath);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material.mainTexture = texture;
        }
    }
}
