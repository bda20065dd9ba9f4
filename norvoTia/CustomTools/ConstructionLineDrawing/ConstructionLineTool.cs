/*
 * Draws construction lines that all pass through one base point. The first click sets mBasePoint,
 * and each later click commits the line previewed so far and starts a new one from the same base
 * point. OnMouseDown builds each line and hands it to the draw area's rubber-band (XOR) tool.
 * OnMouseMove passes the cursor to that tool, and OnRubberMouseMove, subscribed on the first
 * click, moves the line's free vertex. Escape drops the uncommitted line, unsubscribes the handler
 * and ends the preview.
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

namespace norvoTia.CustomTools.ConstructionLineDrawing
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  internal class ConstructionLineTool : sdTool
  {
    /// <summary>
    /// World-space anchor, set on the first click and shared by every line until the tool is reset.
    /// </summary>
    sdGeometry.Point3D mBasePoint = new sdGeometry.Point3D(0, 0, 0);

    [MethodImpl(MethodImplOptions.NoInlining)]
    static ConstructionLineTool()
    {
      // The static constructor runs once, before the type is first used; if
      // LicenseManager.Validate throws, the type fails to initialize and no instance can be
      // created.
      LicenseManager.Validate(typeof(ConstructionLineTool));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ConstructionLineTool()
    {
    }

    private sdConstructionLine mConstructionLine = null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnMouseDown(norvoTia.Main.sdDrawArea a, norvoTia.External.Rendering.sdMouseEventArgs b)
    {
      End = false;

      // A non-null line means this is a later click: the line whose end followed the cursor is
      // regenerated and added to the drawing before a new line replaces it.
      if (null != mConstructionLine)
      {
        mConstructionLine.Regen();
        a.AddObject(mConstructionLine);
      }
      else
      {
        a.GetRubberXorTool().mouseMove += new RubberXorMouseMove(this.OnRubberMouseMove);
        mBasePoint = a.GetMapPoint(new sdGeometry.Point2D(b.X, b.Y));
      }

      a.Selections.Initialize();

      sdGeometry.Point2D PickPt2D = new sdGeometry.Point2D(b.X, b.Y);
      sdGeometry.Point3D pPoint = a.GetMapPoint(PickPt2D);

      if (a.Osnap.SnapType != OSnapType.none)
      {
        // Moves the dragged vertex to the snap point, erasing the XOR preview before the change
        // and redrawing it after so no stale image stays on screen.
        if (pDragHandleNum != -1)
        {
          a.GetRubberXorTool().RemoveExisting();
          mConstructionLine.SetWorldVertex(pDragHandleNum, a.Osnap.WorldPoint);
          a.GetRubberXorTool().RedrawExistingDrawing();
        }
        pPoint = a.Osnap.WorldPoint;
      }

      // Creates the next line from the base point to the picked or snapped point; handle 1 is its
      // far end, which OnRubberMouseMove then moves with the cursor.
      mConstructionLine = a.CreateConstructionLine(mBasePoint, pPoint);

      List<sdBase> mEntities = new List<sdBase>();
      mEntities.Add(mConstructionLine);
      a.GetRubberXorTool().Start(mEntities);

      pDragHandleNum = 1;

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
        Initialize(a);
        mConstructionLine = null;
        InitializeDrawing(a);

        // Only Escape stops the rubber-band preview; any other key leaves the line following
        // the cursor.
        a.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
        a.GetRubberXorTool().End();
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRubberMouseMove(object a, sdGeometry.Point2D WindowPos)
    {
      if (null != HandleMoveLine)
      {
        HandleMoveLine.SetWindowVertex(1, WindowPos);
      }

      if(null!= mConstructionLine)
      mConstructionLine.SetWindowVertex(pDragHandleNum, WindowPos);
    }
  }
}
