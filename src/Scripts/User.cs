/*
 * Player state loaded from PlayerPrefs (coins, owned airplanes and the selected airplane), with
 * defaults for a new player.
 */
using System.Linq;
using UnityEngine;

public class User {
    public Inventory Inventory;
    public Regions Regions;
    public AirplaneData SelectedAirplane;
    public int Coins;

    public User(AirplaneData[] airplanes, Region[] regions, int startCoins) {
        Inventory = new Inventory(airplanes);
        Regions = new Regions(regions);
        Coins = PlayerPrefs.GetInt("Coins", startCoins);
        foreach (var airplane in airplanes) {
            // A new player owns only the first airplane.
            Inventory[airplane].Amount = PlayerPrefs.GetInt("Item" + airplane.UniqueId, airplane == airplanes[0] ? 1 : 0);
        }
        var selected = PlayerPrefs.GetString("SelectedAirplane");
        // An unknown or missing saved id falls back to the first airplane.
        SelectedAirplane = airplanes.FirstOrDefault(x => x.UniqueId == selected) ?? airplanes[0];
    }
}
