// Stand-in for Unity's UnityEngine: the object model (objects, components, the transform
// hierarchy, Instantiate and Destroy), the value types, Mathf, textures and sprites, each as
// plain C# that does the work src/shared relies on. Not Unity; nothing is rendered.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Object
  {
    public virtual string name { get; set; }

    // Copies the whole hierarchy with every component's values, as Unity's serialization does;
    // the copy goes last under parent.
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
      // Fields are copied as they are, so a field that points at another object inside the copied
      // hierarchy still points at the original; Unity's Instantiate points such references at the
      // matching copies.
      GameObject copy = original.Clone();
      copy.name = original.name + "(Clone)";
      copy.transform.SetParent(parent);
      return copy;
    }

    // Takes an object out of the hierarchy, or a component off its object.
    public static void Destroy(Object obj)
    {
      // The removal happens at once here; Unity's Destroy waits until the end of the current
      // frame, and destroys a GameObject with its whole hierarchy rather than only unparenting it.
      var component = obj as Component;
      if (component != null) component.gameObject.Components.Remove(component);
      else ((GameObject)obj).transform.SetParent(null);
    }
  }

  public sealed class GameObject : Object
  {
    internal readonly List<Component> Components = new List<Component>();
    private bool _active = true;

    public GameObject(string name, params System.Type[] components)
    {
      this.name = name;
      bool rect = System.Array.IndexOf(components, typeof(RectTransform)) >= 0;
      Add(rect ? new RectTransform() : new Transform());
      foreach (System.Type type in components)
        if (type != typeof(RectTransform)) Add((Component)System.Activator.CreateInstance(type));
    }

    public Transform transform { get { return (Transform)Components[0]; } }
    public bool activeSelf { get { return _active; } }
    public void SetActive(bool value) { _active = value; }

    public T AddComponent<T>() where T : Component, new() { return (T)Add(new T()); }

    private Component Add(Component component)
    {
      component.gameObject = this;
      Components.Add(component);
      return component;
    }

    public T GetComponent<T>() where T : class
    {
      foreach (Component component in Components)
        if (component is T) return component as T;
      return null;
    }

    public T[] GetComponents<T>() where T : class
    {
      var found = new List<T>();
      foreach (Component component in Components)
        if (component is T) found.Add(component as T);
      return found.ToArray();
    }

    // Itself and every object below it, inactive ones too.
    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
    {
      // includeInactive is ignored and inactive objects are always included; Unity with false
      // leaves out components on inactive objects.
      var found = new List<T>(GetComponents<T>());
      foreach (Transform child in transform)
        found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
      return found.ToArray();
    }

    internal GameObject Clone()
    {
      var copy = new GameObject(name);
      copy._active = _active;
      copy.Components.Clear();
      foreach (Component component in Components) copy.Add(component.Clone());
      foreach (Transform child in transform) child.gameObject.Clone().transform.SetParent(copy.transform);
      return copy;
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

    public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
    {
      return gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    // The component's values for a copy of its object; Instantiate sets gameObject.
    internal virtual Component Clone() { return (Component)MemberwiseClone(); }
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour
  {
  }

  public class Transform : Component, IEnumerable
  {
    private Transform _parent;
    private List<Transform> _children = new List<Transform>();
    public Vector3 localScale = Vector3.one;

    public Transform parent { get { return _parent; } }
    public int childCount { get { return _children.Count; } }
    public Transform GetChild(int index) { return _children[index]; }

    // Moves this transform last under parent, or out of the hierarchy for null.
    public void SetParent(Transform parent)
    {
      if (_parent != null) _parent._children.Remove(this);
      // The local values stay as they are; Unity's SetParent(parent) keeps the world position by
      // default and changes the local position to do so.
      _parent = parent;
      if (parent != null) parent._children.Add(this);
    }

    public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }

    public void SetSiblingIndex(int index)
    {
      if (_parent == null) return;
      _parent._children.Remove(this);
      _parent._children.Insert(System.Math.Min(index, _parent._children.Count), this);
    }

    // A child by its slash path, e.g. "icon_bkg/icon".
    public Transform Find(string path)
    {
      Transform current = this;
      foreach (string part in path.Split('/'))
      {
        current = current._children.Find(child => child.name == part);
        if (current == null) return null;
      }
      return current;
    }

    public bool IsChildOf(Transform ancestor)
    {
      for (Transform current = this; current != null; current = current._parent)
        if (current == ancestor) return true;
      return false;
    }

    public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

    internal override Component Clone()
    {
      var copy = (Transform)base.Clone();
      copy._parent = null;
      copy._children = new List<Transform>();
      return copy;
    }
  }

  // The anchors are taken as one point, so the rect is as big as sizeDelta.
  public sealed class RectTransform : Transform
  {
    public enum Axis { Horizontal, Vertical }

    /// <summary>
    /// These are separate fields here; in Unity offsetMin, offsetMax and sizeDelta are derived from
    /// each other and the anchors, so setting one changes the others.
    /// </summary>
    public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, pivot, offsetMin, offsetMax;

    public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }

    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
      if (axis == Axis.Horizontal) sizeDelta.x = size;
      else sizeDelta.y = size;
    }
  }

  public struct Vector2
  {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero { get { return new Vector2(0, 0); } }
    public static Vector2 one { get { return new Vector2(1, 1); } }
    public float sqrMagnitude { get { return x * x + y * y; } }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
  }

  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
  }

  public struct Rect
  {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height)
    {
      this.x = x; this.y = y; this.width = width; this.height = height;
    }
  }

  public struct Color
  {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white { get { return new Color(1, 1, 1, 1); } }
  }

  public struct Color32
  {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public static class Mathf
  {
    public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
    public static float Abs(float f) { return System.Math.Abs(f); }
    public static float Min(float a, float b) { return System.Math.Min(a, b); }
    public static float Max(float a, float b) { return System.Math.Max(a, b); }
    public static int Max(int a, int b) { return System.Math.Max(a, b); }

    // Gradient noise over a fixed permutation of 256 lattice points: smooth, and the same at
    // the same point; in 0..1.
    public static float PerlinNoise(float x, float y)
    {
      int fx = (int)System.Math.Floor(x), fy = (int)System.Math.Floor(y);
      float dx = x - fx, dy = y - fy;
      int i = fx & 255, j = fy & 255;
      float u = Fade(dx), v = Fade(dy);
      float bottom = Lerp(Gradient(s_perm[s_perm[i] + j], dx, dy), Gradient(s_perm[s_perm[i + 1] + j], dx - 1, dy), u);
      float top = Lerp(Gradient(s_perm[s_perm[i] + j + 1], dx, dy - 1), Gradient(s_perm[s_perm[i + 1] + j + 1], dx - 1, dy - 1), u);
      return Clamp01((Lerp(bottom, top, v) + 1f) / 2f);
    }

    private static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }

    private static float Gradient(int hash, float x, float y)
    {
      return ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
    }

    private static readonly int[] s_perm = Permutation();

    private static int[] Permutation()
    {
      var perm = new int[512];
      var random = new System.Random(1);
      for (int i = 0; i < 256; i++) perm[i] = i;
      for (int i = 255; i > 0; i--)
      {
        int k = random.Next(i + 1);
        int swap = perm[i]; perm[i] = perm[k]; perm[k] = swap;
      }
      System.Array.Copy(perm, 0, perm, 256, 256);
      return perm;
    }
  }

  public enum TextureFormat { RGBA32 }
  public enum FilterMode { Bilinear }
  public enum TextureWrapMode { Clamp }
  public enum KeyCode { Escape }

  // Keeps its pixels in memory; there is no GPU to upload them to.
  public sealed class Texture2D : Object
  {
    private Color32[] _pixels;
    public readonly int width, height;
    public FilterMode filterMode;
    public TextureWrapMode wrapMode;

    public Texture2D(int width, int height, TextureFormat format, bool mipChain)
    {
      this.width = width;
      this.height = height;
      _pixels = new Color32[width * height];
    }

    public void SetPixels32(Color32[] pixels) { _pixels = (Color32[])pixels.Clone(); }
    public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }
    public void Apply() { }
  }

  public sealed class Sprite : Object
  {
    public Texture2D texture { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
    {
      // rect, pivot and pixelsPerUnit are ignored; Unity's Sprite keeps them as its rect, pivot
      // and pixelsPerUnit.
      return new Sprite { texture = texture };
    }
  }
}
