/// <summary>
/// The gains of an hourly gift. A first gift gives lures, the others boots.
/// </summary>
public class GiftPerHour
{
    public int balls;
    public int candy;
    public int boots;
    public int lures;
    public bool isLure;

    public GiftPerHour(int balls, int candy, int bait, int shoes)
    {
        this.balls = balls;
        this.candy = candy;
        this.lures = bait;
        this.boots = shoes;
        isLure = bait > 0;
    }
}
