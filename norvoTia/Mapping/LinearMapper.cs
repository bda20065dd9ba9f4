/*
 * Maps points between a source (view) rectangle and a target (paper) rectangle using one uniform
 * scale, a flipped Y axis and centring. Each setter recomputes the shared scale and offset fields,
 * which MapX/MapY and UnmapX/UnmapY then apply in opposite directions.
 */
using System;
using norvoTia.External.Rendering;
using Licensing3;

namespace Mapping
{
  [System.ComponentModel.LicenseProvider(typeof(LicenseKeyProvider))]
  class LinearMapper
  {
    #region field

    public double Epsilon;
    bool bWInvertY;
    double m_fScaleX;
    double m_fScaleY;
    double m_fOffsetX;
    double m_fOffsetY;

    double[] VerXArray;
    double[] PaperArray;

    #endregion field
    #region constructor and destructor

    public LinearMapper()
    {
      Epsilon = 1.1920928955078125E-07;
      VerXArray = new double[4];
      PaperArray = new double[4];

      VerXArray[0] = VerXArray[1] = -1;
      VerXArray[2] = VerXArray[3] = 1;

      PaperArray[0] = PaperArray[1] = -1;
      PaperArray[2] = PaperArray[3] = 1;

      // With both rectangles at (-1,-1)-(1,1), scale X is 1, scale Y is -1 and both offsets are 0,
      // so MapY just negates.
      UpdateTransform();
    }

    static LinearMapper()
    {
      System.ComponentModel.LicenseManager.Validate(typeof(LinearMapper));
    }

    #endregion constructor and destructor

    #region internal function

    // set View rectangle
    public void SetSourceRect(double x1, double y1, double x2, double y2)
    {
      VerXArray[0] = Math.Min(x1, x2);
      VerXArray[1] = Math.Min(y1, y2);
      VerXArray[2] = Math.Max(x1, x2);
      VerXArray[3] = Math.Max(y1, y2);
      UpdateTransform();
    }

    // set Paper rectangle
    public void SetTargetRect(double x1, double y1, double x2, double y2)
    {
      PaperArray[0] = Math.Min(x1, x2);
      PaperArray[1] = Math.Min(y1, y2);
      PaperArray[2] = Math.Max(x1, x2);
      PaperArray[3] = Math.Max(y1, y2);
      UpdateTransform();
    }

    double CalcScale(double min_x, double max_x, double min_x_paper, double max_x_paper)
    {
      double Xlength = max_x - min_x;
      // A source span no wider than Epsilon falls back to scale 1 instead of dividing by almost
      // zero.
      if (Math.Abs(Xlength) > Epsilon)
        return (max_x_paper - min_x_paper) / Xlength;
      else
        return 1;
    }
    // determine the scale and offset value.
    private void UpdateTransform()
    {
      m_fScaleX = CalcScale(VerXArray[0], VerXArray[2], PaperArray[0], PaperArray[2]);
      // Target Y bounds are passed max-first, which makes scale Y negative so larger source Y maps
      // to smaller paper Y.
      m_fScaleY = CalcScale(VerXArray[1], VerXArray[3], PaperArray[3], PaperArray[1]);

      // Both axes take the smaller magnitude so the source fits without distortion; source
      // (0,0)-(10,5) onto paper (0,0)-(100,100) gives 10 and -20, reduced to 10 and -10.
      float Min = (float)Math.Min(Math.Abs(m_fScaleX), Math.Abs(m_fScaleY));
      m_fScaleX = (m_fScaleX > 0) ? Min : -Min;
      m_fScaleY = (m_fScaleY > 0) ? Min : -Min;
  
      // Offsets place the source centre on the target centre: in that example offset X is
      // (100-100)/2=0 and offset Y is (100+50)/2=75, so source Y 0..5 lands on 75..25.
      m_fOffsetX = (PaperArray[0] + PaperArray[2] - (VerXArray[0] + VerXArray[2]) * m_fScaleX) * 0.5;
      m_fOffsetY = (PaperArray[1] + PaperArray[3] - (VerXArray[1] + VerXArray[3]) * m_fScaleY) * 0.5;
    }

    // View to Paper
    public double MapX(double x)
    {
      return m_fScaleX * x + m_fOffsetX;
    }

    public double MapY(double y)
    {
      return m_fScaleY * y + m_fOffsetY;
    }

    // Paper to View
    public double UnmapX(double x)
    {
      // Inverts MapX and needs a nonzero scale.
      return (x - m_fOffsetX) / m_fScaleX;
    }
    public double UnmapY(double y)
    {
      return (y - m_fOffsetY) / m_fScaleY;
    }
    #endregion internal function

  }

}
