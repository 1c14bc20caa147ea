// Stand-ins for DOTween (DG.Tweening), LINQ to GameObject (Unity.Linq) and Firebase Analytics
// (Firebase.Analytics): only what the game calls. A fade ends at once; an analytics event goes to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores duration and returns nothing, unlike DOTween, whose DOFade returns a
        /// tween that changes the alpha over duration seconds.
        /// </summary>
        public static void DOFade(this Image target, float endValue, float duration)
        {
            var color = target.color;
            color.a = endValue;
            target.color = color;
        }
    }
}

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        public static IEnumerable<GameObject> Children(this GameObject origin) => origin.transform.children.Select(t => t.gameObject);

        public static IEnumerable<GameObject> BeforeSelf(this GameObject origin) => origin.transform.parent.gameObject.Children().TakeWhile(g => g != origin);

        public static IEnumerable<GameObject> AfterSelf(this GameObject origin) => origin.transform.parent.gameObject.Children().SkipWhile(g => g != origin).Skip(1);

        public static void ForEach(this IEnumerable<GameObject> source, Action<GameObject> action)
        {
            foreach (var g in source.ToList())
                action(g);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Debug.Log("analytics: " + name + " " + parameterName + "=" + parameterValue);
    }
}
