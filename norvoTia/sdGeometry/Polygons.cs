/*
 * Keeps an ordered list of Polygon references in a growable array. A count marks the used part of
 * the array, and a version number bumped by the mutating methods makes open enumerators throw once
 * the list has changed. Growth goes through EnsureCapacity and the Capacity setter: the array
 * doubles, starting from 16, and the removal paths null the slots they free. Three private wrapper
 * classes, returned by the static ReadOnly, Synchronized and Unique methods, hold a reference to
 * another list and forward to it. One throws on each mutating member, one wraps calls in a Monitor
 * lock on the wrapped list's SyncRoot, and one rejects items already present. Each of the four
 * types calls LicenseManager.Validate in its static constructor, so the first use of a type throws
 * if that check fails.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using norvoTia.PolygonCollections;
using norvoTia.PolygonLists;

namespace norvoTia.sdGeometry
{
[Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
public partial class Polygons: IPolygonList, IPolygonCollection, IList, ICollection, IEnumerable, ICloneable
{
	/// <summary>
	/// Backing store. Only the first m_Count slots hold items, and the removal paths null the slots
	/// they free so that dropped polygons are not kept alive. It stays null in wrapper instances
	/// built through the ConstructorTag constructor.
	/// </summary>
	private Polygon[] m_Array;
	/// <summary>
	/// Number of items in use. The next Add writes at this index, and the Capacity setter refuses
	/// to shrink the array below it.
	/// </summary>
	private int m_Count;
	/// <summary>
	/// Bumped by mutating methods and compared by PolygonEnumerator to detect changes during
	/// enumeration. Because it is not serialized, a deserialized list starts again from zero.
	/// </summary>
	[NonSerialized]
	private int m_Version;
	/// <summary>
	/// Leaves m_Array null and m_Count zero. Only the wrapper classes call it, and their overridden
	/// members forward to the list they wrap instead of touching this array.
	/// </summary>
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private Polygons(ConstructorTag tag)
	{
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Polygons()
	{
		// Default capacity of 16, the same size that EnsureCapacity and the Capacity setter fall
		// back to when they start from nothing.
		m_Array = new Polygon[16];
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Polygons(int capacity)
	{
		// Zero is allowed and gives an empty array; the first Add then grows it to 16 through
		// EnsureCapacity.
		if (capacity < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(686), capacity, Resources.StringTable.GetString2(706));
		m_Array = new Polygon[capacity];
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Polygons(Polygons collection)
	{
		if (collection == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(766));
		// The array is sized exactly to the source count, so the AddRange below never has to grow
		// it. The new list holds the same Polygon references as the source, and an empty source
		// leaves the version at zero because AddRange returns early.
		m_Array = new Polygon[collection.Count];
		AddRange(collection);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Polygons(Polygon[] array)
	{
		if (array == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(790));
		// Sized exactly to the array, so AddRange copies without growing. Later writes to the
		// passed array do not reach this list, but the Polygon objects themselves are shared.
		m_Array = new Polygon[array.Length];
		AddRange(array);
	}
	
	//For use by derived classes only
	protected virtual Polygon[] InnerArray
	{
		// Returns the live backing array, which is usually longer than Count, so callers must read
		// only the first Count slots. AddRange reads another list's items through this, which is
		// why each wrapper forwards it to the list it wraps.
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return m_Array;
		}
	}

	
	public virtual int Capacity
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			// Length of the backing array, not the number of items.
			return m_Array.Length;
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		set
		{
			//Nothing to change
			if (value == m_Array.Length)
				return;
			// Shrinking below the item count would lose items, so it is refused.
			if (value < m_Count)
				throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(804), value, Resources.StringTable.GetString2(824));
			//Zero capacity falls back to the default size
			if (value == 0)
			{
				// Reached only when the list is empty, since any value below m_Count threw above.
				// So TrimToSize on an empty list with capacity 32 ends with capacity 16, not 0.
				m_Array = new Polygon[16];
				return;
			}
			//Change capacity
			Polygon[] newArray = new Polygon[value];
			// Only the used slots are copied, and the rest of the new array starts null. Example:
			// with count 3 and capacity 16, setting 5 copies three items into a five-slot array.
			Array.Copy(m_Array, newArray, m_Count);
			m_Array = newArray;
		}
	}
	
	
	public virtual int Count
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return m_Count;
		}
	}
	
	
	public virtual bool IsFixedSize
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return false;
		}
	}
	
	
	public virtual bool IsReadOnly
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return false;
		}
	}
	
	
	public virtual bool IsSynchronized
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			// The plain list takes no lock; only the wrapper from Synchronized reports true, and a
			// ReadOnly view passes on the answer of the list it wraps.
			return false;
		}
	}
	
	
	public virtual bool IsUnique
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			// The plain list accepts duplicates; the wrapper from Unique reports true.
			return false;
		}
	}
	
	
	[IndexerName("Item")]
	public virtual Polygon this[int index]
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			// The index must be in 0..Count-1. Slots past Count exist in the array but are
			// refused.
			ValidateIndex(index);
			return m_Array[index];
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		set
		{
			ValidateIndex(index);
			// Replacing an item counts as a change, so any enumerator open on the list throws on
			// its next step.
			m_Version++;
			m_Array[index] = value;
		}
	}
	object IList.this[int index]
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return this[index];
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		set
		{
			// A value that is not a Polygon fails the cast with InvalidCastException; null passes
			// the cast and is stored.
			this[index] = (Polygon) value;
		}
	}
	
	
	public virtual object SyncRoot
	{
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			// The list itself is the lock object. SynchronizedPolygons picks it up from here, so
			// locking SyncRoot directly shares the wrapper's lock.
			return this;
		}
	}
	
	
	//IPolygonEnumerator derived classes
	
	[Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	private sealed class PolygonEnumerator: IPolygonEnumerator, IEnumerator
	{
		
		
		private readonly Polygons m_Collection;
		/// <summary>
		/// Version seen at creation. Any later change to the list makes CheckVersion throw on the
		/// next MoveNext, Current or Reset.
		/// </summary>
		private readonly int m_Version;
		/// <summary>
		/// -1 before the first MoveNext, and at or past Count once the end is passed.
		/// </summary>
		private int m_Index;
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal PolygonEnumerator(Polygons collection)
		{
			m_Collection = collection;
			m_Version = collection.m_Version;
			m_Index = -1;
		}



		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool MoveNext()
		{
			m_Collection.CheckVersion(m_Version);
			// The version is checked before moving, so a change throws even on the call that would
			// end the loop. With Count 2, the calls return true at index 0, true at index 1, then
			// false at index 2. The index keeps growing on further calls; unchecked lets it wrap
			// instead of raising an overflow.
			return (m_Index = unchecked(m_Index + 1)) < m_Collection.Count;
		}
        public Polygon Current
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The index is checked first, so reading Current before MoveNext or after the end
				// throws InvalidOperationException even if the list also changed.
				m_Collection.ValidateEnumeratorIndex(m_Index);
				m_Collection.CheckVersion(m_Version);
				return m_Collection[m_Index];
			}
		}
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset()
		{
			// Reset also refuses to restart after the list has changed; a fresh enumerator is
			// needed then.
			m_Collection.CheckVersion(m_Version);
			m_Index = -1;
		}

        object IEnumerator.Current
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Current;
			}
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static PolygonEnumerator() { LicenseManager.Validate(typeof(Polygons.PolygonEnumerator)); }
	}
	
	
	//IList/ICollection/IEnumerable/ICloneable derived classes
	
	[Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	private sealed class ReadOnlyPolygons: Polygons
	{
		
		
		/// <summary>
		/// A live reference, not a copy, so changes made through the original list show through
		/// this view.
		/// </summary>
		private Polygons m_Collection;
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal ReadOnlyPolygons(Polygons collection) : base((ConstructorTag) 0)
		{
			m_Collection = collection;
		}

		
		
		
		
		protected override Polygon[] InnerArray
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Forwarded so that AddRange on another list can copy items out of a read-only
				// view.
				return m_Collection.InnerArray;
			}
		}
		

		public override int Capacity
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.Capacity;
			}
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Every mutating member of this wrapper throws NotSupportedException, while reads
				// forward to the wrapped list.
				throw new NotSupportedException(Resources.StringTable.GetString2(1724));
			}
		}
		
		
		public override int Count
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.Count;
			}
		}
		

		public override bool IsFixedSize
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Reported as fixed and read-only whatever the wrapped list reports.
				return true;
			}
		}
		
		
		public override bool IsReadOnly
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}
		
		
		public override bool IsSynchronized
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsSynchronized;
			}
		}
		
		
		public override bool IsUnique
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsUnique;
			}
		}
		

		
        public override Polygon this[int index]
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection[index];
			}
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException(Resources.StringTable.GetString2(1724));
			}
		}
		
		
		public override object SyncRoot
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.SyncRoot;
			}
		}


        
        

        
        
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int Add(Polygon value)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddRange(Polygons collection)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddRange(Polygon[] array)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int BinarySearch(Polygon value)
		{
			return m_Collection.BinarySearch(value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Clear()
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}

        
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// Clones the wrapped list and wraps the clone, so the copy stays read-only but no
			// longer follows the original.
			return new ReadOnlyPolygons((Polygons) m_Collection.Clone());
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CopyTo(Polygon[] array)
		{
			m_Collection.CopyTo(array);
		}

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CopyTo(Polygon[] array, int arrayIndex)
		{
			m_Collection.CopyTo(array, arrayIndex);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IPolygonEnumerator GetEnumerator()
		{
			// Returns the wrapped list's own enumerator, so its version checks react to changes
			// made through the original list.
			return m_Collection.GetEnumerator();
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int IndexOf(Polygon value)
		{
			return m_Collection.IndexOf(value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Insert(int index, Polygon value)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Remove(Polygon value)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RemoveAt(int index)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RemoveRange(int index, int count)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Reverse()
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Reverse(int index, int count)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort()
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort(IComparer comparer)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort(int index, int count, IComparer comparer)
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Polygon[] ToArray()
		{
			return m_Collection.ToArray();
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void TrimToSize()
		{
			throw new NotSupportedException(Resources.StringTable.GetString2(1724));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static ReadOnlyPolygons() { LicenseManager.Validate(typeof(Polygons.ReadOnlyPolygons)); }
	}
	
	
	[Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	private sealed class SynchronizedPolygons: Polygons
	{
		
		
		private Polygons m_Collection;
		/// <summary>
		/// The lock object is taken from the wrapped list's SyncRoot. For a plain list that is the
		/// list itself, and for a wrapper it is whatever that wrapper forwards.
		/// </summary>
		private object m_SyncRoot;

        
    [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal SynchronizedPolygons(Polygons collection) : base((ConstructorTag) 0)
		{
			m_SyncRoot = collection.SyncRoot;
			m_Collection = collection;
		}
		
		
		
		
		protected override Polygon[] InnerArray
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				bool lockTaken = false;
				Polygon[] res;
				try
				{
					// Monitor.Enter sets lockTaken only once the lock is held, so the finally
					// block releases only a lock this call acquired. Every locked member below
					// repeats this pattern.
					Monitor.Enter(m_SyncRoot, ref lockTaken);
					res = m_Collection.InnerArray;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
				return res;
			}
		}




		public override int Capacity
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				bool lockTaken = false;
				int res;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);
					res = m_Collection.Capacity;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
				return res;
			}
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);
					// The wrapped setter's range check runs under the lock, so its exception
					// leaves through the finally block with the lock released.
					m_Collection.Capacity = value;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
			}
		}
		
		
		public override int Count
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				bool lockTaken = false;
				int res;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);
					res = m_Collection.Count;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
				return res;
			}
		}
		
		
		public override bool IsFixedSize
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// IsFixedSize, IsReadOnly and IsUnique read the wrapped list without taking the
				// lock.
				return m_Collection.IsFixedSize;
			}
		}
		
		
		public override bool IsReadOnly
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsReadOnly;
			}
		}
		
		
		public override bool IsSynchronized
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Always true for this wrapper, whatever the wrapped list reports.
				return true;
			}
		}
		
		
		public override bool IsUnique
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsUnique;
			}
		}

        
        
		public override Polygon this[int index]
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				bool lockTaken = false;
				Polygon res;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);
					res = m_Collection[index];
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
				return res;
			}
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_SyncRoot, ref lockTaken);
					m_Collection[index] = value;
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_SyncRoot);
				}
			}
		}




		public override object SyncRoot
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_SyncRoot;
			}
		}


		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int Add(Polygon value)
		{
			bool lockTaken = false;
			int res;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				res = m_Collection.Add(value);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
			return res;
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddRange(Polygons collection)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.AddRange(collection);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddRange(Polygon[] array)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.AddRange(array);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int BinarySearch(Polygon value)
		{
			bool lockTaken = false;
			int res;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				res = m_Collection.BinarySearch(value);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
			return res;
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Clear()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Clear();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			bool lockTaken = false;
			object res;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				// The clone is taken under this lock. The new wrapper locks the clone's own
				// SyncRoot, so it shares no lock with this one.
				res = new SynchronizedPolygons((Polygons) m_Collection.Clone());
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
			return res;
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CopyTo(Polygon[] array)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.CopyTo(array);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CopyTo(Polygon[] array, int arrayIndex)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.CopyTo(array, arrayIndex);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IPolygonEnumerator GetEnumerator()
		{
			bool lockTaken = false;
			IPolygonEnumerator res;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				// Only the creation is locked. Iterating the returned enumerator later takes no
				// lock, so callers that enumerate while other threads write can lock SyncRoot
				// around the whole loop.
				res = m_Collection.GetEnumerator();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
			return res;
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int IndexOf(Polygon value)
		{
			bool lockTaken = false;
			int res;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				res = m_Collection.IndexOf(value);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
			return res;
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Insert(int index, Polygon value)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Insert(index, value);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Remove(Polygon value)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Remove(value);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RemoveAt(int index)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.RemoveAt(index);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RemoveRange(int index, int count)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.RemoveRange(index, count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Reverse()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Reverse();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Reverse(int index, int count)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Reverse(index, count);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Sort();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort(IComparer comparer)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Sort(comparer);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort(int index, int count, IComparer comparer)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.Sort(index, count, comparer);
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Polygon[] ToArray()
		{
			bool lockTaken = false;
			Polygon[] res;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				res = m_Collection.ToArray();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
			return res;
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void TrimToSize()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_SyncRoot, ref lockTaken);
				m_Collection.TrimToSize();
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_SyncRoot);
			}
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static SynchronizedPolygons() { LicenseManager.Validate(typeof(Polygons.SynchronizedPolygons)); }
	}
	
	
	[Serializable, LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	private sealed class UniquePolygons: Polygons
	{
		
		
		/// <summary>
		/// A live reference, so items added straight to the original list do not pass through the
		/// duplicate checks here.
		/// </summary>
		private Polygons m_Collection;

        
        //Constructors
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal UniquePolygons(Polygons collection) : base((ConstructorTag) 0)
		{
			m_Collection = collection;
		}
		
		
		
		
		protected override Polygon[] InnerArray
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.InnerArray;
			}
		}




		

		public override int Capacity
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.Capacity;
			}
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				m_Collection.Capacity = value;
			}
		}
		
		
		public override int Count
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.Count;
			}
		}
		
		
		public override bool IsFixedSize
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsFixedSize;
			}
		}
		
		
		public override bool IsReadOnly
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsReadOnly;
			}
		}
		
		
		public override bool IsSynchronized
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.IsSynchronized;
			}
		}
		
		
		public override bool IsUnique
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		
		
		
        public override Polygon this[int index]
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection[index];
			}
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Storing the value already at this index is allowed, but storing one found at
				// another index throws. Example: for [A, B], setting [0] = A passes and setting
				// [0] = B throws because B sits at 1.
				CheckInsert(index, value);
				m_Collection[index] = value;
			}
		}




		public override object SyncRoot
		{
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return m_Collection.SyncRoot;
			}
		}


        
        
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int Add(Polygon value)
		{
			// Throws NotSupportedException before the wrapped list is touched, so a refused item
			// leaves the list unchanged.
			CheckAdd(value);
			return m_Collection.Add(value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddRange(Polygons collection)
		{
			// Every incoming item is checked before anything is copied, so a rejected batch leaves
			// the list unchanged. Unique refuses a batch that repeats an item itself.
			Unique(collection);
			foreach (Polygon item in collection)
			{
				CheckAdd(item);
			}
			m_Collection.AddRange(collection);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void AddRange(Polygon[] array)
		{
			// The array is wrapped in a temporary list only so that Unique can check it. A null
			// array throws ArgumentNullException from that constructor first.
			Unique(new Polygons(array));
			foreach (Polygon item in array)
			{
				CheckAdd(item);
			}
			m_Collection.AddRange(array);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int BinarySearch(Polygon value)
		{
			return m_Collection.BinarySearch(value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Clear()
		{
			m_Collection.Clear();
		}

        
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			return new UniquePolygons((Polygons) m_Collection.Clone());
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CopyTo(Polygon[] array)
		{
			m_Collection.CopyTo(array);
		}

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CopyTo(Polygon[] array, int arrayIndex)
		{
			m_Collection.CopyTo(array, arrayIndex);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IPolygonEnumerator GetEnumerator()
		{
			return m_Collection.GetEnumerator();
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int IndexOf(Polygon value)
		{
			return m_Collection.IndexOf(value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Insert(int index, Polygon value)
		{
			// Uses CheckAdd, not CheckInsert, so any equal item already present is refused
			// wherever it sits.
			CheckAdd(value);
			m_Collection.Insert(index, value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Remove(Polygon value)
		{
			// Removal, reordering and clearing cannot create duplicates, so these members forward
			// without checks.
			m_Collection.Remove(value);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RemoveAt(int index)
		{
			m_Collection.RemoveAt(index);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RemoveRange(int index, int count)
		{
			m_Collection.RemoveRange(index, count);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Reverse()
		{
			m_Collection.Reverse();
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Reverse(int index, int count)
		{
			m_Collection.Reverse(index, count);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort()
		{
			m_Collection.Sort();
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort(IComparer comparer)
		{
			m_Collection.Sort(comparer);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Sort(int index, int count, IComparer comparer)
		{
			m_Collection.Sort(index, count, comparer);
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Polygon[] ToArray()
		{
			return m_Collection.ToArray();
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void TrimToSize()
		{
			m_Collection.TrimToSize();
		}
		
		

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CheckAdd(Polygon value)
		{
			// Equality is the one the wrapped list's IndexOf applies, through Array.IndexOf and
			// Equals. Once one null is stored, a second null is refused as well.
			if (this.IndexOf(value) >= 0)
				throw new NotSupportedException(Resources.StringTable.GetString2(1810));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CheckInsert(int index, Polygon value)
		{
			// Unlike CheckAdd, this allows a match that sits at the index being overwritten.
			int valueIndex = this.IndexOf(value);
			if (valueIndex >= 0 && valueIndex != index)
				throw new NotSupportedException(Resources.StringTable.GetString2(1810));
		}
		
		
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static UniquePolygons() { LicenseManager.Validate(typeof(Polygons.UniquePolygons)); }
	}

    //Public methods/functions
    [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual int Add(Polygon value)
	{
		// Grows only when full. Because EnsureCapacity doubles, a full list of 16 moves to 32.
		if (m_Count == m_Array.Length)
			EnsureCapacity(m_Count + 1);
		m_Version++;
		m_Array[m_Count] = value;
		// Returns the index the item was stored at, which is the count before the increment, so
		// the first Add returns 0.
		return m_Count++;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	int IList.Add(object value)
	{
		return Add((Polygon) value);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void AddRange(Polygons collection)
	{
		// The collection may be one of the wrappers; its items are read through InnerArray and
		// Count, which the wrappers forward.
		if (collection == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(766));
		//Nothing to do
		if (collection.Count == 0)
			return;
		//Ensure capacity
		if (m_Count + collection.Count > m_Array.Length)
			EnsureCapacity(m_Count + collection.Count);
		m_Version++;
		// InnerArray is read after any growth, so adding a list to itself copies from the enlarged
		// array and leaves each item twice.
		Array.Copy(collection.InnerArray, 0, m_Array, m_Count, collection.Count);
		m_Count += collection.Count;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void AddRange(Polygon[] array)
	{
		if (array == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(790));
		//Nothing to do
		if (array.Length == 0)
			return;
		//Ensure capacity
		if (m_Count + array.Length > m_Array.Length)
			EnsureCapacity(m_Count + array.Length);
		m_Version++;
		Array.Copy(array, 0, m_Array, m_Count, array.Length);
		m_Count += array.Length;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual int BinarySearch(Polygon value)
	{
		// Searches only the used slots and assumes they are sorted in the elements' own
		// IComparable order, as Sort() leaves them. A missing item gives the bitwise complement of
		// its insertion point, for example -3 when it belongs at index 2.
		return Array.BinarySearch(m_Array, 0, m_Count, value);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Clear()
	{
		//Nothing to do
		if (m_Count == 0)
			return;
		m_Version++;
		// Used slots are nulled so the polygons can be collected, while the capacity is kept. An
		// empty list returns early without a version bump, so open enumerators survive.
		Array.Clear(m_Array, 0, m_Count);
		m_Count = 0;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual object Clone()
	{
		// A shallow copy sized to the count. It holds the same Polygon references, and an empty
		// list gives capacity 0, which grows to 16 on the first Add.
		Polygons copy = new Polygons(m_Count);
		Array.Copy(m_Array, 0, copy.m_Array, 0, m_Count);
		copy.m_Count = m_Count;
		copy.m_Version = m_Version;
		return copy;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public bool Contains(Polygon value)
	{
		// Not virtual, but it goes through the virtual IndexOf, so wrappers answer from the list
		// they wrap.
		return IndexOf(value) >= 0;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	bool IList.Contains(object value)
	{
		return Contains((Polygon) value);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void CopyTo(Polygon[] array)
	{
		CheckTargetArray(array, 0);
		// Writes to the start of the target, touching only its first Count slots.
		Array.Copy(m_Array, array, m_Count);
	}

	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void CopyTo(Polygon[] array, int arrayIndex)
	{
		CheckTargetArray(array, arrayIndex);
		Array.Copy(m_Array, 0, array, arrayIndex, m_Count);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void ICollection.CopyTo(Array array, int arrayIndex)
	{
		// Bad index or lack of room is reported before the cast; an array that is not a Polygon[]
		// then fails the cast.
		CheckTargetArray(array, arrayIndex);
		CopyTo((Polygon[]) array, arrayIndex);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual IPolygonEnumerator GetEnumerator()
	{
		// Each enumerator captures the current version at this point.
		return new PolygonEnumerator(this);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	IEnumerator IEnumerable.GetEnumerator()
	{
		return (IEnumerator) GetEnumerator();
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual int IndexOf(Polygon value)
	{
		// Searches only the used slots by Equals and returns the first match, or -1 when the item
		// is absent.
		return Array.IndexOf(m_Array, value, 0, m_Count);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	int IList.IndexOf(object value)
	{
		return IndexOf((Polygon) value);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Insert(int index, Polygon value)
	{
		if (index < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(706));
		// The index may equal Count, which appends at the end.
		if (index > m_Count)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(906));
		//Ensure capacity
		if (m_Count == m_Array.Length)
			EnsureCapacity(m_Count + 1);
		m_Version++;
		//Shift
		if (index < m_Count)
		{
			// Moves the tail right by one before writing. For example, Insert(1, X) on [A, B, C]
			// moves B and C up, giving [A, X, B, C].
			Array.Copy(m_Array, index, m_Array, index + 1, m_Count - index);
		}
		//Insert
		m_Array[index] = value;
		m_Count++;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void IList.Insert(int index, object value)
	{
		Insert(index, (Polygon) value);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static Polygons ReadOnly(Polygons collection)
	{
		if (collection == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(766));
		// The view follows later changes to the collection, and it throws on every change made
		// through the view itself.
		return new ReadOnlyPolygons(collection);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Remove(Polygon value)
	{
		// Removes only the first equal item; an absent item is ignored without error.
		int index = IndexOf(value);
		if (index >= 0)
			RemoveAt(index);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	void IList.Remove(object value)
	{
		Remove((Polygon) value);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void RemoveAt(int index)
	{
		ValidateIndex(index);
		m_Version++;
		//Shift
		if (index < --m_Count)
		{
			// The count was decremented in the test, so it already names the last slot.
			// RemoveAt(0) on [A, B, C] sets the count to 2, copies B and C down to [B, C, C], then
			// nulls slot 2.
			Array.Copy(m_Array, index + 1, m_Array, index, m_Count - index);
		}
		m_Array[m_Count] = null;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void RemoveRange(int index, int count)
	{
		if (index < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(706));
		if (count < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(968), count, Resources.StringTable.GetString2(706));
		// Together with the two checks above, this keeps the range inside the used slots. An index
		// equal to Count with count 0 passes.
		if (index + count > m_Count)
			throw new ArgumentException(Resources.StringTable.GetString2(982));
		// The zero count is tested after the bounds checks, so an empty range changes nothing and
		// leaves the version alone.
		if (count == 0)
			return;
		m_Version++;
		// The count drops first, so it marks where the tail ends up. RemoveRange(1, 2) on [A, B,
		// C, D, E] gives count 3, copies D and E into slots 1 and 2, then clears slots 3 and 4,
		// leaving [A, D, E].
		m_Count -= count;
		//Shift
		if (index < m_Count)
		{
			Array.Copy(m_Array, index + count, m_Array, index, m_Count - index);
		}
		Array.Clear(m_Array, m_Count, count);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Reverse()
	{
		//Nothing to do
		if (m_Count <= 1)
			return;
		m_Version++;
		// Lists of zero or one item return early above without a version bump.
		Array.Reverse(m_Array, 0, m_Count);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Reverse(int index, int count)
	{
		if (index < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(706));
		if (count < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(968), count, Resources.StringTable.GetString2(706));
		if (index + count > m_Count)
			throw new ArgumentException(Resources.StringTable.GetString2(982));
		//Nothing to do
		if (count <= 1 || m_Count <= 1)
			return;
		m_Version++;
		// Reverses only the given window. For example, Reverse(1, 3) on [A, B, C, D] gives [A, D,
		// C, B].
		Array.Reverse(m_Array, index, count);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Sort()
	{
		//Nothing to do
		if (m_Count <= 1)
			return;
		m_Version++;
		// Uses each element's IComparable. Array.Sort is not stable, so equal polygons may swap
		// places, and the version is bumped even when nothing moves.
		Array.Sort(m_Array, 0, m_Count);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Sort(IComparer comparer)
	{
		//Nothing to do
		if (m_Count <= 1)
			return;
		m_Version++;
		// A null comparer makes Array.Sort fall back to the elements' IComparable order.
		Array.Sort(m_Array, 0, m_Count, comparer);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void Sort(int index, int count, IComparer comparer)
	{
		if (index < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(706));
		if (count < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(968), count, Resources.StringTable.GetString2(706));
		if (index + count > m_Count)
			throw new ArgumentException(Resources.StringTable.GetString2(982));
		//Nothing to do
		if (count <= 1 || m_Count <= 1)
			return;
		m_Version++;
		// Sorts only the window from index over count items; the slots outside it keep their
		// places.
		Array.Sort(m_Array, index, count, comparer);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static Polygons Synchronized(Polygons collection)
	{
		if (collection == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(766));
		// The wrapper locks collection.SyncRoot, but calls made on the list directly still take no
		// lock.
		return new SynchronizedPolygons(collection);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Polygon[] ToArray()
	{
		// Holds exactly Count slots with the same references, so changing the returned array does
		// not change the list.
		Polygon[] result = new Polygon[m_Count];
		Array.Copy(m_Array, result, m_Count);
		return result;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual void TrimToSize()
	{
		// Goes through the Capacity setter, so an empty list ends with capacity 16 unless its
		// capacity is already 0.
		Capacity = m_Count;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static Polygons Unique(Polygons collection)
	{
		if (collection == null)
			throw new ArgumentNullException(Resources.StringTable.GetString2(766));
		//Check for duplicates
		unchecked
		{
			// Walks from the end. IndexOf returns the first match, so a smaller index means an
			// earlier equal item: for [A, B, A], i = 2 finds A at 0 and throws. Index 0 needs no
			// test, so empty and single-item lists pass, and the cost grows with the square of the
			// count.
			for (int i = collection.Count - 1; i > 0; i--)
			{
				if (collection.IndexOf(collection[i]) < i)
					throw new ArgumentException(Resources.StringTable.GetString2(766), Resources.StringTable.GetString2(1072));
			}
		}
		// Wraps the same list, not a copy, so the check applies only to changes made through the
		// wrapper.
		return new UniquePolygons(collection);
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ValidateEnumeratorIndex(int index)
	{
		// Both -1 before the first MoveNext and Count or more after the end land here.
		if (index < 0 || index >= m_Count)
			throw new InvalidOperationException(Resources.StringTable.GetString2(1162));
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void CheckVersion(int version)
	{
		// Any mutation since the enumerator was created makes the versions differ.
		if (version != m_Version)
			throw new InvalidOperationException(Resources.StringTable.GetString2(1250));
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void CheckTargetArray(Array array, int arrayIndex)
	{
		//Checks
		if (array == null)
			throw new System.ArgumentNullException(Resources.StringTable.GetString2(790));
		// Only one-dimensional arrays are accepted.
		if (array.Rank > 1)
			throw new System.ArgumentException(Resources.StringTable.GetString2(1360), Resources.StringTable.GetString2(790));
		if (arrayIndex < 0)
			throw new System.ArgumentOutOfRangeException(Resources.StringTable.GetString2(1436), arrayIndex, Resources.StringTable.GetString2(706));
		// arrayIndex may equal the array length, so an empty list copies into a zero-length
		// array, or at its end; a list with items is then refused by the room check below.
		if (arrayIndex > array.Length)
			throw new System.ArgumentException(Resources.StringTable.GetString2(1460), Resources.StringTable.GetString2(1436));
		// Room check example: an array of length 5 with arrayIndex 3 and count 3 throws, since
		// only 2 slots remain.
		if (m_Count > array.Length - arrayIndex)
			throw new System.ArgumentException(Resources.StringTable.GetString2(1544), Resources.StringTable.GetString2(790));
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void EnsureCapacity(int minimum)
	{
		// Doubles the array, or starts at 16 from an empty one; if that still falls short, the
		// requested minimum wins. For AddRange of 40 items into a list with count 10 and capacity
		// 16, 32 is less than 50, so 50 is used.
		int newCapacity = m_Array.Length == 0 ? 16 : m_Array.Length * 2;
		if (newCapacity < minimum)
			newCapacity = minimum;
		// The Capacity setter allocates the new array and copies the used slots.
		Capacity = newCapacity;
	}
	[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ValidateIndex(int index)
	{
		if (index < 0)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(706));
		// Slots past Count are refused even though the array has them.
		if (index >= m_Count)
			throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(892), index, Resources.StringTable.GetString2(1654));
	}
    [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static Polygons() { LicenseManager.Validate(typeof(Polygons)); }
}
}
