/*
 * Shows an item's price, the store text for IAP items or the coin cost, and reports clicks to one
 * listener.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour {
    [SerializeField]
    private UILabel _priceLabel;

    public System.Action EventButtonPressed;

    public void Setup(StoreItem item) {
        _priceLabel.text = item.IapId != null ? item.Price : item.SoftCurrencyCost.ToString();
    }

    void OnClick() {
        if (EventButtonPressed != null) {
            EventButtonPressed();
        }
    }
}
