/*
 * Holds the game's configuration and shared services. On Awake it builds the static User, Offers,
 * Store, Bundles and ABTestManager from its serialized fields, and each frame it advances bundle
 * downloads. The static members stay null until an App has woken. SaveGame writes coins, ownership
 * and the selected airplane to PlayerPrefs.
 */
using UnityEngine;

public class App : MonoBehaviour {
    [SerializeField]
    private AirplaneData[] _airplanes;
    [SerializeField]
    private Region[] _regions;
    [SerializeField]
    private Offer[] _offers;
    [SerializeField]
    private int _startCoins;
    [SerializeField]
    private string _bundlesUrl;

    public static User User;
    public static Offers Offers;
    public static Store Store;
    public static Bundles Bundles;
    public static ABTestManager ABTestManager;

    /// <summary>
    /// Returns null when nothing was saved.
    /// </summary>
    public static string SavedObjectives {
        get { return PlayerPrefs.GetString("SavedObjectives", null); }
    }

    void Awake() {
        User = new User(_airplanes, _regions, _startCoins);
        Offers = new Offers(_offers);
        Store = new Store();
        Bundles = new Bundles(_bundlesUrl);
        ABTestManager = new ABTestManager();
    }

    void Update() {
        Bundles.Update();
    }

    public static void SaveGame() {
        PlayerPrefs.SetInt("Coins", User.Coins);
        // Ownership is saved per airplane under Item plus its UniqueId, the key User reads back on
        // start.
        foreach (var airplane in User.Inventory.GetItemsData<AirplaneData>()) {
            PlayerPrefs.SetInt("Item" + airplane.UniqueId, User.Inventory[airplane].Amount);
        }
        PlayerPrefs.SetString("SelectedAirplane", User.SelectedAirplane.UniqueId);
        PlayerPrefs.Save();
    }

    public static void PlayLevel(MissionData level) {
        User.Regions.Selected.SelectedLevel = level;
        Application.LoadLevel("Flight");
    }

    public static void GotoModeSelect(Region region) {
        User.Regions.Selected = region;
        Application.LoadLevel("ModeSelect");
    }
}
