// The start: builds the world, loads the first scene, then reads commands, one a line, from
// standard input; after each it runs a frame and prints what changed on screen and the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the pending output lines and the screen as last printed. The constructor builds the world
/// and shows the first scene. Do runs one command, and every path through Do ends in Print, so the
/// output lists only what changed since the previous command.
/// </summary>
public class Host {
    // The scene's controllers whose public handlers the buttons call.
    static readonly Type[] controllers = { typeof(GarageMenuController), typeof(GarageController), typeof(Controller), typeof(SceneController) };
    /// <summary>
    /// Lines waiting to be written. The engine log and the scene-load callback append here, and
    /// Flush in Main drains the list after each command.
    /// </summary>
    public readonly List<string> output = new List<string>();
    /// <summary>
    /// The last snapshot taken by Screen, keyed as "kind name" (for example "label money_label").
    /// Print compares against it. The scene-load callback replaces it with an empty map, so the new
    /// scene's contents count as new.
    /// </summary>
    Dictionary<string, string> screen = new Dictionary<string, string>();
    /// <summary>
    /// Set by the scene-load callback. Do reads it to run one extra frame, then clears it.
    /// </summary>
    bool loaded;

    // Options: --seed N, --touch, --debug, --prefs FILE (where the save is kept).
    public Host(params string[] args) {
        bool touch = args.Contains("--touch"), debug = args.Contains("--debug");
        Engine.Reset();
        // Clears the billing listeners and purchase counts. This comes before Build and LoadLevel
        // so that nothing they register is wiped.
        Unibiller.Reset();
        int at = Array.IndexOf(args, "--seed");
        if (at >= 0) UnityEngine.Random.seed = int.Parse(args[at + 1]);
        at = Array.IndexOf(args, "--prefs");
        // Without --prefs the save goes to PlayerPrefs.txt in the working directory. Passing a
        // different file keeps separate runs' saves apart.
        PlayerPrefs.path = at >= 0 ? args[at + 1] : "PlayerPrefs.txt";
        Engine.log = line => output.Add(line);
        // Each load prints a header such as "== Garage ==". Emptying screen makes the next Print
        // list the new scene's labels, sliders and other entries as new.
        Engine.sceneLoaded = name => {
            output.Add("== " + name + " ==");
            screen = new Dictionary<string, string>();
            loaded = true;
        };
        // Build must come first, because it registers the scenes that LoadLevel names. Debug runs
        // start on the track instead of the garage.
        Scenes.Build(touch, debug);
        Engine.LoadLevel(debug ? "Track_Indoors" : "Garage");
        Engine.Frame();
        Print();
    }

    /// <summary>
    /// Reads commands until end of input. Each command is echoed with "&gt; " before its output, so
    /// a transcript shows every command followed by what it changed.
    /// </summary>
    public static void Main(string[] args) {
        Host host = new Host(args);
        host.Flush();
        for (string line; (line = Console.ReadLine()) != null; ) {
            Console.WriteLine("> " + line);
            host.Do(line);
            host.Flush();
        }
    }

    void Flush() {
        foreach (string line in output) Console.WriteLine(line);
        output.Clear();
    }

    public IEnumerable<GameObject> Objects { get { return Engine.SceneObjects; } }

