using System.ComponentModel;


namespace norvoTia.sdGeometry
{
  /// <summary>
  /// Represents the interface of the class <see cref="Point3DList"/>. <see cref="Point3DList"/> is a dynamic list of <see cref="Point3D"/>.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal interface IPoint3DList:IPoint3DCollection
  {
	/// <summary>
	/// Gets whether the list has a fixed size.
	/// </summary>
	bool IsFixedSize
	{
	  // This mirrors the Point3DEx list contract. A true value means Add, Insert, Remove, RemoveAt
	  // and Clear are off limits, while the indexer setter may still work.
	  get;
	}
	/// <summary>
	/// Gets whether the list is read-only.
	/// </summary>
	bool IsReadOnly
	{
	  // A true value rules out the indexer setter and every method that changes the list. Callers
	  // that edit shape coordinates should test this first.
	  get;
	}
	/// <summary>
	/// <see cref="Point3DList"/> indexer. Used to get and set items in the list.
	/// </summary>
	Point3D this[int index]
	{
	  // The index is zero-based, from zero to Count minus one, and Count comes from
	  // IPoint3DCollection. Assigning an item overwrites that slot, and the positions of the other
	  // items stay the same.
	  get;set;
	}
	/// <summary>
	/// Add the <see cref="Point3D"/> object to the list.
	/// </summary>
	/// <param name="value">The <see cref="Point3D"/> to add.</param>
	/// <returns>The position into the <see cref="Point3DList"/> where you added the object.</returns>
	int Add(Point3D value);
	/// <summary>
	/// Removes all the elements of the list.
	/// </summary>
	void Clear();
	/// <summary>
	/// Determine whether an element is in the <see cref="Point3DList"/>.
	/// </summary>
	/// <param name="value">The <see cref="Point3D"/> object to be located in the list.</param>
	/// <returns>true if the list contains the object, false if it does not.</returns>
	bool Contains(Point3D value);
	/// <summary>
	/// Determines the position of the element inside the list.
	/// </summary>
	/// <param name="value">The <see cref="Point3D"/> object to retrieve.</param>
	/// <returns>The position inside the list of the requested object. If the element is not found, the list returns -1.</returns>
	int IndexOf(Point3D value);
	/// <summary>
	/// Inserts an <see cref="Point3D"/> object to the position specified by the <paramref name="index"/> parameter.
	/// </summary>
	/// <param name="index">The position inside <see cref="Point3DList"/> where to enter the object.</param>
	/// <param name="value">The <see cref="Point3D"/> object to insert in the list.</param>
	void Insert(int index, Point3D value);
	/// <summary>
	/// Remove the first instance of a specific object from the <see cref="Point3DList"/>.
	/// </summary>
	/// <param name="value">The <see cref="Point3D"/> object to remove.</param>
	void Remove(Point3D value);
	/// <summary>
	/// Deletes the object at the specified position.
	/// </summary>
	/// <param name="index">The position inside the list of the object to remove.</param>
	void RemoveAt(int index);
  }
}
