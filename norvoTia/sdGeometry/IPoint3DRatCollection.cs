using System.ComponentModel;

namespace norvoTia.sdGeometry
{
  /// <summary>
  /// Interface of basic intrinsic collection of objects.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal interface IPoint3DRatCollection
  {
    /// <summary>
    /// Gets the number of elements actually contained in this collection.
    /// </summary>
    int Count
    {
      // The base contract for the rational point list. Count is the number of stored items, not
      // any reserved capacity, and it bounds both the list indexer and CopyTo.
      get;
    }

    /// <summary>
    /// Gets a value indicating whether access to this collection is synchronized (thread safe).
    /// </summary>
    bool IsSynchronized
    {
      // When this is false, callers that share the collection across threads should lock on
      // SyncRoot around every access, including a full enumeration.
      get;
    }

    /// <summary>
    /// Gets an object that can be used to synchronize access to this collection.
    /// </summary>
    object SyncRoot
    {
      // Every caller should lock on this same object so that their locks exclude each other. The
      // collection itself is not meant to be used as the lock.
      get;
    }

    /// <summary>
    /// Copy the entire collection to a compatible 
    /// one-dimensional array, starting at the specified 
    /// index of the target array. 
    /// </summary>
    /// <param name="array">The one-dimensional array
    /// that is the destination of the elements copied 
    /// from this collection.</param>
    /// <param name="arrayIndex">The zero-based index 
    /// in array at which copying begins.</param>
    void CopyTo(Point3DRat[] array, int arrayIndex);

    /// <summary>
    /// Returns an enumerator that can iterate through 
    /// the items of this collection. 
    /// </summary>
    /// <returns>An object that implements 
    /// <see cref="IPoint3DRatEnumerator"/>, and 
    /// which can iterate through the items 
    /// of this collection.</returns>
    IPoint3DRatEnumerator GetEnumerator();
  }
}