    // The active object of that name in the scene.
    public GameObject Find(string name) { return Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy); }

    public T Get<T>() where T : Component {
        return Objects.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// Splits a line into a verb and the rest, at most two parts. For example, "set music_slider
    /// 0.5" gives verb "set" and rest "music_slider 0.5". Blank lines and lines starting with "#"
    /// do nothing and print nothing.
    /// </summary>
    public void Do(string line) {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        // Only the three press verbs name an object on screen. Find ignores objects that are
        // inactive in the hierarchy.
        GameObject target = words[0] == "press" || words[0] == "down" || words[0] == "up" ? Find(rest) : null;
        switch (words[0]) {
            case "press":
            case "down":
            case "up":
                if (target == null) { output.Add("no object " + rest + " on screen"); return; }
                // "down" sends OnPress(true) and "up" sends OnPress(false). "press" sends true,
                // runs a frame, then sends false. Each of the three ends with one more frame.
                target.SendMessage("OnPress", words[0] != "up");
                if (words[0] == "press") {
                    Engine.Frame();
                    // The handler may have destroyed the target during that frame, for example by
                    // loading a scene. Unity's bool test on a destroyed object is false, so the
                    // release is skipped.
                    if (target) target.SendMessage("OnPress", false);
                }
                Engine.Frame();
                break;
            case "set":
                Set(rest);
                break;
            case "hold":
                string[] axis = rest.Split(' ');
                // "hold Throttle 1" sets the named axis and runs one frame. The invariant culture
                // makes "0.5" parse the same whatever the machine's locale.
                Engine.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                Engine.Frame();
                break;
            case "wait":
                // "wait 2.5" hands the number of seconds to Engine.Run.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            default:
                // Any other first word is treated as a button handler name, for example
                // "Purchase".
                Press(words[0]);
                break;
        }
        // A new scene starts on the next frame.
        if (loaded) Engine.Frame();
        loaded = false;
        Print();
    }

    /// <summary>
    /// Handles "set NAME VALUE". Anything other than exactly two words, or a name that isn't an
    /// active object, ends in the "no slider or toggle" message with no frame run. A slider is
    /// tried before a toggle. Slider values are clamped to 0..1, so "set x 2" stores 1.
    /// </summary>
    void Set(string rest) {
        string[] parts = rest.Split(' ');
        GameObject go = parts.Length == 2 ? Find(parts[0]) : null;
        UISlider slider = go == null ? null : go.GetComponent<UISlider>();
        UIToggle toggle = go == null ? null : go.GetComponent<UIToggle>();
        if (slider != null) slider.value = float.Parse(parts[1], CultureInfo.InvariantCulture);
        else if (toggle != null) toggle.value = parts[1] == "on" || parts[1] == "true" || parts[1] == "1";
        else { output.Add("no slider or toggle " + rest); return; }
        Engine.Frame();
    }

    // A button wired to that public handler of one of the scene's controllers.
    void Press(string handler) {
        // Tries the controllers in the array's order. The first type that has a matching method
        // and a live component in the scene handles the press, and the later types are not tried.
        foreach (Type type in controllers) {
            // DeclaredOnly stops inherited methods, such as MonoBehaviour's, from matching a
            // handler name. Only public instance methods with no parameters are considered.
            MethodInfo m = type.GetMethod(handler, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            // A method that returns a value is treated as no button.
            Component c = m == null || m.ReturnType != typeof(void) ? null : Objects.Select(go => go.GetComponent(type)).FirstOrDefault(x => x != null);
            if (c == null) continue;
            try {
                m.Invoke(c, null);
            } catch (TargetInvocationException e) {
                // An exception thrown by the handler is reported as its type, its message and
                // "Type.handler". The frame below still runs afterwards.
                output.Add(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + type.Name + "." + handler + ")");
            }
            Engine.Frame();
            return;
        }
        output.Add("no button " + handler + " on screen");
    }

    // What the screen shows: the widgets under the UI root, the cameras and the vehicles.
    Dictionary<string, string> Screen() {
        // Keys are "kind name". When two objects share a name, the later one in Objects order
        // overwrites the earlier one's entries.
        var now = new Dictionary<string, string>();
        foreach (GameObject go in Objects) {
            bool ui = go.transform.root.name == "UI Root", cam = go.GetComponent<Camera>() != null;
            // Only root objects tagged Vehicle are recorded, so wheels and other children never
            // show up as vehicles.
            if (go.tag == "Vehicle" && go.transform.parent == null) now["vehicle " + go.name] = "shown";
            if (!ui && !cam) continue;
            // A camera under a parent is keyed with its root's name, such as "JD7280/camera_1", so
            // the cameras of two vehicles don't share a key.
            string name = cam && go.transform.parent != null ? go.transform.root.name + "/" + go.name : go.name;
            // activeSelf is used here, not activeInHierarchy, so hiding a container doesn't mark
            // its children hidden.
            now["show " + name] = go.activeSelf ? "shown" : "hidden";
            UILabel label = go.GetComponent<UILabel>();
            // Newlines are shown as " | ", so "A\nB" prints "A | B". The colour is appended only
            // when it doesn't print as "white".
            if (label != null) now["label " + name] = "\"" + label.text.Replace("\n", " | ") + "\"" + (label.color.ToString() == "white" ? "" : " [" + label.color + "]");
            UISprite sprite = go.GetComponent<UISprite>();
            // Up to two decimals: 0.5 gives "alpha 0.5" and 1 gives "alpha 1".
            if (sprite != null) now["sprite " + name] = "alpha " + sprite.alpha.ToString("0.##", CultureInfo.InvariantCulture);
            UISlider slider = go.GetComponent<UISlider>();
            // Always two decimals: 0.5 gives "0.50".
            if (slider != null) now["slider " + name] = slider.value.ToString("0.00", CultureInfo.InvariantCulture);
            UIToggle toggle = go.GetComponent<UIToggle>();
            if (toggle != null) now["toggle " + name] = toggle.value ? "on" : "off";
        }
        return now;
    }

    // Prints each change since the last print; after a scene load, what the new scene shows.
    void Print() {
        Dictionary<string, string> now = Screen();
        foreach (var item in now) {
            string before;
            // Unchanged entries are skipped, so a frame that changes nothing prints nothing.
            bool known = screen.TryGetValue(item.Key, out before);
            if (known && before == item.Value) continue;
            string[] key = item.Key.Split(new[] { ' ' }, 2);
            // A new key prints only when it isn't a "show" entry, isn't an empty label, and its
            // object is active in the hierarchy. Right after a load, a hidden container's label
            // therefore stays silent until the label changes while it is visible.
            if (!known && (key[0] == "show" || item.Value == "\"\"" || !Shown(key[1]))) continue;
            // "show" and "vehicle" entries print as "shown NAME" or "hidden NAME". Other entries
            // print as "NAME: value".
            if (key[0] == "show" || key[0] == "vehicle") output.Add(item.Value + " " + key[1]);
            else output.Add(key[1] + ": " + item.Value);
        }
        // Only vehicles are reported as removed. After a scene load, screen has already been
        // emptied, so the old scene's vehicles are not listed.
        foreach (var item in screen) {
            if (!now.ContainsKey(item.Key) && item.Key.StartsWith("vehicle ")) output.Add("removed " + item.Key.Substring(8));
        }
        screen = now;
    }

    /// <summary>
    /// Accepts a plain name or the "root/name" form used for cameras. A name that matches no object
    /// counts as shown, so it isn't filtered out.
    /// </summary>
    bool Shown(string name) {
        GameObject go = Objects.FirstOrDefault(o => o.name == name || o.transform.root.name + "/" + o.name == name);
        return go == null || go.activeInHierarchy;
    }
}
