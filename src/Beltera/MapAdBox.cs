namespace Beltera
{
    /// <summary>
    /// An ad crate on the map: watching its ad gives picks.
    /// </summary>
    public class MapAdBox
    {
        public int id;
        public int picks;

        public MapAdBox(int id, int picks)
        {
            this.id = id;
            this.picks = picks;
        }
    }
}
