// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events) and for the editor's
// UnityEventTools (UnityEditor.Events), with which the host wires buttons as a scene file would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
        public bool raycastTarget = true;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    /// <summary>
    /// Has no press handling of its own. Unity's Button skips onClick when it is not interactable,
    /// but here only Tap checks that.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent calls, as the scene file holds them, run before the listeners added at run time.</summary>
    public class UnityEvent
    {
        internal readonly List<(object target, MethodInfo method, object[] arguments)> calls = new List<(object, MethodInfo, object[])>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (var c in calls.ToList())
                c.method.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, c.arguments, null);
            foreach (var l in listeners.ToList())
                l();
        }

        internal UnityEvent Copy(Func<object, object> map)
        {
            var copy = new UnityEvent();
            copy.calls.AddRange(calls.Select(c => (map(c.target), c.method, c.arguments.Select(map).ToArray())));
            return copy;
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call);

        public static void AddIntPersistentListener(UnityEvent unityEvent, UnityAction<int> call, int argument) => Add(unityEvent, call, argument);

        public static void AddBoolPersistentListener(UnityEvent unityEvent, UnityAction<bool> call, bool argument) => Add(unityEvent, call, argument);

        public static void AddObjectPersistentListener<T>(UnityEvent unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object =>
            Add(unityEvent, call, argument);

        /// <summary>
        /// Works at run time and accepts any delegate's target, whereas Unity's UnityEventTools is
        /// editor-only.
        /// </summary>
        static void Add(UnityEvent unityEvent, Delegate call, params object[] arguments) => unityEvent.calls.Add((call.Target, call.Method, arguments));
    }
}
