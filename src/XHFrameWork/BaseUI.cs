using UnityEngine;

namespace XHFrameWork
{
    /// <summary>
    /// Base of every view that UIManager opens from Resources/Prefabs/Views/&lt;EnumUIType name&gt;.
    /// </summary>
    public abstract class BaseUI : MonoBehaviour
    {
        public abstract EnumUIType GetUIType();

        /// <summary>
        /// UIManager hands the open parameters here, before the view's Start.
        /// </summary>
        public void SetUIParams(object[] uiParams)
        {
            SetUI(uiParams);
        }

        protected virtual void SetUI(params object[] uiParams)
        {
        }

        /// <summary>
        /// Runs on every open view when UIManager.UpdateUserInfo is set.
        /// </summary>
        public virtual void UpdateUserDataLabels()
        {
        }
    }
}
