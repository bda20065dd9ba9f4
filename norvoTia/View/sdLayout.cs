/*
 * Specialises the viewport as a layout view: the constructor passes the draw area and magnifier
 * flag to the base viewport, drawing defers entirely to the base, and a static constructor adds
 * its own license check.
 */
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.Utility;
using norvoTia.Main;
using Licensing3;

namespace norvoTia.View
{
  [System.ComponentModel.LicenseProvider(typeof(LicenseKeyProvider))]
  public class sdLayout : sdViewport
  {
    #region constructor, destructor

    public sdLayout(sdDrawArea draw, bool createMagnifier) : base(draw, createMagnifier)
    {      
    }

    static sdLayout()
    {
      System.ComponentModel.LicenseManager.Validate(typeof(sdLayout));
    }

    #endregion constructor, destructor

    #region internal functions

    internal override void DrawNorViewEx(IRenderer renderObj)
    {
      base.DrawNorViewEx(renderObj);
    }

    #endregion internal functions

  }
}
