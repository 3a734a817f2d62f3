/*
 * Top bar that forwards back and more-coins presses to listeners.
 */
using UnityEngine;

public class TopBarController : MonoBehaviour {
    public System.Action EventMoreCoinsPressed;

    private System.Action _back;

    /// <summary>
    /// Holds one back action; registering a new one replaces the previous one.
    /// </summary>
    public void RegisterBack(System.Action back) {
        _back = back;
    }

    public void BackPressed() {
        if (_back != null) {
            _back();
        }
    }

    public void MoreCoinsPressed() {
        if (EventMoreCoinsPressed != null) {
            EventMoreCoinsPressed();
        }
    }
}
