// Stand-in for UniRx: the message broker and the operators the game calls, handed on to System.Reactive.
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public class MessageBroker
    {
        public static readonly MessageBroker Default = new MessageBroker();
        readonly Subject<object> messages = new Subject<object>();

        public void Publish<T>(T message) => messages.OnNext(message);

        /// <summary>
        /// Filters by runtime type, so Receive&lt;T&gt; also gets messages of types derived from T.
        /// UniRx's broker matches only the exact type given to Publish.
        /// </summary>
        public IObservable<T> Receive<T>() => messages.OfType<T>();
    }

    public static class UniRxExtensions
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Observable.Where(source, predicate);

        public static IObservable<Unit> OnClickAsObservable(this Button button) => Observable.Create<Unit>(observer =>
        {
            UnityAction click = () => observer.OnNext(Unit.Default);
            button.onClick.AddListener(click);
            return Disposable.Create(() => button.onClick.RemoveListener(click));
        });

        /// <summary>Disposes the subscription when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            (component.GetComponent<DestroyTrigger>() ?? component.gameObject.AddComponent<DestroyTrigger>()).disposables.Add(disposable);
            return disposable;
        }
    }

    public class DestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable disposables = new CompositeDisposable();

        void OnDestroy() => disposables.Dispose();
    }
}
