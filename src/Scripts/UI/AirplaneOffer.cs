/*
 * Offers the first airplane of the selected mission that has an in-app purchase id and is not yet
 * in the inventory. ShowOffer does nothing when no airplane qualifies, and otherwise requests the
 * plane's bundle if it is not ready.
 */
using UnityEngine;

public class AirplaneOffer : UIScreen {
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UITexture _image;

    private AirplaneData _offerAirplane;

    public System.Action EventBought;

    public void ShowOffer() {
        var mission = App.User.Regions.SelectedLevel;
        AirplaneData offeredPlane = null;
        foreach (var item in mission.MissionAirplanes) {
            if (item.StoreItem.IapId != null && !App.User.Inventory.Contains(item)) {
                offeredPlane = item;
                break;
            }
        }
        if (offeredPlane != null) {
            _offerAirplane = offeredPlane;
            _image.mainTexture = _offerAirplane.Thumbnail2D;
            _title.text = string.Format(Localization.Get("MissionFailOfferDesc"), _offerAirplane.Name);
            if (!offeredPlane.IsReady) {
                offeredPlane.Request();
            }
            Show();
        }
    }

    public void Buy() {
        // The result arrives later, so the callback returns if this screen was destroyed
        // meanwhile. EventBought fires only on success with a ready bundle, while analytics and
        // Hide run on every success.
        App.Store.Buy(_offerAirplane.StoreItem, result => {
			if (this == null) {
				return;
			}
            if (result == Store.BuyResult.Succeeded) {
                if (EventBought != null && _offerAirplane.IsReady) {
                    EventBought();
                }
                Analytics.PurchaseMissionFailOffer(_offerAirplane.StoreItem);
                Hide();
            }
        });
    }
}
