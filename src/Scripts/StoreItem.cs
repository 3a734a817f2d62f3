/*
 * A purchasable bundle of airplanes, priced by IAP id or in coins.
 */
using UnityEngine;

public class StoreItem : ScriptableObject {
    public string IapId;
    public string Price;
    public int SoftCurrencyCost;
    public AirplaneData[] Airplanes;
}
