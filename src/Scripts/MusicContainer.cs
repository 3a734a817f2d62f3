/*
 * Lets any code start or stop the music through the most recently woken container; calls made
 * before one wakes fail.
 */
using UnityEngine;

public class MusicContainer : MonoBehaviour {
    [SerializeField]
    private AudioSource _music;

    private static MusicContainer _instance;

    void Awake() {
        _instance = this;
    }

    public static void PlayMusic() {
        _instance._music.Play();
    }

    public static void StopMusic() {
        _instance._music.Stop();
    }
}
