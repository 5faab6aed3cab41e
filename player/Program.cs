// The player: does Unity's part for the game scripts. It starts the VK API replacement, registers the
// scenes and prefabs, loads the "start" scene, then runs frames of 1/60 s and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0)
            UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        VkReplacement.VkServer.Start(Path.Combine(AppContext.BaseDirectory, "vkdata.json"));
        Scenes.Register();
        Engine.Print("characters: " + string.Join(", ", Resources.LoadAll<PersonageParameters>("Personage/")
            .Select(p => p.PersonageID + " (" + p.PersonageName + ", " + p.TypeOfReceipt + (p.Count > 0 ? " " + p.Count : "") + ")")));
        Engine.LoadScene("start");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;
            Engine.Print("> " + line.Trim());
            if (!Run(line.Trim()))
                break;
        }
        return 0;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    static bool Run(string line)
    {
        List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\\n", "\n") : m.Value).ToList();
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60));
                break;
            case "call":
                Call(words[1], words.Skip(2).ToList());
                Frames(1);
                break;
            case "swipe":
                var center = new Vector3(540, 960, 0);
                var moves = new Dictionary<string, Vector3> { ["left"] = new Vector3(-200, 0, 0), ["right"] = new Vector3(200, 0, 0), ["up"] = new Vector3(0, 200, 0), ["down"] = new Vector3(0, -200, 0) };
                Input.Touch(true, false, center);
                Frames(1);
                Input.Touch(false, true, center + moves[words[1]]);
                Frames(1);
                break;
            case "touch":
                GameObject player = Tagged("Player").FirstOrDefault();
                GameObject nearest = player == null ? null : Tagged(words[1]).Where(go => !Engine.Entered.Contains(go)).OrderBy(go => (go.transform.position - player.transform.position).magnitude).FirstOrDefault();
                if (nearest == null)
                    Engine.Print("nothing to touch");
                else
                {
                    Engine.Entered.Add(nearest);
                    Engine.SendMessage(player, "OnTriggerEnter", nearest.GetComponent<Collider>());
                }
                Frames(1);
                break;
            case "land":
            case "leave":
                foreach (GameObject go in Tagged("Player"))
                    Engine.SendMessage(go, words[0] == "land" ? "OnCollisionStay" : "OnCollisionExit", new Collision());
                Frames(1);
                break;
            case "show":
                Show();
                break;
            default:
                Engine.Print("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static IEnumerable<GameObject> Tagged(string tag) { return Engine.Live().Where(go => go.tag == tag); }

    static string PathOf(GameObject go)
    {
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    /// <summary>What a button's click does: the public method on the first (or i-th) active component of that type,
    /// refused when the buttons wired to it (the component's own, if it holds one) are all off.</summary>
    static void Call(string target, List<string> args)
    {
        Match m = Regex.Match(target, @"^(\w+)(?:\[(\d+)\])?\.(\w+)$");
        int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
        Component component = Engine.Live().SelectMany(Engine.Components).Where(c => c.GetType().Name == m.Groups[1].Value).ElementAtOrDefault(index);
        MethodInfo method = component?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(x => x.Name == m.Groups[3].Value && x.GetParameters().Length == args.Count);
        if (method == null)
        {
            Engine.Print("no public method " + target + " on an active object");
            return;
        }
        string wiring = m.Groups[1].Value + "." + method.Name;
        List<Button> WiredIn(IEnumerable<GameObject> objects) => objects.SelectMany(Engine.Components).OfType<Button>().Where(b => b.onClick.Contains(wiring)).ToList();
        List<Button> wired = WiredIn(new[] { component.gameObject });
        if (wired.Count == 0)
            wired = WiredIn(Engine.Live(true));
        if (wired.Count > 0 && !wired.Any(b => b.gameObject.activeInHierarchy && b.enabled && b.interactable))
        {
            Engine.Print("refused: no button for " + target + " is active, enabled and interactable");
            return;
        }
        object[] values = method.GetParameters().Select((p, i) => Argument(p.ParameterType, args[i])).ToArray();
        Engine.Guard(() => method.Invoke(component, values));
    }

    static object Argument(Type type, string text)
    {
        if (type == typeof(string))
            return text;
        if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        GameObject go = Engine.Live().FirstOrDefault(o => o.name == text);
        if (go == null)
            return Engine.FindAsset(text);
        if (type == typeof(GameObject))
            return go;
        object component = Engine.Components(go).FirstOrDefault(type.IsInstanceOfType);
        if (component is Toggle toggle)
        {
            // A click on a toggle turns it on and the other toggles of its group off.
            foreach (Toggle other in go.transform.parent.GetComponentsInChildren<Toggle>())
                other.isOn = other == toggle;
        }
        return component;
    }

    static void Show()
    {
        Engine.Print("scene: " + Engine.SceneName);
        foreach (GameObject go in Engine.Live())
        {
            if (go.transform.parent == null && go.name.EndsWith("(Clone)"))
                Engine.Print("  object " + go.name);
            foreach (Component c in Engine.Components(go))
            {
                string shown = null;
                if (c is Text text)
                    shown = "text \"" + text.text.Replace("\n", "\\n") + "\"";
                else if (c is Button button)
                    shown = "button " + (button.interactable && button.enabled ? "interactable" : "not interactable");
                else if (c is Toggle toggle)
                    shown = "toggle " + (toggle.isOn ? "on" : "off");
                else if (c is Image image)
                    shown = "image " + (!image.enabled ? "hidden" : image.sprite == null ? "no sprite" : (image.sprite.name == "" ? "sprite" : image.sprite.name) + " " + image.sprite.texture.width + "x" + image.sprite.texture.height);
                else if (c is Transform t && t.lookTarget.HasValue)
                    shown = "at " + t.position + ", looking at " + t.lookTarget;
                else if (c is Collider)
                    shown = "collider at " + go.transform.position;
                else if (c is Renderer renderer)
                    shown = "renderer " + (renderer.enabled ? "shown" : "hidden") + " at " + go.transform.position;
                else if (c is Animator animator)
                    shown = "animation " + animator.state + (go.tag == "Player" ? ", at " + go.transform.position : "");
                if (shown != null)
                    Engine.Print("  " + PathOf(go) + ": " + shown);
            }
        }
    }
}
