/*
 * Store screen that sells a plane pack. On Awake it prices the pack button and hooks its click to
 * a purchase.
 */
using UnityEngine;

public class StoreBoxScreen : UIScreen {
    [SerializeField]
    private StoreItem _planePack;
    [SerializeField]
    private BuyButton _planePackButton;
    [SerializeField]
    private GameObject _coinPacks;

    public System.Action EventBoughtPlanePack;

    void Awake() {
        _planePackButton.Setup(_planePack);
        _planePackButton.EventButtonPressed += BuyPlanePack;
    }

    public void ShowCoins() {
        _coinPacks.SetActive(true);
    }

    private void BuyPlanePack() {
        App.Store.Buy(_planePack, result => {
            // Only a successful purchase raises EventBoughtPlanePack; failures pass silently.
            if (result == Store.BuyResult.Succeeded && EventBoughtPlanePack != null) {
                EventBoughtPlanePack();
            }
        });
    }
}
