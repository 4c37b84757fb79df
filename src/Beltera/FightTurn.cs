namespace Beltera
{
    /// <summary>
    /// One exchange of a fight; winner 0 is the player's front monster.
    /// </summary>
    public struct FightTurn
    {
        public int winner;
        public int id;
        public int remain_life;
    }
}
