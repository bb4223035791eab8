// A stand-in for Unity's rendering, UI and debug parts (Camera, Animator, renderers, particles, Canvas, Image,
// TextMeshPro, Gizmos, Debug, Cursor), not Unity: they keep their state and draw nothing. The camera is orthographic
// on a screen of 1920 x 1080 pixels, orthographicSize being half the screen's height in world units.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Width = 1920, Height = 1080;
        public float orthographicSize = 5;

        /// <summary>
        /// Returns the first enabled Camera whatever its tag, unlike Unity, where Camera.main
        /// considers only cameras tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var unitsPerPixel = orthographicSize / (Height / 2);
            var offset = new Vector3((pos.x - Width / 2) * unitsPerPixel, (pos.y - Height / 2) * unitsPerPixel, 0);
            return new Ray(transform.position + transform.rotation.Rotate(offset), transform.rotation.Rotate(new Vector3(0, 0, 1)));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.rotation.Inverse().Rotate(position - transform.position);
            var pixelsPerUnit = Height / 2 / orthographicSize;
            return new Vector3(local.x * pixelsPerUnit + Width / 2, local.y * pixelsPerUnit + Height / 2, local.z);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material instance;

        public Material material => instance ??= new Material();
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;

        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new();

        public static int PropertyToID(string name)
        {
            ids.TryAdd(name, ids.Count + 1);
            return ids[name];
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        // on an overlay canvas: the screen point less the rect's position
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The cam argument and the rect's rotation and scale are ignored here, whereas Unity
            // uses them to project the point onto the rect's plane.
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }

    public class Sprite : Object { }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // editor-only drawing: never shown
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
