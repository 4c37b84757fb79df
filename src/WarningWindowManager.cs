using UnityEngine;
using XHFrameWork;

/// <summary>
/// Shows warning boxes in the current scene's WarningContainer and runs the OK or Cancel callback
/// given with the box on the matching click.
/// </summary>
public class WarningWindowManager : DDOLSingleton<WarningWindowManager>
{
    public event WarningResult onOKBtnClicked;
    private WarningResult _onCancelBtnClicked;
    private WarningContainer _container;

    public void ShowMesasgeBox(WarningMessage msg, WarningResult ok = null, WarningResult cancel = null)
    {
        // Each box brings its own callbacks in place of the last box's.
        onOKBtnClicked = ok;
        _onCancelBtnClicked = cancel;
        if (_container == null)
        {
            GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Views/WarningContainer"));
            go.name = "WarningContainer";
            _container = go.GetComponent<WarningContainer>();
        }
        _container.transform.SetAsLastSibling();
        _container.ShowWarning(msg);
    }

    public void ClickOKBtn()
    {
        // Cleared before the call, so a callback may show the next box with its own.
        WarningResult ok = onOKBtnClicked;
        onOKBtnClicked = null;
        _onCancelBtnClicked = null;
        if (ok != null)
            ok();
    }

    public void ClickCancelBtn()
    {
        WarningResult cancel = _onCancelBtnClicked;
        onOKBtnClicked = null;
        _onCancelBtnClicked = null;
        if (cancel != null)
            cancel();
    }

    /// <summary>
    /// Drops the container of the scene being left; the next box makes one in the new scene.
    /// </summary>
    public void RemoveOriginInstance()
    {
        if (_container != null)
            Destroy(_container.gameObject);
        _container = null;
    }
}
