// Stand-in for the maker's in-app billing SDK (Velrovo.VelrovoIABManager): there is no store, so
// every purchase answers unpaid; only a test's own SetTestPaid(true) makes it answer paid.
using System;
using UnityEngine;

namespace Velrovo
{
    public class VelrovoIABManager : SA.Common.Pattern.Singleton<VelrovoIABManager>
    {
        // Kept on the instance, so a fresh world (PlayerLoop.ResetWorld) is unpaid again.
        private bool testPaid = false;

        public static void SetTestPaid(bool paid)
        {
            Instance.testPaid = paid;
        }

        // Nothing to start: the products are the ones InGameManager put in the settings.
        public void Initialize()
        {
        }

        // Answers at once, before returning: onResult(paid, message).
        public void Purchase(string productId, Action<bool, string> onResult)
        {
            string msg = testPaid ? string.Empty : "The payment was not completed.";
            Debug.Log("VelrovoIABManager: purchase " + productId + (testPaid ? " paid" : " unpaid"));
            if (onResult != null)
                onResult(testPaid, msg);
        }
    }
}
