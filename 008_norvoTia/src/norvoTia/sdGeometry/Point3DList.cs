using System;
using System.Collections.Generic;

namespace norvoTia.sdGeometry {
    /// <summary>
    /// A non-thread-safe <see cref="Point3D"/> list, after <see cref="Point2DList"/>. The backing
    /// array is public as <c>_array</c> so that matrix and render code can read and transform the
    /// points in place; only its first <see cref="Count"/> slots hold items, the rest is spare
    /// capacity. Growing replaces the array, so a reference to <c>_array</c> taken before an Add
    /// may no longer be the list's storage afterwards.
    /// </summary>
    [Serializable]
    public class Point3DList : IPoint3DList, IPoint3DCollection {

        #region Instance Fields

        public Point3D[] _array;
        int _size;
        /// <summary>Incremented on every change so that enumerators can detect modification.</summary>
        [NonSerialized]
        int _version;

        #endregion
        #region Constructors

        public Point3DList() {
            _array = new Point3D[16];
        }

        public Point3DList(int capacity) {
            if (capacity < 0) throw new ArgumentOutOfRangeException(nameof(capacity), capacity, nameof(capacity) + " must be greater than zero");
            _array = new Point3D[capacity];
        }

        /// <summary>
        /// Copies the points, so later changes to either list do not reach the other.
        /// </summary>
        public Point3DList(Point3DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            _array = new Point3D[collection.Count];
            AddRange(collection);
        }

        public Point3DList(Point3D[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            _array = new Point3D[array.Length];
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

        /// <summary>
        /// Doubles the array, or starts at 16 when it is empty, and at least to min. For example,
        /// length 16 needing 17 gives 32, while length 16 needing 40 gives 40.
        /// </summary>
        void EnsureCapacity(int min) {
            int num = (_array.Length == 0) ? 16 : (_array.Length * 2);
            if (num < min) {
                num = min;
            }
            Capacity = num;
        }

        #endregion
        #region Public Methods

        /// <summary>Adds a point and returns its index.</summary>
        public virtual int Add(Point3D value) {
            if (_size == _array.Length) EnsureCapacity(_size + 1);
            _version++;
            _array[_size] = value;
            return _size++;
        }

        /// <summary>
        /// Reads the source through its backing array, so adding a list to itself doubles it.
        /// </summary>
        public virtual void AddRange(Point3DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            if (collection.Count == 0) return;
            int n = collection.Count;
            if (_size + n > _array.Length) {
                EnsureCapacity(_size + n);
            }
            _version++;
            Array.Copy(collection._array, 0, _array, _size, n);
            _size += n;
        }

        public virtual void AddRange(Point3D[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (array.Length == 0) return;
            if (_size + array.Length > _array.Length) {
                EnsureCapacity(_size + array.Length);
            }
            _version++;
            Array.Copy(array, 0, _array, _size, array.Length);
            _size += array.Length;
        }

        /// <summary>
        /// Clears the used slots so that the array holds no stale points after the count resets.
        /// The capacity is kept.
        /// </summary>
        public virtual void Clear() {
            if (_size == 0) return;
            _version++;
            Array.Clear(_array, 0, _size);
            _size = 0;
        }

        /// <summary>Exact comparison through Point3D.Equals.</summary>
        public bool Contains(Point3D value) {
            return IndexOf(value) >= 0;
        }

        /// <summary>
        /// A linear scan using Point3D.Equal with a tolerance, unlike Contains, which uses exact
        /// equality.
        /// </summary>
        public bool ContainsValue(Point3D value, double tol) {
            for (int i = 0; i < _size; i++)
                if (_array[i].Equal(value, tol))
                    return true;
            return false;
        }

        /// <summary>
        /// As ContainsValue, but only x and y are compared, so points that differ only in z match.
        /// </summary>
        public bool Contains2DValue(Point3D value, double tol) {
            for (int i = 0; i < _size; i++)
                if (_array[i].Distance2D(value) < tol)
                    return true;
            return false;
        }

        public virtual void CopyTo(Point3D[] array) {
            CopyTo(array, 0);
        }

        public virtual void CopyTo(Point3D[] array, int arrayIndex) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (arrayIndex < 0) throw new ArgumentOutOfRangeException(nameof(arrayIndex), arrayIndex, "Array index is less than zero");
            if (_size > (array.Length - arrayIndex)) throw new ArgumentException("This collection contains more items than there is space for in the array when the specified array is specified", nameof(array));
            Array.Copy(_array, 0, array, arrayIndex, _size);
        }

        public virtual IPoint3DEnumerator GetEnumerator() {
            return new PointListEnumerator(this);
        }

        public virtual int IndexOf(Point3D value) {
            return Array.IndexOf<Point3D>(_array, value, 0, _size);
        }

        /// <summary>
        /// index may equal Count, which appends at the end.
        /// </summary>
        public virtual void Insert(int index, Point3D value) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (index > _size) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (_size == _array.Length) EnsureCapacity(_size + 1);
            _version++;
            if (index < _size) Array.Copy(_array, index, _array, index + 1, _size - index);
            _array[index] = value;
            _size++;
        }

        public virtual void Remove(Point3D value) {
            int index = IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        /// <summary>
        /// Shifts the later points down one slot and clears the vacated last slot.
        /// </summary>
        public virtual void RemoveAt(int index) {
            ValidateIndex(index);
            _version++;
            if (index < --_size) {
                Array.Copy(_array, index + 1, _array, index, _size - index);
            }
            _array[_size] = default(Point3D);
        }

        /// <summary>Reverses the order of the points in the whole list.</summary>
        public virtual void Reverse() {
            if (_size <= 1) return;
            _version++;
            Array.Reverse(_array, 0, _size);
        }

        /// <summary>Returns a copy of the points, exactly Count long.</summary>
        public virtual Point3D[] ToArray() {
            Point3D[] result = new Point3D[_size];
            Array.Copy(_array, result, _size);
            return result;
        }

        /// <summary>
        /// The points with z dropped, in the same order.
        /// </summary>
        public List<Point2D> To2DList() {
            List<Point2D> result = new List<Point2D>(_size);
            for (int i = 0; i < _size; i++)
                result.Add(new Point2D(_array[i].x, _array[i].y));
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
                // Zero gives a fresh 16-slot array, as for Point2DList.
                Point3D[] destinationArray = new Point3D[value == 0 ? 16 : value];
                Array.Copy(_array, destinationArray, _size);
                _array = destinationArray;
            }
        }

        public virtual int Count { get { return _size; } }

        public virtual bool IsFixedSize { get { return false; } }

        public virtual bool IsReadOnly { get { return false; } }

        public virtual bool IsSynchronized { get { return false; } }

        public virtual Point3D this[int index] {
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
        private sealed class PointListEnumerator : IPoint3DEnumerator {

            readonly Point3DList _list;
            readonly int _originalVersion;
            int _current;

            internal PointListEnumerator(Point3DList list) {
                _list = list;
                _originalVersion = list._version;
                _current = -1;
            }

            public Point3D Current {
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
