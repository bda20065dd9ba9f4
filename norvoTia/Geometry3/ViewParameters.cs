/*
 * Holds seven float values in a sequentially laid-out struct so they can be moved to and from a
 * float array in a fixed field order.
 */
using System.Runtime.InteropServices;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.View;

namespace Geometry3
{
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
  struct ViewParameters
  {
    public float Component0, Component1, Component2, Component3, Component4, Component5, Component6;

    #region constructor

    /// <summary>
    /// Reads indices 0 to 6 only; a shorter array throws IndexOutOfRangeException and any extra
    /// elements are ignored.
    /// </summary>
    public ViewParameters(float[] l) :
      this()
    {
      Component0 = l[0];
      Component1 = l[1];
      Component2 = l[2];
      Component3 = l[3];
      Component4 = l[4];
      Component5 = l[5];
      Component6 = l[6];
    }

    static ViewParameters()
    {
      System.ComponentModel.LicenseManager.Validate(typeof(ViewParameters));
    }

    #endregion constructor

    #region method
    /// <summary>
    /// The target array must hold at least seven elements.
    /// </summary>
    public void CopyTo(float[] a)
    {
      a[0] = Component0;
      a[1] = Component1;
      a[2] = Component2;
      a[3] = Component3;
      a[4] = Component4;
      a[5] = Component5;
      a[6] = Component6;
    }

    #endregion method
  }
}
