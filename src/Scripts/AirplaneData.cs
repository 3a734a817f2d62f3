/*
 * Describes one airplane: its store item, flags and hangar model. Readiness and how it is paid for
 * are derived from these.
 */
using UnityEngine;

public class AirplaneData : ScriptableObject {
    public string UniqueId;
    public string Name;
    public Texture Thumbnail2D;
    public StoreItem StoreItem;
    public bool LotteryReward;
    public PowerupData PowerupData;
    public GameObject AirplaneHangar;
    public int PassengersCapacity;
    public bool SpecificMissionOnly;
    public bool IsGlider;
    public bool IsWater;
    public bool IsAmphibius;
    public bool InBuild = true;

    /// <summary>
    /// Airplanes shipped in the build are always ready; others only once Bundles reports their
    /// download Ready.
    /// </summary>
    public bool IsReady {
        get { return InBuild || App.Bundles.GetAirplaneState(this).CurrentStatus == Bundles.AirplaneBundleState.Status.Ready; }
    }

    /// <summary>
    /// An item without an IAP id is bought with coins; IsIAP is the inverse.
    /// </summary>
    public bool CanBuyWithSoftCurrency {
        get { return StoreItem.IapId == null; }
    }

    public bool IsIAP {
        get { return !CanBuyWithSoftCurrency; }
    }

    public void Request() {
        App.Bundles.Request(this);
    }
}
