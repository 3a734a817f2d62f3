// Stand-in for the NGUI package: the widgets and Localization that the scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public Color color = Color.white;
}

public class UILabel : UIWidget {
    public string text;
}

public class UITexture : UIWidget {
    public Texture mainTexture;
}

public class UISprite : UIWidget {
    public float fillAmount = 1;
}

public class UIButton : MonoBehaviour {
}

public class UIProgressBar : MonoBehaviour {
    public float value;
}

public class UIScrollView : MonoBehaviour {
    public UIProgressBar horizontalScrollBar;
    public float viewWidth;

    public bool shouldMoveHorizontally {
        get { return GetComponentsInChildren<Collider2D>().Any(c => c.transform.localPosition.x + c.bounds.size.x > viewWidth); }
    }

    /// <summary>
    /// Empty in this stub; NGUI's UIScrollView.ResetPosition moves the view back to its starting
    /// position.
    /// </summary>
    public void ResetPosition() {
    }
}

public static class Localization {
    private static Dictionary<string, string> _strings;

    public static string Get(string key) {
        if (_strings == null) {
            _strings = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "src", "Resources", "Localization.txt"))
                .Select(l => l.Split(new[] { " = " }, 2, StringSplitOptions.None)).ToDictionary(p => p[0], p => p[1]);
        }
        string value;
        return _strings.TryGetValue(key, out value) ? value : key;
    }
}
