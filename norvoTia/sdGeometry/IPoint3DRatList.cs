using System.ComponentModel;


namespace norvoTia.sdGeometry
{
	/// <summary>
	/// Represents the interface of the class <see cref="Point3DRatList"/>. <see cref="Point3DRatList"/> is a dynamic list of <see cref="Point3DRat"/>.
	/// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPoint3DRatList:IPoint3DRatCollection
	{
		/// <summary>
		/// Gets whether the list has a fixed size.
		/// </summary>
		bool IsFixedSize
		{
			// A true value means the number of items cannot change. Add, Insert, Remove, RemoveAt
			// and Clear should not be called, although the indexer setter may still be allowed.
			get;
		}
		/// <summary>
		/// Gets whether the list is read-only.
		/// </summary>
		bool IsReadOnly
		{
			// A true value rules out the indexer setter as well as every method that adds or
			// removes items. Callers should check it before they change any rational point.
			get;
		}
		/// <summary>
		/// <see cref="Point3DRatList"/> indexer. Used to get and set items in the list.
		/// </summary>
		Point3DRat this[int index]
		{
			// The index is zero-based, from zero to Count minus one, and Count is inherited from
			// IPoint3DRatCollection. Setting an item replaces it in place, so the positions of the
			// other items stay the same.
			get;set;
		}
		/// <summary>
		/// Add the <see cref="Point3DRat"/> object to the list.
		/// </summary>
		/// <param name="value">The <see cref="Point3DRat"/> to add.</param>
		/// <returns>The position into the <see cref="Point3DRatList"/> where you added the object.</returns>
		int Add(Point3DRat value);
		/// <summary>
		/// Removes all the elements of the list.
		/// </summary>
		void Clear();
		/// <summary>
		/// Determine whether an element is in the <see cref="Point3DRatList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Point3DRat"/> object to be located in the list.</param>
		/// <returns>true if the list contains the object, false if it does not.</returns>
		bool Contains(Point3DRat value);
		/// <summary>
		/// Determines the position of the element inside the list.
		/// </summary>
		/// <param name="value">The <see cref="Point3DRat"/> object to retrieve.</param>
		/// <returns>The position inside the list of the requested object. If the element is not found, the list returns -1.</returns>
		int IndexOf(Point3DRat value);
		/// <summary>
		/// Inserts an <see cref="Point3DRat"/> object to the position specified by the <paramref name="index"/> parameter.
		/// </summary>
		/// <param name="index">The position inside <see cref="Point3DRatList"/> where to enter the object.</param>
		/// <param name="value">The <see cref="Point3DRat"/> object to insert in the list.</param>
		void Insert(int index, Point3DRat value);
		/// <summary>
		/// Remove the first instance of a specific object from the <see cref="Point3DRatList"/>.
		/// </summary>
		/// <param name="value">The <see cref="Point3DRat"/> object to remove.</param>
		void Remove(Point3DRat value);
		/// <summary>
		/// Deletes the object at the specified position.
		/// </summary>
		/// <param name="index">The position inside the list of the object to remove.</param>
		void RemoveAt(int index);
  }
}
