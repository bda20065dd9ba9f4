using System.ComponentModel;


namespace norvoTia.sdGeometry
{
	/// <summary>
	/// Represents the interface of the class <see cref="Point3DExList"/>. <see cref="Point3DExList"/> is a dynamic list of <see cref="Point3DEx"/>.
	/// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPoint3DExList:IPoint3DExCollection
	{
		/// <summary>
		/// Gets whether the list has a fixed size.
		/// </summary>
		bool IsFixedSize
		{
			// When this is true, the contract expects callers not to use Add, Insert, Remove,
			// RemoveAt or Clear, although the indexer setter may still be allowed.
			get;
		}
		/// <summary>
		/// Gets whether the list is read-only.
		/// </summary>
		bool IsReadOnly
		{
			// When this is true, callers should treat the indexer setter and every method that
			// changes the list as unavailable. Check it before any edit made through this
			// interface.
			get;
		}
		/// <summary>
		/// <see cref="Point3DExList"/> indexer. Used to get and set items in the list.
		/// </summary>
		Point3DEx this[int index]
		{
			// The index is zero-based. It should lie in the range from zero to Count minus one,
			// where Count is inherited from IPoint3DExCollection. Setting an item replaces the one
			// at that position instead of shifting the others.
			get;set;
		}
		/// <summary>
		/// Add the <see cref="Point3DEx"/> object to the list.
		/// </summary>
		/// <param name="value">The <see cref="Point3DEx"/> to add.</param>
		/// <returns>The position into the <see cref="Point3DExList"/> where you added the object.</returns>
		int Add(Point3DEx value);
		/// <summary>
		/// Removes all the elements of the list.
		/// </summary>
		void Clear();
		/// <summary>
		/// Determine whether an element is in the <see cref="Point3DExList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Point3DEx"/> object to be located in the list.</param>
		/// <returns>true if the list contains the object, false if it does not.</returns>
		bool Contains(Point3DEx value);
		/// <summary>
		/// Determines the position of the element inside the list.
		/// </summary>
		/// <param name="value">The <see cref="Point3DEx"/> object to retrieve.</param>
		/// <returns>The position inside the list of the requested object. If the element is not found, the list returns -1.</returns>
		int IndexOf(Point3DEx value);
		/// <summary>
		/// Inserts an <see cref="Point3DEx"/> object to the position specified by the <paramref name="index"/> parameter.
		/// </summary>
		/// <param name="index">The position inside <see cref="Point3DExList"/> where to enter the object.</param>
		/// <param name="value">The <see cref="Point3DEx"/> object to insert in the list.</param>
		void Insert(int index, Point3DEx value);
		/// <summary>
		/// Remove the first instance of a specific object from the <see cref="Point3DExList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Point3DEx"/> object to remove.</param>
		void Remove(Point3DEx value);
		/// <summary>
		/// Deletes the object at the specified position.
		/// </summary>
		/// <param name="index">The position inside the list of the object to remove.</param>
		void RemoveAt(int index);
  }
}
