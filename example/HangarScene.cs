/*
 * Builds the hangar scene in code for the console example. It records the mission reached, creates
 * airplanes, store items, an offer and three regions of five missions, then assembles the App and
 * UI objects under two inactive roots and writes their private serialized fields by reflection.
 * Fill then creates a child object for every serialized object field still empty, before any Awake
 * can run. Activating the Scene root wakes App, which creates App.User; only then are the region
 * and mission picked from missionNumber and one zero-length frame run.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class HangarScene {
    /// <summary>
    /// Without DeclaredOnly this still sees the class's own public and private fields, but private
    /// fields declared in a base class are not returned, so Set and Fill cannot reach them.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// missionNumber must be 0 to 14, since it indexes three regions of five missions: 7 selects
    /// region 1 (Desert) and its mission at index 2, whose Number is 7.
    /// </summary>
    public static void Build(int missionNumber) {
        Application.LoadLevel("Hangar");
        // TopMission only grows: with 9 stored and missionNumber 3 it stays 9.
        PlayerPrefs.SetInt("TopMission", Math.Max(PlayerPrefs.GetInt("TopMission"), missionNumber));
        var scene = new GameObject("Scene");
        var prefabs = new GameObject("Prefabs");
        // Both roots start inactive so nothing added below is woken before its fields are wired;
        // Prefabs is never activated here, so its templates stay asleep.
        scene.SetActive(false);
        prefabs.SetActive(false);

        // Each entry is "Name price"; a price starting with $ becomes an in-app purchase, any
        // other must be an integer coin cost, and this order fixes the indexes used below (1
        // Spitfire, 2 Mustang, 3 Tiger, and so on).
        var airplanes = "Cub 0,Spitfire 800,Mustang $1.99,Tiger $2.99,Corsair 5000,Seaplane 900,Jet 2000,Bomber 1500".Split(',').Select(x => Airplane(x.Split(' '), prefabs)).ToArray();
        var spitfire = airplanes[1];
        spitfire.PowerupData = ScriptableObject.CreateInstance<PowerupData>();
        spitfire.PowerupData.name = "turbo";
        spitfire.PowerupData.Thumbnail = new Texture { name = "turbo" };
        airplanes[3].LotteryReward = true;
        airplanes[5].IsWater = true;
        airplanes[6].SpecificMissionOnly = true;
        // With InBuild false the Bomber counts as ready only once its bundle has downloaded.
        airplanes[7].InBuild = false;
        var offer = ScriptableObject.CreateInstance<Offer>();
        offer.Item = spitfire;
        // The only offer: a 25% coin discount on the Spitfire.
        offer.SoftCurrencyDiscount = 0.25f;

        // Region r holds missions numbered r*5 to r*5+4, so Desert gets 5 to 9; the third region,
        // Bonus, is hidden.
        var regions = new[] { "Coast", "Desert", "Bonus" }.Select((title, r) => {
            var region = ScriptableObject.CreateInstance<Region>();
            region.Title = title;
            region.Hidden = r == 2;
            region.Missions = Enumerable.Range(r * 5, 5).Select(n => {
                var m = ScriptableObject.CreateInstance<MissionData>();
                m.Number = n;
                return m;
            }).ToArray();
            return region;
        }).ToArray();
        // Indexes are region, then mission, through Region's indexer.
        regions[0][0].MissionAirplanes = new[] { airplanes[2] };
        regions[0][1].MissionAirplanes = new[] { spitfire, airplanes[2], airplanes[3] };
        regions[0][1].AirplanesRequired = true;
        regions[0][4].SupportsSeaAirplanes = true;

        var app = Add<App>("App", scene);
        Set(app, "_airplanes", airplanes);
        Set(app, "_regions", regions);
        Set(app, "_offers", new[] { offer });
        Set(app, "_startCoins", 1000);
        // Bundles appends each airplane's lowercased name to this base, so the value must end with
        // a slash.
        Set(app, "_bundlesUrl", Environment.GetEnvironmentVariable("BUNDLES_URL") ?? "http://localhost:8000/");
        Add<MusicContainer>("Music", scene);
        Add<TopBarController>("TopBar", scene);
        var screens = Add<ScreenController>("Screens", scene).gameObject;

        var hangar = Add<AirplaneSelectUIController>("Hangar", screens);
        // Child names each object after its field without the leading underscore and, when text is
        // given, puts that text on a UILabel.
        Child(hangar, "_specificMissionsButton", null, "Specific missions only");
        var info = Child(hangar, "_infoWindow");
        foreach (var field in new[] { "_maxSpeedBar", "_handlingBar", "_weightBar", "_seatsLabel" }) {
            Child(hangar, field, info);
        }
        // UIScrollView.shouldMoveHorizontally compares each item's extent against this width.
        Set(Child(hangar, "_listAnchor").GetComponent<UIScrollView>(), "viewWidth", 1000f);
        var status = Child(hangar, "_airplaneDownloadStatus").GetComponent<AirplaneDownloadStatus>();
        var root = Child(status, "_root");
        var progress = Child(status, "_progressRoot", root);
        Child(status, "_progressBar", progress);
        Child(status, "_progressLabel", progress);
        var error = Child(status, "_errorRoot", root);
        Child(status, "_errorNoConnectionLabel", error, "No internet connection");
        Child(status, "_errorDownloadLabel", error, "Download failed, try again");

        var item = Add<AirplaneButton>("ListItem", prefabs);
        // Each list item is 200 wide, so the list scrolls once an item's local x plus 200 passes
        // the 1000 set above.
        item.gameObject.AddComponent<Collider2D>().bounds.size = new Vector3(200, 40, 0);
        Child(item, "_offerLabel", Child(item, "_offer"));
        Child(item, "_powerupThumbnail").AddComponent<UITexture>().gameObject.AddComponent<UIButton>();
        Child(item, "_lotteryIcon").AddComponent<UIButton>();
        Set(item, "_bgSelected", new Color(0.4f, 0.7f, 1));
        Set(hangar, "_listItem", item.gameObject);

        var store = Add<StoreBoxScreen>("Store", screens);
        // A bundle of Mustang and Tiger sold for $4.99.
        Set(store, "_planePack", Item("PlanePack", "$4.99", airplanes[2], airplanes[3]));
        Child(store, "_coinPacks").SetActive(false);
        var coinsPopUp = Add<CoinsPopUp>("CoinsPopUp", screens);
        // Only the hangar screen starts visible; the others stay asleep until first shown.
        foreach (var screen in new UIScreen[] { store, coinsPopUp, Add<InfoPopupScreen>("InfoPopup", screens), Add<AirplaneOffer>("AirplaneOffer", screens) }) {
            screen.gameObject.SetActive(false);
        }

        var hud = new GameObject("HUD");
        hud.transform.parent = scene.transform;
        Set(Add<AltitudeUIController>("Altitude", hud), "_maxAltitude", 5000f);
        Set(Add<UILabel>("CoinsCounter", hud).gameObject.AddComponent<AnimatedNumericalText>(), "_stringFormat", "{0} coins");
        Set(Add<UISprite>("Fill", hud).gameObject.AddComponent<AutoFillSprite>(), "_curve", AnimationCurve.Linear(0, 0, 2, 1));

        // The list is taken before filling because Fill adds children, and Fill recurses into
        // those itself; passing true includes inactive objects.
        foreach (var behaviour in new[] { scene, prefabs }.SelectMany(g => g.transform.GetComponentsInChildren<MonoBehaviour>(true)).ToList()) {
            Fill(behaviour);
        }
        // Activation wakes every behaviour under Scene, and App.Awake creates App.User, which the
        // next line needs.
        scene.SetActive(true);
        var selected = App.User.Regions.Selected = regions[missionNumber / 5];
        selected.SelectedLevel = selected[missionNumber % 5];
        // A zero-length frame runs Start and the first Update before anything is printed.
        MonoBehaviour.RunFrame(0);
    }

    /// <summary>
    /// "Label#3" selects the third object of that name in creation order; a plain name takes the
    /// first, and no match returns null.
    /// </summary>
    public static GameObject Find(string name) {
        var parts = name.Split('#');
        return GameObject.All.Where(g => g.name == parts[0]).Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault();
    }

    private static AirplaneData Airplane(string[] nameAndPrice, GameObject prefabs) {
        var name = nameAndPrice[0];
        var airplane = ScriptableObject.CreateInstance<AirplaneData>();
        // The lowercased name is both object name and UniqueId; it keys saved ownership and forms
        // the bundle download path.
        airplane.name = airplane.UniqueId = name.ToLower();
        airplane.Name = name;
        airplane.Thumbnail2D = new Texture { name = airplane.name };
        airplane.StoreItem = Item(name, nameAndPrice[1], airplane);
        // Stats follow from the name length: for Spitfire (8 letters, 800 coins), capacity is
        // 8%4+1 = 1, camera distance 4 to 16, speed 0.8, handling 0.2 and weight 800/5000+0.1 =
        // 0.26; an IAP airplane costs 0 coins, so its weight is 0.1.
        airplane.PassengersCapacity = name.Length % 4 + 1;
        var model = Add<HangarAirplane>(name + "Model", prefabs);
        model.CameraDistanceMin = 2 + name.Length % 3;
        model.CameraDistanceMax = 8 + name.Length;
        model.MaxSpeed = name.Length / 10f;
        model.Handling = 1 - name.Length / 10f;
        model.Weight = airplane.StoreItem.SoftCurrencyCost / 5000f + 0.1f;
        airplane.AirplaneHangar = model.gameObject;
        return airplane;
    }

    private static StoreItem Item(string name, string price, params AirplaneData[] airplanes) {
        var item = ScriptableObject.CreateInstance<StoreItem>();
        item.name = name;
        item.Price = price;
        // A $ price gives an IAP id built from the lowercased name and no coin cost; any other
        // price is parsed as coins, and a non-number throws.
        item.IapId = price.StartsWith("$") ? "com.game." + name.ToLower() : null;
        item.SoftCurrencyCost = item.IapId == null ? int.Parse(price) : 0;
        item.Airplanes = airplanes;
        return item;
    }

    private static T Add<T>(string name, GameObject parent) where T : Component {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        return g.AddComponent<T>();
    }

    private static void Set(object target, string field, object value) {
        // A misspelt field name makes GetField return null, so this throws.
        target.GetType().GetField(field, Fields).SetValue(target, value);
    }

    private static GameObject Child(Component owner, string field, GameObject parent = null, string text = null) {
        var g = new GameObject(field.TrimStart('_'));
        g.transform.parent = (parent ?? owner.gameObject).transform;
        // The field's declared type decides what is stored: the new object itself, its Transform,
        // or a new component of that type.
        var type = owner.GetType().GetField(field, Fields).FieldType;
        Set(owner, field, type == typeof(GameObject) ? g : type == typeof(Transform) ? g.transform : (object)g.AddComponent(type));
        // When the field is itself a UILabel, the one just added is reused, so the text lands on
        // the referenced widget.
        if (text != null) {
            (g.GetComponent<UILabel>() ?? g.AddComponent<UILabel>()).text = text;
        }
        return g;
    }

    private static void Fill(Component owner) {
        foreach (var field in owner.GetType().GetFields(Fields)) {
            // Only GameObject and Component fields are created; strings, numbers, arrays and
            // ScriptableObject fields are left alone.
            var isObject = field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType);
            if (isObject && field.GetValue(owner) == null && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))) {
                // Every MonoBehaviour in the new child, including the one just added, is filled in
                // turn, so nested widgets get their own children.
                foreach (var created in Child(owner, field.Name).transform.GetComponentsInChildren<MonoBehaviour>(true)) {
                    Fill(created);
                }
            }
        }
    }
}
