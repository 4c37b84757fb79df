/*
 * A fight's outcome: whether it was won, its turns, and its prize amounts.
 */
using System.Collections.Generic;

namespace Beltera
{
    public class FightResult
    {
        public bool isWin;
        public List<FightTurn> turns;
        public int prize_exp;
        public int prize_cups;
        public int prize_expbooks;
    }
}
