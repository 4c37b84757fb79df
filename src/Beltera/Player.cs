/*
 * Holds the signed-in player's profile, currencies, items, position and team slots; the two checks
 * read only the three team slots.
 */
namespace Beltera
{
    /// <summary>
    /// The signed-in player; mon1..mon3 hold the battle team's monster ids, -1 for an empty slot.
    /// </summary>
    public class Player
    {
        public string name = string.Empty;
        public int model;
        public int gold;
        public int level;
        public int exp;
        public int cups;
        public int balls;
        public int picks;
        public int bait;
        public int candy;
        public int expbooks;
        public float lat;
        public float lon;
        public int shoes;
        public int mon1 = -1;
        public int mon2 = -1;
        public int mon3 = -1;
        public int task;

        public bool IsTeamFull()
        {
            // Full only when none of the three slots holds -1.
            return mon1 != -1 && mon2 != -1 && mon3 != -1;
        }

        public bool IsInBattleTeam(int id)
        {
            // The id != -1 test keeps -1 from matching an empty slot.
            return id != -1 && (id == mon1 || id == mon2 || id == mon3);
        }
    }
}
