namespace Beltera
{
    /// <summary>
    /// A creature: the player's, on the map, a trainer's or a task level's; mid is its species.
    /// </summary>
    public class Monster
    {
        public int id;
        public int mid;
        public string name;
        public int chance;
        public float height;
        public float weight;
        public int rarity;
        public float life;
        public float attack;
        public float skill_hurt;
        public int skill_times;
        public int catch_rate;
        public int run_rate;
        public int exp;
        public int level;
        public int ch;
    }
}
