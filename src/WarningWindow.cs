/*
 * Fills one warning window from a message, wires its buttons and optional auto-close, and on
 * closing runs the message's result callback.
 */
using UnityEngine;
using UnityEngine.UI;
using XHFrameWork;

public class WarningWindow : MonoBehaviour
{
    public Text message;
    public Text title;
    public Button OkButton;
    public Button CancelButton;
    public Text okText;
    public Text cancelText;


    /// <summary>
    /// Callback taken from the last shown message, run by Close whichever way the window closes.
    /// </summary>
    WarningResult result;


    public void ShowMsgWindow(WarningMessage value)
    {
        message.text = value.Message;
        title.text = value.Title;
        result = value.result;

        // An empty OkString keeps the label's current text.
        if (value.OkString != string.Empty)
        {
            okText.text = value.OkString;
        }

        if (value.CancelString != string.Empty && CancelButton != null)
        {
            cancelText.text = value.CancelString;
        }

        // A pending auto-close belongs to the message this one replaces.
        CancelInvoke("Close");
        if (value.Delay > 0)
        {
            Invoke("Close", value.Delay);
        }
        this.gameObject.SetActive(true);
        // Moves the window last among its siblings so it draws above them.
        this.gameObject.transform.SetAsLastSibling();

        if (OkButton != null)
        {
            // Removing before adding keeps one handler per button when the window is reused for
            // several messages.
            OkButton.onClick.RemoveListener(OnOkClicked);
            OkButton.onClick.AddListener(OnOkClicked);
        }

        if (CancelButton != null)
        {
            CancelButton.onClick.RemoveListener(Cancel);
            CancelButton.onClick.AddListener(Cancel);
        }
    }

    public void OnOkClicked()
    {
        // The manager is told of the click before Close hides the window and runs the callback.
        DDOLSingleton<WarningWindowManager>.Instance.ClickOKBtn();
        Close();
    }

    public void Close()
    {
        if (IsInvoking("Close"))
        {
            CancelInvoke("Close");
        }

        this.gameObject.SetActive(false);
        if (result != null)
        {
            result();
        }
    }

    public void Cancel()
    {
        DDOLSingleton<WarningWindowManager>.Instance.ClickCancelBtn();
        Close();
    }

}
