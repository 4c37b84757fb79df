/*
 * Blocks EventManager events until the player saves a valid name, then sends it to the server and
 * removes this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;
public class ChangeNameUI : MonoBehaviour
{
    public Button SaveBtn;
    public InputField InputText;
    void Start()
    {
        EventManager.BlockEventRecive = true;
        SaveBtn.onClick.AddListener(() =>
        {
            // Rejects an empty name or any casing of "player", and the block on events stays until
            // a valid name is given.
            if (InputText.text == string.Empty || InputText.text.ToLower() == "player") { Singleton<UIManager>.Instance.ShowLabelWarning("Name is invalid!", Color.blue); }
            else
            {
                Singleton<Beltera.NetManager>.Instance.ChangeName(InputText.text);
                Destroy(gameObject, 0.1f);
                EventManager.BlockEventRecive = false;
            }

        });
    }
}
