/*
 * Sketches a lightweight polyline. Clicks add vertices, and while a polyline is in progress every
 * mouse move that travels at least mMinSpacing from the last vertex adds another, so moving the
 * cursor traces its path. The first click creates the polyline, enables polar tracking and starts
 * the rubber-band preview. The preview's handler keeps the vertex at pDragHandleNum under the
 * cursor. Each added vertex gets a LineSection with zero width and bulge -0.5. Escape drops the
 * last vertex, adds the polyline to the drawing and ends the preview.
 */
using System.Collections.Generic;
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

namespace norvoTia.CustomTools.PolylineDrawing
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  internal class PolylineTool : sdTool
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    static PolylineTool()
    {
      LicenseManager.Validate(typeof(PolylineTool));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PolylineTool()
    {
    }

    private sdLwPolyline mPolyline = null;

    sdGeometry.Point2D mDownPoint = new sdGeometry.Point2D();
    sdGeometry.Point2D mMovePoint = new sdGeometry.Point2D();
    sdGeometry.Point3D mLastVertex = new sdGeometry.Point3D();
    /// <summary>
    /// World-space length of 10 screen pixels, measured when the polyline was started and kept for
    /// the rest of that polyline.
    /// </summary>
    double mMinSpacing = 1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
    {
      End = false;
      sdGeometry.Point2D PickPt2D = new sdGeometry.Point2D(b.X, b.Y);

      if (null == mPolyline)
      {
        this.EnablePolar(a);
        sdGeometry.Point3D MapPt = a.GetMapPoint(PickPt2D);

        mPolyline = a.CreateLwPolyline();
        mPolyline.AddVertex(MapPt);

        this.pDragHandleNum = 0;
        a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);
        List<sdBase> Entities = new List<sdBase>();
        Entities.Add(mPolyline);
        a.GetRubberXorTool().Start(Entities);


        // Maps two screen points 10 pixels apart horizontally; at a scale of 0.5 world units per
        // pixel the spacing becomes 5.
        sdGeometry.Point3D FirstPt = a.GetMapPoint(new sdGeometry.Point2D(0, 0));
        sdGeometry.Point3D RefPt = a.GetMapPoint(new sdGeometry.Point2D(10, 0));
        mMinSpacing = FirstPt.Distance(RefPt);
      }

      sdGeometry.Point3D pPoint = a.GetMapPoint(PickPt2D);
      if (OSnapType.none != a.Osnap.SnapType)
      {
        // With snapping on, the floating vertex is moved to the snap point between erasing and
        // redrawing the XOR preview.
        if (pDragHandleNum != -1)
        {
          if (a.Osnap.SnapType != OSnapType.none)
          {
            a.GetRubberXorTool().RemoveExisting();
            mPolyline.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
            a.GetRubberXorTool().RedrawExistingDrawing();
          }
        }
        pPoint = a.Osnap.WorldPoint;
      }

      // First-click trace: the vertices become [P0, P0] and pDragHandleNum goes from 0 to 1, so
      // the second copy is the floating vertex and polar tracking starts from vertex 0.
      mPolyline.AddVertex(pPoint);

      LineSection LS = new LineSection();
      LS.StartWidth = 0;
      LS.EndWidth = 0;
      LS.Bulge = -0.5;
      mPolyline.AddLineSection(LS);

      pDragHandleNum++;
      DragMode = DrawStateHolder.DragModeType.Finish;

      // Polar tracking measures from the vertex before the floating one, which is the last fixed
      // vertex.
      int num = pDragHandleNum - 1;
      if (num >= 0 && a.EnablePolar)
      {
        a.Polar.FirstPoint = mPolyline.VertexList[num];
      }

      mDownPoint = new sdGeometry.Point2D(b.X, b.Y);
      mMovePoint = new sdGeometry.Point2D(b.X, b.Y);

      mLastVertex = pPoint;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
    {
      sdGeometry.Point2D PickPt2D = new sdGeometry.Point2D(b.X, b.Y);
      sdGeometry.Point3D pPoint = a.GetMapPoint(PickPt2D);

      double myDist = mLastVertex.Distance(pPoint);

      // There is no button check, so any move adds a vertex once the distance reaches mMinSpacing.
      // For example, with spacing 5 and the last vertex at (0,0), a move to (3,4) adds a vertex
      // and makes (3,4) the new reference.
      if (null != mPolyline && myDist >= mMinSpacing)
      {
        mPolyline.AddVertex(pPoint);

        LineSection LS = new LineSection();
        LS.StartWidth = 0;
        LS.EndWidth = 0;
        LS.Bulge = -0.5;
        mPolyline.AddLineSection(LS);

        pDragHandleNum++;
        DragMode = DrawStateHolder.DragModeType.Finish;

        mLastVertex = pPoint;
      }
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
        if (null != mPolyline)
        {
          // The last vertex is the one tracking the cursor, so it is removed before the polyline
          // is committed.
          mPolyline.VertexList.RemoveAt(mPolyline.VertexList.Count - 1);
          a.AddObject(mPolyline);
        }


        a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
        a.GetRubberXorTool().End();

        if (null != mPolyline)
        {
          mPolyline.Regen();
          mPolyline = null;
        }
        this.InitializeDrawing(a);
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRubberMouseMove(object a, sdGeometry.Point2D WindowPos)
    {
      if (null != mPolyline)
      {
        mPolyline.SetWindowVertex(this.pDragHandleNum, WindowPos);
      }
    }
  }
}
