// The host's part: runs the scene's frames and turns typed commands into the player's touches,
// clicks and keys, and into the contacts that Unity's physics would report.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Numbers in commands are read with the invariant culture, so "0.5" parses the same whatever
    /// the machine's locale is.
    /// </summary>
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    public readonly Scene Scene;

    /// <summary>Loads the scene and runs half a second, so Start has run and the title has popped in.</summary>
    public Host(int screenWidth = 1080, int screenHeight = 1920)
    {
        // The scene must exist before time runs, because the Engine frames and every later command
        // act on the objects Load created.
        Scene = Scene.Load(screenWidth, screenHeight);
        Engine.RunSeconds(0.5f);
    }

    /// <summary>Runs one command line; false once the game has quit.</summary>
    public bool Execute(string line)
    {
        // Empty entries are dropped, so "wait   2" still yields two words, and a blank or
        // whitespace-only line yields none.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // A missing argument gives the fallback, so "land" alone lands on platform 0. A word that
        // is not a number makes float.Parse throw a FormatException, and nothing here catches it.
        float Number(int i, float fallback = 0) => words.Length > i ? float.Parse(words[i], Invariant) : fallback;
        switch (words[0])
        {
            case "drag": Drag(Number(1)); break;
            case "wait": Engine.RunSeconds(Number(1)); break;
            // The cast truncates toward zero, so "land 2.7" picks the platform at index 2.
            case "land": Land((int)Number(1)); break;
            // The ball is told it has left a contact, with a Collision built on the ball itself,
            // and then one frame lets the game react.
            case "jump": Scene.Ball.SendMessage("OnCollisionExit", new Collision(Scene.Ball)); Engine.Frame(); break;
            case "hit": Hit(words.Length > 1 ? words[1] : ""); break;
            case "press": Press(words.Length > 1 ? words[1] : "", (int)Number(2)); break;
            case "key": Input.PressKey(KeyCode.Space); Engine.Frame(); break;
            case "show": Console.Write(Show()); break;
            // Returning false is the only way Execute tells its caller to stop reading commands.
            case "quit": Engine.Quit(); return false;
            default: Console.WriteLine("Commands: drag DX, wait S, land N, jump, hit WHAT, press NAME [I], key space, show, quit"); break;
        }
        return true;
    }

    /// <summary>One finger presses mid-screen, moves DX pixels sideways over five frames, and lifts.</summary>
    public void Drag(float dx)
    {
        // Dividing by 2f keeps the halves as floats; a 1080x1920 screen gives (540, 960).
        var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.SetPointer(true, start);
        // This frame holds the finger still, so the game sees the touch begin before any movement.
        Engine.Frame();
        for (int i = 1; i <= 5; i++)
        {
            // Each step adds a fifth of dx. With dx 100 the finger passes x 560, 580, 600, 620 and
            // 640, and it lifts at 640.
            Input.SetPointer(true, start + new Vector2(dx * i / 5f, 0));
            Engine.Frame();
        }
        Input.SetPointer(false, start + new Vector2(dx, 0));
        Engine.Frame();
    }

    /// <summary>The live platforms, oldest first.</summary>
    public GameObject[] LivePlatforms() =>
        Enumerable.Range(0, Scene.Platforms.transform.childCount).Select(i => Scene.Platforms.transform.GetChild(i).gameObject).ToArray();

    /// <summary>The ball comes down on the N-th live platform; both get OnCollisionEnter.</summary>
    public void Land(int n)
    {
        // An n outside the live platforms throws an IndexOutOfRangeException.
        var platform = LivePlatforms()[n];
        var floor = platform.transform.GetChild(0).position;
        // The ball keeps its x and is placed 0.15 above the platform's first child, at that
        // child's z.
        Scene.Ball.transform.position = new Vector3(Scene.Ball.transform.position.x, floor.y + 0.15f, floor.z);
        Scene.Ball.SendMessage("OnCollisionEnter", new Collision(platform));
        // Each side gets the other as its collision, the ball first, and one frame then lets both
        // reactions run.
        platform.SendMessage("OnCollisionEnter", new Collision(Scene.Ball));
        Engine.Frame();
    }

    /// <summary>The ball meets the nearest live object with that tag, an obstacle, or the fall trigger.</summary>
    public void Hit(string what)
    {
        Vector3 ball = Scene.Ball.transform.position;
        // "obstacle" and "fall" match by component; any other word is treated as a tag. When
        // distances tie, OrderBy is stable, so the object earlier in Engine._objects wins.
        var target = Engine._objects.Where(o => o.activeInHierarchy && (what == "obstacle" ? o.GetComponent<LoseTrigger>() != null
                : what == "fall" ? o.GetComponent<FallTrigger>() != null : o.CompareTag(what)))
            .OrderBy(o => Vector3.Distance(o.transform.position, ball)).FirstOrDefault();
        if (target == null) { Console.WriteLine("Nothing to hit: " + what); return; }
        Scene.Ball.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
        // Each side receives the other's Collider, and both messages go out before the frame runs.
        target.SendMessage("OnTriggerEnter", Scene.Ball.GetComponent<Collider>());
        Engine.Frame();
    }

    /// <summary>Clicks the I-th visible, enabled and interactable button of that name, then lets the UI settle for half a second.</summary>
    public void Press(string name, int index)
    {
        // The index counts only buttons that pass every filter, so index 1 skips the first
        // eligible one. Objects without a Button drop out as null.
        var button = Engine._objects.Where(o => o.name == name && o.activeInHierarchy).Select(o => o.GetComponent<Button>())
            .Where(b => b != null && b.enabled && b.interactable).Skip(index).FirstOrDefault();
        if (button == null) { Console.WriteLine("No button to press: " + name); return; }
        button.onClick.Invoke();
        Engine.RunSeconds(0.5f);
    }

    /// <summary>What the screen shows, as text.</summary>
    public string Show()
    {
        var s = new StringBuilder();
        Transform canvas = Scene.Canvas.transform;
        s.Append("Screens:");
        for (int i = 0; i < canvas.childCount; i++)
            if (canvas.GetChild(i).gameObject.activeSelf && canvas.GetChild(i).childCount > 0) s.Append(' ').Append(canvas.GetChild(i).name);
        s.AppendLine();
        // Only UI objects active in the hierarchy are shown. An x world scale of 0 leaves an
        // object out, as when it is scaled to nothing.
        foreach (var go in Engine._objects.Where(o => o.activeInHierarchy && o.transform is RectTransform && o.transform.lossyScale.x != 0))
        {
            var text = go.GetComponent<Text>();
            var button = go.GetComponent<Button>();
            if (text != null && text.enabled) s.AppendLine($"  {Path(go)}: {text.text}");
            // A text is shown only when enabled, but a button is always listed, marked on only
            // when it is both enabled and interactable.
            if (button != null) s.AppendLine($"  [{Path(go)}] {(button.enabled && button.interactable ? "on" : "off")}");
        }
        var body = Scene.Ball.GetComponent<Rigidbody>();
        s.AppendLine($"Ball: {(Scene.Ball.activeSelf ? "shown" : "hidden")} at {Scene.Ball.transform.position}, velocity {body.velocity} (speed {body.velocity.magnitude:0.00}), model {(Scene.Ball.transform.childCount > 0 ? Scene.Ball.transform.GetChild(0).name : "none")}");
        s.AppendLine($"Camera: at {Scene.MainCamera.transform.position}, field of view {Scene.MainCamera.fieldOfView:0.0}, background {Scene.MainCamera.backgroundColor}");
        var platforms = LivePlatforms();
        // This needs at least one live platform, because First throws on an empty array. The last
        // platform also needs a third child to give the end z.
        s.AppendLine($"Track: {platforms.Length} platforms ({platforms.Count(p => p.name.StartsWith("Progression"))} progression, {platforms.Count(p => p.name.StartsWith("Side"))} side) from z {platforms.First().transform.position.z:0.0} to {platforms.Last().transform.GetChild(2).position.z:0.0}, {Scene.Pillars.transform.childCount} pillars, {Scene.PillarField.transform.childCount} in the pillar field");
        s.AppendLine($"Sky top {Scene.Skybox.GetColor("_TopColor")}, pillars {Scene.PillarMaterial.GetColor("_Color")}, fog {RenderSettings.fogColor}");
        s.AppendLine($"Overlay: fade {Scene.FadePanel.color.a:0.00}, flash {Scene.Flash.color.a:0.00}");
        s.AppendLine($"Music: {Scene.Music.clip?.name ?? "none"} {(Scene.Music.isPlaying ? "playing" : "stopped")} at volume {Scene.Music.volume:0.00}, listener {(AudioListener.pause ? "paused" : "on")}; time scale {Time.timeScale:0.00}");
        return s.ToString();
    }

    /// <summary>
    /// This recurses up the parents and stops at a child of "Canvas" or at a root, so "Play" under
    /// "Menu" under the Canvas prints as "Menu/Play".
    /// </summary>
    private static string Path(GameObject go) => go.transform.parent != null && go.transform.parent.name != "Canvas" ? Path(go.transform.parent.gameObject) + "/" + go.name : go.name;
}
