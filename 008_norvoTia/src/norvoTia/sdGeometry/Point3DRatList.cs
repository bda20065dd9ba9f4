using System;

namespace norvoTia.sdGeometry {
    /// <summary>
    /// A non-thread-safe <see cref="Point3DRat"/> list, after <see cref="Point2DList"/>. The backing
    /// array is public as <c>_array</c> so that matrix code can transform the points in place; only
    /// its first <see cref="Count"/> slots hold items.
    /// </summary>
    [Serializable]
    public class Point3DRatList : IPoint3DRatList, IPoint3DRatCollection {

        #region Instance Fields

        public Point3DRat[] _array;
        int _size;
        /// <summary>Incremented on every change so that enumerators can detect modification.</summary>
        [NonSerialized]
        int _version;

        #endregion
        #region Constructors

        public Point3DRatList() {
            _array = new Point3DRat[16];
        }

        public Point3DRatList(int capacity) {
            if (capacity < 0) throw new ArgumentOutOfRangeException(nameof(capacity), capacity, nameof(capacity) + " must be greater than zero");
            _array = new Point3DRat[capacity];
        }

        public Point3DRatList(Point3DRatList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            _array = new Point3DRat[collection.Count];
            AddRange(collection);
        }

        public Point3DRatList(Point3DRat[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            _array = new Point3DRat[array.Length];
            AddRange(array);
        }

        #endregion
        #region Internal Methods

        void CheckIndex(int index) {
            if ((index < 0) || (index >= _size)) {
                throw new InvalidOperationException(nameof(index) + " is out of range");
            }
        }

        void ValidateIndex(int index) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (index >= _size) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " must be less than the number of items");
        }

        void CheckVersion(int version) {
            if (version != _version) {
                throw new InvalidOperationException("List collection was modified, enumeration operation cannot execute");
            }
        }

        /// <summary>Doubles the array, or starts at 16 when it is empty, and at least to min.</summary>
        void EnsureCapacity(int min) {
            int num = (_array.Length == 0) ? 16 : (_array.Length * 2);
            if (num < min) {
                num = min;
            }
            Capacity = num;
        }

        #endregion
        #region Public Methods

        public virtual int Add(Point3DRat value) {
            if (_size == _array.Length) EnsureCapacity(_size + 1);
            _version++;
            _array[_size] = value;
            return _size++;
        }

        public virtual void AddRange(Point3DRatList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            if (collection.Count == 0) return;
            if (_size + collection.Count > _array.Length) {
                EnsureCapacity(_size + collection.Count);
            }
            _version++;
            Array.Copy(collection._array, 0, _array, _size, collection.Count);
            _size += collection.Count;
        }

        public virtual void AddRange(Point3DRat[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (array.Length == 0) return;
            if (_size + array.Length > _array.Length) {
                EnsureCapacity(_size + array.Length);
            }
            _version++;
            Array.Copy(array, 0, _array, _size, array.Length);
            _size += array.Length;
        }

        public virtual void Clear() {
            if (_size == 0) return;
            _version++;
            Array.Clear(_array, 0, _size);
            _size = 0;
        }

        /// <summary>Exact comparison through Point3DRat.Equals.</summary>
        public bool Contains(Point3DRat value) {
            return IndexOf(value) >= 0;
        }

        public virtual void CopyTo(Point3DRat[] array, int arrayIndex) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (arrayIndex < 0) throw new ArgumentOutOfRangeException(nameof(arrayIndex), arrayIndex, "Array index is less than zero");
            if (_size > (array.Length - arrayIndex)) throw new ArgumentException("This collection contains more items than there is space for in the array when the specified array is specified", nameof(array));
            Array.Copy(_array, 0, array, arrayIndex, _size);
        }

        public virtual IPoint3DRatEnumerator GetEnumerator() {
            return new PointListEnumerator(this);
        }

        public virtual int IndexOf(Point3DRat value) {
            return Array.IndexOf<Point3DRat>(_array, value, 0, _size);
        }

        public virtual void Insert(int index, Point3DRat value) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (index > _size) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (_size == _array.Length) EnsureCapacity(_size + 1);
            _version++;
            if (index < _size) Array.Copy(_array, index, _array, index + 1, _size - index);
            _array[index] = value;
            _size++;
        }

        public virtual void Remove(Point3DRat value) {
            int index = IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        public virtual void RemoveAt(int index) {
            ValidateIndex(index);
            _version++;
            if (index < --_size) {
                Array.Copy(_array, index + 1, _array, index, _size - index);
            }
            _array[_size] = default(Point3DRat);
        }

        public virtual Point3DRat[] ToArray() {
            Point3DRat[] result = new Point3DRat[_size];
            Array.Copy(_array, result, _size);
            return result;
        }

        #endregion
        #region Instance Properties

        /// <summary>Gets or sets the length of the backing array; it cannot go below Count.</summary>
        public virtual int Capacity {
            get { return _array.Length; }
            set {
                if (value == _array.Length) return;
                if (value < _size) {
                    throw new ArgumentOutOfRangeException(nameof(value), value, nameof(value) + " is out of range");
                }
                Point3DRat[] destinationArray = new Point3DRat[value == 0 ? 16 : value];
                Array.Copy(_array, destinationArray, _size);
                _array = destinationArray;
            }
        }

        public virtual int Count { get { return _size; } }

        public virtual bool IsFixedSize { get { return false; } }

        public virtual bool IsReadOnly { get { return false; } }

        public virtual bool IsSynchronized { get { return false; } }

        public virtual Point3DRat this[int index] {
            get {
                ValidateIndex(index);
                return _array[index];
            }
            set {
                ValidateIndex(index);
                _version++;
                _array[index] = value;
            }
        }

        public virtual object SyncRoot { get { return this; } }

        #endregion
        #region Nested Classes

        [Serializable]
        private sealed class PointListEnumerator : IPoint3DRatEnumerator {

            readonly Point3DRatList _list;
            readonly int _originalVersion;
            int _current;

            internal PointListEnumerator(Point3DRatList list) {
                _list = list;
                _originalVersion = list._version;
                _current = -1;
            }

            public Point3DRat Current {
                get {
                    _list.CheckIndex(_current);
                    _list.CheckVersion(_originalVersion);
                    return _list._array[_current];
                }
            }

            public bool MoveNext() {
                _list.CheckVersion(_originalVersion);
                if (_current < _list.Count - 1) {
                    _current++;
                    return true;
                }
                _current = _list.Count;
                return false;
            }

            public void Reset() {
                _list.CheckVersion(_originalVersion);
                _current = -1;
            }
        }

        #endregion
    }
}
