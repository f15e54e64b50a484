// Small working replacement for VContainer (VContainer, VContainer.Unity): scopes that build their
// container in Awake, register types and components, resolve in the scope and then its parent, and
// call [Inject] methods. Only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace VContainer
{
    public enum Lifetime
    {
        Scoped
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }

    public interface IContainerBuilder
    {
        void Register<T>(Lifetime lifetime);
        void RegisterComponent<T>(T component);
    }

    /// <summary>
    /// One scope's container: a registered type is made on its first Resolve, with its constructor,
    /// then injected, and kept for the scope.
    /// </summary>
    public sealed class ObjectResolver : IContainerBuilder
    {
        readonly ObjectResolver _parent;
        readonly HashSet<Type> _registered = new HashSet<Type>();
        readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        internal ObjectResolver(ObjectResolver parent)
        {
            _parent = parent;
        }

        public void Register<T>(Lifetime lifetime) => _registered.Add(typeof(T));

        public void RegisterComponent<T>(T component) => _instances[typeof(T)] = component;

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_instances.TryGetValue(type, out var instance))
            {
                return instance;
            }
            if (_registered.Contains(type))
            {
                var constructor = type.GetConstructors().First();
                instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
                _instances[type] = instance;
                Inject(instance);
                return instance;
            }
            return _parent != null ? _parent.Resolve(type) : throw new InvalidOperationException($"No registration for {type.Name}");
        }

        /// <summary>
        /// Calls the [Inject] methods of the type and its base types, private ones too.
        /// </summary>
        public void Inject(object instance)
        {
            for (var type = instance.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.IsDefined(typeof(InjectAttribute)))
                    {
                        method.Invoke(instance, method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
                    }
                }
            }
        }
    }
}

namespace VContainer.Unity
{
    /// <summary>
    /// Where the project's root scope is named; every other scope takes it as parent.
    /// </summary>
    public static class VContainerSettings
    {
        public static LifetimeScope RootLifetimeScope { get; set; }
    }

    [DefaultExecutionOrder(-5000)]
    public class LifetimeScope : MonoBehaviour
    {
        public List<GameObject> autoInjectGameObjects = new List<GameObject>();

        public ObjectResolver Container { get; private set; }

        protected virtual void Awake()
        {
            var container = new ObjectResolver(VContainerSettings.RootLifetimeScope?.Container);
            Configure(container);
            Container = container;
            foreach (var behaviour in autoInjectGameObjects.SelectMany(go => go.GetComponents<MonoBehaviour>()))
            {
                container.Inject(behaviour);
            }
        }

        protected virtual void Configure(IContainerBuilder builder)
        {
        }
    }
}
