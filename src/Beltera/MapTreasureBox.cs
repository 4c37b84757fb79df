using System.Collections.Generic;

namespace Beltera
{
    /// <summary>
    /// A treasure box on the map: number cells, each opened on GoldMineCell.HitsToOpen hits (the
    /// server's pick_per_box is kept, nothing reads it) and giving its prize_* entry; the extra_*
    /// prizes come with the last cell.
    /// </summary>
    public class MapTreasureBox
    {
        public int id;
        public int pick_per_box;
        public int number;
        public int extra_ball;
        public int extra_candy;
        public int extra_exp;
        public List<int> prize_ball;
        public List<int> prize_candy;
        public List<int> prize_exp;

        public MapTreasureBox(int id, int pick_per_box, int number, int extra_ball, int extra_candy, int extra_exp, List<int> prize_ball, List<int> prize_candy, List<int> prize_exp)
        {
            this.id = id;
            this.pick_per_box = pick_per_box;
            this.number = number;
            this.extra_ball = extra_ball;
            this.extra_candy = extra_candy;
            this.extra_exp = extra_exp;
            this.prize_ball = prize_ball;
            this.prize_candy = prize_candy;
            this.prize_exp = prize_exp;
        }
    }
}
