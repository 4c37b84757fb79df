namespace Beltera
{
    /// <summary>
    /// What winning a task level gives.
    /// </summary>
    public class TaskPrize
    {
        public int gold;
        public int balls;
        public int candy;
    }
}
