// The engine's part of loading a scene: builds the objects a scene file would hold. A component's
// empty object fields are filled as the scene would fill them: a child object of the field's name with
// the field's component, blank placeholder assets, and the scene's one instance of a game class where
// there is one. The scene code then sets what a default can't give (prefabs, data, numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Start
{
    public sealed class Wiring
    {
        readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
        readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>The concrete type built for a field of an abstract type.</summary>
        public readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();
        /// <summary>Game classes of which a scene holds many (widgets, windows): never shared.</summary>
        public readonly HashSet<Type> unshared = new HashSet<Type>
        {
            typeof(AK.UI.UIPointerEventHandler), typeof(ButtonEffectController), typeof(SpriteAnimPlayer),
            typeof(SerialSpriteAnimator), typeof(DesktopMascotMaker.CharacterCameraController),
        };
        /// <summary>How many elements a list or array field gets.</summary>
        public int listCount = 2;
        static readonly Assembly game = typeof(GameBoot).Assembly;

        /// <summary>A root object of the scene, kept inactive until Activate so that every field is set before Awake.</summary>
        public GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        /// <summary>A child object with component T, its fields filled.</summary>
        public T Add<T>(GameObject parent, string name = null) where T : Component { return (T)Add(typeof(T), parent, name ?? typeof(T).Name, 0); }

        /// <summary>The scene's instance of a game class (built under parent when there is none yet).</summary>
        public T Get<T>(GameObject parent) where T : Component
        {
            return shared.TryGetValue(typeof(T), out var c) ? (T)c : Add<T>(parent);
        }

        /// <summary>Wakes the scene: every root becomes active, in the order made.</summary>
        public void Activate() { foreach (var r in roots) r.SetActive(true); }

        Component Add(Type type, GameObject parent, string name, int depth)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
            var c = go.AddComponent(type);
            if (Shared(type) && !shared.ContainsKey(type)) shared[type] = c;
            Fill(c, depth);
            return c;
        }

        /// <summary>Fills the empty object fields of a component.</summary>
        public void Fill(Component c, int depth = 0)
        {
            if (depth > 6) return;
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) != null) continue;
                    var value = Make(f.FieldType, c.gameObject, f.Name, depth + 1);
                    if (value != null) f.SetValue(c, value);
                }
        }

        object Make(Type type, GameObject parent, string name, int depth)
        {
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                if (!typeof(Object).IsAssignableFrom(element)) return null;
                var items = Enumerable.Range(0, listCount).Select(i => MakeNew(element, parent, name + i, depth)).ToList();
                if (items.Contains(null)) return null;
                if (type.IsArray) { var a = Array.CreateInstance(element, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var i in items) list.Add(i);
                return list;
            }
            if (!typeof(Object).IsAssignableFrom(type)) return null;
            if (Shared(type) && shared.TryGetValue(type, out var one)) return one;
            return MakeNew(type, parent, name, depth);
        }

        bool Shared(Type type) { return typeof(Component).IsAssignableFrom(type) && type.Assembly == game && !unshared.Contains(type); }

        object MakeNew(Type type, GameObject parent, string name, int depth)
        {
            if (concrete.TryGetValue(type, out var c)) type = c;
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent.transform, false);
                if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
                return go;
            }
            if (type.IsAbstract || type == typeof(Object)) return null;
            if (typeof(Transform).IsAssignableFrom(type)) return ((GameObject)MakeNew(typeof(GameObject), parent, name, depth)).AddComponent(type);
            if (typeof(Component).IsAssignableFrom(type)) return Add(type, parent, name, depth);
            // Blank placeholder assets (sprites, clips, skeleton data ...).
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            var asset = (Object)ctor.Invoke(null);
            asset.name = name;
            return asset;
        }
    }
}
