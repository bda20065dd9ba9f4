using System;

namespace norvoTia.sdGeometry {
    /// <summary>
    /// The storage shared by <see cref="Point3DList"/>, <see cref="Point3DExList"/> and
    /// <see cref="Point3DRatList"/>, after <see cref="Point2DList"/>; not thread-safe. The backing
    /// array is public as <c>_array</c> so that matrix and render code can read and transform the
    /// points in place; only its first <see cref="Count"/> slots hold items, the rest is spare
    /// capacity. Growing replaces the array, so a reference to <c>_array</c> taken before an Add
    /// may no longer be the list's storage afterwards.
    /// </summary>
    [Serializable]
    public abstract class PointListBase<T> {

        public T[] _array;
        int _size;
        /// <summary>Incremented on every change so that enumerators can detect modification.</summary>
        [NonSerialized]
        int _version;

        protected PointListBase(int capacity) {
            if (capacity < 0) throw new ArgumentOutOfRangeException(nameof(capacity), capacity, nameof(capacity) + " must be greater than zero");
            _array = new T[capacity];
        }

        /// <summary>
        /// Copies the points, so later changes to either list do not reach the other.
        /// </summary>
        protected PointListBase(PointListBase<T> collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            _array = new T[collection.Count];
            AddRange(collection);
        }

        protected PointListBase(T[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            _array = new T[array.Length];
            AddRange(array);
        }

        void ValidateIndex(int index) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (index >= _size) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " must be less than the number of items");
        }

        /// <summary>
        /// Doubles the array, or starts at 16 when it is empty, and at least to min. For example,
        /// length 16 needing 17 gives 32, while length 16 needing 40 gives 40.
        /// </summary>
        void EnsureCapacity(int min) {
            T[] destinationArray = new T[Math.Max((_array.Length == 0) ? 16 : (_array.Length * 2), min)];
            Array.Copy(_array, destinationArray, _size);
            _array = destinationArray;
        }

        /// <summary>Adds a point and returns its index.</summary>
        public int Add(T value) {
            if (_size == _array.Length) EnsureCapacity(_size + 1);
            _version++;
            _array[_size] = value;
            return _size++;
        }

        /// <summary>
        /// Reads the source's array as it was before any growth, so adding a list to itself
        /// doubles it.
        /// </summary>
        public void AddRange(PointListBase<T> collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            AddRange(collection._array, collection.Count);
        }

        public void AddRange(T[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            AddRange(array, array.Length);
        }

        void AddRange(T[] source, int n) {
            if (n == 0) return;
            if (_size + n > _array.Length) {
                EnsureCapacity(_size + n);
            }
            _version++;
            Array.Copy(source, 0, _array, _size, n);
            _size += n;
        }

        /// <summary>
        /// Clears the used slots so that the array holds no stale points after the count resets.
        /// The capacity is kept.
        /// </summary>
        public void Clear() {
            if (_size == 0) return;
            _version++;
            Array.Clear(_array, 0, _size);
            _size = 0;
        }

        /// <summary>Exact comparison through the point's Equals.</summary>
        public bool Contains(T value) {
            return IndexOf(value) >= 0;
        }

        public void CopyTo(T[] array) {
            CopyTo(array, 0);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (arrayIndex < 0) throw new ArgumentOutOfRangeException(nameof(arrayIndex), arrayIndex, "Array index is less than zero");
            if (_size > (array.Length - arrayIndex)) throw new ArgumentException("This collection contains more items than there is space for in the array when the specified array is specified", nameof(array));
            Array.Copy(_array, 0, array, arrayIndex, _size);
        }

        public int IndexOf(T value) {
            return Array.IndexOf<T>(_array, value, 0, _size);
        }

        /// <summary>
        /// index may equal Count, which appends at the end.
        /// </summary>
        public void Insert(int index, T value) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (index > _size) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (_size == _array.Length) EnsureCapacity(_size + 1);
            _version++;
            if (index < _size) Array.Copy(_array, index, _array, index + 1, _size - index);
            _array[index] = value;
            _size++;
        }

        public void Remove(T value) {
            int index = IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        /// <summary>
        /// Shifts the later points down one slot and clears the vacated last slot.
        /// </summary>
        public void RemoveAt(int index) {
            ValidateIndex(index);
            _version++;
            if (index < --_size) {
                Array.Copy(_array, index + 1, _array, index, _size - index);
            }
            _array[_size] = default(T);
        }

        /// <summary>Reverses the order of the points in the whole list.</summary>
        public void Reverse() {
            if (_size <= 1) return;
            _version++;
            Array.Reverse(_array, 0, _size);
        }

        /// <summary>Returns a copy of the points, exactly Count long.</summary>
        public T[] ToArray() {
            T[] result = new T[_size];
            Array.Copy(_array, result, _size);
            return result;
        }

        public int Count { get { return _size; } }

        public bool IsFixedSize { get { return false; } }

        public bool IsReadOnly { get { return false; } }

        public bool IsSynchronized { get { return false; } }

        public T this[int index] {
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

        public object SyncRoot { get { return this; } }

        /// <summary>The enumerator logic; each list adds its typed enumerator interface.</summary>
        [Serializable]
        protected class PointListEnumerator {

            readonly PointListBase<T> _list;
            readonly int _originalVersion;
            int _current;

            protected PointListEnumerator(PointListBase<T> list) {
                _list = list;
                _originalVersion = list._version;
                _current = -1;
            }

            void CheckVersion() {
                if (_originalVersion != _list._version) {
                    throw new InvalidOperationException("List collection was modified, enumeration operation cannot execute");
                }
            }

            public T Current {
                get {
                    if ((_current < 0) || (_current >= _list._size)) {
                        throw new InvalidOperationException("index is out of range");
                    }
                    CheckVersion();
                    return _list._array[_current];
                }
            }

            public bool MoveNext() {
                CheckVersion();
                if (_current < _list.Count - 1) {
                    _current++;
                    return true;
                }
                _current = _list.Count;
                return false;
            }

            public void Reset() {
                CheckVersion();
                _current = -1;
            }
        }
    }
}
