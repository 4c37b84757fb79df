using System.Collections.Generic;

namespace Beltera
{
    /// <summary>
    /// A trainer to fight, on the map or found by the fight button.
    /// </summary>
    public class Npc
    {
        public int id;
        public string name;
        public int isplayer;
        public int userid;
        public int cups;
        public int level;
        public int model;
        public List<Monster> monsters = new List<Monster>();
    }
}
