/*
 * Rates a monster's combat power: square root of life times its blended hit damage.
 */
using UnityEngine;
using Beltera;

public class CountinUtil
{
    public static float GetPetCP(Monster mon)
    {
        float cp = Mathf.Sqrt(mon.life * (mon.attack * mon.skill_times + mon.skill_hurt) / (mon.skill_times + 1f));
        return cp;
    }


}
