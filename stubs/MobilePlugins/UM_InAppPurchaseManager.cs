// Stand-in for Ultimate Mobile's in-app billing: billing answers unpaid, so a restore finds nothing bought.
using System;
using UnityEngine;

public class UM_BaseResult {
    public UM_BaseResult(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsSucceeded { get; private set; }
    public bool IsFailed { get { return !IsSucceeded; } }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager> {
    public static event Action<UM_BaseResult> OnPurchasesRestoreFinishedAction;

    internal static void ResetState() {
        OnPurchasesRestoreFinishedAction = null;
    }

    /// <summary>
    /// Empty here, whereas Ultimate Mobile's Init connects to the store's billing service.
    /// </summary>
    public void Init() {
    }

    public void RestorePurchases() {
        StubServices.Later(() => {
            EngineHost.Print("Restore purchases: nothing bought");
            if (OnPurchasesRestoreFinishedAction != null) OnPurchasesRestoreFinishedAction(new UM_BaseResult(true));
        });
    }
}
