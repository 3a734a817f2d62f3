/*
 * Puts the player in one of four groups, 0 to 3, for each test; the group is picked once at random
 * and kept in PlayerPrefs.
 */
using UnityEngine;

public class ABTestManager {
    public enum TestGroup {
        iapPlanesGoFirst
    }

    public int GetGroup(TestGroup test) {
        var key = "ABTestGroup" + test;
        if (PlayerPrefs.GetInt(key, -1) < 0) {
            PlayerPrefs.SetInt(key, Random.Range(0, 4));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetInt(key);
    }
}
