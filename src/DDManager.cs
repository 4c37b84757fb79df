using System.Collections.Generic;
using UnityEngine;
using XHFrameWork;
using Beltera;

/// <summary>
/// Puts the creatures that a lure drew onto the map, each on the subtile of a point 5 to 15 metres
/// from the avatar.
/// </summary>
public class DDManager : DDOLSingleton<DDManager>
{
    public void AutoGenMonsters(List<Monster> monsters)
    {
        Vector3 avatarPos = transform.Find("/Avatar").position;
        foreach (Monster mon in monsters)
        {
            Vector3 offset = Quaternion.Euler(0, Random.Range(0, 360), 0) * new Vector3(0, 0, Random.Range(5, 15));
            Coordinates pos = Coordinates.convertVectorToCoordinates(avatarPos + offset);
            Vector2 tile = pos.tileCoordinates(GameManger.TileZoom);
            // A tile's 8 x 8 subtiles are the tiles three zoom levels down.
            Vector2 subtile = pos.tileCoordinates(GameManger.TileZoom + 3) - tile * GameManger.SubTiles;
            GameManger.Instance.AddMapMonster(tile, subtile, mon);
        }
    }
}
