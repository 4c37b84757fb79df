namespace Beltera
{
    /// <summary>
    /// What a watched rewarded ad pays: gold for the ad button, picks for a map ad crate.
    /// </summary>
    public enum AdRwardType
    {
        AdButton,
        AdMoveBox,
    }
}
