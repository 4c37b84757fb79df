using UnityEngine;

/// <summary>
/// A gold-mine cell of a treasure box: it opens on its HitsToOpen-th hit.
/// </summary>
public class GoldMineCell : MonoBehaviour
{
    public int HitsToOpen = 3;
    private int _hits;

    public void ResetToBegin()
    {
        _hits = 0;
    }

    /// <summary>
    /// True while the hit counts (the cell is not open yet); opened is true on the hit that opens it.
    /// </summary>
    public bool DoDamage(out bool opened)
    {
        opened = false;
        if (_hits >= HitsToOpen)
            return false;
        _hits++;
        opened = _hits == HitsToOpen;
        return true;
    }
}
