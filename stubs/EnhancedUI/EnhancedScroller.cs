// Stand-in of EnhancedUI's EnhancedScroller: ReloadData builds every cell through the delegate, stacked top to bottom by their sizes; cell views are pooled children.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI
{
    /// <summary>
    /// Lays out every cell that ReloadData gets from the delegate and keeps each cell's top offset
    /// plus the total height. GetCellViewIndexAtPosition and JumpToDataIndex search these offsets,
    /// and hidden cell views are reused by the prefab they came from.
    /// </summary>
    public class SmallList<T>
    {
        readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Add(T item) => items.Add(item);
    }
}

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [NonSerialized] public int cellIndex, dataIndex;
        [NonSerialized] public bool active;
        public virtual void RefreshCellView() { }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType { immediate, easeInExpo }

        public IEnhancedScrollerDelegate Delegate { get; set; }
        public float ScrollPosition { get; private set; }

        readonly List<EnhancedScrollerCellView> active = new List<EnhancedScrollerCellView>(), pool = new List<EnhancedScrollerCellView>();
        readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> prefabOf = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        readonly List<float> offsets = new List<float>();

        public void ReloadData()
        {
            foreach (var v in active) if (v) { v.active = false; v.gameObject.SetActive(false); pool.Add(v); }
            active.Clear(); offsets.Clear();
            if (Delegate == null) return;
            int count = Delegate.GetNumberOfCells(this);
            float y = 0;
            for (int i = 0; i < count; i++)
            {
                offsets.Add(y);
                float size = Delegate.GetCellViewSize(this, i);
                var view = Delegate.GetCellView(this, i, i);
                if (view)
                {
                    view.dataIndex = view.cellIndex = i; view.active = true;
                    view.transform.localPosition = new Vector3(0, -y, 0);
                    active.Add(view);
                }
                y += size;
            }
            offsets.Add(y);
            ScrollPosition = Mathf.Clamp(ScrollPosition, 0, y);
        }

        // A pooled copy of the prefab under the scroller.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            pool.RemoveAll(v => !v);
            var view = pool.Find(v => prefabOf[v] == cellPrefab);
            if (view) pool.Remove(view);
            else
            {
                view = Instantiate(cellPrefab, transform);
                prefabOf[view] = cellPrefab;
            }
            view.gameObject.SetActive(true);
            return view;
        }

        public int GetCellViewIndexAtPosition(float position)
        {
            for (int i = 0; i < offsets.Count - 1; i++) if (position < offsets[i + 1]) return i;
            return Math.Max(0, offsets.Count - 2);
        }

        /// <summary>
        /// Unlike EnhancedScroller, which can tween the jump and moves its content, this stub only
        /// sets ScrollPosition at once and ignores scrollerOffset, useSpacing and the tween.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null)
        {
            if (offsets.Count > 1)
            {
                int i = Mathf.Clamp(dataIndex, 0, offsets.Count - 2);
                ScrollPosition = Mathf.Max(0, offsets[i] + cellOffset * (offsets[i + 1] - offsets[i]));
            }
            jumpComplete?.Invoke();
        }
    }
}
