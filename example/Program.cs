/*
 * Runs the hangar as a text console. It builds the scene for the mission given as the first
 * argument, stores an optional second argument as saved objectives, and prints the tree of active
 * objects. Each input line then runs frames, toggles an object or sends it a message, and the tree
 * is printed again after every line it handles.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program {
    public static void Main(string[] args) {
        PlayerPrefs.SetString("SavedObjectives", args.Length > 1 ? args[1] : null);
        HangarScene.Build(args.Length > 0 ? int.Parse(args[0]) : 0);
        Print();
        string line;
        while ((line = Console.ReadLine()) != null) {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Objects are looked up only for lines of two or more words, so a single word, even a
            // bare run, reports no object.
            var target = words.Length > 1 ? HangarScene.Find(words[0]) : null;
            if (words.Length > 1 && words[0] == "run") {
                // "run N dt" plays N frames of dt seconds (default 0.1), sleeping that long in
                // real time before each one.
                var deltaTime = words.Length > 2 ? float.Parse(words[2]) : 0.1f;
                for (int i = 0; i < int.Parse(words[1]); i++) {
                    Thread.Sleep((int)(deltaTime * 1000));
                    MonoBehaviour.RunFrame(deltaTime);
                }
            }
            else if (target == null) {
                Console.WriteLine("No object " + line);
                continue;
            }
            else if (words[1] == "SetActive") {
                target.SetActive(words[2] == "true");
            }
            else {
                // Any other verb is called by name on every MonoBehaviour of the object, with the
                // optional third word as its argument.
                target.SendMessage(words[1], words.Length > 2 ? words[2] : null);
            }
            Print();
        }
    }

    private static void Print() {
        // Each walk starts at a root object and prints its active subtree.
        foreach (var root in GameObject.All.Where(g => g.transform.parent == null).ToList()) {
            Print(root, "");
        }
        Console.WriteLine("level: " + Application.loadedLevelName + " | coins: " + App.User.Coins + "\n");
    }

    private static void Print(GameObject g, string indent) {
        // An inactive object hides its whole subtree, children included.
        if (g.activeSelf) {
            Console.WriteLine(indent + Describe(g));
            foreach (Transform child in g.transform) {
                Print(child.gameObject, indent + "  ");
            }
        }
    }

    private static string Describe(GameObject g) {
        var text = g.name;
        var label = g.GetComponent<UILabel>();
        var bar = g.GetComponent<UIProgressBar>();
        var button = g.GetComponent<UIButton>();
        var sprite = g.GetComponent<UISprite>();
        var texture = g.GetComponent<UITexture>();
        var audio = g.GetComponent<AudioSource>();
        var particle = g.GetComponent<ParticleSystem>();
        var camera = g.GetComponent<HangarCamera>();
        if (label != null) text += " \"" + label.text + "\"";
        if (bar != null) text += " [" + bar.value.ToString("0.00") + "]";
        // Any sprite tint other than white is shown as highlighted.
        if (sprite != null && !sprite.color.Equals(Color.white)) text += " (highlighted)";
        if (sprite != null && sprite.fillAmount < 1) text += " fill " + sprite.fillAmount.ToString("0.00");
        if (texture != null && texture.mainTexture != null) text += " <" + texture.mainTexture.name + ">";
        if (button != null && !button.enabled) text += " (disabled)";
        // When both exist, the AudioSource decides between playing and stopped.
        if (audio != null || particle != null) text += (audio != null ? audio.isPlaying : particle.isPlaying) ? " (playing)" : " (stopped)";
        if (camera != null) text += " distance " + camera.DistanceMin + "-" + camera.DistanceMax;
        return text;
    }
}
