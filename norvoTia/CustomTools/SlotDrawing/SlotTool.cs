/*
 * Places a closed two-vertex lightweight polyline centered on each clicked point, sized from start
 * and end offsets typed at the command line. InputText collects the two offsets and Initialize
 * clears them. OnMouseDown adds a polyline to the drawing at once and updates the command prompt.
 * OnRubberMouseMove moves vertex 0 of each object in mPreviewObjects to the cursor, using
 * mDrawArea to map the cursor into world space. Escape disposes those objects, ends the
 * rubber-band preview and zeroes the offsets.
 */
using System.Collections.Generic;
using System.Text;
using norvoTia.Tools;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.Main;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using norvoTia.Utility;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.CustomTools.SlotDrawing
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  internal class SlotTool : sdTool
  {
    sdGeometry.Point2D mDownPoint = new sdGeometry.Point2D();
    sdGeometry.Point2D mMovePoint = new sdGeometry.Point2D();
    sdGeometry.Point3D mLastPoint = new sdGeometry.Point3D();
    double mMinSpacing = 1;

    List<sdBase> mPreviewObjects = new List<sdBase>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    static SlotTool()
    {
      LicenseManager.Validate(typeof(SlotTool));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SlotTool()
    {
    }
    
    /// <summary>
    /// Stored by Initialize and by each click because the rubber-band handler receives only a
    /// window position and needs the draw area to map it.
    /// </summary>
    sdDrawArea mDrawArea = null;
    double mLength = 0;
    double mHeight = 0;
    double mStartOffset = 0;
    double mEndOffset = 0;

    /// <summary>
    /// Offsets typed by the user, in order; holds at most two values, start then end.
    /// </summary>
    List<double> mInputValues = new List<double>();


    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetPreview(sdDrawArea a)
    {

    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitialAction(norvoTia.Utility.sdInterpreter a)
    {
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InputText(string a, sdInterpreter b)
    {
      // Once two values are held, further input is ignored until Initialize clears the list;
      // Escape zeroes the offsets but leaves the list as it is.
      if (mInputValues.Count == 2)
        return;

      double ret = 0;
      if (double.TryParse(a, out ret))
      {
        // Non-numbers and values of zero or less are dropped: typing 3, -1 and 7 stores [3, 7],
        // giving start 3 and end 7.
        if (ret > 0)
          mInputValues.Add(ret);
        if (mInputValues.Count == 2)
        {
          mStartOffset = mInputValues[0];
          mEndOffset = mInputValues[1];
        }
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Initialize(sdDrawArea a)
    {
      mDrawArea = a;
      mStartOffset = 0;
      mEndOffset = 0;
      mInputValues.Clear();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
    {
      mDrawArea = a;
      End = false;
      sdGeometry.Point2D PickPt2D = new sdGeometry.Point2D(b.X, b.Y);

      sdGeometry.Point3D pPoint = a.GetMapPoint(PickPt2D);
      if (OSnapType.none != a.Osnap.SnapType)
      {
        pPoint = a.Osnap.WorldPoint;
      }

      {
        sdLwPolyline Poly = a.AddLwPolyline();

        // Worked example: start 3 and end 7 give Width 4, and each vertex sits 3 + 4/2 = 5 units
        // left or right of the pick point at the same y, with z forced to 0. With both offsets at
        // 0 the two vertices coincide at the pick point.
        double Width = mEndOffset - mStartOffset;

        sdGeometry.Point3D tPt = new sdGeometry.Point3D(pPoint.x - (mStartOffset + Width / 2), pPoint.y, 0);
        Poly.AddVertex(tPt);
        tPt = new sdGeometry.Point3D(pPoint.x + (mStartOffset + Width / 2), pPoint.y, 0);
        Poly.AddVertex(tPt);

        // Indexing sections by vertex count expects LineSections to hold an entry for each vertex.
        // With two vertices these are sections 0 and 1, and both get the full width and bulge -1
        // before the polyline is closed.
        LineSection LS = Poly.LineSections[Poly.VertexList.Count - 2];
        LS.StartWidth = Width;
        LS.EndWidth = Width;
        LS.Bulge = -1;

        LS = Poly.LineSections[Poly.VertexList.Count - 1];
        LS.StartWidth = Width;
        LS.EndWidth = Width;
        LS.Bulge = -1;

        Poly.Closed = true;
        Poly.Regen();


        // Puts the picked point's text into the input box and sets the command prompt to ask for a
        // width.
        a.Inter.FillInputBox(pPoint.GetString(4));
        a.Inter.UpdateCommandText("폭 선택 : ");
        a.Refresh();

      }

      mDownPoint = new sdGeometry.Point2D(b.X, b.Y);
      mMovePoint = new sdGeometry.Point2D(b.X, b.Y);

      mLastPoint = pPoint;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
    {
      a.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(b.X, b.Y));

      mMovePoint = new sdGeometry.Point2D(b.X, b.Y);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
    {
      base.OnMouseUp(a, b);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
    {
      if (b.KeyValue == (int)Keys.Escape)
      {
        // Disposing and clearing the preview objects leaves OnRubberMouseMove with nothing to move
        // if the handler is still attached.
        for (int loop = 0; loop < mPreviewObjects.Count; loop++)
        {
          mPreviewObjects[loop].Dispose();
        }
        mPreviewObjects.Clear();

        a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
        a.GetRubberXorTool().End();

        this.InitializeDrawing(a);
        mStartOffset = 0;
        mEndOffset = 0;
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRubberMouseMove(object a, sdGeometry.Point2D WindowPos)
    {
      if (mPreviewObjects.Count > 0)
      {
        sdGeometry.Point3D tPt2 = mDrawArea.GetMapPoint(WindowPos);

        for (int i = 0; i < mPreviewObjects.Count; i++)
        {
          mPreviewObjects[i].SetWindowVertex(0, WindowPos);
        }

        mLastPoint = tPt2;
      }
    }
  }
}
