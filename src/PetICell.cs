using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Beltera;

/// <summary>
/// A fighter on the fight screen: picture, name and life; an attack swells it, a hit flashes it red
/// and a dead fighter turns grey with life 0.
/// </summary>
public class PetICell : MonoBehaviour
{
    public Image PetImg;
    public Text NameLabel;
    public Text LifeLabel;

    public void SetPet(Monster mon)
    {
        PetImg.sprite = Resources.Load<Sprite>("PetIcons/" + mon.mid.ToString());
        NameLabel.text = mon.name;
        LifeLabel.text = ((int)mon.life).ToString();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void DoAttack()
    {
        transform.DOScale(1.2f, 0.25f).SetLoops(2, LoopType.Yoyo);
    }

    public void DoDamage()
    {
        PetImg.DOColor(Color.red, 0.25f).SetLoops(2, LoopType.Yoyo);
    }

    public void Die()
    {
        LifeLabel.text = "0";
        PetImg.color = Color.gray;
    }
}
