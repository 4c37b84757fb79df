using UnityEngine;

/// <summary>
/// On a map object: the id of its data in GameManger (MapMonsters, MapNpcs, MapBoxes, ad crates).
/// </summary>
public class MapObjectComponent : MonoBehaviour
{
    public int mapid;
}
