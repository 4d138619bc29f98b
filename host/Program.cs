// Plays Unity's part for the game: builds the scene (Boot), runs frames, and takes typed commands
// from standard input (click, type, touch, drag, release, wait, show).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Every command, whether it fails or not, is followed by one step of this length, so timers and
// tweens advance even after bad input.
const float Frame = 1 / 30f;
Boot.Start();
Engine.Step(Frame);
string line;
while ((line = Console.ReadLine()) != null)
{
    // The line splits into at most three words, and the third keeps the rest of the line, spaces
    // included: "type Title.field Anna Lee" keeps "Anna Lee" whole.
    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        Run(words);
    }
    catch (Exception e)
    {
        // Any exception from a command, such as a missing word, an unknown type or member, or a
        // bad number, is printed, and the loop carries on.
        Console.WriteLine("host: " + e.Message);
    }
    Engine.Step(Frame);
}

void Run(string[] w)
{
    switch (w[0])
    {
        case "click":
            {
                var (target, name) = Active(w[1]);
                var method = target.GetType().GetMethod(name);
                // Every parameter is converted from the same third word. A method with no
                // parameters ignores that word, and a method with parameters but no third word
                // throws.
                object[] args = method.GetParameters().Select(p => Convert.ChangeType(w[2], p.ParameterType)).ToArray();
                method.Invoke(target, args);
                break;
            }
        case "type":
            {
                // The named field must hold an InputField. Without a third word, its text is set
                // to empty.
                var (target, name) = Active(w[1]);
                ((InputField)target.GetType().GetField(name).GetValue(target)).text = w.Length > 2 ? w[2] : "";
                break;
            }
        case "touch":
            Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
            // The pointer moves before the press, so the press sees the new position.
            UnityEngine.Object.FindObjectOfType<PlayerCtrl>().OnPointerDown(new PointerEventData());
            break;
        case "drag":
            // Only the pointer moves here; no event is sent.
            Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);
            break;
        case "release":
            UnityEngine.Object.FindObjectOfType<PlayerCtrl>().OnPointerUp(new PointerEventData());
            break;
        case "wait":
            // The limit is parsed again on each pass, and one step runs for each 1/30 s started
            // below it, so "wait 1" gives about 30 steps before the loop's own step.
            for (float t = 0; t < float.Parse(w[1]); t += Frame)
                Engine.Step(Frame);
            break;
        case "show":
            Show();
            break;
        default:
            Console.WriteLine("host: unknown command " + w[0]);
            break;
    }
}

// "Type.Member": the active component of that type, and the member's name.
(Component, string) Active(string typeDotMember)
{
    string[] parts = typeDotMember.Split('.');
    // The first type in the game's assembly whose simple name matches is used. An unknown name
    // throws from First, and a word without a dot throws on parts[1].
    var type = typeof(Boot).Assembly.GetTypes().First(t => t.Name == parts[0]);
    // The first component that is an instance of the type is used, subclasses included.
    var target = UnityEngine.Object.FindObjectsOfType<Component>().First(c => type.IsInstanceOfType(c));
    return (target, parts[1]);
}

void Show()
{
    // A screen is listed when its own object is active.
    Console.WriteLine("screens: " + string.Join(", ", SceneManager.instance.scenes.Where(s => s.gameObject.activeSelf).Select(s => s.name)));
    foreach (var root in Engine.objects.Where(g => g.transform.parent == null && g.activeSelf))
        ShowTree(root.transform, root.name);
    // A player is listed only when its PlayerN root, the parent that Boot.MakePlayer gives it, is
    // active in the hierarchy.
    foreach (var p in GameCtrl.ListPlayers.Where(p => p.transform.parent.gameObject.activeInHierarchy))
        Console.WriteLine($"player {p.mName.text}: position {p.transform.position}, size {p.Size:F2}, score {p.Score}/{p.PlayerScore}, followers {p.ListNPC.Count}, {(p.isAlive ? "alive" : "dead")}");
    if (GameCtrl.isStart)
        Console.WriteLine("free NPCs: " + UnityEngine.Object.FindObjectsOfType<NPC>().Count(n => n.Master == null));
}

void ShowTree(Transform t, string path)
{
    // Only the object's own components are printed here; the loop below reaches its children.
    foreach (var c in t.GetComponentsInChildren<Component>().Where(c => c.gameObject == t.gameObject))
    {
        // The first matching pattern wins. A Renderer is shown only on layer 8, which Boot gives
        // to the buildings, and an image's colour is shown only when it is not white.
        string shown = c switch
        {
            Text text => "text \"" + text.text + "\"",
            Slider slider => "value " + slider.value.ToString("F2"),
            Image image => "image " + image.sprite?.name + (image.color.Equals(Color.white) ? "" : " " + image.color),
            SpriteRenderer sprite => "sprite " + sprite.sprite?.name + " " + sprite.color,
            CanvasGroup group => "alpha " + group.alpha.ToString("F2"),
            InputField input => "input \"" + input.text + "\"",
            Renderer renderer when t.gameObject.layer == 8 => "shader " + renderer.material.shader.name,
            _ => null,
        };
        if (shown != null) Console.WriteLine(path + ": " + shown);
    }
    // Only children that are active themselves are walked, and each adds "/name" to the path.
    foreach (Transform child in Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf))
        ShowTree(child, path + "/" + child.name);
}
