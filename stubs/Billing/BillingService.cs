// Stand-in for the app store's billing service: every purchase answers unpaid unless a test's own call sets Pays.
public static class BillingService
{
    public static bool Pays;

    public static void Purchase(string productId, System.Action<bool> callback)
    {
        callback(Pays);
    }
}
