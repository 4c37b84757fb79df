/*
 * Switches among three warning windows, blue, red and yes-or-no: ShowWarning hides all of them,
 * then activates and fills the one the message's type selects.
 */
using UnityEngine;

public class WarningContainer : MonoBehaviour {

    public WarningWindow RedWarning;
    public WarningWindow BlueWarning;
    public WarningWindow YesOrNoWarning;
    // Use this for initialization
    void Awake ()
    {
        // Starts with every window hidden; HideAll uses all three fields, so none may be left
        // unassigned.
        this.HideAll();
	}

    public void ShowWarning(WarningMessage msg)
    {
        this.HideAll();

        // A type outside these three cases leaves every window hidden.
        switch (msg.MessageType)
        {
            case WarningMessage.MessageEnumType.BlueWarning:
                {
                    this.BlueWarning.gameObject.SetActive(true);
                    // The window is activated before ShowMsgWindow fills it and schedules any
                    // auto-close.
                    this.BlueWarning.ShowMsgWindow(msg);
                }
                break;
            case WarningMessage.MessageEnumType.RedWarning:
                {
                    this.RedWarning.gameObject.SetActive(true);
                    this.RedWarning.ShowMsgWindow(msg);
                }
                break;
            case WarningMessage.MessageEnumType.YesOrNoWarning:
                {
                    this.YesOrNoWarning.gameObject.SetActive(true);
                    this.YesOrNoWarning.ShowMsgWindow(msg);
                }
                break;
        }
    }


    public void Hide(WarningMessage.MessageEnumType type)
    {
        // Unlike ShowWarning, this hides one window and leaves the others as they are; it does not
        // run the window's result callback.
        switch (type)
        {
            case WarningMessage.MessageEnumType.BlueWarning:
                {
                    this.BlueWarning.gameObject.SetActive(false);
                }
                break;
            case WarningMessage.MessageEnumType.RedWarning:
                {
                    this.RedWarning.gameObject.SetActive(false);
                }
                break;
            case WarningMessage.MessageEnumType.YesOrNoWarning:
                {
                    this.YesOrNoWarning.gameObject.SetActive(false);
                }
                break;
        }
    }

    public void HideAll()
    {
        this.BlueWarning.gameObject.SetActive(false);
        this.RedWarning.gameObject.SetActive(false);
        this.YesOrNoWarning.gameObject.SetActive(false);
    }
}
