using System;

namespace norvoTia.sdGeometry
{
  /// <summary>
  /// Enumerator over a list of int (<see cref="System.Int32"/>) values.
  /// </summary>
  public interface IintEnumerator
  {


    #region IintEnumerator Members

    /// <summary>
    /// Get the current item in the collection.
    /// </summary>
    int Current
    {
      // Because the value is typed as int, there is no unboxing from object. Read it only after a
      // MoveNext call that returned true.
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
