/*
 * Keeps undoable actions in a last-in, first-out stack backed by a growable array, with slot 0 as
 * the bottom and slot count-1 as the top, and also allows dropping the oldest entry from the
 * bottom. Push, Pop and Clear bump a version counter that StackEnumerator captures when created
 * and checks as it goes, so those changes during enumeration raise InvalidOperationException.
 * Enumeration, ToArray and the CopyTo overloads all yield the top first. Synchronized returns a
 * SynchronizedStack wrapper that runs the wrapped stack's operations inside a Monitor lock on that
 * stack's SyncRoot. Each class validates its license in its static constructor before first use.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Collections.Stacks;
using Licensing3;
using UndoCore;

namespace Collections.Stacks
{
	[Serializable]
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal partial class ObjectStack : ItemCollectionBase, ICollection, IEnumerable, ICloneable
	{
		/// <summary>
		/// Index 0 holds the bottom (oldest) action and index count-1 the top; Clear, Pop and
		/// RemoveBottom null the slots they vacate, so removed actions stop being referenced.
		/// </summary>
		internal UndoableAction[] items;

		/// <summary>
		/// Number of live entries in items.
		/// </summary>
		private int count;

		/// <summary>
		/// Incremented by Push, Pop and Clear so enumerators can detect changes; being
		/// NonSerialized, a deserialized stack starts again at 0.
		/// </summary>
		[NonSerialized]
		private int version;

		/// <summary>
		/// Leaves items null and count zero; SynchronizedStack uses it because its entries live in
		/// the wrapped stack.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ObjectStack(InternalMarker marker)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectStack()
		{
			// Starting capacity of ten; Push doubles it when full.
			items = new UndoableAction[10];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectStack(int capacity)
		{
			if (capacity < 0)
			{
				throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(686), capacity, Resources.StringTable.GetString2(706));
			}
			// Requests below ten are raised to ten, e.g. capacity 3 gives an array of length 10.
			if (capacity < 10)
			{
				capacity = 10;
			}
			items = new UndoableAction[capacity];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectStack(ItemCollectionBase collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(Resources.StringTable.GetString2(766));
			}
			// Sized exactly to the source count; if that is zero the array is empty and the first
			// Push grows it to ten through Math.Max.
			items = new UndoableAction[collection.Count];
			// Pushed in the source's enumeration order, so the last item enumerated ends up on
			// top.
			foreach (UndoableAction action in collection)
			{
				Push(action);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectStack(UndoableAction[] actions)
		{
			if (actions == null)
			{
				throw new ArgumentNullException(Resources.StringTable.GetString2(790));
			}
			items = new UndoableAction[actions.Length];
			// actions[0] becomes the bottom and the last element the top, e.g. {A, B, C} leaves C
			// on top.
			foreach (UndoableAction action in actions)
			{
				Push(action);
			}
		}

		public virtual int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return count;
			}
		}

		public virtual bool IsSynchronized
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		public virtual object SyncRoot
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Clear()
		{
			// On an empty stack nothing happens and the version is left unchanged.
			if (count != 0)
			{
				version++;
				// Nulls only the used slots; the array length is kept.
				Array.Clear(items, 0, count);
				count = 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual object Clone()
		{
			// Capacity is max(count, 10), so the clone starts with at least the minimum size.
			ObjectStack clone = new ObjectStack(count);
			// Shallow copy: both stacks then hold the same action objects.
			Array.Copy(items, 0, clone.items, 0, count);
			clone.count = count;
			clone.version = version;
			return clone;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool Contains(UndoableAction action)
		{
			// Searches only the live range with Array.IndexOf, which compares with Equals; a null
			// argument matches a pushed null entry.
			return Array.IndexOf(items, action, 0, count) >= 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void CopyTo(UndoableAction[] array)
		{
			ValidateCopyTarget(array, 0);
			// Copies bottom-to-top and then reverses the copied range, so array[0] receives the
			// top, matching enumeration order.
			Array.Copy(items, array, count);
			Array.Reverse(array, 0, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void CopyTo(UndoableAction[] array, int index)
		{
			ValidateCopyTarget(array, index);
			// With items [A, B, C] and index 2, array[2..4] ends up as C, B, A.
			Array.Copy(items, 0, array, index, count);
			Array.Reverse(array, index, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ICollection.CopyTo(Array array, int index)
		{
			ValidateCopyTarget(array, index);
			// The cast needs an UndoableAction[]; any other element type throws
			// InvalidCastException.
			CopyTo((UndoableAction[])array, index);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual IStackEnumerator GetEnumerator()
		{
			// The enumerator walks from the top down and throws if Push, Pop or Clear runs before
			// it finishes.
			return new StackEnumerator(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator IEnumerable.GetEnumerator()
		{
			return (IEnumerator)GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void RemoveBottom()
		{
			// Removes the oldest entry by shifting every other one down a slot, e.g. [A, B, C]
			// becomes [B, C] with count 2; cost grows with count.
			if (count != 0)
			{
				for (int i = 0; i < count - 1; i++)
				{
					items[i] = items[i + 1];
				}
				count--;
				// Nulls the slot left duplicated at the old top by the shift.
				items[count] = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual UndoableAction PeekBottom()
		{
			// Empty stacks return null rather than throwing, so null here cannot tell an empty
			// stack from a pushed null; Peek and Pop behave the same.
			if (count == 0)
			{
				return null;
			}
			return items[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual UndoableAction Peek()
		{
			if (count == 0)
			{
				return null;
			}
			return items[count - 1];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual UndoableAction Pop()
		{
			if (count == 0)
			{
				return null;
			}
			version++;
			// Predecrement moves count to the top slot's index, which is read and then nulled.
			UndoableAction result = items[--count];
			items[count] = null;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Push(UndoableAction action)
		{
			// Grows only when full, doubling the length; the floor of ten covers the zero-length
			// array the copying constructors can create, e.g. 0 becomes 10 and 10 becomes 20.
			if (count == items.Length)
			{
				UndoableAction[] array = new UndoableAction[Math.Max(2 * items.Length, 10)];
				Array.Copy(items, array, count);
				items = array;
			}
			version++;
			items[count++] = action;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ObjectStack Synchronized(ObjectStack stack)
		{
			if (stack == null)
			{
				throw new ArgumentNullException(Resources.StringTable.GetString2(766));
			}
			// The wrapper locks on stack.SyncRoot, which for a plain ObjectStack is the stack
			// itself, so a caller can lock that same object around several calls.
			return new SynchronizedStack(stack);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual UndoableAction[] ToArray()
		{
			UndoableAction[] array = new UndoableAction[count];
			Array.Copy(items, array, count);
			// Reversing the whole result puts the top at index 0: pushing A, B, C gives {C, B, A}.
			Array.Reverse(array);
			return array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateIndex(int index)
		{
			// Rejects the position before the first MoveNext (index equals count) and after the
			// last (index below 0).
			if (index < 0 || index >= count)
			{
				throw new InvalidOperationException(Resources.StringTable.GetString2(1162));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateVersion(int expectedVersion)
		{
			if (expectedVersion != version)
			{
				throw new InvalidOperationException(Resources.StringTable.GetString2(1250));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateCopyTarget(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException(Resources.StringTable.GetString2(790));
			}
			if (array.Rank > 1)
			{
				throw new ArgumentException(Resources.StringTable.GetString2(1360), Resources.StringTable.GetString2(790));
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(Resources.StringTable.GetString2(1436), index, Resources.StringTable.GetString2(706));
			}
			if (index > array.Length)
			{
				throw new ArgumentException(Resources.StringTable.GetString2(1460), Resources.StringTable.GetString2(1436));
			}
			// Comparing against array.Length - index avoids overflowing index + count; e.g. length
			// 5, index 3 and count 3 throws because only 2 slots remain.
			if (count > array.Length - index)
			{
				throw new ArgumentException(Resources.StringTable.GetString2(1544), Resources.StringTable.GetString2(790));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ObjectStack()
		{
			// Runs once before first use; LicenseManager.Validate throws LicenseException when the
			// provider grants no valid license.
			LicenseManager.Validate(typeof(ObjectStack));
		}

		[Serializable]
		[LicenseProvider(typeof(LicenseKeyProvider))]
		private sealed class StackEnumerator : IStackEnumerator, IEnumerator
		{
			private readonly ObjectStack stack;

			/// <summary>
			/// Stack version at creation; any later Push, Pop or Clear makes MoveNext, Reset and
			/// Current throw.
			/// </summary>
			private readonly int version;

			/// <summary>
			/// Starts at count, one above the top; MoveNext decrements it, so items run from
			/// count-1 down to 0 and enumeration ends at -1.
			/// </summary>
			private int index;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal StackEnumerator(ObjectStack stack)
			{
				this.stack = stack;
				version = stack.version;
				index = stack.Count;
			}

			public UndoableAction Current
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					stack.ValidateIndex(index);
					stack.ValidateVersion(version);
					return stack.items[index];
				}
			}

			object IEnumerator.Current
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return Current;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool MoveNext()
			{
				stack.ValidateVersion(version);
				// Returns false once index drops below 0, and keeps returning false on later
				// calls.
				return --index >= 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Reset()
			{
				stack.ValidateVersion(version);
				// Only reached when the version still matches; restarts from one above the current
				// top.
				index = stack.Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static StackEnumerator()
			{
				LicenseManager.Validate(typeof(StackEnumerator));
			}
		}

		[Serializable]
		[LicenseProvider(typeof(LicenseKeyProvider))]
		private sealed class SynchronizedStack : ObjectStack
		{
			/// <summary>
			/// The stack that actually holds the entries.
			/// </summary>
			private ObjectStack inner;

			/// <summary>
			/// Lock object taken from the wrapped stack's SyncRoot at construction.
			/// </summary>
			private object root;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal SynchronizedStack(ObjectStack stack) : base(default(InternalMarker))
			{
				root = stack.SyncRoot;
				inner = stack;
			}

			public override int Count
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					bool lockTaken = false;
					int result;
					object obj = default(object);
					try
					{
						// The lockTaken overload lets the finally block release the monitor only
						// if it was acquired; every member below follows this pattern.
						System.Threading.Monitor.Enter(obj = root, ref lockTaken);
						result = inner.Count;
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(obj);
						}
					}
					return result;
				}
			}

			public override bool IsSynchronized
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return true;
				}
			}

			public override object SyncRoot
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return root;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void Clear()
			{
				bool lockTaken = false;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					inner.Clear();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override object Clone()
			{
				bool lockTaken = false;
				object result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					// Clones the wrapped stack under this lock and wraps the copy; the new wrapper
					// locks on the copy's own SyncRoot, not on this root.
					result = new SynchronizedStack((ObjectStack)inner.Clone());
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool Contains(UndoableAction action)
			{
				bool lockTaken = false;
				bool result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					result = inner.Contains(action);
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void CopyTo(UndoableAction[] array)
			{
				bool lockTaken = false;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					inner.CopyTo(array);
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void CopyTo(UndoableAction[] array, int index)
			{
				bool lockTaken = false;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					inner.CopyTo(array, index);
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override IStackEnumerator GetEnumerator()
			{
				bool lockTaken = false;
				IStackEnumerator result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					// Only creating the enumerator happens under the lock; the enumerator then
					// reads inner directly, outside it.
					result = inner.GetEnumerator();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override UndoableAction Peek()
			{
				bool lockTaken = false;
				UndoableAction result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					result = inner.Peek();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override UndoableAction Pop()
			{
				bool lockTaken = false;
				UndoableAction result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					result = inner.Pop();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void Push(UndoableAction action)
			{
				bool lockTaken = false;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					inner.Push(action);
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override UndoableAction[] ToArray()
			{
				bool lockTaken = false;
				UndoableAction[] result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					result = inner.ToArray();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override UndoableAction PeekBottom()
			{
				bool lockTaken = false;
				UndoableAction result;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					result = inner.PeekBottom();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				return result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void RemoveBottom()
			{
				bool lockTaken = false;
				object obj = default(object);
				try
				{
					System.Threading.Monitor.Enter(obj = root, ref lockTaken);
					inner.RemoveBottom();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static SynchronizedStack()
			{
				// Validates the nested wrapper's license the same way as the outer class.
				LicenseManager.Validate(typeof(SynchronizedStack));
			}
		}
	}
}
