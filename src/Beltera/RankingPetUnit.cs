/*
 * A ranking row's pet; the list shows its name and level.
 */
namespace Beltera
{
    public class RankingPetUnit
    {
        public int id;
        public string name;
        public int level;
    }
}
