using System.ComponentModel;

namespace norvoTia.sdGeometry
{
  /// <summary>
  /// Enumerator over a list of Point3DRat (<see cref="Point3DRat"/>) objects.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IPoint3DRatEnumerator
  {


    #region IPoint3DRatEnumerator Members

    /// <summary>
    /// Get the current item in the collection.
    /// </summary>
    Point3DRat Current
    {
      // The property is typed as Point3DRat, so loops over rational points need no cast. Read it
      // only after MoveNext has returned true.
      get;
    }

    /// <summary>
    /// Move to the next item in the list.
    /// </summary>
    /// <returns>true if can move forward one item, false if at the end of the list.</returns>
    bool MoveNext();

    /// <summary>
    /// Reset to list.
    /// </summary>
    void Reset();

    #endregion
  }
}
