using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
using Beltera;

/// <summary>
/// A pet in the bag list or a team slot: picture, name, CP and level; an empty slot (SetPet(null))
/// shows nothing and answers -1 to GetPetID.
/// </summary>
public class PetBagCell : MonoBehaviour
{
    public Button ClickBtn;
    public Image PetImg;
    public Text NameLabel;
    public Text CPLabel;
    public Text LevelLabel;
    /// <summary>
    /// Combat power, the bag's sort key.
    /// </summary>
    public float PetCP;

    private int _petId = -1;

    public void SetPet(Monster mon)
    {
        if (mon == null)
        {
            _petId = -1;
            PetCP = 0;
            PetImg.sprite = null;
            NameLabel.text = CPLabel.text = LevelLabel.text = string.Empty;
            return;
        }
        PetImg.sprite = Resources.Load<Sprite>("PetIcons/" + mon.mid.ToString());
        UpdateData(mon);
    }

    public void UpdateData(Monster mon)
    {
        _petId = mon.id;
        PetCP = CountinUtil.GetPetCP(mon);
        NameLabel.text = mon.name;
        CPLabel.text = "CP " + ((int)PetCP).ToString();
        LevelLabel.text = UIManager.GetPetLevelColor(mon.rarity, mon.level);
    }

    public int GetPetID()
    {
        return _petId;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
