// Stand-in for Unity's UnityEngine.Events and UnityEngine.UI: events with persistent
// (editor-set) calls and runtime listeners, and the UI components src/shared touches, holding
// their values. Not Unity; nothing is drawn or clicked but through Invoke.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
  public delegate void UnityAction();

  public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

  public abstract class UnityEventBase
  {
    private sealed class PersistentCall
    {
      public Object Target;
      public string Method;
      public UnityEventCallState State;
    }

    private List<PersistentCall> _persistent = new List<PersistentCall>();
    protected List<UnityAction> _listeners = new List<UnityAction>();

    // What the editor does when a call is set on the event in a scene.
    public void AddPersistentListener(Object target, string method)
    {
      _persistent.Add(new PersistentCall { Target = target, Method = method, State = UnityEventCallState.RuntimeOnly });
    }

    public int GetPersistentEventCount() { return _persistent.Count; }
    public string GetPersistentMethodName(int index) { return _persistent[index].Method; }
    public void SetPersistentListenerState(int index, UnityEventCallState state) { _persistent[index].State = state; }

    // The persistent calls that are not Off, by name on their target.
    protected void InvokePersistent()
    {
      foreach (PersistentCall call in _persistent.ToArray())
        if (call.State != UnityEventCallState.Off)
          call.Target.GetType().GetMethod(call.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Invoke(call.Target, null);
    }

    // Serialization keeps the persistent calls and drops listeners added at run time.
    internal UnityEventBase Copy()
    {
      var copy = (UnityEventBase)MemberwiseClone();
      copy._persistent = _persistent.ConvertAll(call => new PersistentCall { Target = call.Target, Method = call.Method, State = call.State });
      copy._listeners = new List<UnityAction>();
      return copy;
    }
  }

  public class UnityEvent : UnityEventBase
  {
    public void AddListener(UnityAction call) { _listeners.Add(call); }

    public void Invoke()
    {
      InvokePersistent();
      foreach (UnityAction call in _listeners.ToArray()) call();
    }
  }
}

namespace UnityEngine.UI
{
  using UnityEngine.Events;

  public class Graphic : MonoBehaviour
  {
    public Color color = Color.white;
  }

  public class Image : Graphic
  {
    public Sprite sprite;
    public bool preserveAspect;
  }

  // A click is onClick.Invoke().
  public class Button : MonoBehaviour
  {
    public UnityEvent onClick = new UnityEvent();

    internal override Component Clone()
    {
      var copy = (Button)base.Clone();
      copy.onClick = (UnityEvent)onClick.Copy();
      return copy;
    }
  }

  public class Scrollbar : MonoBehaviour
  {
    public float value;
  }

  public abstract class LayoutGroup : MonoBehaviour
  {
  }

  public class HorizontalLayoutGroup : LayoutGroup
  {
  }
}
