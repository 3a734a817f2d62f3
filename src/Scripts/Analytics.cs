/// <summary>
/// Forwards purchase and coin-change events to AnalyticsService, naming each event and packing item
/// name, reason and amount into one space-separated string.
/// </summary>
public static class Analytics {
    public static void PurchaseItem(StoreItem item) {
        AnalyticsService.LogEvent("PurchaseItem", item.name);
    }

    public static void CurrencyVariation(string reason, StoreItem item, int amount) {
        AnalyticsService.LogEvent("CurrencyVariation", reason + " " + item.name + " " + amount);
    }

    public static void PurchaseMissionFailOffer(StoreItem item) {
        AnalyticsService.LogEvent("PurchaseMissionFailOffer", item.name);
    }
}
