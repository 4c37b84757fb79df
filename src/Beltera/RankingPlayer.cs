using System.Collections.Generic;

namespace Beltera
{
    /// <summary>
    /// A row of the ranking list; TopValue is the rank, from 1.
    /// </summary>
    public class RankingPlayer
    {
        public int level;
        public string name;
        public int cups;
        public int TopValue;
        public List<RankingPetUnit> pets = new List<RankingPetUnit>();
    }
}
