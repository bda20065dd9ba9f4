/*
 * Provides a mutable double rectangle with copy, move, centre and size helpers, and a holder that
 * keeps a current and a full rectangle by copying their values in and out.
 */
using norvoTia.sdGeometry;
using Licensing3;

namespace norvoTia.View
{
  [System.ComponentModel.LicenseProvider(typeof(LicenseKeyProvider))]
  public class CRectD
  {
    #region field 

    public double left;
    public double top;
    public double right;
    public double bottom;

    #endregion

    #region constructor and destructor

    public CRectD()
    {
      left = top = right = bottom = 0f;
    }

    public CRectD(double l, double t, double r, double b)
    {
      left = l; top = t; right = r; bottom = b;
    }

    static CRectD()
    {
      System.ComponentModel.LicenseManager.Validate(typeof(CRectD));
    }

    #endregion constructor and destructor

    #region method

    /// <summary>
    /// Copies the four values rather than the reference, and returns this so calls can be chained.
    /// </summary>
    public CRectD Set(CRectD r)
    {
      left = r.left;
      top = r.top;
      right = r.right;
      bottom = r.bottom;

      return this;
    }

    public Point2D Center
    {
      get { return new Point2D((left + right) / 2, (top + bottom) / 2); }
    }
    /// <summary>
    /// Shifts all four edges by the point, so width and height stay the same.
    /// </summary>
    public void Move(Point2D pt)
    {
      left += pt.x;
      right += pt.x;
      top += pt.y;
      bottom += pt.y;
    }
	
    /// <summary>
    /// Edges are never reordered, so a rectangle whose right is less than left or bottom less than
    /// top gives a negative size.
    /// </summary>
    public double Width() { return right - left; }    
    public double Height() { return bottom - top; }
    public void CopyFrom(CRectD d)
    {
      left = d.left;
      top = d.top;
      right = d.right;
      bottom = d.bottom;


    }
    #endregion method
  }


  // perspective view info
  [System.ComponentModel.LicenseProvider(typeof(LicenseKeyProvider))]
  public class PerpectiveInfo
  {
    internal CRectD m_rcPFull;
    internal CRectD m_rcPCurr;

    #region constructor

    public PerpectiveInfo()
    {
      m_rcPCurr = new CRectD();
      m_rcPFull = new CRectD();
    }

    static PerpectiveInfo()
    {
      System.ComponentModel.LicenseManager.Validate(typeof(PerpectiveInfo));
    }

    #endregion constructor

    #region internal functions

    /// <summary>
    /// Stores copies of both rectangles, so later edits to the passed objects leave the saved state
    /// alone; ApplyTo writes them back in the same current-then-full order.
    /// </summary>
    public void Save(CRectD m_rcCurrentTemp, CRectD m_rcFullTemp)
    {
      m_rcPCurr.Set(m_rcCurrentTemp);
      m_rcPFull.Set(m_rcFullTemp);
    }
    public void ApplyTo(CRectD m_rcCurrentTemp, CRectD m_rcFullTemp)
    {
      m_rcCurrentTemp.Set(m_rcPCurr);
      m_rcFullTemp.Set(m_rcPFull);
    }

    #endregion internal functions

  }
}
