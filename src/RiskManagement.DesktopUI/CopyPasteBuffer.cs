/*
 * Keeps one shared, lazily created list of copied objects, newest first and capped at 50 entries.
 * Push ignores an object already held, drops the oldest entry when the list is full, then inserts
 * at the front. HasItem and Peek look only at the newest entry, while Select returns every held
 * entry of a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RiskManagement.Application.Interfaces;

namespace RiskManagement.DesktopUI {
    internal class CopyPasteBuffer : ICopyPasteBuffer
    {
        #region
        private const Int32 _limit = 50;
        #endregion

        #region
        private static CopyPasteBuffer _this;
        private readonly List<object> _items;
        #endregion

        #region
        public Boolean Any => _items.Any();
        #endregion

        #region
        public static CopyPasteBuffer Instance
        {
            get
            {
                return _this ?? (_this = new CopyPasteBuffer());
            }
        }
        #endregion

        #region
        private CopyPasteBuffer()
        {
            _items = new List<object>();
        }

        #endregion

        #region
        public Boolean HasItem<T>()
        {
            return _items.Any() && _items.First() is T;
        }

        public IReadOnlyCollection<object> Items
        {
            get
            {
                return _items;
            }
        }

        public void Push(object item)
        {
            // Comparing as object uses reference equality, so an equal but distinct instance is
            // still added, while re-pushing a held instance neither adds it nor moves it to the
            // front.
            if (_items.Any(o => o == item))
            {
                return;
            }

            // At 50 entries, index 49 (the oldest) is removed before the insert, so the count
            // never exceeds 50.
            if (_items.Count == _limit)
            {
                _items.RemoveAt(_limit - 1);
            }

            _items.Insert(0, item);
        }

        public T Peek<T>() where T : class
        {
            return _items.FirstOrDefault() as T;
        }

        /// <summary>
        /// Walks from newest to oldest, so the result keeps that order; entries of other types are
        /// skipped.
        /// </summary>
        public IReadOnlyCollection<T> Select<T>()
        {
            List<T> result = new List<T>();
            foreach (var x in _items)
            {
                if (x is T)
                {
                    result.Add((T)x);
                }
            }
            return result;
        }

        public void Clear()
        {
            _items.Clear();
        }
        #endregion
    }
}
