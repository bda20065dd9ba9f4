/*
 * Fits the view to the drawing's extents, offers bounds, frustum and matrix helpers, and saves the
 * viewport's snap, grid, anchor and matrix state in a versioned binary format. Loading rebuilds
 * the UCS transform from the loaded anchors, so Serialize and ReadVersion1 must stay
 * field-for-field in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.Utility;
using norvoTia.Main;

namespace norvoTia.View
{
  public partial class sdViewport : IViewPort
  {
    #region constructor

    static sdViewport()
    {
      System.ComponentModel.LicenseManager.Validate(typeof(sdViewport));
    }

    #endregion constructor

    #region methods

    void ZoomExtents(bool bZoomExtend)
    {
      DrawArea.Regen();
      // A lone point has no extent to fit, so the method returns before bounds or matrices are
      // recomputed.
      if (DrawArea.Entities.Count == 1 && DrawArea.Entities[0] as sdPoint != null)
        return;

      double MIN_LENGTH = 0.01;
      if (Projection == ProjType.Orthographic)
      {
        DrawArea.BoundsDirty = true;
        DrawArea.UpdateBoundingBox();
      }
      else 
      {
        ReAdjustNearFarClippingPlaneValue();
      }
      Point3D min = new Point3D(0, 0, 0);
      Point3D max = new Point3D(0, 0, 0);
      
      IsUpdatingMatrix = true;
      DrawArea.Renderer.UpdateCurrentViewMatrix(this);
      IsUpdatingMatrix = false;

      // The frustum is rebuilt from the matrices just updated, so it matches the current view
      // before extents are collected.
      DrawArea.Renderer.Frustum.CalculateFrustum(ProjMatrixValues, ModelMatrixValues);
      GetMaxMinWin(ref min, ref max, bZoomExtend);
      
      // too small to zoom to
      if (min.Distance(max) < MIN_LENGTH)
        return;

      // zoom in
      if (Projection == ProjType.Orthographic)
      {
        ZoomWindow(new Point2D(max), new Point2D(min));

      }
      else
      {
        ZoomWindowPerspective(new Point2D(max), new Point2D(min));
      }
    }

    /// <summary>
    /// The collected object list is discarded; callers use only the corners written through the ref
    /// parameters.
    /// </summary>
    public void GetMaxMinWin(ref Point3D max, ref Point3D min, bool bZoomExtend)
    {
      List<sdBase> list = new List<sdBase>();
      DrawArea.CollectObjects(list, ref max, ref min, bZoomExtend);
    }

    public void GetPrintMakMinWin(ref Point3D mak, ref Point3D min)
    {
      List<sdBase> list = new List<sdBase>();
      DrawArea.CollectPrintObjects(list, ref mak, ref min, true);
    }

    public void MultiMatrixView(double[,] matrix)
    {
      sdMatrix.ConvertMatrix(matrix, GlMatrix);
    }
   
    /// <summary>
    /// Keeps the caller's array itself, so later Serialize and ReadVersion1 calls read and write
    /// that array, which needs at least 16 elements.
    /// </summary>
    public void SetMatrixView(double[] matrix)
    {
      GlMatrix = matrix;
    }
    
    #endregion methods
    
    # region internal method

    internal void GetFrustumPlanes(List<sdPlane> frustum)
    {
      DrawArea.Renderer.Frustum.GeneratePlane(frustum);
    }

    /// <summary>
    /// Refreshes BoxOutline first; if it is still null, an empty box is returned.
    /// </summary>
    internal sdBox GetBoundingBox()
    {
      sdBox box = new sdBox();
      GetBoxOutline();
      if (BoxOutline != null)
        box.SetBoundingBox(BoxOutline.VertexList, 4);

      return box;
    }

    # endregion internal method

    #region serialization

    public virtual void Serialize(System.IO.BinaryWriter writer)
    {
      int version = 1;
      writer.Write(version);


      ViewCenter.Serialize(writer);
      Origin.Serialize(writer);
      writer.Write(SnapXSpace);
      writer.Write(SnapYSpace);
      writer.Write(GridXSpace);
      writer.Write(GridYSpace);
      writer.Write(snapEnabled);
      // Only whether the grid display differs from its default is recorded, not which mode it
      // uses.
      if (GridDisp != default(GridDisplay))
        writer.Write(true);
      else
        writer.Write(false);

      for (int i = 0; i < 4; i++)
      {
        writer.Write(Anchors[i].x);
        writer.Write(Anchors[i].y);
        writer.Write(Anchors[i].Z);
      }
      for (int i = 0; i < 16; i++)
        writer.Write(GlMatrix[i]);
    }

    public virtual void Deserialize(System.IO.BinaryReader reader)
    {
      int version = reader.ReadInt32();
      switch (version)
      {
        case 1: ReadVersion1(reader); break;
        case 2:
        case 3: break;
        // Any version number other than 1, 2 or 3 throws.
        default: throw new System.Exception(global::Resources.StringTable.GetString2(16));
      }
    }

    internal void ReadVersion1(BinaryReader reader)
    {
      ViewCenter.Deserialize(reader);
      Origin.Deserialize(reader);
      SnapXSpace = reader.ReadDouble();
      SnapYSpace = reader.ReadDouble();
      GridXSpace = reader.ReadDouble();
      GridYSpace = reader.ReadDouble();
      snapEnabled = reader.ReadBoolean();

      int i;
      // A true flag restores the grid as point display; false leaves GridDisp unchanged.
      if (reader.ReadBoolean())
        GridDisp = GridDisplay.Point;

      for (i = 0; i < 4; i++)
      {
        double x = reader.ReadDouble();
        double y = reader.ReadDouble();
        double z = reader.ReadDouble();
        Anchors[i] = new Point3D(x, y, z);
      }

      Point3D xaxis = new Point3D(0, 0, 0);
      Point3D yaxis = new Point3D(0, 0, 0);
      Point3D zaxis = new Point3D(0, 0, 0);

      UCSform.SetIdentity();
      // Each axis is the normalised vector between Anchors[3] and one of the first three anchors,
      // so Anchors[3] is the shared corner of the frame.
      xaxis = sdMath.Vector(Anchors[0], Anchors[3]);
      yaxis = sdMath.Vector(Anchors[1], Anchors[3]);
      zaxis = sdMath.Vector(Anchors[2], Anchors[3]);

      xaxis.Normalize();
      yaxis.Normalize();
      zaxis.Normalize();

      UCSform.SetMatrix(xaxis, yaxis, zaxis);

      // The matrix is read into the existing GlMatrix array in place.
      for (i = 0; i < 16; i++) 
          GlMatrix[i] = reader.ReadDouble();
      
    }
    #endregion serialization

  }
}
