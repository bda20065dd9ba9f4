using System.ComponentModel;

namespace norvoTia.sdGeometry
{
  /// <summary>
  /// Enumerator over a list of Point3DEx (<see cref="Point3DEx"/>) objects.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IPoint3DExEnumerator
  {


    #region IPoint3DExEnumerator Members

    /// <summary>
    /// Get the current item in the collection.
    /// </summary>
    Point3DEx Current
    {
      // The property is typed as Point3DEx rather than object, so callers read points without a
      // cast. It only has a meaning after a MoveNext call has returned true.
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
