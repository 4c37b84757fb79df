namespace Beltera
{
    /// <summary>
    /// Walking while the boots' boost runs.
    /// </summary>
    public enum GameState
    {
        Normal,
        Walking,
    }
}
