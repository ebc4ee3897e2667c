// Stand-in for the engine's Addressables (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement).
// The art is a blank placeholder: a key whose file name is not empty (a part name from the tables) loads a
// skeleton prefab of that name, made once per key; a key with an empty file name has no asset. A load
// completes on the next frame and can be yielded in a coroutine.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Spine.Unity;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly TObject result;
        readonly int readyFrame;

        internal AsyncOperationHandle(TObject result, int readyFrame) { this.result = result; this.readyFrame = readyFrame; }

        public bool IsDone { get { return Time.frameCount >= readyFrame; } }
        public TObject Result { get { return IsDone ? result : default(TObject); } }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !IsDone; }
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static GameObject holder;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var asset = typeof(TObject) == typeof(GameObject) ? Prefab(key as string) : null;
            return new AsyncOperationHandle<TObject>((TObject)(object)asset, Time.frameCount + 1);
        }

        // The placeholder of a character part: a skeleton (with its mesh renderer) following a bone, and a
        // child following another. Prefabs lie under an inactive holder kept across scenes, so they do not run.
        static GameObject Prefab(string key)
        {
            var name = Path.GetFileNameWithoutExtension(key ?? "");
            if (name.Length == 0) return null;
            if (prefabs.TryGetValue(key, out var prefab) && prefab != null) return prefab;
            if (holder == null)
            {
                holder = new GameObject("Addressables");
                holder.SetActive(false);
                Object.DontDestroyOnLoad(holder);
            }
            prefab = new GameObject(name);
            prefab.transform.SetParent(holder.transform, false);
            prefab.AddComponent<SkeletonAnimation>();
            prefab.AddComponent<BoneFollower>();
            var child = new GameObject("BoneFollower");
            child.transform.SetParent(prefab.transform, false);
            child.AddComponent<BoneFollower>();
            return prefabs[key] = prefab;
        }
    }
}
