/*
 * Buys store items for the user and reports the outcome through a callback, which for in-app
 * purchases arrives when billing answers.
 */
using System.Linq;

public class Store {
    public enum BuyResult {
        Succeeded,
        FailedNotEnoughCurrency,
        FailedCantBuyApply,
        FailedIap
    }

    public void Buy(StoreItem item, System.Action<BuyResult> callback) {
        // A pack whose airplanes are all owned is refused; owning only some of them still allows
        // the purchase.
        if (item.Airplanes.All(App.User.Inventory.Contains)) {
            callback(BuyResult.FailedCantBuyApply);
        }
        else if (item.IapId != null) {
            BillingService.Purchase(item.IapId, paid => {
                if (paid) {
                    Give(item);
                }
                callback(paid ? BuyResult.Succeeded : BuyResult.FailedIap);
            });
        }
        else if (item.SoftCurrencyCost > App.User.Coins) {
            callback(BuyResult.FailedNotEnoughCurrency);
        }
        else {
            App.User.Coins -= item.SoftCurrencyCost;
            Give(item);
            callback(BuyResult.Succeeded);
        }
    }

    private void Give(StoreItem item) {
        foreach (var airplane in item.Airplanes) {
            // Ownership is set to 1, not added to, so buying twice never counts twice.
            App.User.Inventory[airplane].Amount = 1;
        }
        App.SaveGame();
    }
}
