// Stand-in for Zenject: [Inject] fields, bindings, installers and the scene context, as the game calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>
    /// Zenject's own InjectAttribute can also mark constructors, methods, properties and
    /// parameters, but this stub allows it on fields only, so only [Inject] fields are ever filled
    /// here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute { }

    public interface IInitializable
    {
        void Initialize();
    }

    public class Binder
    {
        internal Type type;
        internal Func<object> make;
        bool single;
        object instance;

        public Binder FromComponentInHierarchy()
        {
            make = () => SceneManager.AllComponents().First(type.IsInstanceOfType);
            return this;
        }

        public void AsSingle() => single = true;

        internal object Get() => single ? instance ??= make() : make();
    }

    public class DiContainer
    {
        readonly List<(Type type, Binder binder)> bindings = new List<(Type, Binder)>();

        public DiContainer()
        {
            bindings.Add((typeof(DiContainer), new Binder { make = () => this }));
        }

        public Binder Bind<T>()
        {
            var binder = new Binder { type = typeof(T), make = () => Inject(Activator.CreateInstance(typeof(T))) };
            bindings.Add((typeof(T), binder));
            return binder;
        }

        public Binder BindInterfacesAndSelfTo<T>()
        {
            var binder = Bind<T>();
            bindings.AddRange(typeof(T).GetInterfaces().Select(i => (i, binder)));
            return binder;
        }

        /// <summary>Fills every [Inject] field of the object from the bindings.</summary>
        public object Inject(object injectable)
        {
            // A field whose type has no binding makes First throw InvalidOperationException in
            // this stub, where Zenject reports the missing binding with its own ZenjectException;
            // with several bindings for one type, this stub takes the earliest added.
            foreach (var f in UnityEngine.Object.Fields(injectable.GetType()).Where(f => f.IsDefined(typeof(InjectAttribute))))
                f.SetValue(injectable, bindings.First(b => b.type == f.FieldType).binder.Get());
            return injectable;
        }

        internal void Initialize()
        {
            foreach (var b in bindings.Where(b => b.type == typeof(IInitializable)).ToList())
                ((IInitializable)b.binder.Get()).Initialize();
        }

        /// <summary>Copies the prefab while inactive, injects the copy, then activates it.</summary>
        public GameObject InstantiatePrefab(GameObject prefab, Transform parent)
        {
            bool active = prefab.activeSelf;
            prefab.SetActive(false);
            var copy = UnityEngine.Object.Instantiate(prefab, parent);
            prefab.SetActive(active);
            foreach (var c in SceneManager.Components(copy.transform))
                Inject(c);
            copy.SetActive(active);
            return copy;
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; internal set; }

        public abstract void InstallBindings();
    }

    /// <summary>On Awake: runs its installers, injects every object of the scene, then initializes.</summary>
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        void Awake()
        {
            var container = new DiContainer();
            foreach (var installer in Installers)
            {
                installer.Container = container;
                installer.InstallBindings();
            }
            foreach (var c in SceneManager.AllComponents())
                container.Inject(c);
            container.Initialize();
        }
    }
}
