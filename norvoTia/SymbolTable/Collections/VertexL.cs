/*
 * A growable list of MeshIndex.sdVertex items kept in an array that doubles when full, with three
 * wrapper views built by the static ReadOnly, Synchronized and Unique methods. Elements sit in
 * items[0..size-1]. Calls that change the contents bump a version counter, and
 * VertexListEnumerator compares that counter to the value it recorded so it can refuse to continue
 * after a change. The wrappers are subclasses made through the allocation-free tag constructor.
 * They keep no elements of their own and forward to the list they wrap: the read-only view throws
 * on writes, the synchronized view takes a monitor on a shared root around each call, and the
 * unique view checks for duplicates before adding. Each class checks its license in a static
 * constructor before first use.
 */
#pragma warning disable 1591

namespace norvoTia.SymbolTable.Collections
{
    using System;
    using System.Collections;
    using norvoTia.VertexCollections;

    [Serializable]
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public partial class VertexL : VertexCollectionBase, IVertexCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, ICloneable
    {
        #region Instance variables

        /// <summary>
        /// Backing storage; its Length is the capacity. Only slots below size hold elements; Clear,
        /// RemoveAt and RemoveRange reset the slots they vacate to null. It stays unassigned in the
        /// wrapper subclasses, which reach storage through the list they wrap.
        /// </summary>
        private MeshIndex.sdVertex[] items;
        /// <summary>
        /// Number of slots in use, kept between 0 and items.Length; Add writes at items[size], and
        /// the index checks, searches and copies look only below it.
        /// </summary>
        private Int32 size;

        /// <summary>
        /// Change counter read by enumerators. Capacity changes and early no-op returns leave it
        /// untouched. Because it is NonSerialized, a deserialized list starts again at the default
        /// 0.
        /// </summary>
        [NonSerialized]
        private Int32 version;

        #endregion
        #region Construction

        /// <summary>
        /// Leaves items unassigned so the wrapper subclasses below can derive from VertexL without
        /// allocating a second array; each wrapper sends its storage reads to the list it wraps.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private VertexL(ConstructorTag tag)
        {
            // no allocation here
        }

        /// <summary>
        /// Starts with 16 empty slots, so the first 16 Adds need no reallocation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public VertexL()
        {
            items = new MeshIndex.sdVertex[16];
        }


        /// <summary>
        /// A capacity of 0 is accepted and gives an empty array; the first Add then grows it to 16
        /// through EnsureCapacity.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public VertexL(int capacity)
        {
            // Checked before allocation, so a negative value never reaches the array constructor.
            if(capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity", capacity, "capacity may not be negative.");
            }
            items = new MeshIndex.sdVertex[capacity];
        }

        /// <summary>
        /// Sizes the array to exactly the source's Count, so AddRange never has to grow it here.
        /// AddRange reads the source through InnerArray and Count, which lets a wrapper be copied
        /// as well. An empty source gives a zero-length array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public VertexL(VertexL collection)
        {
            if(collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Exact fit: copying a 5-item list gives capacity 5, and the sixth Add doubles it to
            // 10.
            items = new MeshIndex.sdVertex[collection.Count];
            AddRange(collection);
        }

        /// <summary>
        /// The elements are copied into a new array, so later writes to the caller's array do not
        /// show up in the list, and the reverse holds too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public VertexL(MeshIndex.sdVertex[] array)
        {
            if(array == null)
            {
                throw new ArgumentNullException("array");
            }
            items = new MeshIndex.sdVertex[array.Length];
            AddRange(array);
        }

        /// <summary>
        /// Runs once, before the type is first used. LicenseManager.Validate throws a
        /// LicenseException when the provider named in the LicenseProvider attribute grants no
        /// license, and then the type cannot be used. Creating a wrapper subclass also runs this
        /// constructor first, because they derive from this class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static VertexL()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(VertexL));
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Returns the live array, not a copy, with unused slots past Count included, so readers
        /// must take only the first Count entries. The wrappers override it to return the wrapped
        /// list's array, so AddRange(VertexL) works when a wrapper is the source.
        /// </summary>
        protected virtual MeshIndex.sdVertex[] InnerArray
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return items; }
        }

       

