/*
 * A powerup counts as unlocked when PlayerPrefs holds 1 under "Powerup" followed by its name.
 */
using UnityEngine;

public class PowerupData : ScriptableObject {
    public Texture Thumbnail;

    public bool HasUnlocked {
        get { return PlayerPrefs.GetInt("Powerup" + name) == 1; }
    }
}
