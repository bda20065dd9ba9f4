/*
 * A growable, array-backed list of Point2D values that also serves the non-generic IList,
 * ICollection and IEnumerable contracts by casting to and from object. Items sit in _items from
 * index 0 up to _size. Every change that adds, moves, replaces or removes items increments
 * _version. Each enumerator captures that counter when it is created and rechecks it, so it fails
 * once the list changes under it. The static ReadOnly, Synchronized and Unique methods return
 * private wrappers that own no storage and forward each member to the list they wrap: one refuses
 * changes, one locks on a shared root, and one rejects duplicate points. Each of these classes
 * validates its licence through LicenseManager in its static constructor, so the first use of a
 * type fails if validation does.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace norvoTia.sdGeometry {
    #region List
    /// <summary>A non-thread-safe <see cref="Point2D"/> list.</summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public partial class Point2DList : IPoint2DList, IPoint2DCollection, IList, ICollection, IEnumerable, ICloneable {

        #region Instance Fields

        /// <summary>
        /// Backing buffer; slots from Count onward are spare capacity. Wrappers made with the tag
        /// constructor leave it null, and every member reachable on them goes through an override,
        /// so they never read it.
        /// </summary>
        Point2D[] _items;
        /// <summary>
        /// Number of items in use, kept between 0 and _items.Length; only the slots below it count
        /// as list content.
        /// </summary>
        int _size;
        /// <summary>
        /// Incremented by every change that alters content. Enumerators compare it against their
        /// captured copy. It is not serialized, so a deserialized list counts from zero again.
        /// </summary>
        [NonSerialized]
        int _version;

        #endregion
        #region Constructors

        /// <summary>
        /// Runs once, before the first use of the type; a failed validation makes that first use
        /// throw.
        /// </summary>
        static Point2DList() {
            LicenseManager.Validate(typeof(Point2DList));
        }

        /// <summary>
        /// Builds a list with no buffer, for the wrappers only; the tag argument just keeps this
        /// overload apart from the public constructors.
        /// </summary>
        private Point2DList(ConstructorTag tag) {
        }

        /// <summary>
        /// Starts with 16 slots, so the first 16 Adds never reallocate.
        /// </summary>
        public Point2DList() {
            _items = new Point2D[16];
        }

        /// <summary>
        /// Zero is accepted and gives an empty buffer; the first Add then grows it to 16 through
        /// EnsureCapacity.
        /// </summary>
        public Point2DList(int capacity) {
            if (capacity < 0) throw new ArgumentOutOfRangeException(nameof(capacity), capacity, nameof(capacity) + " must be greater than zero");
            _items = new Point2D[capacity];
        }

        /// <summary>
        /// The buffer is sized exactly to the source's Count, so AddRange never grows it. If the
        /// source is a wrapper, its Count and InnerArray come from the list it wraps.
        /// </summary>
        public Point2DList(Point2DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            _items = new Point2D[collection.Count];
            AddRange(collection);
        }

        /// <summary>
        /// The buffer is sized to the array length, so the copy in AddRange fits without growing;
        /// an empty array gives a zero-length buffer.
        /// </summary>
        public Point2DList(Point2D[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            _items = new Point2D[array.Length];
            AddRange(array);
        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// Used only by the enumerator's Current. Position -1 (before the first MoveNext) and any
        /// position at or past Count fail here with InvalidOperationException instead of an
        /// argument error.
        /// </summary>
        void CheckIndex(int index) {
            if ((index < 0) || (index >= _size)) {
                throw new InvalidOperationException(
                    nameof(index) + " is out of range");
            }
        }

        /// <summary>
        /// Valid indexes are 0 to Count-1, so on an empty list every index throws; the two messages
        /// tell a negative index from one that is too large.
        /// </summary>
        void ValidateIndex(int index) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (index >= _size) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " must be less than the number of items");
        }

        /// <summary>
        /// Raised on the enumerator's next MoveNext, Reset or Current once the list has been
        /// changed after the enumerator was created.
        /// </summary>
        void CheckVersion(int version) {
            if (version != _version) {
                throw new InvalidOperationException(
                    "List collection was modified, enumeration operation cannot execute");
            }
        }

        /// <summary>
        /// Accepts a destination index equal to the array length, so copying an empty list into an
        /// empty array succeeds; a list with items is then refused for want of room.
        /// </summary>
        void CheckCopyToArguments(Array array, int arrayIndex) {
            if (array == null) throw new ArgumentNullException(nameof(array));
            if (array.Rank > 1) throw new ArgumentException("Array is multi-dimensional", nameof(array));
            if (arrayIndex < 0) throw new ArgumentOutOfRangeException(nameof(arrayIndex), arrayIndex, "Array index is less than zero");
            if (arrayIndex > array.Length) throw new ArgumentException("Array index is larger than the length of the array", nameof(arrayIndex));
            // Example: with 3 items, a 5-slot array and arrayIndex 3, only 2 slots remain, so this
            // throws. On a wrapper the wrapper's own _size is 0, so this passes, and the forwarded
            // CopyTo repeats the check against the wrapped list.
            if (_size > (array.Length - arrayIndex)) throw new ArgumentException("This collection contains more items than there is space for in the array when the specified array is specified", nameof(array));
        }

        /// <summary>
        /// Doubles the current length, or picks 16 for an empty buffer, but never goes below min.
        /// Example: length 16 and min 40 give 32, which is raised to 40; length 16 and min 17 give
        /// 32.
        /// </summary>
        void EnsureCapacity(int min) {
            int newCapacity = (_items.Length == 0) ? 16 : (_items.Length * 2);
            if (newCapacity < min) {
                newCapacity = min;
            }
            Capacity = newCapacity;
        }

        #endregion
        #region Public Methods

        /// <summary>Adds a point.</summary>
        /// <param name="value">Point to add.</param>
        public virtual int Add(Point2D value) {
            // Grows only when the buffer is full; the value returned is the new item's index,
            // which is the size before the increment.
            if (_size == _items.Length) EnsureCapacity(_size + 1);
            _version++;
            _items[_size] = value;
            return _size++;
        }

        /// <summary>Adds the points of a collection.</summary>
        /// <param name="collection">Collection to add.</param>
        public virtual void AddRange(Point2DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // Adding nothing returns before the version bump, so open enumerators stay valid.
            if (collection.Count == 0) return;

            if (_size + collection.Count > _items.Length) {
                EnsureCapacity(_size + collection.Count);
            }

            _version++;
            // Reads the other list's raw buffer and copies only its first Count slots. When a list
            // is added to itself, EnsureCapacity has already swapped in the larger buffer before
            // InnerArray is read, and Count is read before _size grows, so the items end up
            // appearing twice.
            Array.Copy(collection.InnerArray, 0, _items, _size, collection.Count);
            _size += collection.Count;

        }

        /// <summary>Adds the points of an array.</summary>
        /// <param name="array">Array to add.</param>
        public virtual void AddRange(Point2D[] array) {
            if (array == null) throw new ArgumentNullException(nameof(array));

            if (array.Length == 0) return;

            // Grows at most once, straight to the needed size or to double the current length,
            // whichever is larger.
            if (_size + array.Length > _items.Length) {
                EnsureCapacity(_size + array.Length);
            }

            _version++;
            Array.Copy(array, 0, _items, _size, array.Length);
            _size += array.Length;

        }

        /// <summary>Searches for a specified value inside the list. Assumes the list is sorted.</summary>
        /// <param name="value">Value to search.</param>
        public virtual int BinarySearch(Point2D value) {
            // Searches only the used slots with the default comparer for Point2D. It returns the
            // index if found, otherwise the bitwise complement of the insertion point, and gives
            // meaningless results unless the list is sorted.
            return Array.BinarySearch<Point2D>(_items, 0, _size, value);
        }

        /// <summary>Removes all items.</summary>
        public virtual void Clear() {
            // An empty list returns without a version bump, so enumerators survive clearing it.
            if (_size == 0) return;

            _version++;
            // Resets the used slots to their default value before the size drops, so the buffer
            // keeps no old items below the old size.
            Array.Clear(_items, 0, _size);
            _size = 0;
        }

        /// <summary>Clone the list.</summary>
        public virtual object Clone() {
            // The clone's capacity equals the item count, so a clone of an empty list has a
            // zero-length buffer and grows to 16 on its first Add.
            Point2DList result = new Point2DList(_size);

            Array.Copy(_items, 0, result._items, 0, _size);
            result._size = _size;
            // Copying the counter has no effect on enumerators, which are bound to the list
            // instance they came from.
            result._version = _version;
            return result;
        }

        /// <summary>Determines whether a specified value exists in the list.</summary>
        /// <param name="value">Value to search.</param>
        public bool Contains(Point2D value) {
            return IndexOf(value) >= 0;
        }

        /// <summary>Determines whether a specified <see cref="Point2D"/> exists in the list by using an arithmetic epsilon.</summary>
        /// <param name="value">Point to search.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool ContainsValue(Point2D value, double tol) {
            // A linear scan using Point2D.Equal with the tolerance; it goes through Count and the
            // indexer, so it also works on wrappers, and it stops at the first match.
            for (int i = 0; i < Count; i++)
                if (this[i].Equal(value, tol))
                    return true;
            return false;
        }

        /// <summary>Copies all elements to an array.</summary>
        /// <param name="array">Array to copy.</param>
        public virtual void CopyTo(Point2D[] array) {
            // Copies to the start of the array; the array must have at least Count slots.
            CheckCopyToArguments(array, 0);
            Array.Copy(_items, array, _size);
        }

        /// <summary>Copies all elements to an array.</summary>
        /// <param name="array">Array to copy.</param>
        /// <param name="arrayIndex">Destination index.</param>
        public virtual void CopyTo(Point2D[] array, int arrayIndex) {
            CheckCopyToArguments(array, arrayIndex);
            Array.Copy(_items, 0, array, arrayIndex, _size);
        }

        /// <summary>Returns an enumerator that iterates through the collection.</summary>
        public virtual IPoint2DEnumerator GetEnumerator() {
            // The enumerator holds this list and its current version, so any later change makes
            // that enumerator throw.
            return new PointListEnumerator(this);
        }


        /// <summary>Searches for a specified <see cref="Point2D"/> index.</summary>
        /// <param name="value">Point to search.</param>
        public virtual int IndexOf(Point2D value) {
            // Uses the default equality for Point2D over the used slots only and returns the first
            // match or -1; spare slots beyond Count are never matched.
            return Array.IndexOf<Point2D>(_items, value, 0, _size);
        }

        /// <summary>Inserts a point at a specified index and shifts the rest of the list.</summary>
        /// <param name="index">Indext to insert.</param>
        /// <param name="value">Point to insert.</param>
        public virtual void Insert(int index, Point2D value) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            // An index equal to Count is allowed and appends the value at the end.
            if (index > _size) throw new ArgumentOutOfRangeException(nameof(index), index, "Collection was modified; enumeration operation may not execute");

            if (_size == _items.Length) EnsureCapacity(_size + 1);
            _version++;
            // Shifts the tail up by one; Array.Copy handles the overlap. Example: [a,b,c] with
            // insert at 1 becomes [a,b,b,c] after the copy, then [a,x,b,c].
            if (index < _size) Array.Copy(_items, index, _items, index + 1, _size - index);
            _items[index] = value;
            _size++;
        }

        /// <summary>Returns the list wrapped as a readonly list.</summary>
        /// <param name="collection">List.</param>
        public static Point2DList ReadOnly(Point2DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            // The wrapper shares the source list, so later changes made through the source show
            // through it.
            return new ReadOnlyPointList(collection);
        }

        /// <summary>Removes the first occurrence of a specified <see cref="Point2D"/> from the list.</summary>
        /// <param name="value">Point to remove.</param>
        public virtual void Remove(Point2D value) {
            // Only the first equal item is removed, and a missing value is ignored without a
            // version bump.
            int index = IndexOf(value);

            if (index >= 0)
                RemoveAt(index);
        }

        /// <summary>Removes the item at a specified index.</summary>
        /// <param name="index">Index to remove.</param>
        public virtual void RemoveAt(int index) {
            ValidateIndex(index);

            _version++;
            // The size drops first, so the copy length is the count of items after the removed
            // one. Example: [a,b,c,d] with RemoveAt(1) sets size 3 and copies 2 items from 2 to 1,
            // giving [a,c,d] with the fourth slot beyond Count.
            if (index < --_size) {
                Array.Copy(_items, index + 1, _items, index, _size - index);
            }
        }

        /// <summary>Removes a specified number points starting from a specified index.</summary>
        /// <param name="index">Index to remove.</param>
        /// <param name="count">Number of points to remove.</param>
        public virtual void RemoveRange(int index, int count) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count), count, nameof(count) + " is out of range");
            // index + count may equal Count, which covers a range that ends at the last item.
            if ((index + count) > _size) throw new ArgumentException("Index and Count does not denote a valid range of elements");

            if (count == 0) return;

            _version++;
            // The size drops before the shift, so the condition asks whether any items follow the
            // removed range. Example: size 6, index 1, count 2 gives size 4 and copies 3 items
            // from slot 3 down to slot 1.
            _size -= count;
            if (index < _size) {
                Array.Copy(_items, index + count, _items, index, _size - index);
            }
            // Resets the count slots freed at the end of the list to their default value.
            Array.Clear(_items, _size, count);
        }

        /// <summary>Reverses the order of the elements in the whole list.</summary>
        public virtual void Reverse() {
            // Zero or one item cannot change order, so there is no version bump and enumerators
            // stay valid.
            if (_size <= 1) return;

            _version++;
            Array.Reverse(_items, 0, _size);
        }

        /// <summary>Reverses the order of the elements in a specified range.</summary>
        /// <param name="index">Start index.</param>
        /// <param name="count">Number of points.</param>
        public virtual void Reverse(int index, int count) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count), count, nameof(count) + " is out of range");
            if ((index + count) > _size) throw new ArgumentException("Index and Count does not denote a valid range of elements");

            // Ranges of zero or one item return after the range checks without touching the
            // version.
            if (count <= 1 || _size <= 1) return;

            _version++;
            Array.Reverse(_items, index, count);
        }

        /// <summary>Sorts all the elements in the whole list.</summary>
        public virtual void Sort() {
            if (_size <= 1) return;

            _version++;
            // Sorts the used slots with the default ordering of Point2D; the spare slots are left
            // out of the sort.
            Array.Sort<Point2D>(_items, 0, _size);
        }

        /// <summary>Sorts all the elements in the whole list using a specified comparer.</summary>
        /// <param name="comparer">Comparer to use.</param>
        public virtual void Sort(IComparer comparer) {
            if (_size <= 1) return;

            _version++;
            // Uses the non-generic Array.Sort; a null comparer falls back to each element's
            // IComparable.
            Array.Sort(_items, 0, _size, comparer);
        }

        /// <summary>Sorts all the elements in the whole list using a specified comparer.</summary>
        /// <param name="index">Start index.</param>
        /// <param name="count">Number of points.</param>
        /// <param name="comparer">Comparer to use.</param>
        public virtual void Sort(int index, int count, IComparer comparer) {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), index, nameof(index) + " is out of range");
            if (count < 0) throw new ArgumentOutOfRangeException(nameof(count), count, nameof(count) + " is out of range");
            if ((index + count) > _size) throw new ArgumentException("Index and Count does not denote a valid range of elements");

            // The range checks run first, so an invalid range throws even when count is 0 or 1.
            if (count <= 1 || _size <= 1) return;

            _version++;
            Array.Sort(_items, index, count, comparer);
        }

        /// <summary>Returns the list wrapped as a synchronized (thread-safe) list.</summary>
        /// <param name="collection">List.</param>
        public static Point2DList Synchronized(Point2DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            // The wrapper locks on the source's SyncRoot, which for a plain list is the list
            // itself.
            return new SynchronizedPointList(collection);
        }

        /// <summary>Returns a copy of the list.</summary>
        public virtual Point2D[] ToArray() {
            // The result has exactly Count slots and is independent of the buffer.
            Point2D[] result = new Point2D[_size];
            Array.Copy(_items, result, _size);
            return result;
        }

        /// <summary>Sets the capacity to the actual number of points in the list.</summary>
        public virtual void TrimToSize() {
            // On an empty list this sets 0, which the Capacity setter turns into a fresh 16-slot
            // buffer, unless the buffer already has length 0.
            Capacity = _size;
        }

        /// <summary>Returns the list wrapped as a unique list.</summary>
        /// <param name="collection">List.</param>
        public static Point2DList Unique(Point2DList collection) {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // Walks from the end and checks whether each item's first match lies earlier; index 0
            // has nothing before it, so the loop stops at 1. The cost is quadratic in Count.
            for (int i = collection.Count - 1; i > 0; i--)
                if (collection.IndexOf(collection[i]) < i)
                    throw new ArgumentException(nameof(collection), nameof(collection) + " is not unique");

            // Only the check happens here; the wrapper shares the list, so later changes made
            // directly on the original are not checked.
            return new UniquePointList(collection);
        }

        #endregion
        #region Instance Properties

        /// <summary>
        /// Exposes the raw buffer, spare slots included, so readers must stop at Count; wrappers
        /// forward it to the list they wrap.
        /// </summary>
        protected virtual Point2D[] InnerArray { get { return _items; } }

        /// <summary>Gets or sets the threshold size.</summary>
        public virtual int Capacity {
            get { return _items.Length; }
            set {
                if (value == _items.Length) return;

                // Shrinking below Count would lose items, so it is refused.
                if (value < _size) {
                    throw new ArgumentOutOfRangeException(nameof(value), value, nameof(value) + " is out of range");
                }
                // Zero can only get here on an empty list whose buffer is not already empty, and
                // it gives a 16-slot buffer rather than an empty one.
                if (value == 0) {
                    _items = new Point2D[16];
                } else {
                    // Only the used slots are copied into the new buffer; the rest start at their
                    // default value.
                    Point2D[] destinationArray = new Point2D[value];
                    Array.Copy(_items, destinationArray, _size);
                    _items = destinationArray;
                }
            }
        }

        /// <summary>Gets the number of items in the list.</summary>
        public virtual int Count { get { return _size; } }

        /// <summary>Returns false.</summary>
        public virtual bool IsFixedSize { get { return false; } }

        /// <summary>Returns false.</summary>
        public virtual bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Only the synchronized wrapper reports true; the other wrappers report whatever their
        /// wrapped list reports.
        /// </summary>
        public virtual bool IsSynchronized { get { return false; } }

        /// <summary>
        /// Only the unique wrapper reports true; the read-only and synchronized wrappers pass on
        /// the value of the list they wrap.
        /// </summary>
        public virtual bool IsUnique { get { return false; } }

        /// <summary>Gets or sets a <see cref="Point2D"/> at a specified index of the list.</summary>
        public virtual Point2D this[int index] {
            get {
                ValidateIndex(index);
                return _items[index];
            }
            set {
                ValidateIndex(index);
                // Replacing an item also bumps the version, so an enumeration that is running
                // fails on its next step.
                _version++;
                _items[index] = value;
            }
        }

        /// <summary>
        /// The list itself is the lock object, which Synchronized picks up as its root.
        /// </summary>
        public virtual object SyncRoot { get { return this; } }

        #endregion
        #region IList impl

        /// <summary>
        /// Casts object values to Point2D, so a value of another type fails the cast before any
        /// change is made.
        /// </summary>
        object IList.this[int index] {
            get { return this[index]; }
            set { this[index] = (Point2D)value; }
        }

        /// <summary>
        /// Goes through the virtual Add, so wrappers apply their own rules to non-generic callers
        /// too.
        /// </summary>
        int IList.Add(object value) {
            return Add((Point2D)value);
        }

        bool IList.Contains(object value) {
            return Contains((Point2D)value);
        }

        int IList.IndexOf(object value) {
            return IndexOf((Point2D)value);
        }

        void IList.Insert(int index, object value) {
            Insert(index, (Point2D)value);
        }

        void IList.Remove(object value) {
            Remove((Point2D)value);
        }

        #endregion
        #region ICollection impl

        void ICollection.CopyTo(Array array, int arrayIndex) {
            // Checks the untyped array first, so a null or multi-dimensional array gives an
            // argument error before the cast to Point2D[], which fails for arrays of other element
            // types.
            CheckCopyToArguments(array, arrayIndex);
            CopyTo((Point2D[])array, arrayIndex);
        }

        #endregion
        #region IEnumerable impl

        IEnumerator IEnumerable.GetEnumerator() {
            // The cast succeeds for the enumerator returned here, which implements IEnumerator.
            return (IEnumerator)GetEnumerator();
        }

        #endregion
        #region Nested Classes

        /// <summary>
        /// Walks a list by index, taking each item through the list's indexer. It captures the
        /// list's version when created and throws once that version has changed.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class PointListEnumerator : IPoint2DEnumerator, IEnumerator {

            #region Instance Fields

            readonly Point2DList _list;
            readonly int _originalVersion;
            /// <summary>
            /// Position of the current item; -1 before the first MoveNext, and it keeps rising past
            /// Count on further MoveNext calls.
            /// </summary>
            int _current;

            #endregion
            #region Constructors

            static PointListEnumerator() {
                LicenseManager.Validate(typeof(PointListEnumerator));
            }

            internal PointListEnumerator(Point2DList list) {
                _list = list;
                _originalVersion = list._version;
                _current = -1;
            }

            #endregion
            #region Instance Properties

            public Point2D Current {
                get {
                    // Position is checked before version, so reading Current out of position
                    // reports a position error even if the list has changed too.
                    _list.CheckIndex(_current);
                    _list.CheckVersion(_originalVersion);
                    return _list[_current];
                }
            }

            object IEnumerator.Current {
                get { return Current; }
            }

            #endregion
            #region Public Methods

            public bool MoveNext() {
                // Checks the version before moving, so changing the list during a foreach throws
                // on the next step, including one that would have ended the loop.
                _list.CheckVersion(_originalVersion);
                // Increments first, then compares. Example: on a 2-item list the calls give true,
                // true, false.
                return ++_current < _list.Count;
            }

            public void Reset() {
                // A Reset after the list has changed throws rather than restarting.
                _list.CheckVersion(_originalVersion);
                _current = -1;
            }

            #endregion
        }

        /// <summary>
        /// A read-only view over another list: every change throws NotSupportedException and every
        /// read is forwarded, so the view reflects later changes to its source.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class ReadOnlyPointList : Point2DList {

            #region Instance Fields

            Point2DList _source;

            #endregion
            #region Constructors

            static ReadOnlyPointList() {
                LicenseManager.Validate(typeof(ReadOnlyPointList));
            }

            internal ReadOnlyPointList(Point2DList source) : base(default(ConstructorTag)) {
                this._source = source;
            }

            #endregion
            #region Instance Properties

            /// <summary>
            /// Forwarding InnerArray lets AddRange and the copy constructor of another list read
            /// this view's items.
            /// </summary>
            protected override Point2D[] InnerArray { get { return _source.InnerArray; } }

            public override int Capacity {
                get { return _source.Capacity; }
                set { throw new NotSupportedException("This operation is not supported on readonly wrapped object"); }
            }

            public override int Count { get { return _source.Count; } }

            public override bool IsFixedSize { get { return true; } }

            public override bool IsReadOnly { get { return true; } }

            public override bool IsSynchronized { get { return _source.IsSynchronized; } }

            public override bool IsUnique { get { return _source.IsUnique; } }

            public override Point2D this[int index] {
                // Reads go to the source's indexer, so index checks and any locking come from the
                // source.
                get { return _source[index]; }
                set { throw new NotSupportedException("This operation is not supported on readonly wrapped object"); }
            }

            public override object SyncRoot { get { return _source.SyncRoot; } }

            #endregion
            #region Public Methods

            public override int Add(Point2D value) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void AddRange(Point2DList collection) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void AddRange(Point2D[] array) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override int BinarySearch(Point2D value) {
                return _source.BinarySearch(value);
            }

            public override void Clear() {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            /// <summary>
            /// The copy is a new read-only view over a clone of the source, so it no longer follows
            /// the original source.
            /// </summary>
            public override object Clone() {
                return new ReadOnlyPointList((Point2DList)_source.Clone());
            }

            public override void CopyTo(Point2D[] array) {
                _source.CopyTo(array);
            }

            public override void CopyTo(Point2D[] array, int arrayIndex) {
                _source.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// The enumerator comes from the source, so it tracks the source's version.
            /// </summary>
            public override IPoint2DEnumerator GetEnumerator() {
                return _source.GetEnumerator();
            }

            public override int IndexOf(Point2D value) {
                return _source.IndexOf(value);
            }

            public override void Insert(int index, Point2D value) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void Remove(Point2D value) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void RemoveAt(int index) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void RemoveRange(int index, int count) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void Reverse() {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void Reverse(int index, int count) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void Sort() {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void Sort(IComparer comparer) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override void Sort(int index, int count, IComparer comparer) {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            public override Point2D[] ToArray() { return _source.ToArray(); }

            public override void TrimToSize() {
                throw new NotSupportedException("This operation is not supported on readonly wrapped object");
            }

            #endregion
        }

        /// <summary>
        /// Serializes access by taking a lock on the wrapped list's SyncRoot around each forwarded
        /// member; wrappers nested on one list share that root.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class SynchronizedPointList : Point2DList {

            #region Instance Fields

            Point2DList _list;
            object _root;

            #endregion
            #region Constructors

            static SynchronizedPointList() {
                LicenseManager.Validate(typeof(SynchronizedPointList));
            }

            internal SynchronizedPointList(Point2DList list) : base(default(ConstructorTag)) {
                // The root is fixed at construction, so all synchronized wrappers over one list
                // lock the same object.
                _root = list.SyncRoot;
                this._list = list;
            }

            #endregion
            #region Instance Properties

            protected override Point2D[] InnerArray {
                get {
                    // The lock covers only fetching the buffer reference; a caller reading from it
                    // afterwards does so outside the lock.
                    lock (_root) {
                        return _list.InnerArray;
                    }
                }
            }

            public override int Capacity {
                get {
                    lock (_root) {
                        return _list.Capacity;
                    }
                }
                set {
                    lock (_root) {
                        _list.Capacity = value;
                    }
                }
            }

            public override int Count {
                get {
                    lock (_root) {
                        return _list.Count;
                    }
                }
            }

            /// <summary>
            /// These flag properties are forwarded without taking the lock.
            /// </summary>
            public override bool IsFixedSize { get { return _list.IsFixedSize; } }

            public override bool IsReadOnly { get { return _list.IsReadOnly; } }

            public override bool IsSynchronized { get { return true; } }

            public override bool IsUnique { get { return _list.IsUnique; } }

            public override Point2D this[int index] {
                get {
                    lock (_root) {
                        return _list[index];
                    }
                }
                set {
                    lock (_root) {
                        _list[index] = value;
                    }
                }
            }

            public override object SyncRoot { get { return _root; } }

            #endregion
            #region Public Methods

            public override int Add(Point2D value) {
                lock (_root) {
                    return _list.Add(value);
                }
            }

            public override void AddRange(Point2DList collection) {
                lock (_root) {
                    _list.AddRange(collection);
                }
            }

            public override void AddRange(Point2D[] array) {
                lock (_root) {
                    _list.AddRange(array);
                }
            }

            public override int BinarySearch(Point2D value) {
                lock (_root) {
                    return _list.BinarySearch(value);
                }
            }

            public override void Clear() {
                lock (_root) {
                    _list.Clear();
                }
            }

            public override object Clone() {
                lock (_root) {
                    // The clone gets its own wrapper whose root is the clone's SyncRoot, so it
                    // does not share the original lock.
                    return new SynchronizedPointList((Point2DList)_list.Clone());
                }
            }

            public override void CopyTo(Point2D[] array) {
                lock (_root) {
                    _list.CopyTo(array);
                }
            }

            public override void CopyTo(Point2D[] array, int arrayIndex) {
                lock (_root) {
                    _list.CopyTo(array, arrayIndex);
                }
            }

            public override IPoint2DEnumerator GetEnumerator() {
                // The lock is held only while the enumerator is created; MoveNext and Current then
                // run on the wrapped list without it.
                lock (_root) {
                    return _list.GetEnumerator();
                }
            }

            public override int IndexOf(Point2D value) {
                lock (_root) {
                    return _list.IndexOf(value);
                }
            }

            public override void Insert(int index, Point2D value) {
                lock (_root) {
                    _list.Insert(index, value);
                }
            }

            public override void Remove(Point2D value) {
                lock (_root) {
                    _list.Remove(value);
                }
            }

            public override void RemoveAt(int index) {
                lock (_root) {
                    _list.RemoveAt(index);
                }
            }

            public override void RemoveRange(int index, int count) {
                lock (_root) {
                    _list.RemoveRange(index, count);
                }
            }

            public override void Reverse() {
                lock (_root) {
                    _list.Reverse();
                }
            }

            public override void Reverse(int index, int count) {
                lock (_root) {
                    _list.Reverse(index, count);
                }
            }

            public override void Sort() {
                lock (_root) {
                    _list.Sort();
                }
            }

            public override void Sort(IComparer comparer) {
                lock (_root) {
                    _list.Sort(comparer);
                }
            }

            public override void Sort(int index, int count, IComparer comparer) {
                lock (_root) {
                    _list.Sort(index, count, comparer);
                }
            }

            public override Point2D[] ToArray() {
                lock (_root) {
                    return _list.ToArray();
                }
            }

            public override void TrimToSize() {
                lock (_root) {
                    _list.TrimToSize();
                }
            }

            #endregion
        }

        /// <summary>
        /// Keeps a list free of repeated points by checking each add, insert and replacement with
        /// IndexOf before forwarding; removals, sorts and reads pass straight through.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class UniquePointList : Point2DList {

            #region Instance Fields

            Point2DList _list;

            #endregion
            #region Constructors

            static UniquePointList() {
                LicenseManager.Validate(typeof(UniquePointList));
            }

            internal UniquePointList(Point2DList list) : base(default(ConstructorTag)) {
                this._list = list;
            }

            #endregion
            #region Instance Properties

            protected override Point2D[] InnerArray { get { return _list.InnerArray; } }

            public override int Capacity { get { return _list.Capacity; } set { _list.Capacity = value; } }

            public override int Count { get { return _list.Count; } }

            public override bool IsFixedSize { get { return _list.IsFixedSize; } }

            public override bool IsReadOnly { get { return _list.IsReadOnly; } }

            public override bool IsSynchronized { get { return _list.IsSynchronized; } }

            public override bool IsUnique { get { return true; } }

            public override Point2D this[int index] {
                get { return _list[index]; }
                // Writing a value back to the index it already occupies is allowed; a match at any
                // other index throws.
                set { CheckUniqueness(index, value); _list[index] = value; }
            }

            public override object SyncRoot { get { return _list.SyncRoot; } }

            #endregion
            #region Public Methods

            public override int Add(Point2D value) {
                // The check runs before the forward, so a duplicate leaves the list unchanged.
                CheckRange(value);
                return _list.Add(value);
            }

            public override void AddRange(Point2DList collection) {
                // Each incoming point is checked against the existing items before anything is
                // added, so a failure leaves the list unchanged. Unique refuses a collection that
                // repeats a point itself.
                Unique(collection);
                foreach (Point2D point in collection)
                    CheckRange(point);
                _list.AddRange(collection);
            }

            public override void AddRange(Point2D[] array) {
                // Same pre-check as the list overload: repeats within the array are refused, and
                // the existing items are checked.
                Unique(new Point2DList(array));
                foreach (Point2D point in array)
                    CheckRange(point);
                _list.AddRange(array);
            }

            public override int BinarySearch(Point2D value) {
                return _list.BinarySearch(value);
            }

            public override void Clear() {
                _list.Clear();
            }

            public override object Clone() {
                return new UniquePointList((Point2DList)_list.Clone());
            }

            public override void CopyTo(Point2D[] array) {
                _list.CopyTo(array);
            }

            public override void CopyTo(Point2D[] array, int arrayIndex) {
                _list.CopyTo(array, arrayIndex);
            }

            public override IPoint2DEnumerator GetEnumerator() {
                return _list.GetEnumerator();
            }

            public override int IndexOf(Point2D value) {
                return _list.IndexOf(value);
            }

            public override void Insert(int index, Point2D value) {
                // The value is checked against every existing item before the insert, whatever the
                // index.
                CheckRange(value);
                _list.Insert(index, value);
            }

            public override void Remove(Point2D value) {
                // Removals cannot create duplicates, so they are forwarded without checks, as are
                // the sorts and reverses below.
                _list.Remove(value);
            }

            public override void RemoveAt(int index) {
                _list.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count) {
                _list.RemoveRange(index, count);
            }

            public override void Reverse() {
                _list.Reverse();
            }

            public override void Reverse(int index, int count) {
                _list.Reverse(index, count);
            }

            public override void Sort() {
                _list.Sort();
            }

            public override void Sort(IComparer comparer) {
                _list.Sort(comparer);
            }

            public override void Sort(int index, int count, IComparer comparer) {
                _list.Sort(index, count, comparer);
            }

            public override Point2D[] ToArray() {
                return _list.ToArray();
            }

            public override void TrimToSize() {
                _list.TrimToSize();
            }

            #endregion
            #region Internal Methods

            /// <summary>
            /// Uses the default equality of IndexOf, not the tolerance of ContainsValue, so points
            /// that differ slightly are both accepted.
            /// </summary>
            private void CheckRange(Point2D value) {
                if (IndexOf(value) >= 0)
                    throw new NotSupportedException("List already contains an item with same value");
            }

            /// <summary>
            /// Ignores a match at the index being written, so a value can be stored again at its
            /// own position.
            /// </summary>
            private void CheckUniqueness(int index, Point2D value) {
                int currIndex = IndexOf(value);
                if (currIndex >= 0 && currIndex != index)
                    throw new NotSupportedException("List already contains an item with same value");
            }

            #endregion
        }

        #endregion
    }
    #endregion
}
