// The start: a console host that plays the engine's part (scenes, frame loop, input) and shows
// what changes on screen. One line of standard input at a time:
//   NAME          clicks the Button named NAME
//   NAME VALUE    sets the InputField, Toggle, Slider or Dropdown named NAME
//   key F         presses a key          press Fire   holds a virtual button for a frame
//   drag NAME X Y drags a joystick or touch pad by (X, Y) and holds it; up NAME lets it go
//   wait S        runs S seconds
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Program
{
    private static Dictionary<GameObject, Tuple<string, GameObject>> shown = new Dictionary<GameObject, Tuple<string, GameObject>>();

    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        Engine.Run(0.2f);
        Show();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == string.Empty) continue;
            Console.WriteLine("> " + line);
            Engine.Run(Act(line.Trim().Split(' ')));
            Show();
        }
    }

    private static float Act(string[] words)
    {
        float value;
        string arg = string.Join(" ", words.Skip(1));
        if (words[0] == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
        if (words[0] == "key")
        {
            Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
            return 0.2f;
        }
        if (words[0] == "press")
        {
            CrossPlatformInputManager.SetButtonDown(arg);
            Engine.Step();
            CrossPlatformInputManager.SetButtonUp(arg);
            return 0.2f;
        }
        string name = words[0] == "drag" || words[0] == "up" ? words[1] : words[0];
        GameObject target = Engine.SceneObjects().Where(g => g.name == name && g.activeInHierarchy)
            .OrderBy(g => g.GetComponent<Text>() != null).FirstOrDefault();
        if (target == null)
        {
            Console.WriteLine("  (nothing named " + words[0] + " is on screen)");
            return 0f;
        }
        if (words[0] == "drag" || words[0] == "up")
        {
            var start = (Vector2)target.transform.position;
            var data = new PointerEventData { position = start };
            if (words[0] == "up")
            {
                target.GetComponent<IPointerUpHandler>().OnPointerUp(data);
                return 0.2f;
            }
            var delta = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
            target.GetComponent<IPointerDownHandler>().OnPointerDown(data);
            target.GetComponent<IDragHandler>().OnDrag(new PointerEventData { position = start + delta, delta = delta });
            return 0.2f;
        }
        if (words.Length == 1 && target.GetComponent<Button>() != null) target.GetComponent<Button>().onClick.Invoke();
        else if (target.GetComponent<InputField>() != null)
        {
            target.GetComponent<InputField>().text = arg;
            target.GetComponent<InputField>().onEndEdit.Invoke(arg);
        }
        else if (target.GetComponent<Toggle>() != null) target.GetComponent<Toggle>().isOn = bool.Parse(arg);
        else if (target.GetComponent<Slider>() != null) target.GetComponent<Slider>().value = float.Parse(arg, CultureInfo.InvariantCulture);
        else if (target.GetComponent<Dropdown>() != null) target.GetComponent<Dropdown>().value = int.Parse(arg);
        else Console.WriteLine("  (" + words[0] + " takes no input)");
        return 0.2f;
    }

    // Prints the objects shown or hidden and the texts changed since the last look.
    private static void Show()
    {
        var now = new Dictionary<GameObject, Tuple<string, GameObject>>();
        foreach (GameObject go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
        {
            Text text = go.GetComponent<Text>();
            TextMesh mesh = go.GetComponent<TextMesh>();
            GameObject parent = go.transform.parent == null ? null : go.transform.parent.gameObject;
            now[go] = Tuple.Create(text != null ? text.text : mesh != null ? mesh.text : null, parent);
        }
        foreach (var pair in now)
        {
            Tuple<string, GameObject> before;
            bool was = shown.TryGetValue(pair.Key, out before);
            string text = pair.Value.Item1;
            if (!was && !(pair.Value.Item2 is null) && shown.Count > 0 && !shown.ContainsKey(pair.Value.Item2) && string.IsNullOrEmpty(text)) continue;
            if (!was) Console.WriteLine("  shown: " + pair.Key.name + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\""));
            else if (before.Item1 != text) Console.WriteLine("  " + pair.Key.name + ": \"" + text + "\"");
        }
        foreach (var pair in shown.Where(p => !now.ContainsKey(p.Key) && (p.Value.Item2 is null || now.ContainsKey(p.Value.Item2))))
            Console.WriteLine("  hidden: " + pair.Key.name);
        shown = now;
    }
}