        /// <summary>
        /// The getter reports slots allocated, not elements held. The setter reallocates and
        /// copies, and EnsureCapacity and TrimToSize both go through it.
        /// </summary>
        public virtual int Capacity
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return items.Length; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Setting the current capacity again does nothing, so no array is reallocated.
                if(value == items.Length)
                {
                    return;
                }
                // Shrinking below Count would drop elements, so it throws instead. With size 5,
                // setting 3 fails, while setting 5 trims the array exactly.
                if(value < size)
                {
                    throw new ArgumentOutOfRangeException(
                    "value", value, "capacity must be greater than or equal to count.");
                }
                // Only reachable when size is 0, because of the check above. A request for zero
                // slots yields a fresh 16-slot array rather than an empty one: TrimToSize on an
                // empty list with 16 slots leaves it with 16 slots.
                if(value == 0)
                {
                    items = new MeshIndex.sdVertex[16];
                    return;
                }
                // Only the used slots are copied. With size 5 and capacity 16, setting 8 gives an
                // 8-slot array holding the 5 elements, with the other 3 slots left at their
                // default.
                MeshIndex.sdVertex[] tempArray = new MeshIndex.sdVertex[value];
                System.Array.Copy(items, tempArray, size);
                items = tempArray;
            }
        }

        /// <summary>
        /// Count is size, not Capacity; a new list has Count 0 and Capacity 16.
        /// </summary>
        public virtual int Count
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return size; }
        }

        /// <summary>
        /// False because the list grows and shrinks; the read-only wrapper reports true.
        /// </summary>
        public virtual bool IsFixedSize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

        public virtual bool IsReadOnly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        public virtual bool IsSynchronized
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// False here; only UniqueVertexList reports true, since it alone refuses duplicates.
        /// </summary>
        public virtual bool IsUnique
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// Typed access to element positions. The getter and setter both bounds-check against
        /// Count, and a set counts as a change for enumerators.
        /// </summary>
        public virtual MeshIndex.sdVertex this[int index]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Checked against size, not capacity. With Count 5 and Capacity 16, index 5 throws
                // ArgumentOutOfRangeException even though that slot exists in the array.
                ThrowIfInvalid(index);
                return items[index];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                ThrowIfInvalid(index);
                // Bumped even when the same element is written back, so an enumerator in progress
                // throws on its next step.
                version++;
                items[index] = value;
            }
        }

        /// <summary>
        /// Non-generic IList access that forwards to the typed indexer, so the bounds checks and
        /// version bump behave the same.
        /// </summary>
        object System.Collections.IList.this[int index]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this[index];
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The cast throws InvalidCastException when the object is not an sdVertex, before
                // any index check runs.
                this[index] = (MeshIndex.sdVertex)value;
            }
        }

        /// <summary>
        /// The list itself is its lock object; Synchronized captures this value and locks on it.
        /// </summary>
        public virtual object SyncRoot
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this; }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Appends at the end and returns the index where the element landed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int Add(MeshIndex.sdVertex value)
        {
            // Grows only when every slot is used. EnsureCapacity then doubles, so 16 slots become
            // 32 on the 17th Add.
            if(size == items.Length)
            {
                EnsureCapacity(size + 1);
            }
            version++;

            items[size] = value;
            // Post-increment returns the old size as the new element's index: with 3 elements, the
            // value goes to slot 3, 3 is returned, and Count becomes 4.
            return size++;
        }

        /// <summary>
        /// Casts to sdVertex, so an object of another type throws InvalidCastException before
        /// anything is added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        int System.Collections.IList.Add(object value)
        {
            return Add((MeshIndex.sdVertex)value);
        }

        /// <summary>
        /// Appends all of another list's elements in order with one array copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void AddRange(VertexL collection)
        {
            if(collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // An empty source is a no-op and leaves the version alone, so enumerators in progress
            // keep working.
            if(collection.Count == 0)
            {
                return;
            }
            // Grows at most once for the whole batch. With capacity 16, size 10 and 20 incoming,
            // 30 are needed; doubling gives 32, which is enough.
            if(size + collection.Count > items.Length)
            {
                EnsureCapacity(size + collection.Count);
            }

            version++;

            // Copies only the first Count slots of the source's storage, so its unused tail is
            // never read.
            System.Array.Copy(collection.InnerArray, 0, items, size, collection.Count);
            size += collection.Count;
        }

        /// <summary>
        /// Same steps as the list overload, with the caller's array as the source; the elements are
        /// copied in, so the array can be reused afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void AddRange(MeshIndex.sdVertex[] array)
        {
            if(array == null)
            {
                throw new ArgumentNullException("array");
            }
            // A zero-length array returns before the version bump, so active enumerators are not
            // invalidated.
            if(array.Length == 0)
            {
                return;
            }
            if(size + array.Length > items.Length)
            {
                EnsureCapacity(size + array.Length);
            }

            version++;

            System.Array.Copy(array, 0, items, size, array.Length);
            size += array.Length;
        }

        /// <summary>
        /// Searches only the first Count entries, using the default comparison, so the list must
        /// already be in that order, for example after Sort(). A miss returns the bitwise
        /// complement of the insertion point: for sorted [p, r], searching a q that falls between
        /// them returns ~1, which is -2. Array.BinarySearch throws InvalidOperationException if the
        /// items cannot be compared that way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int BinarySearch(MeshIndex.sdVertex value)
        {
            return System.Array.BinarySearch(items, 0, size, value);
        }

        /// <summary>
        /// Empties the list but keeps its capacity.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Clear()
        {
            // Clearing an empty list returns early, so enumerators of that list stay valid.
            if(size == 0)
            {
                return;
            }

            version++;

            // Sets the used slots back to null; the array keeps its length, and later Adds reuse
            // it.
            System.Array.Clear(items, 0, size);
            size = 0;
        }

        /// <summary>
        /// Shallow copy sized to the current Count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual object Clone()
        {
            // The copy's capacity equals Count, not the original capacity; an empty original gives
            // a copy with zero slots.
            VertexL newL = new VertexL(size);
            // Array.Copy copies the slot values, so both lists hold the same element objects.
            System.Array.Copy(items, 0, newL.items, 0, size);
            newL.size = size;
            // The copy starts with the same version number; enumerators are tied to the instance
            // they came from, so this does not link the two lists.
            newL.version = version;
            return newL;
        }

        /// <summary>
        /// Linear scan through IndexOf, which matches by Equals; any index of 0 or more means
        /// present.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Contains(MeshIndex.sdVertex value)
        {
            return IndexOf(value) >= 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool System.Collections.IList.Contains(object value)
        {
            return Contains((MeshIndex.sdVertex)value);
        }

        /// <summary>
        /// Copies to the start of the destination, which must have at least Count slots.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void CopyTo(MeshIndex.sdVertex[] array)
        {
            // Runs the shared argument checks with offset 0, so a short or multidimensional array
            // throws before anything is copied.
            ValidateCopyToArguments(array, 0);

            // Only Count elements are written; destination slots beyond them keep their earlier
            // values.
            System.Array.Copy(items, array, size);
        }

        /// <summary>
        /// Copies to the destination starting at arrayIndex. For example, Count 3 into a length-5
        /// array at 2 fills slots 2 to 4.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void CopyTo(MeshIndex.sdVertex[] array, int arrayIndex)
        {
            ValidateCopyToArguments(array, arrayIndex);

            System.Array.Copy(items, 0, array, arrayIndex, size);
        }

        /// <summary>
        /// Validates, then casts and calls the typed overload, which validates again. A destination
        /// whose element type is not sdVertex fails the cast with InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void System.Collections.ICollection.CopyTo(Array array, int arrayIndex)
        {
            ValidateCopyToArguments(array, arrayIndex);

            CopyTo((MeshIndex.sdVertex[])array, arrayIndex);
        }

        /// <summary>
        /// The new enumerator records the current version. Once Add, Insert, a removal, Sort,
        /// Reverse or an indexer set changes the list, its MoveNext, Reset and Current throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual IC3dVertexEnumerator GetEnumerator()
        {
            return new VertexListEnumerator(this);
        }

        /// <summary>
        /// The cast relies on the concrete enumerator also implementing IEnumerator, which
        /// VertexListEnumerator does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (IEnumerator)GetEnumerator();
        }

        /// <summary>
        /// Searches only slots below Count and matches by Equals, returning the first position or
        /// -1. For [a, b, a], IndexOf(a) is 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual int IndexOf(MeshIndex.sdVertex value)
        {
            return System.Array.IndexOf(items, value, 0, size);
        }

        /// <summary>
        /// Casts first, so an object of another type throws InvalidCastException rather than
        /// returning -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        int System.Collections.IList.IndexOf(object value)
        {
            return IndexOf((MeshIndex.sdVertex)value);
        }

        /// <summary>
        /// Puts the element at index and shifts the later elements one slot toward the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Insert(int index, MeshIndex.sdVertex value)
        {
            // A negative index is refused before any growth or shifting.
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "Index must be within the bounds of the List.");
            }
            // An index equal to Count is allowed and appends, like Add; anything larger throws.
            if(index > size)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "index must not be greater than count.");
            }
            // Grows before shifting, so the shift has a free slot at the end to move into.
            if(size == items.Length)
            {
                EnsureCapacity(size + 1);
            }

            version++;

            // Example: with 5 elements, inserting at 2 moves slots 2 to 4 into 3 to 5 (3 elements)
            // and then writes slot 2. Inserting at Count skips the shift.
            if(index < size)
            {
                System.Array.Copy(items, index, items, index + 1, size - index);
            }
            items[index] = value;
            size++;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void System.Collections.IList.Insert(int index, object value)
        {
            Insert(index, (MeshIndex.sdVertex)value);
        }

        /// <summary>
        /// Returns a view, not a copy: later changes made through collection show through it, while
        /// every write through the view throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static VertexL ReadOnly(VertexL collection)
        {
            if(collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            return new ReadOnlyVertexList(collection);
        }

        /// <summary>
        /// Removes only the first element equal to value; if none is found, nothing changes and the
        /// version is not bumped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Remove(MeshIndex.sdVertex value)
        {
            int index = IndexOf(value);
            if(index >= 0)
            {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Casts first, so an object of another type throws InvalidCastException rather than being
        /// ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void System.Collections.IList.Remove(object value)
        {
            Remove((MeshIndex.sdVertex)value);
        }

        /// <summary>
        /// Removes the element at index and closes the gap by shifting the later elements down.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void RemoveAt(int index)
        {
            // Only positions 0 to Count-1 are valid; there is no position at Count to remove.
            ThrowIfInvalid(index);

            version++;

            // size is decremented before the comparison. With 5 elements, removing 2 makes size 4,
            // and because 2 < 4, slots 3 and 4 move down into 2 and 3. Removing the last element,
            // index 4, skips the copy.
            if(index < --size)
            {
                System.Array.Copy(items, index + 1, items, index, size - index);
            }
            // The old last slot, now past Count, is reset so the array no longer references the
            // moved or removed element.
            items[size] = null;
        }

        /// <summary>
        /// Removes count elements starting at index, in one shift.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void RemoveRange(int index, int count)
        {
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "Index must be within the bounds of the List.");
            }
            if(count < 0)
            {
                throw new ArgumentOutOfRangeException(
                "count", count, "count must be non-negative.");
            }
            // The range must end at or before Count: with 10 elements, index 8 and count 3 reach
            // 11 and throw ArgumentException.
            if(index + count > size)
            {
                throw new ArgumentException("index and count must denote a valid range in the List.");
            }

            // Checked after the range checks, so a zero count at any index up to Count is accepted
            // and changes nothing.
            if(count == 0)
            {
                return;
            }

            version++;

            // Example: with 10 elements, index 2 and count 3, size becomes 7; since 2 < 7, the 5
            // elements from slot 5 move down to slot 2, and slots 7 to 9 are then cleared.
            size -= count;
            if(index < size)
            {
                System.Array.Copy(items, index + count, items, index, size - index);
            }
            // Clears the count slots freed at the old end, so they no longer hold element
            // references.
            System.Array.Clear(items, size, count);
        }

        /// <summary>
        /// Reverses the element order in place.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Reverse()
        {
            // With zero or one element, reversing changes nothing, so it returns without bumping
            // the version.
            if(size <= 1)
            {
                return;
            }

            version++;

            System.Array.Reverse(items, 0, size);
        }

        /// <summary>
        /// Reverses only the count elements starting at index, after the same range checks as
        /// RemoveRange.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Reverse(int index, int count)
        {
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "Index must be within the bounds of the List.");
            }
            if(count < 0)
            {
                throw new ArgumentOutOfRangeException(
                "count", count, "count must be non-negative.");
            }
            if(index + count > size)
            {
                throw new ArgumentException("index and count must denote a valid range in the List.");
            }
            // A range of zero or one element stays the same after reversal, so it returns without
            // bumping the version.
            if ((count <= 1) || (size <= 1))
            {
                return;
            }

            version++;

            System.Array.Reverse(items, index, count);
        }

        /// <summary>
        /// Sorts the first Count elements by their default comparison. Array.Sort does not keep
        /// equal elements in their earlier order, and it throws InvalidOperationException if the
        /// elements cannot be compared.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Sort()
        {
            // Zero or one element is already sorted, so the version stays unchanged.
            if(size <= 1)
            {
                return;
            }

            version++;

            System.Array.Sort(items, 0, size);
        }

        /// <summary>
        /// Sorts with the given IComparer; Array.Sort falls back to the default comparison when
        /// comparer is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Sort(IComparer comparer)
        {
            if(size <= 1)
            {
                return;
            }

            version++;

            System.Array.Sort(items, 0, size, comparer);
        }

        /// <summary>
        /// Sorts only the range from index of length count, after the same range checks as
        /// RemoveRange.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Sort(int index, int count, IComparer comparer)
        {
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "Index must be within the bounds of the List.");
            }
            if(count < 0)
            {
                throw new ArgumentOutOfRangeException(
                "count", count, "count must be non-negative.");
            }
            if(index + count > size)
            {
                throw new ArgumentException("index and count must denote a valid range in the List.");
            }

            // A range of zero or one element is already in order, so there is no version bump.
            if((count <= 1) || (size <= 1))
            {
                return;
            }

            version++;

            System.Array.Sort(items, index, count, comparer);
        }

        /// <summary>
        /// Returns a view whose members lock collection's SyncRoot around each call to it. The
        /// elements are not copied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static VertexL Synchronized(VertexL collection)
        {
            if(collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            return new SynchronizedVertexList(collection);
        }

        /// <summary>
        /// Returns a new array of exactly Count elements, so later changes to the list do not
        /// affect it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual MeshIndex.sdVertex[] ToArray()
        {
            MeshIndex.sdVertex[] copy = new MeshIndex.sdVertex[size];
            System.Array.Copy(items, copy, size);
            return copy;
        }

        /// <summary>
        /// Shrinks the capacity to Count through the Capacity setter: 5 elements in 16 slots become
        /// 5 slots, while an empty list gets 16 slots, as the setter's zero case gives.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void TrimToSize()
        {
            Capacity = size;
        }

        /// <summary>
        /// Checks collection once for duplicates, then wraps it in a view whose Add, Insert,
        /// AddRange and indexer set refuse an element that is already present.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static VertexL Unique(VertexL collection)
        {
            if(collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Walks from the end down to index 1. An element whose first match by IndexOf comes
            // earlier than its own position has a duplicate before it. For [a, b, a], i = 2 finds
            // a at 0, and 0 < 2, so it throws. Index 0 needs no check, and empty or one-element
            // lists skip the loop.
            for(int i = collection.Count - 1; i > 0; --i)
            {
                if(collection.IndexOf(collection[i]) < i)
                {
                    throw new System.ArgumentException("The collection cannot contain duplicates.", "collection");
                }
            }
            // Wraps the same list instance; writes made directly to collection afterwards do not
            // go through these checks.
            return new UniqueVertexList(collection);
        }

        #endregion
        #region Helpers

        /// <summary>
        /// Used by the enumerator's Current: an index of -1, before the first MoveNext, or at or
        /// past Count, after the end, throws InvalidOperationException rather than an index
        /// exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ThrowIfEmpty(int index)
        {
            if(index < 0 || index >= size)
            {
                throw new System.InvalidOperationException("InvalidOperationException_EmptyCollection");
            }
        }

        /// <summary>
        /// Compares the version recorded by an enumerator with the list's current one; any
        /// difference means the contents changed after the enumerator was made.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ThrowIfChanged(int startingVersion)
        {
            if(startingVersion != version)
            {
                throw new System.InvalidOperationException("InvalidOperationException_CollectionModifiedWhileEnumerating");
            }
        }

        #endregion
        #region Crap

        /// <summary>
        /// Shared checks for the CopyTo overloads, run before any element is written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ValidateCopyToArguments(Array array, Int32 arrayIndex)
        {
            if(array == null)
            {
                throw new ArgumentNullException("array");
            }
            if(array.Rank > 1)
            {
                throw new ArgumentException("array is multidimensional.", "array");
            }
            if(arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "arrayIndex must be non-negative.");
            }
            // An offset equal to the array length passes this check, so an empty list can be
            // copied to the very end.
            if(arrayIndex > array.Length)
            {
                throw new ArgumentException("arrayIndex must be within the bounds of the List.", "arrayIndex");
            }
            // The free space from the offset must hold all Count elements: with 3 elements, a
            // length-5 array at offset 3 has 2 free slots and throws.
            if(size > (array.Length - arrayIndex))
            {
                throw new ArgumentException("The number of items in the source FXList is greater than the available space from arrayIndex to the end of the destination array.", "array");
            }
        }

        /// <summary>
        /// Grows to at least the requested size, doubling when that is enough so that repeated Adds
        /// reallocate only now and then.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnsureCapacity(Int32 capacity)
        {
            // A zero-length array, from a capacity of 0 or an empty source, jumps to 16; otherwise
            // the length doubles, so 16 becomes 32.
            Int32 newCapacity = items.Length == 0 ? 16 : items.Length * 2;

            // Doubling may fall short of a large batch: a 4-slot list with 3 elements that
            // receives 20 more needs 23, so 23 is used instead of 8.
            if(newCapacity < capacity)
            {
                newCapacity = capacity;
            }

            // Goes through the Capacity setter, so its range check and copy are reused.
            Capacity = newCapacity;
        }

        /// <summary>
        /// Checks an index for reading or replacing an element; the valid range is 0 to Count-1,
        /// and either bound fails with the same ArgumentOutOfRangeException message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ThrowIfInvalid(Int32 index)
        {
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "Index must be within the bounds of the List.");
            }
            if(index >= size)
            {
                throw new ArgumentOutOfRangeException(
                "index", index, "Index must be within the bounds of the List.");
            }
        }

        #endregion

        #region Nested type: VertexListEnumerator

        /// <summary>
        /// Walks a VertexL by position, reading each element through its indexer, and stops with an
        /// exception once the list's version differs from the one it recorded.
        /// </summary>
        [Serializable]
        [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class VertexListEnumerator : IC3dVertexEnumerator, IEnumerator
        {
            /// <summary>
            /// The list being walked; the walk is not a copy, so each step reads its current state.
            /// </summary>
            private readonly VertexL list;
            /// <summary>
            /// The list's version when the enumerator was made; it is never refreshed, so Reset
            /// cannot recover after a change.
            /// </summary>
            private readonly Int32 startVersion;
            /// <summary>
            /// Position of the current element; -1 means before the first element, and it keeps
            /// rising past Count once the end is reached.
            /// </summary>
            private Int32 index;

            #region Construction

            /// <summary>
            /// Starts before the first element, so Current throws until MoveNext has returned true.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal VertexListEnumerator(VertexL listSnapshot)
            {
                list = listSnapshot;
                startVersion = listSnapshot.version;
                index = -1;
            }

            /// <summary>
            /// Runs the same license check as the outer class, once for this type.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static VertexListEnumerator()
            {
                System.ComponentModel.LicenseManager.Validate(typeof(VertexListEnumerator));
            }

            #endregion
            #region Properties

            /// <summary>
            /// Throws InvalidOperationException before the first MoveNext, after the end, or once
            /// the list has changed.
            /// </summary>
            public MeshIndex.sdVertex Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    // The range check runs before the version check, so after a change a read past
                    // the end reports an empty collection rather than a modified one.
                    list.ThrowIfEmpty(index);
                    list.ThrowIfChanged(startVersion);
                    // Reads through the list's indexer, which checks the index against Count
                    // again.
                    return list[index];
                }
            }

            /// <summary>
            /// Non-generic access that goes through the typed Current, so it has the same checks.
            /// </summary>
            object IEnumerator.Current
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return Current; }
            }

            #endregion
            #region Public Methods

            /// <summary>
            /// Checks for changes first, then moves the position. With 2 elements, the calls return
            /// true, true, then false, and later calls keep returning false as the index grows.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool MoveNext()
            {
                list.ThrowIfChanged(startVersion);
                return ++index < list.Count;
            }

            /// <summary>
            /// Refuses to rewind once the list has changed, so a new enumerator is needed after any
            /// change.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Reset()
            {
                list.ThrowIfChanged(startVersion);
                index = -1;
            }

            #endregion
        }

        #endregion
        #region Nested type: ReadOnlyVertexList

        /// <summary>
        /// Read-only view of another list: the members that read forward to it, while those that
        /// write throw NotSupportedException.
        /// </summary>
        [Serializable]
        [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class ReadOnlyVertexList : VertexL
        {
            /// <summary>
            /// The wrapped list; it is the only store the view uses, so its changes show through
            /// the view.
            /// </summary>
            private VertexL list;

            #region Construction

            /// <summary>
            /// Not checked for null here; the only caller shown, ReadOnly, checks before building
            /// it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal ReadOnlyVertexList(VertexL collection) : base(default(ConstructorTag))
            {
                list = collection;
            }

            /// <summary>
            /// Runs its own license check, once, for this nested type.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static ReadOnlyVertexList()
            {
                System.ComponentModel.LicenseManager.Validate(typeof(ReadOnlyVertexList));
            }

            #endregion
            #region Properties

            /// <summary>
            /// Forwards to the wrapped list's storage, so AddRange(VertexL) can copy from this
            /// view.
            /// </summary>
            protected override MeshIndex.sdVertex[] InnerArray
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.InnerArray; }
            }

            /// <summary>
            /// The capacity can be read but not set; TrimToSize is refused as well.
            /// </summary>
            public override Int32 Capacity
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.Capacity; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { throw new NotSupportedException("NotSupported_ReadOnlyCollection"); }
            }

            public override Int32 Count
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.Count; }
            }

            /// <summary>
            /// True because Add, Insert and removals all throw through this view.
            /// </summary>
            public override Boolean IsFixedSize
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return true; }
            }

            public override Boolean IsReadOnly
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return true; }
            }

            /// <summary>
            /// Reports whatever the wrapped list reports, so a read-only view over a synchronized
            /// list says true.
            /// </summary>
            public override Boolean IsSynchronized
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsSynchronized; }
            }

            public override Boolean IsUnique
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsUnique; }
            }

            /// <summary>
            /// Reads pass through with the wrapped list's bounds checks; writes throw.
            /// </summary>
            public override MeshIndex.sdVertex this[Int32 index]
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list[index]; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    throw new NotSupportedException("NotSupported_ReadOnlyCollection");
                }
            }

            /// <summary>
            /// Returns the wrapped list's lock object, so locking it coordinates with other users
            /// of that list.
            /// </summary>
            public override Object SyncRoot
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.SyncRoot; }
            }

            #endregion
            #region Public Methods

            /// <summary>
            /// All calls that would change contents or capacity throw NotSupportedException without
            /// touching the wrapped list.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 Add(MeshIndex.sdVertex o)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AddRange(VertexL c)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AddRange(MeshIndex.sdVertex[] array)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            /// <summary>
            /// Searches the wrapped list, which must already be sorted.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 BinarySearch(MeshIndex.sdVertex value)
            {
                return list.BinarySearch(value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Clear()
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            /// <summary>
            /// Wraps a clone of the inner list, so the result is still read-only but no longer
            /// follows the original.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return new ReadOnlyVertexList((VertexL)list.Clone());
            }

            /// <summary>
            /// Forwards to the wrapped list, which runs its own argument checks.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void CopyTo(MeshIndex.sdVertex[] array)
            {
                list.CopyTo(array);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void CopyTo(MeshIndex.sdVertex[] array, Int32 arrayIndex)
            {
                list.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Returns the wrapped list's enumerator, tied to that list's version, so changes made
            /// directly to it stop this walk.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override IC3dVertexEnumerator GetEnumerator()
            {
                return list.GetEnumerator();
            }

            /// <summary>
            /// Searches the wrapped list, so Contains on this view finds the same elements.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 IndexOf(MeshIndex.sdVertex value)
            {
                return list.IndexOf(value);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Insert(Int32 index, MeshIndex.sdVertex o)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Remove(MeshIndex.sdVertex o)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RemoveAt(int index)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Reverse()
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Reverse(Int32 index, Int32 count)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort()
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort(System.Collections.IComparer comparer)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort(Int32 index, Int32 count, System.Collections.IComparer comparer)
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            /// <summary>
            /// Copies from the wrapped list, so the caller gets a separate array it can change
            /// freely.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override MeshIndex.sdVertex[] ToArray()
            {
                return list.ToArray();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void TrimToSize()
            {
                throw new NotSupportedException("NotSupported_ReadOnlyCollection");
            }

            #endregion
        }

        #endregion
        #region Nested type: SynchronizedVertexList

        /// <summary>
        /// View that serializes access to another list by locking a shared root around each
        /// forwarded call that reads or changes it.
        /// </summary>
        [Serializable]
        [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class SynchronizedVertexList : VertexL
        {
            /// <summary>
            /// The list that does the actual work; all element access goes through it.
            /// </summary>
            private VertexL list;
            /// <summary>
            /// Lock object shared with the wrapped list. For a plain VertexL it is that list
            /// itself; wrapping a synchronized view reuses its root, so the layers share one lock.
            /// </summary>
            private Object syncRoot;

            #region Construction

            /// <summary>
            /// The root is read before the list is stored; a null collection fails right here with
            /// NullReferenceException, but Synchronized checks for null first.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal SynchronizedVertexList(VertexL collection) : base(default(ConstructorTag))
            {
                syncRoot = collection.SyncRoot;
                list = collection;
            }

            /// <summary>
            /// Runs this type's own license check once.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static SynchronizedVertexList()
            {
                System.ComponentModel.LicenseManager.Validate(typeof(SynchronizedVertexList));
            }

            #endregion
            #region Properties

            /// <summary>
            /// Fetches the array reference under the lock. The array is live, so reads after the
            /// lock is released are not covered by it.
            /// </summary>
            protected override MeshIndex.sdVertex[] InnerArray
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    // The ref overload of Monitor.Enter sets lockTaken only once the lock is held;
                    // the finally block releases it only in that case. All locked members below
                    // use this same pattern.
                    Boolean lockTaken = false;
                    MeshIndex.sdVertex[] result = null;
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    try
                    {
                        result = list.InnerArray;
                    }
                    finally
                    {
                        if(lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// Reads and resizes the capacity under the shared lock, so a resize cannot interleave
            /// with other locked calls.
            /// </summary>
            public override Int32 Capacity
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    Boolean lockTaken = false;
                    Int32 result = 0;
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    try
                    {
                        result = list.Capacity;
                    }
                    finally
                    {
                        if(lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                    return result;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    Boolean lockTaken = false;
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    try
                    {
                        list.Capacity = value;
                    }
                    finally
                    {
                        if(lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                }
            }

            /// <summary>
            /// Count under the lock. A separate indexer call afterwards is not covered by the same
            /// lock, so code that needs both should lock SyncRoot itself.
            /// </summary>
            public override Int32 Count
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    Boolean lockTaken = false;
                    Int32 result = 0;
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    try
                    {
                        result = list.Count;
                    }
                    finally
                    {
                        if(lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                    return result;
                }
            }

            /// <summary>
            /// Reported without taking the lock; the value comes straight from the wrapped list.
            /// </summary>
            public override Boolean IsFixedSize
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsFixedSize; }
            }

            public override Boolean IsReadOnly
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsReadOnly; }
            }

            /// <summary>
            /// True regardless of the wrapped list, since this view adds the locking itself.
            /// </summary>
            public override Boolean IsSynchronized
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return true; }
            }

            /// <summary>
            /// Unlocked forward of the wrapped list's flag, so a synchronized view over a unique
            /// view reports true.
            /// </summary>
            public override Boolean IsUnique
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsUnique; }
            }

            /// <summary>
            /// Reads and writes happen under the lock, and the wrapped list's bounds checks run
            /// inside it.
            /// </summary>
            public override MeshIndex.sdVertex this[Int32 index]
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    Boolean lockTaken = false;
                    MeshIndex.sdVertex result = null;
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    try
                    {
                        result = list[index];
                    }
                    finally
                    {
                        if(lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                    return result;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    Boolean lockTaken = false;
                    System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                    try
                    {
                        list[index] = value;
                    }
                    finally
                    {
                        if(lockTaken)
                        {
                            System.Threading.Monitor.Exit(syncRoot);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the captured root so callers can hold it across several calls, such as
            /// checking Count and then indexing.
            /// </summary>
            public override Object SyncRoot
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return syncRoot; }
            }

            #endregion
            #region Public Methods

            /// <summary>
            /// The whole Add runs under the lock, including any growth, and returns the wrapped
            /// list's index for the new element.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 Add(MeshIndex.sdVertex o)
            {
                Boolean lockTaken = false;
                Int32 result = 0;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    result = list.Add(o);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                return result;
            }

            /// <summary>
            /// The whole batch goes in under one lock acquisition, so other locked callers see all
            /// of it or none of it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AddRange(VertexL c)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.AddRange(c);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AddRange(MeshIndex.sdVertex[] array)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.AddRange(array);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Searches under the lock; the wrapped list must already be sorted.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 BinarySearch(MeshIndex.sdVertex value)
            {
                Boolean lockTaken = false;
                Int32 result = 0;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    result = list.BinarySearch(value);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                return result;
            }

            /// <summary>
            /// Clears under the lock so no other locked call sees a partly cleared list.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Clear()
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Clear();
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Clones under the lock, then wraps the clone. The new view locks on the clone itself,
            /// so it shares no lock with this one.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                Boolean lockTaken = false;
                object result;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    result = new SynchronizedVertexList((VertexL)list.Clone());
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                return result;
            }

            /// <summary>
            /// The copy runs under the lock, so the wrapped list cannot change while its elements
            /// are copied out.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void CopyTo(MeshIndex.sdVertex[] array)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.CopyTo(array);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void CopyTo(MeshIndex.sdVertex[] array, Int32 arrayIndex)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.CopyTo(array, arrayIndex);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Only the creation of the enumerator is locked; its MoveNext and Current read the
            /// wrapped list without the lock, so callers that walk it while others write should
            /// hold SyncRoot.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override IC3dVertexEnumerator GetEnumerator()
            {
                Boolean lockTaken = false;
                IC3dVertexEnumerator result;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    result = list.GetEnumerator();
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                return result;
            }

            /// <summary>
            /// Searches under the lock so the scan sees a consistent Count and contents.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 IndexOf(MeshIndex.sdVertex value)
            {
                Boolean lockTaken = false;
                Int32 result = 0;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    result = list.IndexOf(value);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                return result;
            }

            /// <summary>
            /// Shifting and growth both happen under the lock.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Insert(Int32 index, MeshIndex.sdVertex o)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Insert(index, o);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Finding and removing happen in one locked call, so another thread cannot move the
            /// element between the two steps.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Remove(MeshIndex.sdVertex o)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Remove(o);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Removes under the lock; the index is checked inside it against the Count at that
            /// moment.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RemoveAt(Int32 index)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.RemoveAt(index);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// The range check and removal run together under the lock.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RemoveRange(Int32 index, Int32 count)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.RemoveRange(index, count);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Reverses under the lock, so other locked readers see either the old or the new
            /// order.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Reverse()
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Reverse();
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Reverse(Int32 index, Int32 count)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Reverse(index, count);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Sorts under the lock; the default comparison still needs comparable elements.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort()
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Sort();
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// The comparer is called while the lock is held.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort(System.Collections.IComparer comparer)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Sort(comparer);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Sorts the range under the lock, after the wrapped list's range checks.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort(Int32 index, Int32 count, System.Collections.IComparer comparer)
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.Sort(index, count, comparer);
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <summary>
            /// Builds the array under the lock, giving a consistent snapshot of all elements.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override MeshIndex.sdVertex[] ToArray()
            {
                Boolean lockTaken = false;
                MeshIndex.sdVertex[] result = null;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    result = list.ToArray();
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
                return result;
            }

            /// <summary>
            /// Trims under the lock so no locked Add can run during the reallocation.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void TrimToSize()
            {
                Boolean lockTaken = false;
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                try
                {
                    list.TrimToSize();
                }
                finally
                {
                    if(lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }

            #endregion
        }

        #endregion
        #region Nested type: UniqueVertexList

        /// <summary>
        /// View that refuses any element already present, matched by Equals, on Add, Insert,
        /// AddRange and indexer writes; the other members forward to the wrapped list.
        /// </summary>
        [Serializable]
        [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
        private sealed class UniqueVertexList : VertexL
        {
            /// <summary>
            /// The list that holds the elements; this view adds only the duplicate checks.
            /// </summary>
            private VertexL list;

            #region Construction

            /// <summary>
            /// Does not check collection; Unique checks it for null and for duplicates first.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal UniqueVertexList(VertexL collection) : base(default(ConstructorTag))
            {
                list = collection;
            }

            /// <summary>
            /// Runs this type's own license check once.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static UniqueVertexList()
            {
                System.ComponentModel.LicenseManager.Validate(typeof(UniqueVertexList));
            }

            #endregion
            #region Properties

            /// <summary>
            /// Forwards to the wrapped list's storage, so AddRange(VertexL) can copy from this
            /// view.
            /// </summary>
            protected override MeshIndex.sdVertex[] InnerArray
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.InnerArray; }
            }

            /// <summary>
            /// Capacity passes through unchecked, since resizing cannot create duplicates.
            /// </summary>
            public override Int32 Capacity
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.Capacity; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { list.Capacity = value; }
            }

            public override Int32 Count
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.Count; }
            }

            public override Boolean IsFixedSize
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsFixedSize; }
            }

            public override Boolean IsReadOnly
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsReadOnly; }
            }

            public override Boolean IsSynchronized
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.IsSynchronized; }
            }

            /// <summary>
            /// Reports true regardless of the wrapped list.
            /// </summary>
            public override Boolean IsUnique
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return true; }
            }

            /// <summary>
            /// Reads pass straight through; writes are checked for duplicates first.
            /// </summary>
            public override MeshIndex.sdVertex this[Int32 index]
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list[index]; }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    // Writing an element back to its own slot is allowed. For [a, b], setting [1]
                    // = b passes, while setting [0] = b throws, because b is already at 1.
                    ValidateNewElement(index, value);
                    list[index] = value;
                }
            }

            /// <summary>
            /// Returns the wrapped list's lock object.
            /// </summary>
            public override Object SyncRoot
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return list.SyncRoot; }
            }

            #endregion
            #region Public Methods

            /// <summary>
            /// Checks the whole list before adding, so a duplicate throws NotSupportedException and
            /// leaves it unchanged.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 Add(MeshIndex.sdVertex o)
            {
                ValidateNewElement(o);
                return list.Add(o);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AddRange(VertexL c)
            {
                // Every incoming item is checked before anything is added, so a rejected batch
                // leaves the list unchanged. Unique refuses a batch that repeats an item, and each
                // item is then checked against the existing contents.
                Unique(c);
                foreach(MeshIndex.sdVertex o in c)
                {
                    ValidateNewElement(o);
                }
                // Reached only after every element has passed both checks.
                list.AddRange(c);
            }

            /// <summary>
            /// A null array fails in the VertexL constructor with ArgumentNullException before any
            /// check runs.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AddRange(MeshIndex.sdVertex[] array)
            {
                // The whole array is validated first, so a duplicate throws before any item is
                // added. Unique refuses an array that repeats an item itself.
                Unique(new VertexL(array));
                foreach(MeshIndex.sdVertex o in array)
                {
                    ValidateNewElement(o);
                }
                // Reached only once the whole array has been checked, so nothing is added if any
                // element is rejected.
                list.AddRange(array);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 BinarySearch(MeshIndex.sdVertex value)
            {
                return list.BinarySearch(value);
            }

            /// <summary>
            /// Removal and reordering calls forward unchecked, since they cannot introduce a
            /// duplicate.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Clear()
            {
                list.Clear();
            }

            /// <summary>
            /// Wraps a clone of the inner list, so the copy keeps the duplicate checks but no
            /// longer follows the original.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return new UniqueVertexList((VertexL)list.Clone());
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void CopyTo(MeshIndex.sdVertex[] array)
            {
                list.CopyTo(array);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void CopyTo(MeshIndex.sdVertex[] array, Int32 arrayIndex)
            {
                list.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Returns the wrapped list's enumerator, tied to that list's version.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override IC3dVertexEnumerator GetEnumerator()
            {
                return list.GetEnumerator();
            }

            /// <summary>
            /// The duplicate checks call this override, so they search the wrapped list by Equals.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override Int32 IndexOf(MeshIndex.sdVertex value)
            {
                return list.IndexOf(value);
            }

            /// <summary>
            /// The duplicate check runs before the wrapped list's index checks, so a duplicate at
            /// an out-of-range index reports NotSupportedException rather than
            /// ArgumentOutOfRangeException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Insert(Int32 index, MeshIndex.sdVertex o)
            {
                ValidateNewElement(o);
                list.Insert(index, o);
            }

            /// <summary>
            /// Removes only the first equal element; since the list holds no duplicates, that is
            /// the only match.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Remove(MeshIndex.sdVertex o)
            {
                list.Remove(o);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RemoveAt(int index)
            {
                list.RemoveAt(index);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RemoveRange(int index, int count)
            {
                list.RemoveRange(index, count);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Reverse()
            {
                list.Reverse();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Reverse(Int32 index, Int32 count)
            {
                list.Reverse(index, count);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort()
            {
                list.Sort();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort(System.Collections.IComparer comparer)
            {
                list.Sort(comparer);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Sort(Int32 index, Int32 count, System.Collections.IComparer comparer)
            {
                list.Sort(index, count, comparer);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override MeshIndex.sdVertex[] ToArray()
            {
                return list.ToArray();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void TrimToSize()
            {
                list.TrimToSize();
            }

            #endregion
            #region Helpers

            /// <summary>
            /// Refuses an item if any element already equals it; it is used before Add, Insert and
            /// each AddRange element.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ValidateNewElement(MeshIndex.sdVertex item)
            {
                if(IndexOf(item) >= 0)
                {
                    throw new System.NotSupportedException("NotSupported_ReadOnlyCollection");
                }
            }

            /// <summary>
            /// Like the check above, but a match at the slot being overwritten is allowed, so
            /// writing an element back to its own slot is not refused.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ValidateNewElement(int index, MeshIndex.sdVertex item)
            {
                int oldIndex = IndexOf(item);
                if(oldIndex >= 0 && oldIndex != index)
                {
                    throw new System.NotSupportedException("NotSupported_ReadOnlyCollection");
                }
            }
            #endregion
        }

        #endregion
    }
}
