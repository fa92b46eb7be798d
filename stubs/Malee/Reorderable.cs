// Stand-in for Malee's Reorderable List (ReorderableAttribute, ReorderableArray<T>) (third-party editor add-on),
// written for this project: the attribute only marks an inspector list; the array is a serializable list.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    /// <summary>
    /// The package's list options (add, remove, draggable and the like) are absent here; only a
    /// bare [Reorderable] marker compiles.
    /// </summary>
    public class ReorderableAttribute : PropertyAttribute
    {
    }

    [Serializable]
    public class ReorderableArray<T> : IList<T>
    {
        [SerializeField] protected List<T> array = new List<T>();

        private List<T> Items => array ?? (array = new List<T>());

        public T this[int _index]
        {
            get { return Items[_index]; }
            set { Items[_index] = value; }
        }

        public int Count => Items.Count;
        public bool IsReadOnly => false;

        public void Add(T _item) { Items.Add(_item); }
        public void Insert(int _index, T _item) { Items.Insert(_index, _item); }
        public bool Remove(T _item) { return Items.Remove(_item); }
        public void RemoveAt(int _index) { Items.RemoveAt(_index); }
        public void Clear() { Items.Clear(); }
        public bool Contains(T _item) { return Items.Contains(_item); }
        public int IndexOf(T _item) { return Items.IndexOf(_item); }
        public void CopyTo(T[] _array, int _arrayIndex) { Items.CopyTo(_array, _arrayIndex); }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
