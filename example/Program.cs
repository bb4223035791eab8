// The start: does Unity's part on the stand-in. Registers and loads the park, then reads one command a line from
// standard input ('#' starts a comment) and prints the screen after each wait:
//   wait SECONDS   runs that many seconds of frames
//   point X Z      puts the mouse over the ground point (X, Z)
//   press KEY      / release KEY, KEY one of space, escape, left, right
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Random.InitState(1);
Park.Register();
SceneManager.LoadScene("Park");
Engine.Frame();

string line;
while ((line = System.Console.ReadLine()) != null)
{
    var words = line.Split('#')[0].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    var numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : (float?)null).ToArray();
    var button = words.Length != 2 ? null : words[1] switch
    {
        "space" => Keyboard.current.spaceKey,
        "escape" => Keyboard.current.escapeKey,
        "left" => Mouse.current.leftButton,
        "right" => Mouse.current.rightButton,
        _ => null,
    };
    if (words[0] == "wait" && numbers.Length == 1 && numbers[0] != null)
    {
        Engine.Run(numbers[0].Value);
        System.Console.WriteLine(Status());
    }
    else if (words[0] == "point" && numbers.Length == 2 && numbers.All(n => n != null))
        Mouse.current.position.value = Camera.main.WorldToScreenPoint(new Vector3(numbers[0].Value, 0, numbers[1].Value));
    else if (words[0] is "press" or "release" && button != null)
        button.isPressed = words[0] == "press";
    else
        System.Console.Error.WriteLine($"unknown command: {line}");
}

static string Status()
{
    var screen = Park.GameOver.activeSelf ? $"game over | end {Park.EndScore.text}"
        : Park.Hud.activeSelf ? $"HUD | {Park.Score.text}"
        : $"home ({(Park.BlueBackground.activeSelf ? "blue" : "red")})";
    var hubert = Hubert.Instance.IsTalking ? $" | Hubert: \"{Hubert.Instance.HubertText.text}\"" : "";
    var corpses = string.Join(" ", Object.FindObjectsByType<Corpse>(FindObjectsSortMode.None).Select(c => Place(c.transform.position)));
    var pointer = Park.Pointer.GetComponent<RectTransform>().anchoredPosition;
    var sprite = Park.Pointer.GetComponentInChildren<Image>().sprite;
    return $"{Time.time:0.00}s | {screen}{hubert} | visitors {Object.FindObjectsByType<PathAgent>(FindObjectsSortMode.None).Length}"
        + $" | corpses [{corpses}] | blood {Object.FindObjectsByType<BloodDecal>(FindObjectsSortMode.None).Length}"
        + $" | bubbles [{string.Join(" ", Object.FindObjectsByType<ThoughtBubble>(FindObjectsSortMode.None).Select(b => b.name))}]"
        + $" | camera {Place(Park.CameraRoot.position)} size {Camera.main.orthographicSize:0.0}"
        + $" | cursor ({pointer.x:0},{pointer.y:0}) {sprite?.name}{(Park.Pointer.transform.rotation.z != 0 ? " tilted" : "")}{(Cursor.visible ? " +system" : "")}";
}

static string Place(Vector3 p) => string.Create(CultureInfo.InvariantCulture, $"({p.x:0.0},{p.z:0.0})");
