// Stand-in for the Unibill billing plug-in: there is no store here, so it reports ready and every
// purchase that the game asks for fails, unpaid. Only a test's own call to CompletePurchase makes
// one go through. Written for this project from the game's calls; not Unibill's code.
using System;
using System.Collections.Generic;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem {
    public string Id, name;

    public PurchasableItem(string id) { Id = name = id; }
}

public class PurchaseEvent {
    public PurchasableItem PurchasedItem;
}

public static class Unibiller {
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseCancelled, onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    static Dictionary<string, int> purchases = new Dictionary<string, int>();

    public static void Initialise() {
        if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
    }

    public static void initiatePurchase(string id, string developerPayload) {
        if (onPurchaseFailed != null) onPurchaseFailed(new PurchasableItem(id));
    }

    public static int GetPurchaseCount(PurchasableItem item) {
        int count;
        return purchases.TryGetValue(item.Id, out count) ? count : 0;
    }

    // For tests only: the store's answer that a purchase went through.
    public static void CompletePurchase(string id) {
        purchases[id] = GetPurchaseCount(new PurchasableItem(id)) + 1;
        if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent { PurchasedItem = new PurchasableItem(id) });
    }

    // A new world: no listeners and no purchases.
    public static void Reset() {
        onBillerReady = null; onTransactionsRestored = null; onPurchaseCancelled = null; onPurchaseFailed = null; onPurchaseCompleteEvent = null;
        purchases.Clear();
    }
}
