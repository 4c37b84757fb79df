using System.Collections.Generic;
using UnityEngine;
using Beltera;

/// <summary>
/// The player on the map ("/Avatar"): stands at the device location, in metres from the first fix,
/// or walks by joystick during a boost; entering a new tile asks for the tiles around it. The map
/// camera ("/Main Camera") keeps its offset from the avatar.
/// </summary>
public class MoveAvatar : MonoBehaviour
{
    /// <summary>
    /// Metres a second while walking by joystick.
    /// </summary>
    public float WalkSpeed = 5f;

    private bool _freeMove;
    private bool _walking;
    private Vector3 _dir;
    private bool _hasFix;
    private Vector2 _tile;
    private Transform _camTrans;
    private Vector3 _camOffset;

    void Start()
    {
        Input.location.Start();
        _camTrans = transform.Find("/Main Camera");
        _camOffset = _camTrans.position - transform.position;
        ChangeRole(GameManger.Instance.ThePlayer.model);
    }

    void Update()
    {
        if (_freeMove && _hasFix)
        {
            // dir.x walks east (+x), dir.y north (+z).
            if (_walking)
                transform.position += new Vector3(_dir.x, 0f, _dir.y) * WalkSpeed * Time.deltaTime;
        }
        else if (Input.location.status == LocationServiceStatus.Running)
        {
            LocationInfo fix = Input.location.lastData;
            Coordinates here = new Coordinates(fix.latitude, fix.longitude);
            // The first fix of this scene is the map's origin: the avatar starts at (0, 0, 0).
            if (!_hasFix)
                Coordinates.worldOrigin = here;
            transform.position = here.convertCoordinateToVector();
        }
        else
        {
            return;
        }
        _camTrans.position = transform.position + _camOffset;

        Vector2 tile = Coordinates.convertVectorToCoordinates(transform.position).tileCoordinates(GameManger.TileZoom);
        if (!_hasFix || tile != _tile)
        {
            _hasFix = true;
            _tile = tile;
            RequestTiles();
        }
    }

    /// <summary>
    /// The tiles within GameManger.ViewRange of the avatar's tile, e.g. 3 x 3 for range 1.
    /// </summary>
    void RequestTiles()
    {
        int range = GameManger.Instance.ViewRange;
        List<Vector2> tiles = new List<Vector2>();
        for (int x = -range; x <= range; x++)
        {
            for (int y = -range; y <= range; y++)
            {
                tiles.Add(new Vector2(_tile.x + x, _tile.y + y));
            }
        }
        NetManager.Instance.MapTiles(tiles);
    }

    public void ChangeRole(int model)
    {
        CharecterChangeCloth cloth = GetComponentInChildren<CharecterChangeCloth>();
        if (cloth != null)
            cloth.SetCloth(model);
    }

    /// <summary>
    /// The boost starts: the avatar leaves the device location and walks by joystick.
    /// </summary>
    public void SetCanFreeMove()
    {
        _freeMove = true;
    }

    /// <summary>
    /// The boost ends: the avatar goes back to the device location.
    /// </summary>
    public void GoBack()
    {
        _freeMove = false;
        GameManger.Instance.State = GameState.Normal;
        JoyStickEnd();
    }

    public void JoyStickBegin()
    {
        _walking = true;
    }

    public void JoystickMoving(Vector3 dir)
    {
        _dir = dir;
    }

    public void JoyStickEnd()
    {
        _walking = false;
        _dir = Vector3.zero;
    }
}
