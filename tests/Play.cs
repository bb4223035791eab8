using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The park as the host loads it, played through the stand-in's input and frames.
static class Play
{
    public static ButtonControl Space => Keyboard.current.spaceKey;
    public static ButtonControl Left => Mouse.current.leftButton;
    public static ButtonControl Right => Mouse.current.rightButton;

    public static T[] All<T>() where T : Component => Object.FindObjectsByType<T>(FindObjectsSortMode.None);

    // loads the park and runs its first frame
    public static void Load()
    {
        Random.InitState(1);
        foreach (var button in new[] { Space, Keyboard.current.escapeKey, Left, Right }) button.isPressed = false;
        Park.Register();
        SceneManager.LoadScene("Park");
        Engine.Frame();
        Engine.Frame();
    }

    public static void Tap(ButtonControl button)
    {
        button.isPressed = true;
        Engine.Run(0.1f);
        button.isPressed = false;
        Engine.Frame();
    }

    public static void Point(Vector3 at) => Mouse.current.position.value = Camera.main.WorldToScreenPoint(at);

    public static void Until(Func<bool> condition, float seconds = 60)
    {
        for (var frames = 0; !condition(); frames++)
        {
            Assert.True(frames < seconds * 60, "timed out");
            Engine.Frame();
        }
    }

    // space, then Hubert's intro hurried and sent off
    public static void StartGame()
    {
        Load();
        Tap(Space);
        Tap(Left);
        Tap(Left);
    }

    // the first death: the thrown corpse has landed and Hubert freaks out
    public static Corpse FirstCorpse()
    {
        StartGame();
        Until(() => Hubert.Instance.IsTalking);
        return All<Corpse>().Single();
    }

    // then his two texts clicked through and the camera back over the park
    public static Corpse CorpseToDrag()
    {
        var corpse = FirstCorpse();
        for (var i = 0; i < 4; i++) Tap(Left);
        Engine.Run(2);
        return corpse;
    }

    // the corpse bleeds 3 m from the visitor, off the path's side, and is taken out of everyone's way
    public static void BleedBeside(Corpse corpse, PathAgent visitor)
    {
        corpse.transform.position = visitor.transform.position + new Vector3(0, 1, -3);
        corpse.GetComponent<DraggableObject>().SpawnBlood();
        corpse.transform.position = new Vector3(30, 1, 30);
    }

    public static void StopRide() => All<AtractionManager>().Single().gameObject.SetActive(false);

    // holds the left button on the corpse and leads it to the target, a few metres at a time
    public static void Drag(Corpse corpse, Func<Vector3> target)
    {
        Point(corpse.transform.position);
        Left.isPressed = true;
        Engine.Frame();
        for (var i = 0; i < 20 && corpse != null && Vector3.Distance(corpse.transform.position, target()) > 1.5f; i++)
        {
            Point(Vector3.MoveTowards(corpse.transform.position, target(), 3));
            Engine.Run(0.5f);
        }
    }
}
