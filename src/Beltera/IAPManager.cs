/*
 * Starts a store purchase or restore and handles the store's callbacks: a completed purchase is
 * reported to the server by its product id, and a failure or a restore result shows a warning
 * label.
 */
using UnityEngine.Purchasing;
using XHFrameWork;

namespace Beltera
{
    /// <summary>
    /// Buys gold packs through the store; the server credits a paid purchase.
    /// </summary>
    public class IAPManager : Singleton<IAPManager>
    {
        public void Purchase(string productId)
        {
            AppStore.Purchase(productId, OnPurchased, OnPurchaseFailed);
        }

        public void RestoreTranactions()
        {
            AppStore.Restore(OnRestored);
        }

        void OnPurchased(string productId)
        {
            // Only the product id is sent; nothing here adds gold locally.
            NetManager.Instance.Buy(productId);
        }

        void OnPurchaseFailed(string productId, string reason)
        {
            UIManager.Instance.ShowLabelWarning("Purchase failed: " + reason);
        }

        void OnRestored(bool restored)
        {
            UIManager.Instance.ShowLabelWarning(restored ? "Purchases restored." : "Nothing to restore.");
        }
    }
}
