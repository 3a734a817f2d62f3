/*
 * Shows screens on a stack: Back hides the top screen and shows the one below it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenController : MonoBehaviour {
    private readonly Stack<UIScreen> _shown = new Stack<UIScreen>();

    public T GetScreen<T>() where T : UIScreen {
        // Searches inactive screens too, and throws if no screen of that type exists.
        return GetComponentsInChildren<T>(true)[0];
    }

    public void ShowScreen<T>() where T : UIScreen {
        var screen = GetScreen<T>();
        _shown.Push(screen);
        screen.Show();
    }

    public void Back() {
        // The first screen shown is never popped.
        if (_shown.Count > 1) {
            _shown.Pop().Hide();
            _shown.Peek().Show();
        }
    }
}
