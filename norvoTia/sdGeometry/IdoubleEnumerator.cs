using System;

namespace norvoTia.sdGeometry
{
  /// <summary>
  /// Enumerator over a list of double (<see cref="System.Double"/>) values.
  /// </summary>
  public interface IdoubleEnumerator
  {


    #region IdoubleEnumerator Members

    /// <summary>
    /// Get the current item in the collection.
    /// </summary>
    double Current
    {
      // Because the value is typed as double, walking coordinates needs no unboxing. It is only
      // meaningful after MoveNext has returned true.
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
