// The scene "Park", built in code as Unity's scene file and serializer would load it: every object and serialized
// field that the scripts read, and the prefabs. The art is blank: no meshes, no images.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Park
{
    // what the host shows of the screen
    public static GameObject Home, BlueBackground, Hud, GameOver;
    public static TMP_Text Score, EndScore;
    public static Transform CameraRoot;
    public static FollowCursor Pointer;

    /// <summary>
    /// Build is only handed over here, not run, so nothing below exists until something calls it
    /// under the name "Park".
    /// </summary>
    public static void Register() => Engine.Register("Park", Build);

    static void Build()
    {
        var cameraRoot = Make("CameraRoot");
        // The camera is a child of CameraRoot, 50 units above its origin, so moving the root pans
        // the view without changing the height.
        var camera = Make("Main Camera", cameraRoot, new Vector3(0, 50, 0));
        camera.transform.rotation = Quaternion.Euler(90, 0, 0); // looking straight down, +z up the screen
        // With the stub's 1080-pixel-high screen, a half-height of 34.7 units gives 540 / 34.7 ≈
        // 15.56 pixels per unit, so the ground point (10, 6) lands near pixel (1116, 633).
        Add<Camera>(camera, ("orthographicSize", 34.7f));
        CameraRoot = cameraRoot.transform;

        var grinder = Make("MeatGrinder", at: new Vector3(6, 0, -14));
        Add<Collider>(grinder, ("radius", 1f));
        // The accepted type is the same Corpse type that the corpse prefab's DraggableObject is
        // given, which is what lets the two match.
        Add<DraggableObjectDropArea>(grinder, ("AcceptedObjectType", DraggableObject.DraggableObjectType.Corpse), ("ShouldDestroyContents", true));
        // The tuple captures CameraRoot's value at this call, so the assignment above must come
        // first or GameManager would receive null.
        Add<GameManager>(Make("GameManager"), ("CameraRoot", CameraRoot), ("MeatGrinder", grinder.transform));

        // ui: true gives the canvas a RectTransform, and Make then gives one to every object
        // created beneath it.
        var canvas = Make("Canvas", ui: true);
        Add<Canvas>(canvas);
        Home = Make("HomeScreen", canvas);
        BlueBackground = Make("BlueBackground", Home);
        // No static field holds the red background; the host tells the two screens apart only by
        // whether the blue one is active.
        var redBackground = Make("RedBackground", Home);
        Hud = Make("HUD", canvas);
        Score = Add<TextMeshProUGUI>(Make("Score", Hud));
        GameOver = Make("GameOver", canvas);
        EndScore = Add<TextMeshProUGUI>(Make("EndScore", GameOver));
        Add<UIManager>(Make("UIManager"), ("GameOverUI", GameOver), ("HUDUI", Hud), ("BlueBGUI", BlueBackground), ("RedBGUI", redBackground),
            ("HomeScreenUI", Home), ("_score", Score), ("_endScore", EndScore),
            ("ThoughtBubblePrefabHappy", Bubble("Happy")), ("ThoughtBubblePrefabSad", Bubble("Sad")), ("ThoughtBubblePrefabDead", Bubble("Dead")));

        var panel = Make("HubertPanel", canvas);
        var hubert = Make("Hubert", panel);
        Add<Animator>(hubert);
        // HubertText is made under the panel, so it is Hubert's sibling rather than its child.
        Add<Hubert>(hubert, ("HubertUIPanel", panel.transform), ("HubertText", Add<TextMeshProUGUI>(Make("HubertText", panel))));

        var pointer = Make("Cursor", canvas);
        Add<Image>(Make("Image", pointer));
        Pointer = Add<FollowCursor>(pointer,
            ("pointerSprite", new Sprite { name = "pointer" }), ("cleanSprite", new Sprite { name = "clean" }), ("grabSprite", new Sprite { name = "grab" }));

        // a loop of four nodes, and a dead end off its last one
        var pathManager = Add<PathManager>(Make("PathManager"), ("PathAgentPrefab", VisitorPrefab()));
        var nodes = pathManager.pathNodes;
        foreach (var at in new[] { new Vector3(-10, 0, -6), new Vector3(10, 0, -6), new Vector3(10, 0, 6), new Vector3(-10, 0, 6), new Vector3(-20, 0, 6) })
            nodes.Add(new PathNode(at, pathManager.GetNextNodeUniqueId()));
        // (i + 1) % 4 wraps the last edge: at i = 3 it joins (-10, 6) back to (-10, -6), closing
        // the loop.
        for (var i = 0; i < 4; i++)
            pathManager.ConnectNodes(nodes[i], nodes[(i + 1) % 4], true);
        pathManager.ConnectNodes(nodes[3], nodes[4], true);

        // the ride sits on the path between the first two nodes
        var attraction = Make("Attraction", at: new Vector3(0, 0, -6));
        Add<Animator>(attraction);
        var ride = Make("Ride", attraction);
        Add<Collider>(ride, ("radius", 2.5f), ("isTrigger", true));
        // Both exits sit at the scene root, not under the ride. The alive exit (4, -6) lies on the
        // same edge just past the ride, and the dead exit (0, -14) lies beside the grinder at (6,
        // -14).
        Add<AtractionManager>(ride, ("_aliveExit", Make("AliveExit", at: new Vector3(4, 0, -6)).transform),
            ("_deadExit", Make("DeadExit", at: new Vector3(0, 0, -14)).transform), ("_deadPlayerPrefab", CorpsePrefab()),
            ("_pathManager", pathManager), ("_maxValueX", 0.5f), ("_maxValueZ", 0.5f));

        var dragging = Make("DraggingManager");
        Add<LineRenderer>(dragging);
        Add<DraggingManager>(dragging, ("_mouseParticles", Add<ParticleSystem>(Make("MouseParticles", dragging))));
    }

    static PathAgent VisitorPrefab()
    {
        var visitor = Make("Visitor");
        Add<Collider>(visitor);
        // visual points to the Visitor's own child, so a copy of the prefab refers to its own
        // copied child.
        return Prefab(Add<PathAgent>(visitor, ("MoveSpeed", 1f), ("visual", Make("Visual", visitor).transform)));
    }

    static Corpse CorpsePrefab()
    {
        var corpse = Make("Corpse");
        Add<Rigidbody>(corpse, ("linearDamping", 2f));
        // The blood prefab is a separate root outside the corpse's hierarchy, so every copied
        // corpse keeps pointing at this one prefab.
        Add<DraggableObject>(corpse, ("ObjectType", DraggableObject.DraggableObjectType.Corpse), ("DragTrailPrefab", BloodPrefab()));
        Add<Collider>(Make("Body", corpse), ("radius", 1f));
        return Prefab(Add<Corpse>(corpse));
    }

    static BloodDecal BloodPrefab()
    {
        var blood = Make("BloodDecal");
        Add<MeshRenderer>(blood);
        Add<Collider>(blood, ("radius", 1.5f), ("isTrigger", true));
        return Prefab(Add<BloodDecal>(blood));
    }

    /// <summary>
    /// Each bubble has a RectTransform but no parent, so it is a root of its own.
    /// </summary>
    static ThoughtBubble Bubble(string mood) => Prefab(Add<ThoughtBubble>(Make(mood + "Bubble", ui: true)));

    static T Prefab<T>(T component) where T : Component
    {
        Engine.Prefab(component.gameObject);
        return component;
    }

    static GameObject Make(string name, GameObject parent = null, Vector3 at = default, bool ui = false)
    {
        var gameObject = ui || parent?.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // The parent setter keeps the world placement, which can leave a local offset. Assigning
        // localPosition afterwards replaces that offset, so at is always relative to the parent.
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.localPosition = at;
        return gameObject;
    }

    // sets serialized fields by name, private ones too, as Unity's serializer does
    static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
    {
        var component = gameObject.AddComponent<T>();
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
