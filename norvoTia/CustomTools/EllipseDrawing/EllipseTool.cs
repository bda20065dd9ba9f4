/*
 * Draws an ellipse in three clicks, with mClickCount tracking the step. Click one starts
 * HandleMoveLine at the center, and its far end follows the cursor. Click two creates the ellipse
 * from that line's start, length and angle and previews both. Click three sets the other
 * semi-axis, adds the ellipse to the drawing and deletes the helper line. OnRubberMouseMove keeps
 * the helper line and the ellipse handle under the cursor, and Escape discards whatever is in
 * progress.
 */
using System;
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
using norvoTia.View;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace norvoTia.CustomTools.EllipseDrawing
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  internal class EllipseTool : sdTool
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    static EllipseTool()
    {
      LicenseManager.Validate(typeof(EllipseTool));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EllipseTool()
    {
    }

    private sdEllipse mEllipse = null;

    /// <summary>
    /// Step counter: 0 when idle, 2 after the first click, 3 after the second; committing the
    /// ellipse resets it to 0.
    /// </summary>
    int mClickCount = 0;


    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
    {
      End = false;
      sdGeometry.Point2D PickPt2D = new sdGeometry.Point2D(b.X, b.Y);
      sdGeometry.Point3D pPoint = a.GetMapPoint(PickPt2D);

      if (mClickCount == 2)
      {
        a.Selections.Initialize();
        pPoint = a.GetMapPoint(PickPt2D);

        sdViewport Viewport = a.GetActiveViewport();

        if (a.Osnap.SnapType != OSnapType.none)
        {
          pPoint = a.Osnap.WorldPoint;
        }

        // The first axis comes from the helper line. Its direction, measured against the
        // viewport's X axis, gives the rotation, and its length serves as both radii until the
        // cursor sets the second one.
        sdGeometry.Point3D MoveDirection = (HandleMoveLine.VertexList[1] - HandleMoveLine.VertexList[0]);
        MoveDirection.Normalize();
        double ang = sdGeometry.sdMath.GetAngle(Viewport.AxisX, MoveDirection);

        double Dist = HandleMoveLine.VertexList[0].Distance(HandleMoveLine.VertexList[1]);

        mEllipse = a.CreateEllipse(HandleMoveLine.VertexList[0], Dist, Dist, ang);
        pDragHandleNum = 2;

        List<sdBase> Entities = new List<sdBase>();
        Entities.Add(mEllipse);
        Entities.Add(HandleMoveLine);
        a.GetRubberXorTool().Start(Entities);
        a.Refresh();
      }


      // Only the first click of a new ellipse gets here. Resetting mClickCount to 0 first means a
      // count left at 3 by Escape still leads into the same click sequence.
      if (null == mEllipse)
      {
        mClickCount = 0;


        mClickCount++;
        this.HandleMoveLine = this.CreateLine(pPoint, pPoint, a);
        this.pDragHandleNum = 1;
        a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);
        List<sdBase> Entities = new List<sdBase>();
        Entities.Add(HandleMoveLine);
        a.GetRubberXorTool().Start(Entities);
      }
      // Clicks one and two stop here after advancing the counter; only the third click falls
      // through to commit the ellipse.
      if (mClickCount < 3)
      {
        lastPoint = pPoint;
        DragMode = DrawStateHolder.DragModeType.Finish;
        mClickCount++;

        return;
      }

      if (a.Osnap.SnapType != OSnapType.none)
      {
        mEllipse.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
      }

      a.AddObject(mEllipse);
      a.Selections.Initialize();

      Initialize(a);
      mEllipse.Regen();
      mEllipse = null;
      mClickCount = 0;

      a.DeleteObj(HandleMoveLine);
      HandleMoveLine = null;
      a.GetRubberXorTool().End();
      a.Refresh();


    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
    {
      // With no ellipse and no helper line nothing is being drawn, so cursor moves are not passed
      // to the rubber-band tool.
      if (null == mEllipse && null == HandleMoveLine)
      {
        return;
      }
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
        // Before the second click only the helper line exists, so it is deleted and the counter
        // reset. After the second click, the block below removes both the helper line and the
        // uncommitted ellipse.
        if (mClickCount < 3)
        {
          mClickCount = 0;
          a.DeleteObj(HandleMoveLine);
        }

        a.GetRubberXorTool().End();

        if (null != mEllipse)
        {
          a.DeleteObj(HandleMoveLine);
          HandleMoveLine = null;
          mEllipse.Regen();
          mEllipse = null;
        }
        InitializeDrawing(a);
        a.Refresh();
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRubberMouseMove(object a, sdGeometry.Point2D WindowPos)
    {
      if (null != HandleMoveLine)
      {
        HandleMoveLine.SetWindowVertex(1, WindowPos);
      }

      if (null != mEllipse)
      {
        mEllipse.SetWindowVertex(this.pDragHandleNum, WindowPos);

        // Both semi-axes are distances from VertexList[0]. For example, if vertex 1 is 5 units
        // away and the cursor-driven vertex 2 is 2 units away, SetEllipse(5, 2) is called.
        double a2d = mEllipse.VertexList[0].Distance(mEllipse.VertexList[1]);
        double b2d = mEllipse.VertexList[0].Distance(mEllipse.VertexList[this.pDragHandleNum]);
        mEllipse.SetEllipse(a2d, b2d);
      }
    }
  }
}
