/*
 * Builds one multi-vertex curve from successive clicks and commits it on Escape. The first click
 * creates the curve with a vertex at the pick point and starts the rubber-band preview. Each
 * click, the first included, appends a vertex that becomes the floating one; OnRubberMouseMove
 * moves it with the cursor, and pDragHandleNum holds its index. Escape adds the curve to the
 * drawing, floating vertex included, ends the preview and clears mCurve so the next click starts a
 * new curve.
 */
using System.Collections.Generic;
using norvoTia.Tools;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.Main;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using norvoTia.Utility;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.CustomTools.CurveDrawing
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  internal class CurveTool : sdTool
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    static CurveTool()
    {
      LicenseManager.Validate(typeof(CurveTool));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CurveTool()
    {
    }

    private sdCurve mCurve = null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
    {
      End = false;
      sdGeometry.Point2D PickPt2D = new sdGeometry.Point2D(b.X, b.Y);

      if (null == mCurve)
      {
        sdGeometry.Point3D MapPt = a.GetMapPoint(PickPt2D);

        mCurve = a.CreateCurve();
        mCurve.AddVertex(MapPt);
        this.pDragHandleNum = 0;
        a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);

        List<sdBase> Entities = new List<sdBase>();
        Entities.Add(mCurve);
        a.GetRubberXorTool().Start(Entities);
      }

      // Trace: a first click at P0 gives vertices [P0, P0] and handle 1. A second click at P1
      // leaves vertex 1 where the cursor left it, or at the snap point, and appends P1 as vertex
      // 2, the new floating vertex.
      sdGeometry.Point3D tmpPoint = a.GetMapPoint(PickPt2D);
      if (OSnapType.none != a.Osnap.SnapType)
      {
        if (pDragHandleNum != -1)
        {
          mCurve.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
          a.Refresh();
        }
        tmpPoint = a.Osnap.WorldPoint;
      }

      mCurve.AddVertex(tmpPoint);
      this.pDragHandleNum++;
      // Recomputes the curve's drawn points after every added vertex so the preview matches the
      // vertex list.
      mCurve.UpdateCurvePoints();
      DragMode = DrawStateHolder.DragModeType.Finish;

    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
    {
      a.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(b.X, b.Y));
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

        a.AddObject(mCurve);

        // Removing a freshly built delegate works because delegates compare equal by target and
        // method, so this detaches the handler added on the first click.
        a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
        a.GetRubberXorTool().End();

        if (null != mCurve)
        {
          mCurve.Regen();
          mCurve = null;
        }
        this.InitializeDrawing(a);

      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRubberMouseMove(object a, sdGeometry.Point2D WindowPos)
    {
      if (null != HandleMoveLine)
      {
        HandleMoveLine.SetWindowVertex(1, WindowPos);
      }

      if (null != mCurve)
      {
        mCurve.SetWindowVertex(this.pDragHandleNum, WindowPos);
      }
    }
  }
}
