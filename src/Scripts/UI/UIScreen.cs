/*
 * Shows, hides and reports the active state of this component's own GameObject.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour {
    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public bool IsActive() {
        return gameObject.activeSelf;
    }
}
