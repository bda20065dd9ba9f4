/*
 * Keeps an ordered, growable list of PolygonRat items in an array whose first size slots hold the
 * items, and offers list operations that shift, copy, sort and search that prefix. Each change
 * bumps a version counter; the nested enumerator records it when created and throws once it no
 * longer matches, so a change made mid-pass is caught on the next step. Three nested views wrap an
 * existing list through a constructor that allocates no storage and forward their members to it:
 * one refuses every change, one holds a lock on the wrapped list's SyncRoot around each call, and
 * one refuses an item already present. The static ReadOnly, Synchronized and Unique methods build
 * these views, and because a view keeps only a reference, later changes to the wrapped list show
 * through it. Each of these types validates a license in its static constructor before first use.
 */
namespace norvoTia.sdGeometry
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Threading;
    using norvoTia.PolygonRatCollections;
    using norvoTia.PolygonRatLists;

    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public partial class PolygonsRat : IPolygonRatList, IPolygonRatCollection, IList, ICollection, IEnumerable, ICloneable
    {
        /// <summary>
        /// Backing storage. Only slots 0 to size-1 hold items; slots past size are spare capacity
        /// and are nulled on removal, so removed items are not kept reachable from here.
        /// </summary>
        private PolygonRat[] data;
        /// <summary>
        /// Number of items in use; kept between 0 and data.Length, and every index check compares
        /// against this rather than against the array length.
        /// </summary>
        private int size;
        /// <summary>
        /// Bumped by each change to the list so live enumerators can detect it. It is not
        /// serialized, so a deserialized list starts again from zero.
        /// </summary>
        [NonSerialized]
        private int version;

        /// <summary>
        /// Empty enum used only as a distinct parameter type, so the views can reach a base
        /// constructor that allocates no array.
        /// </summary>
        private enum ConstructorMarker { }

        /// <summary>
        /// Leaves data null and size zero. Only the nested views call this; they override the
        /// members that touch storage and read from the wrapped list instead.
        /// </summary>
        private PolygonsRat(PolygonsRat.ConstructorMarker tag)
        {
        }

        public PolygonsRat()
        {
            // Starts with 16 slots, so the first 16 Adds never reallocate.
            this.data = new PolygonRat[0x10];
        }

        public PolygonsRat(int capacity)
        {
            // Zero is allowed and gives an empty array; the first Add then grows it to 16 slots
            // through EnsureCapacity.
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity", capacity, "Positive number required.");
            }
            this.data = new PolygonRat[capacity];
        }

        public PolygonsRat(PolygonsRat collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Sized to exactly the source count, so the AddRange that follows copies without any
            // growth step.
            this.data = new PolygonRat[collection.Count];
            this.AddRange(collection);
        }

        public PolygonsRat(PolygonRat[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // Same sizing as the list constructor: capacity equals the array length, and the items
            // are copied, so later changes to the array do not reach this list.
            this.data = new PolygonRat[array.Length];
            this.AddRange(array);
        }

        static PolygonsRat()
        {
            // Runs once, before the type is first used; if validation fails, LicenseManager
            // throws, the type initializer fails and the type can no longer be used in this
            // application domain.
            LicenseManager.Validate(typeof(PolygonsRat));
        }

        /// <summary>
        /// Exposes the raw array so AddRange can copy from another list in one Array.Copy. The
        /// views override this to return the wrapped list's array, so passing a view to AddRange
        /// copies the wrapped items.
        /// </summary>
        protected virtual PolygonRat[] InnerArray
        {
            get
            {
                return this.data;
            }
        }

        /// <summary>
        /// Reading gives the array length, which is never less than Count. Setting reallocates the
        /// array.
        /// </summary>
        public virtual int Capacity
        {
            get
            {
                return this.data.Length;
            }
            set
            {
                // Setting the current length is a no-op and keeps the same array.
                if (value != this.data.Length)
                {
                    // Shrinking below the item count would drop items, so it is refused; setting
                    // exactly Count is allowed and trims spare room.
                    if (value < this.size)
                    {
                        throw new ArgumentOutOfRangeException("Capacity", value, "Capacity must be greater than or equal to Count.");
                    }
                    // A request for zero capacity (reached by TrimToSize on an empty list) does
                    // not give an empty array but a fresh 16-slot one.
                    if (value == 0)
                    {
                        this.data = new PolygonRat[0x10];
                    }
                    else
                    {
                        // Copies only the first size slots; the rest of the new array stays null.
                        // Example: 5 items in a 16-slot array set to capacity 8 gives an 8-slot
                        // array with items in slots 0 to 4.
                        PolygonRat[] destinationArray = new PolygonRat[value];
                        Array.Copy(this.data, destinationArray, this.size);
                        this.data = destinationArray;
                    }
                }
            }
        }

        public virtual int Count
        {
            get
            {
                return this.size;
            }
        }

        public virtual bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The plain list allows duplicates; only the view built by Unique reports true.
        /// </summary>
        public virtual bool IsUnique
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Both accessors check the index against Count, not Capacity, so spare slots past the last
        /// item can't be read or written.
        /// </summary>
        public virtual PolygonRat this[int index]
        {
            get
            {
                this.ThrowIfOutOfRange(index);
                return this.data[index];
            }
            set
            {
                this.ThrowIfOutOfRange(index);
                // The version is bumped on every assignment, even when the same item is stored
                // again, so any running enumeration then fails.
                this.version++;
                this.data[index] = value;
            }
        }

        /// <summary>
        /// Non-generic indexer for IList callers. The cast in the setter throws
        /// InvalidCastException for an object of another type, while null passes through and is
        /// stored.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (PolygonRat) value;
            }
        }

        /// <summary>
        /// The list itself is the lock object; the Synchronized view captures this value and locks
        /// on it.
        /// </summary>
        public virtual object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Appends at the end and returns the index the item was stored at.
        /// </summary>
        public virtual int Add(PolygonRat value)
        {
            // Growth happens only when every slot is used, and then at least doubles the array.
            if (this.size == this.data.Length)
            {
                this.EnsureCapacity(this.size + 1);
            }
            this.version++;
            this.data[this.size] = value;
            // Post-increment returns the old size, which is the slot just filled. Example: with 3
            // items, the value goes into slot 3, 3 is returned and size becomes 4.
            return this.size++;
        }

        int IList.Add(object value)
        {
            return this.Add((PolygonRat) value);
        }

        /// <summary>
        /// Appends every item of another list, in order, with one array copy.
        /// </summary>
        public virtual void AddRange(PolygonsRat collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Adding an empty list changes nothing and does not bump the version, so enumerations
            // in progress stay valid.
            if (collection.Count != 0)
            {
                // Grows once for the whole batch rather than item by item.
                if ((this.size + collection.Count) > this.data.Length)
                {
                    this.EnsureCapacity(this.size + collection.Count);
                }
                this.version++;
                // Reads the source through InnerArray and Count, so for a view the items come from
                // the list it wraps.
                Array.Copy(collection.InnerArray, 0, this.data, this.size, collection.Count);
                this.size += collection.Count;
            }
        }

        /// <summary>
        /// Appends the items of an array in order; the array itself is not kept.
        /// </summary>
        public virtual void AddRange(PolygonRat[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Length != 0)
            {
                if ((this.size + array.Length) > this.data.Length)
                {
                    this.EnsureCapacity(this.size + array.Length);
                }
                this.version++;
                Array.Copy(array, 0, this.data, this.size, array.Length);
                this.size += array.Length;
            }
        }

        /// <summary>
        /// Searches only the first size slots with the default comparer. The list must already be
        /// sorted by that same ordering; a missing item yields a negative number, the bitwise
        /// complement of where it would be inserted.
        /// </summary>
        public virtual int BinarySearch(PolygonRat value)
        {
            return Array.BinarySearch<PolygonRat>(this.data, 0, this.size, value);
        }

        /// <summary>
        /// Array.Clear nulls the used slots so the removed items are no longer held; capacity is
        /// kept. An already empty list is left alone and its version is not bumped.
        /// </summary>
        public virtual void Clear()
        {
            if (this.size != 0)
            {
                this.version++;
                Array.Clear(this.data, 0, this.size);
                this.size = 0;
            }
        }

        /// <summary>
        /// Shallow copy: the new list holds the same item references. Its capacity equals the
        /// current Count rather than this list's capacity, and it takes over the version number.
        /// </summary>
        public virtual object Clone()
        {
            PolygonsRat rat = new PolygonsRat(this.size);
            Array.Copy(this.data, 0, rat.data, 0, this.size);
            rat.size = this.size;
            rat.version = this.version;
            return rat;
        }

        /// <summary>
        /// Not virtual, but it goes through the virtual IndexOf, so on a view it answers from the
        /// wrapped list.
        /// </summary>
        public bool Contains(PolygonRat value)
        {
            return (this.IndexOf(value) >= 0);
        }

        bool IList.Contains(object value)
        {
            return this.Contains((PolygonRat) value);
        }

        /// <summary>
        /// Copies the items to the start of the array, which must have room for Count items.
        /// </summary>
        public virtual void CopyTo(PolygonRat[] array)
        {
            this.ThrowIfArrayInvalid(array, 0);
            Array.Copy(this.data, array, this.size);
        }

        /// <summary>
        /// Copies all items starting at arrayIndex; the checks run before anything is written, so a
        /// refused copy leaves the array untouched.
        /// </summary>
        public virtual void CopyTo(PolygonRat[] array, int arrayIndex)
        {
            this.ThrowIfArrayInvalid(array, arrayIndex);
            Array.Copy(this.data, 0, array, arrayIndex, this.size);
        }

        /// <summary>
        /// The array is checked as a plain Array first, then cast; an array of another element type
        /// passes the checks and then fails the cast with InvalidCastException.
        /// </summary>
        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            this.ThrowIfArrayInvalid(array, arrayIndex);
            this.CopyTo((PolygonRat[]) array, arrayIndex);
        }

        /// <summary>
        /// Each call returns a new enumerator that records the version at this moment.
        /// </summary>
        public virtual IPolygonRatEnumerator GetEnumerator()
        {
            return new PolygonEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator) this.GetEnumerator();
        }

        /// <summary>
        /// Linear search over the used slots with the default equality for PolygonRat; returns the
        /// first matching index or -1.
        /// </summary>
        public virtual int IndexOf(PolygonRat value)
        {
            return Array.IndexOf<PolygonRat>(this.data, value, 0, this.size);
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((PolygonRat) value);
        }

        /// <summary>
        /// Index may equal Count, which appends at the end; anything beyond Count is refused.
        /// </summary>
        public virtual void Insert(int index, PolygonRat value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect positive number.");
            }
            if (index > this.size)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect not more than List size.");
            }
            if (this.size == this.data.Length)
            {
                this.EnsureCapacity(this.size + 1);
            }
            this.version++;
            // Shifts the tail one slot right to open a gap. Example: 4 items, insert at 1 moves
            // slots 1 to 3 into 2 to 4, then slot 1 takes the new item. Appending skips the shift.
            if (index < this.size)
            {
                Array.Copy(this.data, index, this.data, index + 1, this.size - index);
            }
            this.data[index] = value;
            this.size++;
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (PolygonRat) value);
        }

        /// <summary>
        /// Returns a view, not a copy: reads pass through to the given list and changes to it
        /// remain visible, while every change through the view throws NotSupportedException.
        /// </summary>
        public static PolygonsRat ReadOnly(PolygonsRat collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            return new ReadOnlyPolygonView(collection);
        }

        /// <summary>
        /// Removes only the first matching item; if none matches, nothing changes and the version
        /// is not bumped.
        /// </summary>
        public virtual void Remove(PolygonRat value)
        {
            int index = this.IndexOf(value);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

        void IList.Remove(object value)
        {
            this.Remove((PolygonRat) value);
        }

        /// <summary>
        /// Removes one item and closes the gap by shifting the tail left.
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            this.ThrowIfOutOfRange(index);
            this.version++;
            // Size is decremented before the comparison, so it now holds the index of the old last
            // slot. Example: 5 items, remove index 2: size becomes 4, slots 3 and 4 move into 2
            // and 3, then slot 4 is nulled. Removing index 4 skips the shift and only nulls slot
            // 4.
            if (index < (--this.size))
            {
                Array.Copy(this.data, index + 1, this.data, index, this.size - index);
            }
            this.data[this.size] = null;
        }

        /// <summary>
        /// Removes count items starting at index. A count of zero only runs the checks.
        /// </summary>
        public virtual void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect positive number.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Expect positive number.");
            }
            if ((index + count) > this.size)
            {
                throw new ArgumentException("Expect index plus count not more than List size.");
            }
            if (count != 0)
            {
                this.version++;
                // Example: 10 items, index 2, count 3: size becomes 7, the 5 items from slot 5
                // move down to slot 2, and slots 7 to 9 are cleared so the removed references are
                // dropped.
                this.size -= count;
                if (index < this.size)
                {
                    Array.Copy(this.data, index + count, this.data, index, this.size - index);
                }
                Array.Clear(this.data, this.size, count);
            }
        }

        /// <summary>
        /// A list of 0 or 1 items is left unchanged, without a version bump.
        /// </summary>
        public virtual void Reverse()
        {
            if (this.size > 1)
            {
                this.version++;
                Array.Reverse(this.data, 0, this.size);
            }
        }

        /// <summary>
        /// Reverses only the range from index for count items; the checks are the same as for
        /// RemoveRange.
        /// </summary>
        public virtual void Reverse(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect positive number.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Expect positive number.");
            }
            if ((index + count) > this.size)
            {
                throw new ArgumentException("Expect index plus count not more than List size.");
            }
            // A range of 0 or 1 items reverses to itself, so nothing is done and the version stays
            // the same.
            if ((count > 1) && (this.size > 1))
            {
                this.version++;
                Array.Reverse(this.data, index, count);
            }
        }

        /// <summary>
        /// Uses the default comparer, so PolygonRat must be comparable; otherwise Array.Sort throws
        /// InvalidOperationException. The sort is not stable, so equal items may change order.
        /// </summary>
        public virtual void Sort()
        {
            if (this.size > 1)
            {
                this.version++;
                Array.Sort<PolygonRat>(this.data, 0, this.size);
            }
        }

        /// <summary>
        /// A null comparer makes Array.Sort fall back to the default comparer.
        /// </summary>
        public virtual void Sort(IComparer comparer)
        {
            if (this.size > 1)
            {
                this.version++;
                Array.Sort(this.data, 0, this.size, comparer);
            }
        }

        /// <summary>
        /// Sorts only the range from index for count items; items outside it stay where they are.
        /// </summary>
        public virtual void Sort(int index, int count, IComparer comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect positive number.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", count, "Expect positive number.");
            }
            if ((index + count) > this.size)
            {
                throw new ArgumentException("Expect index plus count not more than List size.");
            }
            if ((count > 1) && (this.size > 1))
            {
                this.version++;
                Array.Sort(this.data, index, count, comparer);
            }
        }

        /// <summary>
        /// Returns a view that takes a lock on the given list's SyncRoot around each call it
        /// forwards; the list itself stays usable without the lock.
        /// </summary>
        public static PolygonsRat Synchronized(PolygonsRat collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            return new SynchronizedPolygonView(collection);
        }

        /// <summary>
        /// Returns a new array sized exactly to Count, holding the same item references.
        /// </summary>
        public virtual PolygonRat[] ToArray()
        {
            PolygonRat[] destinationArray = new PolygonRat[this.size];
            Array.Copy(this.data, destinationArray, this.size);
            return destinationArray;
        }

        /// <summary>
        /// Sets capacity to Count; on an empty list the Capacity setter gives a 16-slot array
        /// rather than an empty one.
        /// </summary>
        public virtual void TrimToSize()
        {
            this.Capacity = this.size;
        }

        /// <summary>
        /// Checks the given list for repeats first and only then wraps it, so an existing duplicate
        /// is refused here rather than later.
        /// </summary>
        public static PolygonsRat Unique(PolygonsRat collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Walks from the end down to index 1; an item whose first match lies earlier is a
            // repeat. Example: items A, B, A: at i = 2 IndexOf(A) is 0, which is less than 2, so
            // it throws. Index 0 has nothing before it, so it is not checked.
            for (int i = collection.Count - 1; i > 0; i--)
            {
                if (collection.IndexOf(collection[i]) < i)
                {
                    throw new ArgumentException("Expect unique values.", "collection");
                }
            }
            return new UniquePolygonView(collection);
        }

        /// <summary>
        /// Used by the enumerator's Current: fails before the first MoveNext (index -1) and once
        /// MoveNext has run past the last item.
        /// </summary>
        private void ThrowIfNotPositioned(int index)
        {
            if ((index < 0) || (index >= this.size))
            {
                throw new InvalidOperationException(Resources.StringTable.GetString2(1162));
            }
        }

        /// <summary>
        /// Used by the enumerator: throws when the list's version differs from the one recorded
        /// when the enumerator was made.
        /// </summary>
        private void ClearVersion(int expected)
        {
            if (expected != this.version)
            {
                throw new InvalidOperationException("Collection was modified.");
            }
        }

        /// <summary>
        /// Grows to double the current length, or to 16 when the array is empty, and to the
        /// requested size if that is larger still.
        /// </summary>
        private void EnsureCapacity(int capacity)
        {
            int length = (this.data.Length == 0) ? 0x10 : (this.data.Length * 2);
            // Doubling may not be enough for a large batch. Example: 10 items in 16 slots plus
            // AddRange of 40: doubling gives 32, below the 50 needed, so 50 is used.
            if (length < capacity)
            {
                length = capacity;
            }
            this.Capacity = length;
        }

        /// <summary>
        /// Shared checks for the CopyTo overloads, run before any copy so a refused call writes
        /// nothing.
        /// </summary>
        private void ThrowIfArrayInvalid(Array array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // Multi-dimensional arrays are refused because the copy works on a single index range.
            if (array.Rank > 1)
            {
                throw new ArgumentException("Expect array rank 1.", "array");
            }
            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "Expect positive number.");
            }
            // arrayIndex may equal the array length, so an empty list copies into an empty
            // array; a list with items is then refused by the room check below.
            if (arrayIndex > array.Length)
            {
                throw new ArgumentException("Expect arrayIndex not greater than array length.", "arrayIndex");
            }
            // The space left after arrayIndex must hold every item. Example: array length 10,
            // arrayIndex 7, 4 items: only 3 slots remain, so it throws.
            if (this.size > (array.Length - arrayIndex))
            {
                throw new ArgumentException("Expect array space from arrayIndex not less than List Count.", "array");
            }
        }

        /// <summary>
        /// Bounds check for the indexer and RemoveAt; valid indexes run from 0 to Count-1, so on an
        /// empty list every index fails.
        /// </summary>
        private void ThrowIfOutOfRange(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect positive number.");
            }
            if (index >= this.size)
            {
                throw new ArgumentOutOfRangeException("index", index, "Expect less than List size.");
            }
        }

        /// <summary>
        /// Walks a list by index and fails on the next step once the list has changed since the
        /// enumerator was created.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class PolygonEnumerator : IPolygonRatEnumerator, IEnumerator
        {
            /// <summary>
            /// The list being walked; its version field is read on each step.
            /// </summary>
            private readonly PolygonsRat list;
            /// <summary>
            /// Version of the list at creation; compared on every MoveNext, Reset and Current.
            /// </summary>
            private readonly int version;
            /// <summary>
            /// Current position; -1 means before the first item.
            /// </summary>
            private int index;

            internal PolygonEnumerator(PolygonsRat list)
            {
                this.list = list;
                this.version = list.version;
                this.index = -1;
            }

            static PolygonEnumerator()
            {
                LicenseManager.Validate(typeof(PolygonsRat.PolygonEnumerator));
            }

            /// <summary>
            /// Checks the position first, then the version, and reads through the list's indexer,
            /// which checks the index again.
            /// </summary>
            public PolygonRat Current
            {
                get
                {
                    this.list.ThrowIfNotPositioned(this.index);
                    this.list.ClearVersion(this.version);
                    return this.list[this.index];
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            /// <summary>
            /// Checks the version before advancing. The index keeps growing past the end, so after
            /// it returns false Current throws.
            /// </summary>
            public bool MoveNext()
            {
                this.list.ClearVersion(this.version);
                return (++this.index < this.list.Count);
            }

            /// <summary>
            /// Returns to before the first item, but only while the list is unchanged; a modified
            /// list makes Reset throw as well, and a new enumerator is then needed.
            /// </summary>
            public void Reset()
            {
                this.list.ClearVersion(this.version);
                this.index = -1;
            }
        }

        /// <summary>
        /// Read-only wrapper: read members forward to the wrapped list and every change throws
        /// NotSupportedException.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class ReadOnlyPolygonView : PolygonsRat
        {
            /// <summary>
            /// The wrapped list; the view holds no items of its own.
            /// </summary>
            private PolygonsRat collection;

            internal ReadOnlyPolygonView(PolygonsRat collection) : base(default(PolygonsRat.ConstructorMarker))
            {
                this.collection = collection;
            }

            static ReadOnlyPolygonView()
            {
                LicenseManager.Validate(typeof(PolygonsRat.ReadOnlyPolygonView));
            }

            /// <summary>
            /// Gives out the wrapped list's array so that another list's AddRange can copy from
            /// this view.
            /// </summary>
            protected override PolygonRat[] InnerArray
            {
                get
                {
                    return this.collection.InnerArray;
                }
            }

            public override int Capacity
            {
                get
                {
                    return this.collection.Capacity;
                }
                set
                {
                    throw new NotSupportedException("Read-only.");
                }
            }

            public override int Count
            {
                get
                {
                    return this.collection.Count;
                }
            }

            /// <summary>
            /// Always fixed size and read-only, whatever the wrapped list reports.
            /// </summary>
            public override bool IsFixedSize
            {
                get
                {
                    return true;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return this.collection.IsSynchronized;
                }
            }

            public override bool IsUnique
            {
                get
                {
                    return this.collection.IsUnique;
                }
            }

            /// <summary>
            /// The getter forwards to the wrapped list, which applies its own bounds check.
            /// </summary>
            public override PolygonRat this[int index]
            {
                get
                {
                    return this.collection[index];
                }
                set
                {
                    throw new NotSupportedException("Read-only.");
                }
            }

            public override object SyncRoot
            {
                get
                {
                    return this.collection.SyncRoot;
                }
            }

            public override int Add(PolygonRat value)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void AddRange(PolygonsRat collection)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void AddRange(PolygonRat[] array)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override int BinarySearch(PolygonRat value)
            {
                return this.collection.BinarySearch(value);
            }

            public override void Clear()
            {
                throw new NotSupportedException("Read-only.");
            }

            /// <summary>
            /// Clones the wrapped list and wraps the clone, so the copy is read-only as well and
            /// detached from the original list.
            /// </summary>
            public override object Clone()
            {
                return new PolygonsRat.ReadOnlyPolygonView((PolygonsRat) this.collection.Clone());
            }

            public override void CopyTo(PolygonRat[] array)
            {
                this.collection.CopyTo(array);
            }

            public override void CopyTo(PolygonRat[] array, int arrayIndex)
            {
                this.collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// The enumerator belongs to the wrapped list, so a change made to that list through
            /// any other reference still stops the iteration.
            /// </summary>
            public override IPolygonRatEnumerator GetEnumerator()
            {
                return this.collection.GetEnumerator();
            }

            public override int IndexOf(PolygonRat value)
            {
                return this.collection.IndexOf(value);
            }

            public override void Insert(int index, PolygonRat value)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void Remove(PolygonRat value)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void RemoveAt(int index)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void Reverse()
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void Reverse(int index, int count)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void Sort()
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void Sort(IComparer comparer)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                throw new NotSupportedException("Read-only.");
            }

            public override PolygonRat[] ToArray()
            {
                return this.collection.ToArray();
            }

            public override void TrimToSize()
            {
                throw new NotSupportedException("Read-only.");
            }
        }

        /// <summary>
        /// Wrapper that takes a lock on the wrapped list's SyncRoot for the duration of each
        /// forwarded call.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class SynchronizedPolygonView : PolygonsRat
        {
            private PolygonsRat collection;
            /// <summary>
            /// Lock object taken from the wrapped list at construction. For a plain list this is
            /// the list itself, so code that locks that list directly is serialized with this view.
            /// </summary>
            private object root;

            internal SynchronizedPolygonView(PolygonsRat collection) : base(default(PolygonsRat.ConstructorMarker))
            {
                this.root = collection.SyncRoot;
                this.collection = collection;
            }

            static SynchronizedPolygonView()
            {
                LicenseManager.Validate(typeof(PolygonsRat.SynchronizedPolygonView));
            }

            /// <summary>
            /// The array reference is read under the lock, but anything done with it after the lock
            /// is released is not covered.
            /// </summary>
            protected override PolygonRat[] InnerArray
            {
                get
                {
                    // Monitor.Enter sets lockTaken only once the lock is held, so the finally
                    // block calls Exit only for a lock actually taken; the same pattern is
                    // repeated in every member below.
                    bool lockTaken = false;
                    PolygonRat[] innerArray;
                    try
                    {
                        Monitor.Enter(this.root, ref lockTaken);
                        innerArray = this.collection.InnerArray;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.root);
                        }
                    }
                    return innerArray;
                }
            }

            public override int Capacity
            {
                get
                {
                    bool lockTaken = false;
                    int capacity;
                    try
                    {
                        Monitor.Enter(this.root, ref lockTaken);
                        capacity = this.collection.Capacity;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.root);
                        }
                    }
                    return capacity;
                }
                set
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.root, ref lockTaken);
                        this.collection.Capacity = value;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.root);
                        }
                    }
                }
            }

            public override int Count
            {
                get
                {
                    bool lockTaken = false;
                    int count;
                    try
                    {
                        Monitor.Enter(this.root, ref lockTaken);
                        count = this.collection.Count;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.root);
                        }
                    }
                    return count;
                }
            }

            /// <summary>
            /// Forwarded without the lock; these flags come from the wrapped list.
            /// </summary>
            public override bool IsFixedSize
            {
                get
                {
                    return this.collection.IsFixedSize;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return this.collection.IsReadOnly;
                }
            }

            /// <summary>
            /// Always reports true, whatever the wrapped list reports.
            /// </summary>
            public override bool IsSynchronized
            {
                get
                {
                    return true;
                }
            }

            public override bool IsUnique
            {
                get
                {
                    return this.collection.IsUnique;
                }
            }

            public override PolygonRat this[int index]
            {
                get
                {
                    bool lockTaken = false;
                    PolygonRat rat;
                    try
                    {
                        Monitor.Enter(this.root, ref lockTaken);
                        rat = this.collection[index];
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.root);
                        }
                    }
                    return rat;
                }
                set
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.root, ref lockTaken);
                        this.collection[index] = value;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.root);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the captured lock object, so callers can lock it to group several calls,
            /// such as a whole enumeration.
            /// </summary>
            public override object SyncRoot
            {
                get
                {
                    return this.root;
                }
            }

            public override int Add(PolygonRat value)
            {
                bool lockTaken = false;
                int index;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    index = this.collection.Add(value);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
                return index;
            }

            public override void AddRange(PolygonsRat collection)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.AddRange(collection);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void AddRange(PolygonRat[] array)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.AddRange(array);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override int BinarySearch(PolygonRat value)
            {
                bool lockTaken = false;
                int index;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    index = this.collection.BinarySearch(value);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
                return index;
            }

            public override void Clear()
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Clear();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            /// <summary>
            /// The copy wraps a clone of the list, so it locks on the clone's SyncRoot rather than
            /// on this view's lock object.
            /// </summary>
            public override object Clone()
            {
                object clone;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    clone = new PolygonsRat.SynchronizedPolygonView((PolygonsRat) this.collection.Clone());
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
                return clone;
            }

            public override void CopyTo(PolygonRat[] array)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.CopyTo(array);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void CopyTo(PolygonRat[] array, int arrayIndex)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.CopyTo(array, arrayIndex);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            /// <summary>
            /// Only creating the enumerator is locked; the iteration that follows runs without it,
            /// so a caller that needs a stable pass must lock SyncRoot around the loop. A change
            /// made meanwhile still makes the enumerator throw through its version check.
            /// </summary>
            public override IPolygonRatEnumerator GetEnumerator()
            {
                bool lockTaken = false;
                IPolygonRatEnumerator enumerator;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    enumerator = this.collection.GetEnumerator();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
                return enumerator;
            }

            public override int IndexOf(PolygonRat value)
            {
                bool lockTaken = false;
                int index;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    index = this.collection.IndexOf(value);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
                return index;
            }

            public override void Insert(int index, PolygonRat value)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Insert(index, value);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void Remove(PolygonRat value)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Remove(value);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void RemoveAt(int index)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.RemoveAt(index);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void RemoveRange(int index, int count)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.RemoveRange(index, count);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void Reverse()
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Reverse();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void Reverse(int index, int count)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Reverse(index, count);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void Sort()
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Sort();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void Sort(IComparer comparer)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Sort(comparer);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.Sort(index, count, comparer);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }

            public override PolygonRat[] ToArray()
            {
                bool lockTaken = false;
                PolygonRat[] rats;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    rats = this.collection.ToArray();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
                return rats;
            }

            public override void TrimToSize()
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.root, ref lockTaken);
                    this.collection.TrimToSize();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.root);
                    }
                }
            }
        }

        /// <summary>
        /// Wrapper that refuses to add or store an item already present; members that only remove
        /// or reorder items forward without checks, since they can't create a repeat.
        /// </summary>
        [Serializable]
        [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class UniquePolygonView : PolygonsRat
        {
            /// <summary>
            /// The wrapped list. Changes made to it directly are not checked by this view.
            /// </summary>
            private PolygonsRat collection;

            internal UniquePolygonView(PolygonsRat collection) : base(default(PolygonsRat.ConstructorMarker))
            {
                this.collection = collection;
            }

            static UniquePolygonView()
            {
                LicenseManager.Validate(typeof(PolygonsRat.UniquePolygonView));
            }

            protected override PolygonRat[] InnerArray
            {
                get
                {
                    return this.collection.InnerArray;
                }
            }

            public override int Capacity
            {
                get
                {
                    return this.collection.Capacity;
                }
                // Unlike the read-only view, capacity changes pass through to the wrapped list.
                set
                {
                    this.collection.Capacity = value;
                }
            }

            public override int Count
            {
                get
                {
                    return this.collection.Count;
                }
            }

            public override bool IsFixedSize
            {
                get
                {
                    return this.collection.IsFixedSize;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return this.collection.IsReadOnly;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return this.collection.IsSynchronized;
                }
            }

            /// <summary>
            /// Always reports true, whatever the wrapped list reports.
            /// </summary>
            public override bool IsUnique
            {
                get
                {
                    return true;
                }
            }

            public override PolygonRat this[int index]
            {
                get
                {
                    return this.collection[index];
                }
                // Allows storing an item at the index where it already sits but refuses it
                // anywhere else.
                set
                {
                    this.ThrowIfContains(index, value);
                    this.collection[index] = value;
                }
            }

            public override object SyncRoot
            {
                get
                {
                    return this.collection.SyncRoot;
                }
            }

            /// <summary>
            /// The check happens before the add, so a refused item leaves the list unchanged.
            /// </summary>
            public override int Add(PolygonRat value)
            {
                this.ThrowIfContains(value);
                return this.collection.Add(value);
            }

            public override void AddRange(PolygonsRat collection)
            {
                // Every item is checked against the current contents before anything is added, so
                // a rejected batch leaves the list unchanged. Unique refuses a batch that repeats
                // an item itself.
                Unique(collection);
                foreach (PolygonRat rat in collection)
                {
                    this.ThrowIfContains(rat);
                }
                this.collection.AddRange(collection);
            }

            /// <summary>
            /// The array is copied into a temporary list so Unique can check it for internal
            /// repeats; a null array fails there with ArgumentNullException. Each item is then
            /// checked against the current contents before anything is added.
            /// </summary>
            public override void AddRange(PolygonRat[] array)
            {
                Unique(new PolygonsRat(array));
                foreach (PolygonRat rat in array)
                {
                    this.ThrowIfContains(rat);
                }
                this.collection.AddRange(array);
            }

            public override int BinarySearch(PolygonRat value)
            {
                return this.collection.BinarySearch(value);
            }

            /// <summary>
            /// Clear, Remove, RemoveAt, RemoveRange, Reverse and Sort forward without checks, since
            /// none of them can introduce a repeat.
            /// </summary>
            public override void Clear()
            {
                this.collection.Clear();
            }

            /// <summary>
            /// Clones the wrapped list and wraps the clone, so the copy keeps refusing repeats.
            /// </summary>
            public override object Clone()
            {
                return new PolygonsRat.UniquePolygonView((PolygonsRat) this.collection.Clone());
            }

            public override void CopyTo(PolygonRat[] array)
            {
                this.collection.CopyTo(array);
            }

            public override void CopyTo(PolygonRat[] array, int arrayIndex)
            {
                this.collection.CopyTo(array, arrayIndex);
            }

            public override IPolygonRatEnumerator GetEnumerator()
            {
                return this.collection.GetEnumerator();
            }

            public override int IndexOf(PolygonRat value)
            {
                return this.collection.IndexOf(value);
            }

            /// <summary>
            /// Checked before inserting, so a refused insert leaves the list unchanged; the wrapped
            /// list then checks the index.
            /// </summary>
            public override void Insert(int index, PolygonRat value)
            {
                this.ThrowIfContains(value);
                this.collection.Insert(index, value);
            }

            public override void Remove(PolygonRat value)
            {
                this.collection.Remove(value);
            }

            public override void RemoveAt(int index)
            {
                this.collection.RemoveAt(index);
            }

            public override void RemoveRange(int index, int count)
            {
                this.collection.RemoveRange(index, count);
            }

            public override void Reverse()
            {
                this.collection.Reverse();
            }

            public override void Reverse(int index, int count)
            {
                this.collection.Reverse(index, count);
            }

            public override void Sort()
            {
                this.collection.Sort();
            }

            public override void Sort(IComparer comparer)
            {
                this.collection.Sort(comparer);
            }

            public override void Sort(int index, int count, IComparer comparer)
            {
                this.collection.Sort(index, count, comparer);
            }

            public override PolygonRat[] ToArray()
            {
                return this.collection.ToArray();
            }

            public override void TrimToSize()
            {
                this.collection.TrimToSize();
            }

            /// <summary>
            /// Uses the same equality as IndexOf, so two distinct objects that compare equal count
            /// as a repeat.
            /// </summary>
            private void ThrowIfContains(PolygonRat value)
            {
                if (this.IndexOf(value) >= 0)
                {
                    throw new NotSupportedException("Expect unique values.");
                }
            }

            /// <summary>
            /// A match at the target index itself is allowed. Example: items A, B: storing A at
            /// index 0 passes because IndexOf(A) is 0, while storing B at index 0 throws because
            /// IndexOf(B) is 1.
            /// </summary>
            private void ThrowIfContains(int index, PolygonRat value)
            {
                int existing = this.IndexOf(value);
                if ((existing >= 0) && (existing != index))
                {
                    throw new NotSupportedException("Expect unique values.");
                }
            }
        }
    }
}
