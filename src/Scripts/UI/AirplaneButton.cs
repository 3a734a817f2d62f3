/*
 * Drives one entry of the airplane list. Setup stores the airplane and sets the recommended badge.
 * Refresh then redraws the name, thumbnail, owned marker, lottery icon, power-up thumbnail and
 * discount badge from the user's inventory and the offers list. Setup must run before any other
 * member, because each of them dereferences the stored airplane. The list owner subscribes to the
 * two events to receive clicks and presses, calls Refresh after purchases, and calls SetSelected
 * to move the highlight.
 */
using UnityEngine;

public class AirplaneButton : MonoBehaviour {
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UITexture _texture;
    [SerializeField]
    private GameObject _ownedGroup;
    [SerializeField]
    private GameObject _offer;
    [SerializeField]
    private UILabel _offerLabel;
    [SerializeField]
    private GameObject _recommended;
    [SerializeField]
    private Color _bgSelected;
    [SerializeField]
    private Color _labelBgSelected;
    [SerializeField]
    private UISprite _bgSprite;
    [SerializeField]
    private UISprite _labelBgSprite;
    [SerializeField]
    private GameObject _powerupThumbnail;
    [SerializeField]
    private GameObject _lotteryIcon;

    /// <summary>
    /// Raised from OnClick with this button's airplane; AirplaneSelectUIController subscribes to it
    /// to spawn that plane in the hangar.
    /// </summary>
    public System.Action<AirplaneData> EventAirplaneSelected;
    public System.Action EventPress;

    private AirplaneData _airplane;

    public void Setup(AirplaneData airplane, bool recommended) {
        _airplane = airplane;
        _recommended.SetActive(recommended);
        UpdateOffer();
        Refresh();
    }

    public void Refresh() {
        _titleLabel.text = _airplane.Name;
        // A plane counts as owned when its inventory amount is above zero; the same test drives
        // the lottery button, the lottery popup and the offer badge.
        _ownedGroup.SetActive(App.User.Inventory[_airplane].Amount > 0);

        _texture.mainTexture = _airplane.Thumbnail2D;

        if (_airplane.LotteryReward) {
            _lotteryIcon.SetActive(true);

            // For an owned lottery plane the icon stays visible but its button is disabled, so
            // LotteryIconPressed is only reachable while the plane is not owned.
            _lotteryIcon.GetComponent<UIButton>().enabled = (App.User.Inventory[_airplane].Amount <= 0);
        }

        else {
            _lotteryIcon.SetActive(false);
        }

        if (_airplane.PowerupData != null) {
            _powerupThumbnail.SetActive(true);
            _powerupThumbnail.GetComponent<UITexture>().mainTexture = _airplane.PowerupData.Thumbnail;

            // Once the power-up is unlocked, the thumbnail still shows but no longer reacts to
            // presses.
            _powerupThumbnail.GetComponent<UIButton>().enabled = !_airplane.PowerupData.HasUnlocked;
        }

        else {
            _powerupThumbnail.SetActive(false);
        }
        
        UpdateOffer();
    }

    public void PowerupThumbnailPressed() {
        if (_airplane.PowerupData != null && !_airplane.PowerupData.HasUnlocked) {
            var infoScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
            infoScreen.Show();
            
            var title = Localization.Get("PowerUpPopUpTitle");
            var msg = Localization.Get("PowerUpPopUpMsg");
            
            infoScreen.Setup(title, msg, "Ok");
        }
    }

    public void LotteryIconPressed() {
        if (App.User.Inventory[_airplane].Amount <= 0) {
            var infoScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
            infoScreen.Show();
            
            var title = Localization.Get("LotteryPopUpTitle");
            var msg = Localization.Get("LotteryPopUpMsg");
            
            infoScreen.Setup(title, msg, "Ok");
        }
    }
    
    public void SetSelected(AirplaneData plane) {
        // Only the button whose airplane matches gets the selected colours and every other one
        // reverts to white, so calling this on all buttons moves the highlight.
        if (plane == _airplane) {
            _bgSprite.color = _bgSelected;
            _labelBgSprite.color = _labelBgSelected;
        }
        else {
            _bgSprite.color = Color.white;
            _labelBgSprite.color = Color.white;
        }
    }

    public void OnClick() {
        if (EventAirplaneSelected != null) {
            EventAirplaneSelected(_airplane);
        }
    }

    /// <summary>
    /// The UI event system calls this by name with the press state; the state is ignored, so both
    /// press and release raise EventPress.
    /// </summary>
    void OnPress (bool pressed)
    {
        if (EventPress != null) {
            EventPress();
        }
    }

    private void UpdateOffer() {
        // The offer is matched by UniqueId; with no match the badge is hidden, and an owned plane
        // hides it too.
        var offer = App.Offers.OffersList.Find(x => { return x.Item.UniqueId == _airplane.UniqueId; });
        if (offer) {
            if (App.User.Inventory[_airplane].Amount > 0) {
                _offer.SetActive(false);
            }
            else {
                _offer.SetActive(true);
                // The discount fraction becomes a truncated whole percent: 0.25 gives 25% and
                // 0.333 gives 33%.
                _offerLabel.text = ((int)(offer.SoftCurrencyDiscount * 100)).ToString() + "%";
            }
        }
        else {
            _offer.SetActive(false);
        }
    }
}
