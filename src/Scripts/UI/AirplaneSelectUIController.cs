/*
 * Runs the hangar screen where the player picks an airplane for the selected mission. Start orders
 * the candidate airplanes, builds a horizontal list of AirplaneButton items and spawns the first
 * owned mission plane; each click returns through OnAirplaneSelected to SpawnAirplane. A plane
 * whose bundle is not ready is requested and tracked by AirplaneDownloadStatus, and
 * InstantiatePlane, subscribed to App.Bundles.EventFinishedRequest, builds it once the bundle
 * arrives. SetupBuyButton picks the visible action button, purchases refresh every item, and the
 * list scrolls back and forth until the player presses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AirplaneSelectUIController : UIScreen {
    [SerializeField]
    private HangarCamera _hangarCamera;
    [SerializeField]
    private Transform _spawnPoint;

    [SerializeField]
    private BuyButton _buyButton;
    [SerializeField]
    private GameObject _equipButton;
    [SerializeField]
    private GameObject _equippedButton;
    [SerializeField]
    private GameObject _specificMissionsButton;
    [SerializeField]
    private GameObject _lotteryPrizeButton;

    [SerializeField]
    private GameObject _infoWindow;
    [SerializeField]
    private UIProgressBar _maxSpeedBar;
    [SerializeField]
    private UIProgressBar _handlingBar;
    [SerializeField]
    private UIProgressBar _weightBar;
    [SerializeField]
    private UILabel _seatsLabel;

    [SerializeField]
    private GameObject _listItem;
    [SerializeField]
    private UIScrollView _listAnchor;
    [SerializeField]
    private GameObject _requiredLabel;
    [SerializeField]
    private ParticleSystem _buyParticle;

    [SerializeField]
    private AirplaneDownloadStatus _airplaneDownloadStatus;

    private AirplaneData _selected;
    private GameObject _instance;
    private TopBarController _topbar;
    private ScreenController _screenController;
    private MissionData _mission;
    private AirplaneData _recommended;

    /// <summary>
    /// PlayerPrefs key that holds 1, or is absent, while auto-scroll should start, and 0 once it
    /// has been turned off.
    /// </summary>
    public static readonly string StartAutoScrollSaveKey = "StartAutoScrollSaveKey";

    /// <summary>
    /// _autoScrollTime runs from 0 to 1 between _autoScrollInitial and _autoScrollTarget, and the
    /// two swap at each end.
    /// </summary>
    private bool _autoScroll = false;
    private float _autoScrollTime = 0;
    private float _autoScrollTarget = 0;
    private float _autoScrollInitial = 0;

    /// <summary>
    /// The lookups happen here so Start can already use _screenController.
    /// </summary>
    private void Awake() {
        _topbar = FindObjectOfType<TopBarController>();
        _topbar.RegisterBack(TopBarBackPressed);
        _topbar.EventMoreCoinsPressed += MoreCoinsPressed;
        _screenController = FindObjectOfType<ScreenController>();
        _buyButton.EventButtonPressed += BuyAirplane;
    }

    void Start () {
        _screenController.ShowScreen<AirplaneSelectUIController>();
        var pos = 0.0f;

        _mission = App.User.Regions.Selected.SelectedLevel;
        // With no mission airplanes, _recommended stays null and no item gets the recommended
        // badge.
        if(_mission.MissionAirplanes.Count() > 0){
	        _recommended = _mission.MissionAirplanes[0];
         }
        // take into account airplanes required for this mission
        List<AirplaneData> source;
        if (!_mission.AirplanesRequired) {
            source = new List<AirplaneData>(App.User.Inventory.GetItemsData<AirplaneData>());
        }
        else {
            source = new List<AirplaneData>(_mission.MissionAirplanes);
        }

        // place mission airplanes at list start
        int iapGroup = App.ABTestManager.GetGroup(ABTestManager.TestGroup.iapPlanesGoFirst);
        bool insertIaps = iapGroup == 2 || iapGroup == 3;

        // Each Insert(0) pushes to the front, so mission planes end up reversed: A, B, C become C,
        // B, A ahead of the rest. Removing by UniqueId first keeps a plane from appearing twice.
        foreach (var mAirplane in _mission.MissionAirplanes) {
            source.Remove(source.Find(x => x.UniqueId == mAirplane.UniqueId));
            source.Insert(0, mAirplane);
        }
        // When the mission requires its airplanes, a second pass lifts either the IAP planes (test
        // groups 2 and 3) or the non-IAP planes to the very front, again in reverse order.
        if (_mission.AirplanesRequired) {
            // Second block - IAP priority
            if (insertIaps) {
                foreach (var mAirplane in _mission.MissionAirplanes) {
                    if (mAirplane.IsIAP) {
                        source.Remove(source.Find(x => x.UniqueId == mAirplane.UniqueId));
                        source.Insert(0, mAirplane);
                    }
                }
            }
            // Second block - Others priority
            else {
                foreach (var mAirplane in _mission.MissionAirplanes) {
                    if (!mAirplane.IsIAP) {
                        source.Remove(source.Find(x => x.UniqueId == mAirplane.UniqueId));
                        source.Insert(0, mAirplane);
                    }
                }
            }
        }

        // The user's current airplane, if it is in the list, goes first of all.
        var airplaneRequested = source.Find(x => x.UniqueId == App.User.SelectedAirplane.UniqueId);
        if (airplaneRequested) {
            source.Remove(airplaneRequested);
            source.Insert(0, airplaneRequested);
        }
        BuildHorizontalList(source, ref pos);
        _listAnchor.ResetPosition();
        if (_listAnchor.shouldMoveHorizontally) {
            _listAnchor.horizontalScrollBar.value = 0;
        }

        _requiredLabel.SetActive(_mission.AirplanesRequired);

        // Show first airplane not locked on this mission
        var index = 0;
        foreach (var mAirplane in _mission.MissionAirplanes) {
            if (App.User.Inventory[mAirplane].Amount > 0) {
                index = source.IndexOf(mAirplane);
                break;
            }
        }

        SpawnAirplane(source[index]);
        _screenController.GetScreen<StoreBoxScreen>().EventBoughtPlanePack += RefreshItems;

        MusicContainer.PlayMusic();
        StartAutoScroll();
    }

    /// <summary>
    /// Back is ignored while an info or coins popup is open, and an open store is closed. Otherwise
    /// the game returns to mode select, passing null instead of a hidden region.
    /// </summary>
    void TopBarBackPressed() {
        if (_screenController.GetScreen<InfoPopupScreen>().IsActive()
        || _screenController.GetScreen<CoinsPopUp>().IsActive()) return;
        if (_screenController.GetScreen<StoreBoxScreen>().IsActive()) {
            _screenController.Back();
        }
        else {
            if (App.User.Regions.Selected.Hidden){
				App.GotoModeSelect (null);
			}
			else {
				App.GotoModeSelect (App.User.Regions.Selected);
			}
        }
    }

    void MoreCoinsPressed() {
        var store = _screenController.GetScreen<StoreBoxScreen>();
        if (!store.IsActive()) {
            _screenController.ShowScreen<StoreBoxScreen>();
            store.ShowCoins();
        }
    }

    /// <summary>
    /// Clearing the download status first stops it reporting on the previous plane. Removing
    /// InstantiatePlane before possibly adding it keeps at most one subscription from here. A ready
    /// plane is built at once and its stats fill the info window. Otherwise the window hides, the
    /// bundle is requested and the download status tracks it until InstantiatePlane runs.
    /// </summary>
    private void SpawnAirplane(AirplaneData airplane) {
        Destroy(_instance);
        _selected = airplane;
        _airplaneDownloadStatus.SelectedAirplane = null;
        HighlightSelected();
        SetupBuyButton(airplane);
        App.Bundles.EventFinishedRequest -= InstantiatePlane;
        if (airplane.IsReady) {
            _instance = Instantiate(airplane.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
            var hangarAirplane = _instance.GetComponent<HangarAirplane>();
            _hangarCamera.DistanceMax = hangarAirplane.CameraDistanceMax;
            _hangarCamera.DistanceMin = hangarAirplane.CameraDistanceMin;
            _maxSpeedBar.value = hangarAirplane.MaxSpeed;
            _handlingBar.value = hangarAirplane.Handling;
            _weightBar.value = hangarAirplane.Weight;
            _seatsLabel.text = airplane.PassengersCapacity.ToString();
            _infoWindow.SetActive(true);
        }
        else {
            _infoWindow.SetActive(false);
            airplane.Request();
            _airplaneDownloadStatus.SelectedAirplane = airplane;
            App.Bundles.EventFinishedRequest += InstantiatePlane;
        }
    }

    /// <summary>
    /// Two names match if they are equal outright, or if both are equal after TrimString strips Iap
    /// and _1. They do not match when one is exactly the trimmed form of the other. For example,
    /// PlaneIap and Plane give false because the trimmed first name equals the second, while
    /// PlaneIap and Plane_1 both trim to Plane and give true.
    /// </summary>
    private bool DoBundleNamesMatch(string bundle1, string bundle2)
    {
        if (bundle1 == bundle2)
        {
            return true;
        }

        var fix1 = TrimString(bundle1);
        var fix2 = TrimString(bundle2);

        if (fix1 == bundle2 || fix2 == bundle1)
        {
            return false;
        }

        if (fix1 == fix2)
        {
            return true;
        }

        return false;
    }

    private string TrimString(string s)
    {
        s = s.Replace("Iap", string.Empty);
        s = s.Replace("_1", string.Empty);

        return s;
    }

    /// <summary>
    /// Bundle-finished events arrive for any bundle, so the name check keeps only the selected
    /// airplane, and a not-ready plane waits for a later event. Only when both checks pass does it
    /// unsubscribe and build the model the same way as SpawnAirplane's ready branch.
    /// </summary>
    private void InstantiatePlane(string bundleName) {
        if (!DoBundleNamesMatch(bundleName, _selected.name)) {
            Debug.Log("[BundleTest] Bundle names did not match: " + bundleName + " and " + _selected.name);
            return;
        }
        if (!_selected.IsReady) {
            Debug.Log("[BundleTest] Bundle received is not ready");
            return;
        }

        Debug.Log("[BundleTest] Instantiating bundle: " + bundleName);

        SetupBuyButton(_selected);
        App.Bundles.EventFinishedRequest -= InstantiatePlane;
        _instance = Instantiate(_selected.AirplaneHangar, _spawnPoint.position, _spawnPoint.rotation) as GameObject;
        var hangarAirplane = _instance.GetComponent<HangarAirplane>();
        _hangarCamera.DistanceMax = hangarAirplane.CameraDistanceMax;
        _hangarCamera.DistanceMin = hangarAirplane.CameraDistanceMin;
        _maxSpeedBar.value = hangarAirplane.MaxSpeed;
        _handlingBar.value = hangarAirplane.Handling;
        _weightBar.value = hangarAirplane.Weight;
        _seatsLabel.text = _selected.PassengersCapacity.ToString();
        _infoWindow.SetActive(true);
    }

    /// <summary>
    /// Checks run in order. A plane that is not ready hides every button. A plane limited to
    /// specific missions, or of a type this mission cannot fly, shows the unlock button. An owned
    /// plane shows equip, a lottery-only plane shows the lottery button, and anything else shows
    /// buy. _equippedButton is hidden in every branch.
    /// </summary>
    private void SetupBuyButton(AirplaneData airplane) {
        // Specific-mission planes are blocked only in missions that do not themselves require
        // particular airplanes.
        var specificMissionAirplane = !_mission.AirplanesRequired && airplane.SpecificMissionOnly;
        var modeUnsupported = (!_mission.SupportsGlider && airplane.IsGlider)
        || (!_mission.SupportsSeaAirplanes && airplane.IsWater)
                          || (!_mission.SupportsAmphibiusAirplanes && airplane.IsAmphibius);

        if (!airplane.IsReady) {
            _specificMissionsButton.SetActive(false);
            _equippedButton.SetActive(false);
            _equipButton.SetActive(false);
            _buyButton.gameObject.SetActive(false);
            _lotteryPrizeButton.SetActive(false);
        }
        else if (specificMissionAirplane || modeUnsupported)
        {
            _specificMissionsButton.SetActive(true);
            _equippedButton.SetActive(false);
            _equipButton.SetActive(false);
            _buyButton.gameObject.SetActive(false);
            _lotteryPrizeButton.SetActive(false);

            if (modeUnsupported)
            {
                // Regions are searched in order, and the unlock label gets the title of the first
                // region whose mission at index 4 supports this plane's type. If no region
                // matches, the label keeps its previous text.
                var regions = App.User.Regions;
                foreach (var region in regions)
                {
                    var mission = region[4];
                    if (airplane.IsGlider && mission.SupportsGlider ||
                        airplane.IsWater && mission.SupportsSeaAirplanes ||
                        airplane.IsAmphibius && mission.SupportsAmphibiusAirplanes)
                            {
                        var unlockControl = _specificMissionsButton.GetComponentInChildren<UILabel>();
                        if (unlockControl != null)
                        {
                            unlockControl.text = string.Format(Localization.Get("AirplaneSelectUnlocksOn"), region.Title);
                        }
                        break;
                    }
                }
            }
        }
        else if (App.User.Inventory[airplane].Amount > 0) {
            _specificMissionsButton.SetActive(false);
            _equippedButton.SetActive(false);
            _equipButton.SetActive(true);
            _buyButton.gameObject.SetActive(false);
            _lotteryPrizeButton.SetActive(false);
        }
        else if (airplane.LotteryReward && !airplane.CanBuyWithSoftCurrency) {
        	_specificMissionsButton.SetActive(false);
            _equippedButton.SetActive(false);
            _equipButton.SetActive(false);
            _buyButton.gameObject.SetActive(false);
            _lotteryPrizeButton.SetActive(true);
        }
        else {
            _specificMissionsButton.SetActive(false);
            _equippedButton.SetActive(false);
            _equipButton.SetActive(false);
            _buyButton.gameObject.SetActive(true);
            _buyButton.Setup(airplane.StoreItem);

            _lotteryPrizeButton.SetActive(false);
        }
    }

    public void EquipAirplane() {
        EquipAndPlay(_selected);
    }

    public void BuyAirplane() {
        // The callback returns if this screen was destroyed meanwhile. Each handled result ends in
        // RefreshItems so the buttons match the new inventory. A purchase with no IAP id is also
        // logged as a negative coin variation.
        App.Store.Buy(_selected.StoreItem, result => {
			if (this == null) {
				return;
			}
            switch (result) {
            case Store.BuyResult.Succeeded:
                _buyParticle.Play();
                RefreshItems();

                Analytics.PurchaseItem(_selected.StoreItem);
                if (_selected.StoreItem.IapId == null) {
                    Analytics.CurrencyVariation("Airplane", _selected.StoreItem, -_selected.StoreItem.SoftCurrencyCost);
                }

                break;
            case Store.BuyResult.FailedNotEnoughCurrency:
                var coinsScreen = _screenController.GetScreen<CoinsPopUp>();
                coinsScreen.Show();
                // DeclinedCoinsOffer removes itself, so declining leads to the tip once per failed
                // purchase.
                coinsScreen.EventCancelled += DeclinedCoinsOffer;
                RefreshItems();
                break;
            case Store.BuyResult.FailedCantBuyApply:
            case Store.BuyResult.FailedIap:
                RefreshItems();
                break;
            }
        });
    }
    
    void DeclinedCoinsOffer()
    {
        var coinsScreen = _screenController.GetScreen<CoinsPopUp>();
        coinsScreen.EventCancelled -= DeclinedCoinsOffer;
        // Invoke looks the method up by name, so this string must match NoCoinsTip.
        Invoke("NoCoinsTip", 0.3f);
    }

    /// <summary>
    /// Removes its own and MoreCoinsPressed's subscriptions on the info popup, then schedules the
    /// tip.
    /// </summary>
    void NoCoinsRegisters() {
        var infoScreen = _screenController.GetScreen<InfoPopupScreen>();
        infoScreen.EventButtonPressed -= MoreCoinsPressed;
        infoScreen.EventCancelPressed -= NoCoinsRegisters;
        Invoke("NoCoinsTip", 0.3f);
    }

    /// <summary>
    /// The count is kept in PlayerPrefs, so across sessions the tip shows at most twice: counts 0
    /// and 1 show it and raise the count, and 2 or more do nothing.
    /// </summary>
    void NoCoinsTip() {
        int opens = PlayerPrefs.GetInt("NoCoinsTipCount", 0);

        if (opens < 2) {
            PlayerPrefs.SetInt("NoCoinsTipCount", opens + 1);
            PlayerPrefs.Save();

            var infoScreen = _screenController.GetScreen<InfoPopupScreen>();
            infoScreen.Setup(Localization.Get("PopupTitleInfo"),
                             Localization.Get("PopupEarnCoins"),
                             InfoPopupScreen.PopupButtonGotIt);
            infoScreen.Show();
        }
    }

    private void OnAirplaneSelected(AirplaneData airplane) {
        SpawnAirplane(airplane);
    }

    /// <summary>
    /// Every list item's press is wired here, so the first touch stops the scroll and may turn it
    /// off for later visits.
    /// </summary>
    private void OnPress()
    {
        StopAutoScroll();
        DisableAutoScroll();
    }

    /// <summary>
    /// Sweeps the scroll bar from 0 to 1 and back. Time grows by a hundredth of GameTime.DeltaTime
    /// per frame, so each sweep takes 100 units of summed delta time. After that the ends swap and
    /// time restarts at 0.
    /// </summary>
    void LateUpdate()
    {
        if (_autoScroll)
        {
            _listAnchor.horizontalScrollBar.value = Mathf.Lerp(_autoScrollInitial, _autoScrollTarget, _autoScrollTime);
            _autoScrollTime += GameTime.DeltaTime * 0.01f;

            if (_autoScrollTime >= 1.0f)
            {
                _autoScrollTime = 0f;
                var temp = _autoScrollInitial;
                _autoScrollInitial = _autoScrollTarget;
                _autoScrollTarget = temp;
            }
        }
    }

    public void StartAutoScroll()
    {
        // Starts only when the saved flag is on (default 1) and the list is wider than its view.
        var autoScroll = PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1;
        if (autoScroll)
        {
            if (_listAnchor.shouldMoveHorizontally)
            {
                _autoScrollTime = 0f;
                _autoScrollInitial = 0;
                _autoScrollTarget = 1;
                _autoScroll = true;
            }
        }
    }

    public void StopAutoScroll()
    {
        _autoScroll = false;
    }

    public void DisableAutoScroll()
    {
        // The flag is saved as off only when App.User.Regions.Top.Number is above zero; otherwise
        // auto-scroll starts again on the next visit.
        var autoScroll = PlayerPrefs.GetInt(StartAutoScrollSaveKey, 1) == 1;
        var missionCount = App.User.Regions.Top.Number;
        if (autoScroll && missionCount > 0)
        {
            PlayerPrefs.SetInt(StartAutoScrollSaveKey, 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Water airplanes are skipped whenever App.SavedObjectives is set, so button positions need
    /// not match indices in source. EventAirplaneSelected is added to, while EventPress is assigned
    /// and replaces any earlier handler.
    /// </summary>
    private void BuildHorizontalList(IEnumerable<AirplaneData> items, ref float pos) {
        foreach (var item in items) {
			if (App.SavedObjectives != null && item.IsWater) {
				continue;
			}
            
			var button = InstantiateListItem(ref pos, _listItem, _listAnchor.transform);
            var airplaneButton = button.GetComponent<AirplaneButton>();
            if (item == _recommended) {
                airplaneButton.Setup(item, true);
            }
            else {
                airplaneButton.Setup(item, false);
            }
            airplaneButton.EventAirplaneSelected += OnAirplaneSelected;
            airplaneButton.EventPress = OnPress;
        }
    }

    /// <summary>
    /// Places a copy at the parent's origin, shifts it right by the running offset, then advances
    /// the offset by its collider width. With 200-unit items the third lands at 400 and pos ends at
    /// 600.
    /// </summary>
    private GameObject InstantiateListItem(ref float pos, GameObject item, Transform parent) {
        var button = Instantiate(item) as GameObject;
        button.SetActive(true);
        button.transform.parent = parent;
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;
        var width = button.collider2D.bounds.size.x * button.transform.localScale.x;
        button.transform.Translate(new Vector3(pos, 0, 0));
        pos += width;
        return button;
    }

    private void RefreshItems() {
        var buttons = _listAnchor.GetComponentsInChildren<AirplaneButton>();
        foreach (var item in buttons) {
            item.Refresh();
        }
        SetupBuyButton(_selected);
    }

    private void HighlightSelected() {
        var buttons = _listAnchor.GetComponentsInChildren<AirplaneButton>();
        foreach (var item in buttons) {
            item.SetSelected(_selected);
        }
    }

    /// <summary>
    /// The choice is saved before the level loads.
    /// </summary>
    private void EquipAndPlay(AirplaneData airplane) {
        MusicContainer.StopMusic();
        App.User.SelectedAirplane = airplane;
        App.SaveGame();
        App.PlayLevel(App.User.Regions.SelectedLevel);
    }
}
