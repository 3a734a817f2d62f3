/*
 * Frame time that game code reads, taken from Unity's Time.deltaTime.
 */
using UnityEngine;

public static class GameTime {
    public static float DeltaTime {
        get { return Time.deltaTime; }
    }
}
