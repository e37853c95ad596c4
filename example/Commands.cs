/*
 * Turns one typed command line into game input. quit, show, wait and key are handled in Run
 * itself. The six pointer verbs go through Pointer, which resolves a name with Find and passes the
 * object to PointerDispatcher. After a key press or any dispatched pointer command, Run steps
 * Engine frames for SettleSeconds. Show walks the active objects in Engine.AllObjects order,
 * indents each by its parent depth and numbers repeated names as NAME#N, the same form Find
 * accepts. It then adds the scene's global light, the playing music and the last one-shot sound.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The player's side of the example: typed commands become pointer events (through the stand-in's
/// dispatcher), key presses and frames; `show` prints what is on screen.
/// </summary>
public class Commands
{
    /// <summary>
    /// Fixed step passed to every Engine.RunFrame call, so 60 frames make one simulated second.
    /// </summary>
    public const float FrameTime = 1f / 60f;
    /// <summary>
    /// Simulated time run after each key or pointer command: 120 frames at FrameTime.
    /// </summary>
    public const float SettleSeconds = 2f;

    readonly ShopScene scene;
    readonly TextWriter output;

    public Commands(ShopScene scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
    }

    /// <summary>
    /// For seconds = 2 the loop runs while t &lt; 1.9999, which gives 120 frames; the 1e-4 margin
    /// stops float drift in the summed t from adding a 121st frame. Zero or negative seconds run no
    /// frame.
    /// </summary>
    public static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += FrameTime) Engine.RunFrame(FrameTime);
    }

    /// <summary>Runs one command line, then lets the frames run; false once the player quits.</summary>
    public bool Run(string line)
    {
        // RemoveEmptyEntries lets repeated spaces pass. A blank line yields no words and is
        // ignored.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // Only the verb is lowercased; object names keep their case because Find compares names
        // exactly.
        string verb = words[0].ToLower();
        if (verb == "quit") return false;
        if (verb == "show") { output.Write(Show()); return true; }
        if (verb == "wait")
        {
            // The number must parse in invariant culture (dot decimal) and be non-negative. wait
            // runs exactly that time, with no settle time added.
            if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0f) Frames(s);
            else output.WriteLine("usage: wait SECONDS");
            return true;
        }
        if (verb == "key")
        {
            // The key name is matched to a KeyCode member ignoring case, e.g. "space" gives
            // KeyCode.Space.
            if (words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode k)) { Engine.PressKey(k); Frames(SettleSeconds); }
            else output.WriteLine($"no key '{(words.Length > 1 ? words[1] : "")}'");
            return true;
        }

        // null means Pointer already printed a usage or lookup error, so no frames run. true or
        // false means an event was dispatched.
        var handled = Pointer(verb, words);
        if (handled == null) return true;
        if (!handled.Value) output.WriteLine($"{words[1]} does not answer {verb} (hidden, blocked or not interactive)");
        // Frames run whether or not the object answered, so any animation already started can
        // finish.
        Frames(SettleSeconds);
        return true;
    }

    bool? Pointer(string verb, string[] words)
    {
        var known = new[] { "click", "rclick", "hover", "leave", "drag", "scroll" };
        if (!known.Contains(verb)) { output.WriteLine($"unknown command '{verb}'"); return null; }
        if (words.Length < 2) { output.WriteLine($"usage: {verb} NAME"); return null; }
        var go = Find(words[1]);
        if (go == null) { output.WriteLine($"no object named '{words[1]}'"); return null; }
        switch (verb)
        {
            case "click": return PointerDispatcher.Click(go);
            case "rclick": return PointerDispatcher.Click(go, PointerEventData.InputButton.Right);
            case "hover": return PointerDispatcher.Enter(go);
            case "leave": return PointerDispatcher.Exit(go);
            case "scroll":
                // scroll needs exactly one invariant-culture number after the name.
                if (words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                    return PointerDispatcher.Scroll(go, dy);
                output.WriteLine("usage: scroll NAME DY");
                return null;
            // Only drag reaches here. Its target is either two numbers X Y, used as the screen
            // point, or another object's name, whose screen point PointerDispatcher works out.
            // With four words that fail to parse, the usage line is printed.
            default:
                Vector2 to;
                if (words.Length == 4 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    && float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                    to = new Vector2(x, y);
                else if (words.Length == 3 && Find(words[2]) is GameObject target)
                    to = PointerDispatcher.ScreenPoint(target);
                else if (words.Length == 3) { output.WriteLine($"no object named '{words[2]}'"); return null; }
                else { output.WriteLine("usage: drag NAME TARGET (an object's name or X Y)"); return null; }
                return PointerDispatcher.Drag(go, to);
        }
    }

    /// <summary>
    /// The object of that name, active ones first; NAME#N picks the Nth of several (as `show` numbers them).
    /// </summary>
    public static GameObject Find(string name)
    {
        // A '#' at index 0 is not taken as a suffix. If the text after the last '#' is not an
        // integer, the whole string, '#' included, is the name and n is reset to 1, since TryParse
        // writes 0 on failure. E.g. "Label#2" picks the second "Label".
        int n = 1, hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
        else n = 1;
        var all = Engine.AllObjects().Where(g => g.name == name).ToList();
        var active = all.Where(g => g.activeInHierarchy).ToList();
        // Inactive objects count only when no object of that name is active, so NAME#N numbers
        // active objects the same way Show does.
        var pick = active.Count > 0 ? active : all;
        // N of 0, a negative N or an N past the count gives null.
        return n >= 1 && n <= pick.Count ? pick[n - 1] : null;
    }

    public string Show()
    {
        var sb = new StringBuilder();
        // Running count per name, so the k-th object of a repeated name is labelled NAME#k in walk
        // order.
        var seen = new Dictionary<string, int>();
        var all = Engine.AllObjects().Where(g => g.activeInHierarchy).ToList();
        // A name gets a #N suffix only if more than one active object carries it.
        var counts = all.GroupBy(g => g.name).ToDictionary(g => g.Key, g => g.Count());
        foreach (var go in all)
        {
            int depth = 0;
            for (var t = go.transform.parent; t != null; t = t.parent) depth++;
            seen[go.name] = seen.TryGetValue(go.name, out int k) ? k + 1 : 1;
            string label = counts[go.name] > 1 ? $"{go.name}#{seen[go.name]}" : go.name;
            sb.Append(new string(' ', depth * 2)).Append(label).Append(Describe(go)).AppendLine();
        }
        var light = scene.globalLight;
        // Unity's bool conversion is false for a missing or destroyed light, so the line is then
        // skipped.
        if (light) sb.AppendLine($"global light: {light.color} intensity {light.intensity:0.##}");
        if (scene.audio)
        {
            // Only bgmA and bgmB are checked. A source counts as music only while playing at a
            // volume above 0.
            var music = new[] { scene.audio.bgmA, scene.audio.bgmB }.Where(a => a && a.isPlaying && a.volume > 0f)
                .Select(a => $"{a.clip.name} (volume {a.volume:0.##})").ToList();
            sb.AppendLine("music: " + (music.Count > 0 ? string.Join(", ", music) : "none"));
            var sfx = scene.audio.sfx ? scene.audio.sfx.oneShots : null;
            // The last entry of oneShots is reported as the most recent sound.
            if (sfx != null && sfx.Count > 0) sb.AppendLine("last sound: " + sfx[sfx.Count - 1].name);
        }
        return sb.ToString();
    }

    static string Describe(GameObject go)
    {
        var parts = new List<string>();
        var text = go.GetComponent<TMP_Text>();
        if (text != null) parts.Add($"\"{text.text}\"");
        var img = go.GetComponent<Image>();
        // A sprite with a null name is shown by its rect. Alpha is listed only when below 1.
        if (img != null) parts.Add($"image {(img.sprite ? img.sprite.name ?? "cut " + img.sprite.rect : "none")}" + (img.color.a < 1f ? $" alpha {img.color.a:0.##}" : ""));
        var sr = go.GetComponent<SpriteRenderer>();
        if (sr != null) parts.Add(sr.enabled && sr.sprite ? $"sprite {sr.sprite.name} alpha {sr.color.a:0.##}" : "sprite hidden");
        var cg = go.GetComponent<CanvasGroup>();
        // A CanvasGroup is listed only when it changes something: alpha below 1 or raycasts off.
        if (cg != null && (cg.alpha < 1f || !cg.blocksRaycasts)) parts.Add($"alpha {cg.alpha:0.##}" + (cg.blocksRaycasts ? "" : " no-raycast"));
        var light = go.GetComponent<Light2D>();
        if (light != null) parts.Add($"light {light.intensity:0.##}");
        var t = go.transform;
        // Only the x scale is checked, within a 0.005 tolerance.
        if (Math.Abs(t.localScale.x - 1f) > 0.005f) parts.Add($"scale {t.localScale.x:0.##}");
        // DeltaAngle maps 0..360 into -180..180, so 350 degrees prints as rot -10.
        float z = Mathf.DeltaAngle(0f, t.localEulerAngles.z);
        if (Math.Abs(z) > 0.05f) parts.Add($"rot {z:0.#}");
        // Canvas objects are skipped. corners[0] is the bottom-left and corners[2] the top-right
        // world corner, printed rounded to whole units.
        if (t is RectTransform rt && go.GetComponent<Canvas>() == null)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            parts.Add($"at ({corners[0].x:0},{corners[0].y:0})-({corners[2].x:0},{corners[2].y:0})");
        }
        var button = go.GetComponent<Button>();
        // A button counts as pressable only if it is interactable and PointerDispatcher.CanReach
        // says a pointer reaches it.
        if (button != null) parts.Add(button.IsInteractable() && PointerDispatcher.CanReach(go) ? "[button]" : "[button: can't press]");
        return parts.Count > 0 ? "  " + string.Join("  ", parts) : "";
    }
}
