/*
 * Draws a calibration overlay by passing its stored viewport to the renderer's DrawCalibrate; the
 * four margin fields are public for callers to set.
 */
using norvoTia.Main;
using norvoTia.View;
using norvoTia.External.Rendering;
using Licensing3;

namespace Calibration
{
  // drawing PlotCalibration

  [System.ComponentModel.LicenseProvider(typeof(LicenseKeyProvider))]
  class CalibrationOverlay
  {
    #region field
    public int MarginLeft;
    public int MarginTop;
    public int MarginRight;
    public int MarginBottom;

    sdViewport _viewport;
    #endregion field

    #region constructor and destructor

    public CalibrationOverlay()
    {      
    }    

    static CalibrationOverlay()
    {
      // Validate throws LicenseException when no license is granted, which makes the type
      // unusable.
      System.ComponentModel.LicenseManager.Validate(typeof(CalibrationOverlay));
    }

    #endregion constructor and destructor

    #region internal functions

    internal void Draw(IRenderer renderer)
    {
      renderer.DrawCalibrate(_viewport);
    }

    #endregion internal functions
  }
}
