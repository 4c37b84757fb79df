// Stand-in for the in-app purchase store (UnityEngine.Purchasing): answers unpaid unless a test sets Paid.
using System;
using EngineStub;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        /// <summary>Set only by a test's own code.</summary>
        public static bool Paid;

        /// <summary>Answers on the next frame: purchased(productId) when Paid, else failed(productId, "PaymentDeclined").</summary>
        public static void Purchase(string productId, Action<string> purchased, Action<string, string> failed)
        {
            bool paid = Paid;
            Log.Write("store: purchase " + productId + (paid ? " paid" : " declined"));
            Loop.Post(() => { if (paid) purchased(productId); else failed(productId, "PaymentDeclined"); });
        }

        /// <summary>Answers done(Paid) on the next frame (nothing to restore when unpaid).</summary>
        public static void Restore(Action<bool> done)
        {
            bool paid = Paid;
            Log.Write("store: restore" + (paid ? "" : " nothing"));
            Loop.Post(() => done(paid));
        }
    }
}
