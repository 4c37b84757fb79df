using System;
using System.Collections.Generic;
using UnityEngine;
using XHFrameWork;

namespace Beltera
{
    /// <summary>
    /// The game's state: the player, the tables from sign-in and the map's objects, placed by the
    /// tile scheme; raises the events of the server's replies.
    /// </summary>
    public class GameManger : Singleton<GameManger>
    {
        /// <summary>
        /// Map tiles are slippy-map tiles at this zoom, each split into SubTiles x SubTiles.
        /// </summary>
        public const int TileZoom = 17;
        public const int SubTiles = 8;

        /// <summary>
        /// Name prefix and tag of a map object, by MapObjectType.
        /// </summary>
        static readonly string[] MapTags = { "Monster", "NPC", "Box", "Ad" };

        public Player ThePlayer = new Player();
        public Dictionary<int, Monster> UserMonsters = new Dictionary<int, Monster>();
        public Dictionary<int, Monster> MapMonsters = new Dictionary<int, Monster>();
        public Dictionary<int, Npc> MapNpcs = new Dictionary<int, Npc>();
        public Dictionary<int, MapTreasureBox> MapBoxes = new Dictionary<int, MapTreasureBox>();
        public Monster[] TaskMonsters;
        public Dictionary<int, TaskPrize> TaskPrizes = new Dictionary<int, TaskPrize>();
        public Dictionary<int, int> UserLevelInfo = new Dictionary<int, int>();
        public Dictionary<int, List<int>> MonsterLevelInfo = new Dictionary<int, List<int>>();
        public List<RankingPlayer> RankingLists = new List<RankingPlayer>();
        public int PlayerRank;
        public int ViewRange = 1;
        public int GiftboxDue;
        public int GiftboxTime;
        public int CatchCount;
        public int FightCount;
        public int LoginReward;
        public GameState State = GameState.Normal;
        public DateTime FlyShoeTime;

        private Dictionary<int, MapAdBox> _adBoxes = new Dictionary<int, MapAdBox>();
        /// <summary>
        /// Placed map objects by name, e.g. "Monster_12".
        /// </summary>
        private Dictionary<string, GameObject> _mapObjects = new Dictionary<string, GameObject>();

        public event Action<bool> UserInit;
        public event Action<FightResult> UserFightRecive;
        public event Action<int> UserRequestNpcRecived;
        public event Action<int> UserRequestTaskFightRecived;
        public event Action UserOnGiftRecived;

        /// <summary>
        /// Signs in with the device location, or with none (NetManager's default) while the
        /// location service is not running yet.
        /// </summary>
        public void InitGame()
        {
            if (Input.location.status == LocationServiceStatus.Stopped)
            {
                Input.location.Start();
            }
            // The sign-in reply asks for the ranking list afresh.
            RankingLists.Clear();
            if (Input.location.status == LocationServiceStatus.Running)
            {
                LocationInfo loc = Input.location.lastData;
                NetManager.Instance.UserInit(loc.latitude, loc.longitude, loc.altitude);
            }
            else
            {
                NetManager.Instance.UserInit();
            }
        }

        public void StartFlyShoe()
        {
            NetManager.Instance.Flyshoe();
        }

        /// <summary>
        /// The server took a pair of boots: the walking boost runs from now.
        /// </summary>
        public void OnStartFlyShoe()
        {
            FlyShoeTime = DateTime.Now;
            State = GameState.Walking;
        }

        public void OnUserInit(bool success)
        {
            if (UserInit != null)
                UserInit(success);
        }

        public void OnUserFightRecive(FightResult result)
        {
            if (UserFightRecive != null)
                UserFightRecive(result);
        }

        public void OnRequestNpcRecive(int npcId)
        {
            if (UserRequestNpcRecived != null)
                UserRequestNpcRecived(npcId);
        }

        public void OnUserTaskFightReive(int state)
        {
            if (UserRequestTaskFightRecived != null)
                UserRequestTaskFightRecived(state);
        }

        public void OnUserGiftRecived()
        {
            if (UserOnGiftRecived != null)
                UserOnGiftRecived();
        }

        /// <summary>
        /// The model of a creature species, a role (Npc), a treasure box or an ad crate.
        /// </summary>
        public GameObject LoadPrefab(MapObjectType type, int id)
        {
            switch (type)
            {
                case MapObjectType.Monster:
                    return Resources.Load<GameObject>("Pets/" + id.ToString());
                case MapObjectType.Npc:
                    return Resources.Load<GameObject>(UtilPath.GetRolePath(id));
                case MapObjectType.Box:
                    return Resources.Load<GameObject>("Prefabs/MapItem/Box");
                default:
                    return Resources.Load<GameObject>("Prefabs/MapItem/Ad");
            }
        }

        public void AddMapMonster(Vector2 tile, Vector2 subtile, Monster monster)
        {
            MapMonsters[monster.id] = monster;
            Place(MapObjectType.Monster, monster.id, monster.mid, tile, subtile);
        }

        public void AddMapNpc(Vector2 tile, Vector2 subtile, Npc npc)
        {
            MapNpcs[npc.id] = npc;
            GameObject go = Place(MapObjectType.Npc, npc.id, npc.model, tile, subtile);
            go.GetComponent<CharecterChangeCloth>().SetCloth(npc.model);
        }

        public void AddMapTreasureBox(Vector2 tile, Vector2 subtile, MapTreasureBox box)
        {
            MapBoxes[box.id] = box;
            Place(MapObjectType.Box, box.id, box.id, tile, subtile);
        }

        public void AddMapAdBox(Vector2 tile, Vector2 subtile, MapAdBox box)
        {
            _adBoxes[box.id] = box;
            Place(MapObjectType.Ad, box.id, box.id, tile, subtile);
        }

        public void RemoveMapObject(MapObjectType type, int id)
        {
            string name = MapTags[(int)type] + "_" + id.ToString();
            GameObject go;
            if (_mapObjects.TryGetValue(name, out go))
            {
                if (go != null)
                    GameObject.Destroy(go);
                _mapObjects.Remove(name);
            }
            switch (type)
            {
                case MapObjectType.Monster:
                    MapMonsters.Remove(id);
                    break;
                case MapObjectType.Npc:
                    MapNpcs.Remove(id);
                    break;
                case MapObjectType.Box:
                    MapBoxes.Remove(id);
                    break;
                case MapObjectType.Ad:
                    _adBoxes.Remove(id);
                    break;
            }
        }

        /// <summary>
        /// Puts the object at its subtile's centre, named and tagged by its type, with a collider
        /// for taps. An object already on the map (a tile sent again) stays as it is.
        /// </summary>
        GameObject Place(MapObjectType type, int id, int model, Vector2 tile, Vector2 subtile)
        {
            string name = MapTags[(int)type] + "_" + id.ToString();
            GameObject go;
            if (_mapObjects.TryGetValue(name, out go) && go != null)
                return go;

            go = GameObject.Instantiate(LoadPrefab(type, model));
            go.name = name;
            go.tag = MapTags[(int)type];
            Coordinates pos = Coordinates.fromTile(tile.x + (subtile.x + 0.5) / SubTiles, tile.y + (subtile.y + 0.5) / SubTiles, TileZoom);
            go.transform.position = pos.convertCoordinateToVector();
            go.AddComponent<SphereCollider>().radius = 3f;
            go.AddComponent<MapObjectComponent>().mapid = id;
            // Creatures leave the map after a while unless a catch cancels it.
            if (type == MapObjectType.Monster)
                go.AddComponent<DoAutoDestroy>();
            _mapObjects[name] = go;
            return go;
        }
    }
}
