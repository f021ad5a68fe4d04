// Stand-in for the Unity engine (UnityEngine), which cannot be had here: a plain GameObject tree,
// components and the player loop, with only the members that the mod, the example host and the tests call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> live = new List<Object>();
        private bool _destroyed;

        public Object() => live.Add(this);

        public string name { get; set; }

        /// <summary>
        /// Does nothing here; Unity moves the object to a scene kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Destroys at once, children first, and sends OnDisable but never OnDestroy; Unity defers
        /// destruction to the end of the frame and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) Destroy(child.gameObject);
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b && b.isActiveAndEnabled) b.Send("OnDisable");
                    c._destroyed = true;
                    live.Remove(c);
                }
                go.transform.SetParent(null);
            }
            obj._destroyed = true;
            live.Remove(obj);
        }

        /// <summary>
        /// Returns inactive objects and disabled components too, unlike Unity's FindObjectsByType,
        /// which by default leaves out inactive ones.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => live.OfType<T>().ToArray();

        // Unity's comparison: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) =>
            a is null || a._destroyed ? b is null || b._destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public enum FindObjectsSortMode { None }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        /// <summary>
        /// Awake runs at once even on an inactive object, and OnEnable and Start are never sent;
        /// Unity waits for an inactive object to become active before Awake.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Finds an active object by name, or by a path "a/b" that ends its path from the root.
        public static GameObject Find(string name) =>
            live.OfType<GameObject>().FirstOrDefault(go => go.activeInHierarchy && ("/" + PathOf(go.transform)).EndsWith("/" + name));

        private static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => this != null && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is ignored; no world positions are kept.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// On a root transform parent is null and this throws, unlike Unity.
        /// </summary>
        public void SetAsLastSibling()
        {
            parent.children.Remove(this);
            parent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }

        // No layout runs: a root canvas has the screen's size, a child its anchors' share of its parent plus sizeDelta.
        public Rect rect
        {
            get
            {
                if (parent == null)
                    return GetComponent<Canvas>() != null ? new Rect { width = Screen.width, height = Screen.height } : new Rect { width = sizeDelta.x, height = sizeDelta.y };
                Rect p = ((RectTransform)parent).rect;
                return new Rect { width = p.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, height = p.height * (anchorMax.y - anchorMin.y) + sizeDelta.y };
            }
        }
    }

    public struct Rect
    {
        public float width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 screen, not the window's size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class RectTransformUtility
    {
        // For a screen-space overlay canvas: the point relative to the rect's pivot on the screen.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(screenPoint.x - rect.rect.width * rect.pivot.x, screenPoint.y - rect.rect.height * rect.pivot.y);
            return true;
        }
    }

    public class Camera : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Font : Object { }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> builtins = new Dictionary<string, Object>();

        public static T GetBuiltinResource<T>(string path) where T : Object, new()
        {
            if (!builtins.TryGetValue(path, out Object resource)) builtins[path] = resource = new T { name = path };
            return (T)resource;
        }
    }

    public enum FontStyle { Normal, Bold }

    public enum TextAnchor { MiddleLeft, MiddleCenter }

    public enum HorizontalWrapMode { Wrap }

    public class RectOffset
    {
        /// <summary>
        /// The arguments are dropped; Unity's RectOffset keeps them.
        /// </summary>
        public RectOffset(int left, int right, int top, int bottom) { }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => FormattableString.Invariant($"({x}, {y})");
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Wall-clock seconds read anew on each call; Unity's value stays fixed through a frame.
        /// </summary>
        public static float unscaledTime => (float)clock.Elapsed.TotalSeconds;
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>
        /// Kept in memory only, unlike Unity, which saves prefs across runs.
        /// </summary>
        public static string GetString(string key, string defaultValue) => strings.TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value) => strings[key] = value;
    }

    public static class Input
    {
        internal static KeyCode pressed;

        // Set by the host, as the mouse moves it in the game.
        public static Vector3 mousePosition { get; set; }
        public static bool anyKeyDown => pressed != KeyCode.None;

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == pressed;
    }

    public enum EventType { KeyDown, Repaint }

    public class Event
    {
        public static Event current { get; private set; }

        public EventType type { get; private set; }
        public KeyCode keyCode { get; private set; }
        public bool isKey => type == EventType.KeyDown;

        /// <summary>
        /// Exactly one OnGUI event a frame, a key-down or else a repaint; Unity calls OnGUI once
        /// per event, layout passes included.
        /// </summary>
        internal static void Set(KeyCode key) =>
            current = new Event { type = key == KeyCode.None ? EventType.Repaint : EventType.KeyDown, keyCode = key };
    }

    // Stand-in for Unity's player loop and event system, driven by the host.
    public static class PlayerLoop
    {
        private static GameObject hovered;

        // One frame: Update on every active, enabled behaviour in the order they were added, then OnGUI, with the key pressed.
        public static void RunFrame(KeyCode key = KeyCode.None)
        {
            Input.pressed = key;
            List<MonoBehaviour> behaviours = Object.live.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours) if (b.isActiveAndEnabled) b.Send("Update");
            Event.Set(key);
            foreach (MonoBehaviour b in behaviours) if (b.isActiveAndEnabled) b.Send("OnGUI");
            Input.pressed = KeyCode.None;
        }

        // Moves the pointer onto target: pointer exit on the object it leaves, enter on this one.
        public static void Hover(GameObject target)
        {
            var data = new EventSystems.PointerEventData();
            if (hovered != null) foreach (var h in hovered.components.OfType<EventSystems.IPointerExitHandler>()) h.OnPointerExit(data);
            hovered = target;
            if (target != null) foreach (var h in target.components.OfType<EventSystems.IPointerEnterHandler>()) h.OnPointerEnter(data);
        }
    }

    /// <summary>
    /// Values differ from Unity's KeyCode numbers, and many of its keys are missing.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete, UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0, Mouse1, Mouse2
    }
}
