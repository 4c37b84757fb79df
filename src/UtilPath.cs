using UnityEngine;

/// <summary>
/// Resources paths of the models and cells.
/// </summary>
public class UtilPath
{
    public static string GetPlayerCloth(int index)
    {
        return "cloth" + index.ToString();
    }

    /// <summary>
    /// Every role shares one model; GetPlayerCloth dresses it as the role.
    /// </summary>
    public static string GetRolePath(int model)
    {
        return "Prefabs/Role/Player";
    }

    public static string GetUIPetCellPath()
    {
        return "Prefabs/Cells/PetICell";
    }

    /// <summary>
    /// One of the species 1..12.
    /// </summary>
    public static string GetOneRandomPet()
    {
        return "Pets/" + Random.Range(1, 13).ToString();
    }
}
