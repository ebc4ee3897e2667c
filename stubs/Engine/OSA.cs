// Stand-in for Optimized ScrollView Adapter (Com.TheFallenGames.OSA) and its frame8 extension methods. No
// scrolling or recycling: the adapter keeps one views holder per item, made from the item prefab under the
// content, and rewrites each holder from its data whenever the item count is reset (once initialised).
using System;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    public interface IOSA
    {
        void ResetItems(int itemsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false);
    }

    [Serializable]
    public class BaseParams
    {
        public RectTransform Content;
    }

    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public virtual int ItemIndex { get; set; }

        public virtual void Init(RectTransform rootPrefab, RectTransform parent, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            root = (RectTransform)UnityEngine.Object.Instantiate(rootPrefab.gameObject, parent, false).transform;
            if (activateRootGameObject) root.gameObject.SetActive(true);
            ItemIndex = itemIndex;
            if (callCollectViews) CollectViews();
        }

        public virtual void CollectViews() { }
    }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour, IOSA
        where TParams : BaseParams where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params = Activator.CreateInstance<TParams>();
        readonly List<TItemViewsHolder> holders = new List<TItemViewsHolder>();
        int itemsCount;

        public TParams Parameters { get { return _Params; } }
        public bool IsInitialized { get; private set; }

        protected virtual void Start() { if (!IsInitialized) Init(); }

        public void Init()
        {
            IsInitialized = true;
            ResetItems(itemsCount);
        }

        // Before Init the count is only kept; Init builds the holders.
        public virtual void ResetItems(int itemsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            // Both flags are ignored in this stub. The real adapter uses them to hold the
            // content's end edge in place and to keep the scroll velocity when the items are
            // reset.
            this.itemsCount = itemsCount;
            if (!IsInitialized) return;
            while (holders.Count > itemsCount)
            {
                var last = holders[holders.Count - 1];
                holders.RemoveAt(holders.Count - 1);
                if (last.root != null) Destroy(last.root.gameObject);
            }
            for (int i = holders.Count; i < itemsCount; i++) holders.Add(CreateViewsHolder(i));
            for (int i = 0; i < holders.Count; i++)
            {
                holders[i].ItemIndex = i;
                UpdateViewsHolder(holders[i]);
            }
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);
    }
}

namespace Com.TheFallenGames.OSA.CustomParams
{
    [Serializable]
    public class BaseParamsWithPrefab : BaseParams
    {
        public RectTransform ItemPrefab;
    }
}

namespace Com.TheFallenGames.OSA.DataHelpers
{
    public class SimpleDataHelper<T>
    {
        readonly IOSA adapter;

        /// <summary>
        /// keepVelocityOnCountChange is ignored in this stub. The real helper passes it on as
        /// keepVelocity when the item count changes.
        /// </summary>
        public SimpleDataHelper(IOSA iAdapter, bool keepVelocityOnCountChange = true) { adapter = iAdapter; }

        public List<T> List { get; } = new List<T>();
        public int Count { get { return List.Count; } }
        public T this[int index] { get { return List[index]; } }

        public void ResetItems(IList<T> items, bool freezeEndEdge = false)
        {
            var copy = new List<T>(items);
            List.Clear();
            List.AddRange(copy);
            adapter.ResetItems(List.Count, freezeEndEdge);
        }

        public void NotifyListChangedExternally(bool freezeEndEdge = false) { adapter.ResetItems(List.Count, freezeEndEdge); }
    }
}

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class UnityExtensions
    {
        public static T GetComponentAtPath<T>(this Transform transform, string path, out T foundComponent) where T : Component
        {
            var t = transform.Find(path);
            foundComponent = t == null ? null : t.GetComponent<T>();
            return foundComponent;
        }
    }
}
