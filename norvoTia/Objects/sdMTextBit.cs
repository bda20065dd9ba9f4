/*
 * Models a multi-line text entity drawn with bitmap fonts and placed in its own coordinate system,
 * defined by the four ocsPoints: an origin, X, Y and Z axis ends. The content, height, width
 * factor, rectangle width and line spacing feed a TextNode layout. UpdateLayout turns the layout's
 * box into four world-space Corners and a 16-element glMatrix, which the renderers multiply onto
 * the stack before drawing the layout. VertexList[0] is the insertion point, and each relayout
 * keeps it fixed by moving the chosen justification point onto it. Bounds, culling, snapping and
 * extreme-vertex queries read the corners back through glMatrix. Binary serialization, DXF output
 * and cloning copy the text fields and rebuild the layout from them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Frustum;
using norvoTia.Interface;
using norvoTia.External.Rendering;
using DxfText;
using System.Drawing;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using System.Collections;
using System.Runtime.CompilerServices;
using norvoTia.Utility;
using Labeling;
using LabelModel;
using Drawing.Texts;
using OffsetTools;
using FrustumCulling;
using CullingLines;
using SceneObjects;
using DrawState;
using Export;
using Converters.TextStyle;
using Licensing3;
using Resources;
#pragma warning disable 0168,1591,0664


namespace norvoTia.Objects
{
  [LicenseProvider(typeof(LicenseKeyProvider))]
  [Serializable()]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class sdMTextBit : sdBase, IText, IRegenAll
  {
    /// <summary>
    /// Shared by all instances. Each constructor increments it, and OnSelected increments it again.
    /// </summary>
    public static int Counter;

    private bool reserved;

    /// <summary>
    /// Sixteen-element matrix that maps layout space into world space. It starts as identity and is
    /// refilled by UpdateLayout, MoveBy and AlignToAxis. The render methods multiply it onto the
    /// stack, and GetTransformedCorners uses it to place the layout's bounds.
    /// </summary>
    private double[] glMatrix;

    /// <summary>
    /// When this owner is an sdDimBase, UpdateLayout keeps the layout's natural box instead of
    /// forcing it to RectWidth.
    /// </summary>
    internal sdBase DimensionOwner;

    internal TextNode Layout;

    /// <summary>
    /// Passed by ref to LayoutBitmapText, so a relayout may change it as well as read it.
    /// </summary>
    internal double RectWidthValue;

    /// <summary>
    /// Set by NormalizeToOcs, then serialized and cloned. The Rotation property computes its angle
    /// from the axes instead of reading this field.
    /// </summary>
    internal double RotationAngle;

    private bool fill;

    private sdColor fillColor;

    private bool drawFrame;

    /// <summary>
    /// Non-null only after a relayout in which the laid-out text came out wider than RectWidth. It
    /// then holds the real box in world space, and the outline, fill and frame use it instead of
    /// Corners.
    /// </summary>
    private Point3D[] overflowCorners;

    /// <summary>
    /// When set, moving a vertex asks the leader to re-apply its offset, and DXF output writes a
    /// reactor group pointing at its handle.
    /// </summary>
    internal sdLeader Leader;

    internal double LineSpacing;

    internal string TextContent;

    internal double TextHeight;

    internal TextJustification Justification;

    /// <summary>
    /// Decides whether fillColor is written and read during serialization. Writer and reader must
    /// agree, so both test the same flag.
    /// </summary>
    private bool hasFillColor;

    /// <summary>
    /// World-space box of the text, in the order bottom-left, bottom-right, top-right, top-left,
    /// going by the way GetTextPos maps justifications onto them.
    /// </summary>
    internal Point3D[] Corners;

    internal sdBitTextStyle TextStyle;

    /// <summary>
    /// TextHeight divided by the style's base size. Recomputed by the Text and Height setters
    /// before they relayout.
    /// </summary>
    private double heightRatio;

    internal double WidthScale;

    /// <summary>
    /// Distance between the second and third transformed corners, stored by UpdateBounds. DrawBody
    /// and DrawByDetail compare it with the renderer's small-text limit.
    /// </summary>
    private double textLength;

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    internal override bool GetPurged()
    {
      return base.GetPurged();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    internal override void SetPurged(bool value)
    {
      // TextStyle, the base flag and the layout visibility must stay in step. A null TextStyle
      // throws here before the base flag changes.
      this.TextStyle.Purged = value;
      base.SetPurged(value);
      this.Layout.SetVisibility(value);
    }

    public double LineSpaceFactor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.LineSpacing;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.LineSpacing = value;
      }
    }

    public double RectWidth
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.RectWidthValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Only a zero width takes this branch; negative values pass through unchanged. Zero
        // becomes 1,000,000, which leaves the wrap width practically unbounded.
        if (Math.Abs(value) <= 0.0)
        {
          value = 1000000.0;
        }
        this.RectWidthValue = value;
        this.UpdateLayout();
      }
    }

    public double Rotation
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The normal runs from the origin point (ocsPoints[3]) to the Z-axis end (ocsPoints[2]).
        // Mapping the X-axis end and the origin into that plane measures the angle within the
        // text's own plane, not in world XY.
        Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
        point3D.Normalize();
        sdMatrix sdMatrix = new sdMatrix();
        sdMath.GetOcsMatrix(point3D, sdMatrix);
        sdMatrix toPlane = sdMatrix.Inverse();
        Point3D[] array = new Point3D[2];
        array[0] = this.ocsPoints[0];
        array[1] = this.ocsPoints[3];
        toPlane.TransFormPts(array);
        Point3D textDirection = array[0] - array[1];
        double result = sdMath.FindAngle(textDirection);
        return result;

      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Each scale factor is an axis length divided by 10, so an axis 10 units long gives a
        // factor of 1. ScaleAndRotate then applies the new angle.
        Point3D a = new Point3D(1.0, 1.0, 1.0);
        a.X = this.ocsPoints[0].Distance(this.ocsPoints[3]) / 10.0;
        a.Y = this.ocsPoints[1].Distance(this.ocsPoints[3]) / 10.0;
        a.Z = this.ocsPoints[2].Distance(this.ocsPoints[3]) / 10.0;
        this.ScaleAndRotate(a, value);

      }
    }

    public double WidthFactor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.WidthScale;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.WidthScale = value;
        // Zero or negative factors are replaced with 0.5. For example, -2 becomes 0.5 before the
        // relayout.
        if (this.WidthScale <= 0.0)
        {
          this.WidthScale = 0.5;
        }
        this.UpdateLayout();
      }
    }

    public sdBitTextStyle FontType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.TextStyle;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.TextStyle = value;
        this.UpdateLayout();
      }
    }

    [TypeConverter(typeof(TextStyleConverter))]
    public string Style
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.TextStyle.Style;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Without a document, or when no style of that name exists, the call does nothing and the
        // old style stays. On success only the font style is re-applied; the layout is not
        // rebuilt.
        if (this.document == null)
        {
          return;
        }
        sdBitTextStyle sdBitTextStyle = this.document.FontBitmapList.Find(value);
        if (sdBitTextStyle == null)
        {
          return;
        }
        this.TextStyle = sdBitTextStyle;
        this.Layout.ApplyFontStyle(this.TextStyle);
      }
    }

    public bool DrawFrame
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.drawFrame;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.drawFrame = value;
      }
    }

    public string Text
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.TextContent;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.TextContent = value;
        // The ratio is computed before the empty check. Because the division is in doubles, a zero
        // base gives infinity and does not throw.
        this.heightRatio = this.GetBaseHeight();
        this.heightRatio = this.TextHeight / this.heightRatio;
        // Empty text only clears the layout. Corners and glMatrix keep their previous values until
        // the next UpdateLayout.
        if (this.TextContent == "")
        {
          this.Layout.Clear();
          return;
        }
        this.RebuildLayout();
      }
    }

    public TextJustification Align
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.Justification;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.Justification = value;
        // Moves the insertion point to the new justification point of the existing corners, so the
        // box stays where it is.
        this.VertexList[0] = this.GetTextPos();
      }
    }

    public double Height
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.TextHeight;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.TextHeight = value;
        // When TextContent is null, the new height is stored but the layout is not rebuilt.
        if (this.TextContent != null)
        {
          this.heightRatio = this.GetBaseHeight();
          this.heightRatio = this.TextHeight / this.heightRatio;
          this.RebuildLayout();
        }
      }
    }

    public double Length
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Measured along the bottom edge of the outline. Overflowing text reports its real width;
        // for example, 12 is returned even when RectWidth is 10.
        return this.GetTextExactLength();
      }
    }

    public sdColor FillColor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.fillColor;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    public bool Fill
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.fill;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.fill = value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    internal sdFont GetFont()
    {
      return this.TextStyle.Font;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    internal void SetFont(sdFont value)
    {
      // Writes the style's currentFont field, so every entity sharing this style object sees the
      // new font.
      this.TextStyle.currentFont = value;
      this.UpdateLayout();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public sdMTextBit(Main.sdDrawArea d)
    {
      // The new entity starts with an identity glMatrix, a wrap width of 1, line spacing 1 and a
      // width factor of 1.
      this.glMatrix = new double[16];
      this.RectWidthValue = 1.0;
      this.LineSpacing = 1.0;
      this.TextContent = "";
      this.Corners = new Point3D[4];
      this.WidthScale = 1.0;
      // The list starts with capacity 1, then grows to hold four zero points that stand in for the
      // insertion point and box corners until the first relayout.
      this.VertexList = new Point3DList(1);
      this.Corners[0] = new Point3D(0.0, 0.0, 0.0);
      this.Corners[1] = new Point3D(0.0, 0.0, 0.0);
      this.Corners[2] = new Point3D(0.0, 0.0, 0.0);
      this.Corners[3] = new Point3D(0.0, 0.0, 0.0);
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.SetIdentity(sdMatrix.mat);
      sdMatrix.Past4x4to16Matrix(sdMatrix.mat, this.glMatrix);
      this.fillColor = new sdColor(this);
      this.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
      this.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
      this.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
      this.VertexList.Add(new Point3D(0.0, 0.0, 0.0));
      sdMTextBit.Counter++;
      // The layout is bound to the given draw area and stays empty until RebuildLayout runs.
      this.Layout = new TextNode(d);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public sdMTextBit(string tmptext, Point3D pos, Main.sdDrawArea d)
    {
      this.glMatrix = new double[16];
      this.RectWidthValue = 1.0;
      this.LineSpacing = 1.0;
      this.TextContent = "";
      this.Corners = new Point3D[4];
      this.WidthScale = 1.0;
      // Every vertex starts at pos, so the first relayout keeps pos as the insertion point.
      this.VertexList = new Point3DList(5);
      this.VertexList.Add(pos);
      this.VertexList.Add(pos);
      this.VertexList.Add(pos);
      this.VertexList.Add(pos);
      this.VertexList.Add(pos);
      this.Corners[0] = new Point3D(0.0, 0.0, 0.0);
      this.Corners[1] = new Point3D(0.0, 0.0, 0.0);
      this.Corners[2] = new Point3D(0.0, 0.0, 0.0);
      this.Corners[3] = new Point3D(0.0, 0.0, 0.0);
      // The text is only stored here. Nothing is laid out until RebuildLayout and UpdateLayout
      // run.
      this.TextContent = tmptext;
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.SetIdentity();
      sdMatrix.Past4x4to16Matrix(sdMatrix.mat, this.glMatrix);
      sdMTextBit.Counter++;
      this.fillColor = new sdColor(this);
      this.Layout = new TextNode(d);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal Point3D[] GetOutlinePoints()
    {
      // Overflowing text outlines its real extent rather than the RectWidth box.
      if (this.overflowCorners != null)
      {
        return this.overflowCorners;
      }
      return this.Corners;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override FrustumCullShape CreateCullInfo()
    {
      FrustumCullShape cullShape = new FrustumCullShape();
      for (int i = 0; i < this.Corners.Length; i++)
      {
        // The modulo closes the loop: with four corners, i = 3 pairs Corners[3] with Corners[0],
        // giving four edges.
        cullShape.Lines.Add(new LineItem(this.Corners[i], this.Corners[(i + 1) % this.Corners.Length]));
      }
      return cullShape;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override bool IsAllPointsInFrustum(sdFrustumClass frus)
    {
      // Returns false at the first outline point outside the frustum; the remaining points are not
      // tested.
      Point3D[] array = this.GetOutlinePoints();
      for (int i = 0; i < array.Length; i++)
      {
        if (!frus.PointInFrustum(array[i].x, array[i].y, array[i].z))
        {
          return false;
        }
      }
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<sdBitmapText> GetAllTexts(out Point3D[] underlines)
    {
      // Rebuilds the 4x4 form of glMatrix, which maps layout-space text and underline points into
      // world space.
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.PastOpenGL16to4x4Matrix(this.glMatrix, sdMatrix.mat);
      List<sdBitmapText> list = new List<sdBitmapText>();
      // The matrix is applied to a copy of each entry's bitmap text, so the layout's own entries
      // stay in layout space.
      foreach (object entry in this.Layout.Entries)
      {
        TextNode node = (TextNode)entry;
        if (node.BitmapText != null)
        {
          sdBitmapText worldText = node.BitmapText.Clone() as sdBitmapText;
          worldText.ApplyMatrix(sdMatrix);
          list.Add(worldText);
        }
      }
      underlines = null;
      if (this.Layout.OutlinePoints != null)
      {
        // The outline points are cloned before being transformed, so the layout keeps its
        // layout-space values.
        underlines = (Point3D[])this.Layout.OutlinePoints.Clone();
        sdMatrix.TransFormPts(underlines);
      }
      return list;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<sdBitmapText> GetAllTextsCombineSamePara(out Point3D[] underlines)
    {
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.PastOpenGL16to4x4Matrix(this.glMatrix, sdMatrix.mat);
      List<sdBitmapText> list = new List<sdBitmapText>();
      // Each line becomes one text object. Its labels are joined in order and carried by a clone
      // of the first label, so the whole line takes that label's style and position. For example,
      // "Ab" and "cd" yield "Abcd". Every line needs at least one label.
      foreach (LabelGroup group in this.Layout.Lines)
      {
        string text = "";
        for (int i = 0; i < group.labels.Count; i++)
        {
          text += group.labels[i].BitmapText.Text;
        }
        sdBitmapText sdBitmapText = group.labels[0].BitmapText.Clone() as sdBitmapText;
        sdBitmapText.Text = text;
        // Regenerating after replacing the text rebuilds the clone's geometry for the longer
        // string before it is moved into world space.
        sdBitmapText.RegenAll();
        sdBitmapText.ApplyMatrix(sdMatrix);
        list.Add(sdBitmapText);
      }
      underlines = null;
      if (this.Layout.OutlinePoints != null)
      {
        underlines = (Point3D[])this.Layout.OutlinePoints.Clone();
        sdMatrix.TransFormPts(underlines);
      }
      return list;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
    {
      // Records this entity, its parent chain and the accumulated transform as one entry in the
      // hold group.
      TextHoldObject holdObject = new TextHoldObject(p, topPa);
      holdObject.pObj = this;
      holdObject.transform = mat;
      list.Objects.Add(holdObject);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ScaleAndRotate(Point3D a, double b)
    {
      // The normal is captured before the points move, because the final arbitrary-axis mapping
      // needs the original plane.
      Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
      point3D.Normalize();
      // Scaling and rotation happen about the local origin point. The origin is then added back to
      // the first three points so they become positions again.
      this.SetOcsOrigin(this.VertexList[0]);
      Point3D point = new Point3D(0.0, 0.0, 0.0);
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.SetIdentity();
      // Math.Abs drops any negative factor, so this call can scale but never mirror.
      sdMatrix.Scale(Math.Abs(a.X), Math.Abs(a.Y), Math.Abs(a.Z), point);
      sdMatrix.TransFormPts(this.ocsPoints, sdMatrix.mat, 3);
      sdMatrix.SetIdentity();
      // Rotates by -b about the axis from the local origin to the Z-axis end, after scaling so the
      // factors act along the unrotated axes.
      sdMatrix.Rotate(point, this.ocsPoints[2], -b);
      sdMatrix.TransFormPts(this.ocsPoints, sdMatrix.mat, 3);
      sdMatrix.SetIdentity();
      sdMath.GetMatrixDxf(point3D, sdMatrix);
      // All four points go through the arbitrary-axis matrix here, including the origin, which the
      // loop below then adds to the other three.
      sdMatrix.TransFormPts(this.ocsPoints, 4);
      for (int i = 0; i < 3; i++)
      {
        this.ocsPoints[i].X += this.ocsPoints[3].X;
        this.ocsPoints[i].Y += this.ocsPoints[3].Y;
        this.ocsPoints[i].Z += this.ocsPoints[3].Z;
      }
      this.UpdateLayout();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Point3D GetTextPos()
    {
      // Plain left, center and right share the top row, and middle shares middleLeft. Midpoints
      // are between corners: middleCenter is the midpoint of the top-left and bottom-right
      // corners, which is the box centre. Any unlisted value returns the origin.
      if (this.Align == TextJustification.topLeft || this.Align == TextJustification.left)
      {
        return this.Corners[3];
      }
      if (this.Align == TextJustification.topCenter || this.Align == TextJustification.center)
      {
        return this.Corners[3].midPoint(this.Corners[2]);
      }
      if (this.Align == TextJustification.topRight || this.Align == TextJustification.right)
      {
        return this.Corners[2];
      }
      if (this.Align == TextJustification.middleLeft || this.Align == TextJustification.middle)
      {
        return this.Corners[3].midPoint(this.Corners[0]);
      }
      if (this.Align == TextJustification.middleCenter)
      {
        return this.Corners[3].midPoint(this.Corners[1]);
      }
      if (this.Align == TextJustification.middleRight)
      {
        return this.Corners[1].midPoint(this.Corners[2]);
      }
      if (this.Align == TextJustification.bottomLeft)
      {
        return this.Corners[0];
      }
      if (this.Align == TextJustification.bottomCenter)
      {
        return this.Corners[0].midPoint(this.Corners[1]);
      }
      if (this.Align == TextJustification.bottomRight)
      {
        return this.Corners[1];
      }
      return new Point3D(0.0, 0.0, 0.0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void DrawForSelectionPoint(IRenderer rend, List<sdSelectBase> ColorSelectionList)
    {
      this.AssignSelectionColor();
      // The selection colour id bytes become 0..1 floats; for example, 128 becomes about 0.502.
      // Registering the entity in the list lets a picked colour be traced back to it.
      rend.Set2DColor(new float[]
      {
        this.selectionColorId[0] / 255f,
        this.selectionColorId[1] / 255f,
        this.selectionColorId[2] / 255f
      });
      // Entities shown as points are picked through a single point at the bounds centre rather
      // than through their drawn text.
      if (this.InteractionAttributes.DispStatus == External.Rendering.DisplayStatus.point)
      {
        rend.DrawSinglePoint(this.middlePoint);
      }
      else
      {
        this.DrawBody(rend);
      }
      ColorSelectionList.Add(this);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void SetRgbColor(Color color)
    {
      // Only RGB is written, scaled to 0..1; the alpha slot keeps its value. The layout then
      // redraws so its glyphs pick up the new colour.
      this.LineColor._colorOgl[0] = color.R / 255f;
      this.LineColor._colorOgl[1] = color.G / 255f;
      this.LineColor._colorOgl[2] = color.B / 255f;
      if (this.Layout != null)
      {
        this.Layout.RedrawAll();
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void RenderOverlay(IRenderer render)
    {
      // The layout is drawn in XOR mode with the line colour, under glMatrix, and the stack is
      // restored afterwards.
      render.SetXorColor(this.LineColor._colorOgl);
      render.PushMatrix();
      render.MultMatrix16(this.glMatrix);
      this.Layout.Render(render, false);
      render.PopMatrix();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void RenderGeometry(IRenderer render)
    {
      render.PushMatrix();
      render.MultMatrix16(this.glMatrix);
      this.Layout.RenderBitmaps(render);
      render.PopMatrix();
      // Fill and frame are drawn after PopMatrix because the outline points are already in world
      // space. Applying glMatrix to them would place them twice.
      if (this.Fill)
      {
        float[] array = new float[4];
        this.fillColor.WriteComponents(ref array);
        // Alpha is fixed at 0.4 whatever alpha the fill colour holds, so the text stays visible
        // through the fill.
        array[3] = 0.4f;
        Point3D[] fillOutline = this.GetOutlinePoints();
        render.DrawTransparentPolygon(fillOutline, array);
      }
      if (this.DrawFrame)
      {
        Point3D[] frameOutline = this.GetOutlinePoints();
        render.DrawLineLoop(frameOutline);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void DrawColored(bool color)
    {
      IRenderer renderer = this.document.Renderer;
      renderer.PushMatrix();
      renderer.MultMatrix16(this.glMatrix);
      // A ByBlock colour leaves whatever colour the caller set. In a non-zero space view, pure
      // white (255, 255, 255) is drawn black instead.
      if (color && this.LineColor.ByColor != ByType.ByBlock)
      {
        renderer.Set2DColor(this.LineColor._colorOgl);
        if (this.Document.ActiveSpaceView != 0)
        {
          Color rgbcolor = this.LineColor.RGBColor;
          if (rgbcolor.R == 255)
          {
            rgbcolor = this.LineColor.RGBColor;
            if (rgbcolor.G == 255)
            {
              if (this.LineColor.RGBColor.B == 255)
              {
                renderer.Set2DColor(0f, 0f, 0f, 1f);
              }
            }
          }
        }
      }
      this.Layout.Render(renderer, color);
      renderer.PopMatrix();
      if (this.Fill)
      {
        float[] array = new float[4];
        this.fillColor.WriteComponents(ref array);
        array[3] = 0.4f;
        Point3D[] fillOutline = this.GetOutlinePoints();
        renderer.DrawTransparentPolygon(fillOutline, array);
      }
      if (this.DrawFrame)
      {
        Point3D[] frameOutline = this.GetOutlinePoints();
        renderer.DrawLineLoop(frameOutline);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void RenderShaded(IRenderer render)
    {
      // Frozen entities and those not visible in this renderer draw nothing.
      if (this.Frozen)
      {
        return;
      }
      if (!this.IsVisibleIn(render))
      {
        return;
      }
      this.DrawContent(render, true);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void DrawContent(IRenderer a, bool b)
    {
      // The layout is recomputed on every call, and placement uses a translation to the insertion
      // point rather than glMatrix.
      this.UpdateLayout();
      a.PushMatrix();
      a.Translate(this.VertexList[0].x, this.VertexList[0].y, this.VertexList[0].z);
      Console.WriteLine(a.GetPixelSize().ToString());
      if (b)
      {
        if (this.LineColor.ByColor != ByType.ByBlock)
        {
          a.Set2DColor(this.LineColor._colorOgl);
        }
        // Unlike DrawColored, this white-to-black swap runs even when the colour is ByBlock.
        if (this.Document.ActiveSpaceView != 0)
        {
          Color rgbcolor = this.LineColor.RGBColor;
          if (rgbcolor.R == 255)
          {
            rgbcolor = this.LineColor.RGBColor;
            if (rgbcolor.G == 255)
            {
              if (this.LineColor.RGBColor.B == 255)
              {
                a.Set2DColor(0f, 0f, 0f, 1f);
              }
            }
          }
        }
      }
      this.Layout.Render(a, true);
      a.PopMatrix();
      if (this.Fill)
      {
        float[] array = new float[4];
        this.fillColor.WriteComponents(ref array);
        array[3] = 0.4f;
        Point3D[] fillOutline = this.GetOutlinePoints();
        // With b false, the fill becomes an opaque polygon over Corners instead of a translucent
        // one over the outline.
        if (b)
        {
          a.DrawTransparentPolygon(fillOutline, array);
        }
        else
        {
          a.Draw2DPolygon(this.Corners, 4);
        }
      }
      if (this.DrawFrame)
      {
        Point3D[] frameOutline = this.GetOutlinePoints();
        a.DrawLineLoop(frameOutline);
      }
      this.ApplyLineWidth();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void DrawWireframe()
    {
      IRenderer renderer = this.document.Renderer;
      renderer.PushMatrix();
      renderer.MultMatrix16(this.glMatrix);
      this.Layout.Render(renderer, true);
      renderer.PopMatrix();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void DrawTextOnly(IRenderer a)
    {
      this.Layout.RenderXor(a, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void DrawHighlight(IRenderer render)
    {
      this.DrawByDetail(render);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void DrawBody(IRenderer render)
    {
      if (this.Frozen)
      {
        return;
      }
      // Level of detail: a tiny entity becomes one point at the insertion point, and text shorter
      // than the small-text limit becomes a filled box. Only larger text draws its glyphs.
      if (this.BoundingSphereRadius < render.TooSmallLimit)
      {
        render.DrawSinglePoint(this.VertexList[0]);
      }
      else if (this.textLength < render.SmallLimitText)
      {
        render.Draw2DPolygon(this.Corners, 4);
      }
      else
      {
        this.DrawTransformed(render, false);
      }
      if (this.Fill)
      {
        render.Draw2DPolygon(this.Corners, 4);
      }
      if (this.DrawFrame)
      {
        render.DrawLineLoop(this.Corners);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void Draw(IRenderer render)
    {
      this.DrawByDetail(render);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void ExportTo(DrawLists p)
    {
      p.FlatObjects.Add(this);
      return;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void GetTriangles(float[] vert, float[] color, float[] normal, ref int count, ref int NumVert)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void GetTriangles(float[] vert, float[] color, float[] normal, ref int count, ref int NumVert, sdMatrix mat)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void OnSelected()
    {
      sdMTextBit.Counter++;
      return;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetWorldVertex(int vertexNum, Point3D point)
    {
      // The base moves the vertex first, then the relayout re-centres the box on it. The leader
      // follows, and bounds are refreshed last so they see the final corners.
      base.SetWorldVertex(vertexNum, point);
      this.UpdateLayout();
      if (this.Leader != null)
      {
        this.Leader.ApplyAnnotationOffset();
      }
      this.UpdateBounds();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void AppendVertices(Point3DList pList)
    {
      // Adds five points: the insertion point first, then the four corners.
      pList.Add(this.VertexList[0]);
      pList.AddRange(this.Corners);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetWindowVertex(int vertexNum, Point2D pt0)
    {
      if (vertexNum == 0)
      {
        // Grip 0 moves the insertion point. When the screen point did not land on the text plane,
        // the axis points are shifted by the offset of the new point.
        bool onPlane = false;
        Point3D worldPoint = this.ScreenToWorld(pt0, ref onPlane);
        this.SetWorldVertex(0, worldPoint);
        if (!onPlane)
        {
          Point3D ocsOffset = this.GetOcsOffset(this.VertexList[vertexNum]);
          for (int i = 0; i < 4; i++)
          {
            this.ocsPoints[i].X += ocsOffset.X;
            this.ocsPoints[i].Y += ocsOffset.Y;
            this.ocsPoints[i].Z += ocsOffset.Z;
          }
        }
      }
      else
      {
        // The other grips change only the wrap width. Nothing happens unless the screen point
        // lands on the plane.
        bool onPlane = false;
        Point3D worldPoint = this.ScreenToWorld(pt0, ref onPlane);
        if (onPlane)
        {
          Point3D axisZ = this.AxisZ;
          axisZ.Normalize();
          Point3D[] pts = new Point3D[]
          {
            this.ocsPoints[3],
            this.ocsPoints[1],
            this.ocsPoints[3] + axisZ
          };
          // This plane passes through the local origin and the Y-axis end, parallel to Z. A grip
          // lying within 0.0001 of it is ignored.
          double d = sdMath.PointDistanceFromPlane(pts, this.VertexList[vertexNum]);
          if (Math.Abs(d) < 0.0001)
          {
            return;
          }
          // Grips 1 and 4 measure from the plane of the right edge (Corners[1] to Corners[2]); the
          // other grips measure from the left edge. The distance becomes the new width; for
          // example, a point 3 units from the plane gives RectWidth 3.
          if (vertexNum == 1 || vertexNum == 4)
          {
            pts[0] = this.Corners[1];
            pts[1] = this.Corners[2];
            pts[2] = this.Corners[1] + axisZ;
          }
          else
          {
            pts[0] = this.Corners[0];
            pts[1] = this.Corners[3];
            pts[2] = this.Corners[0] + axisZ;
          }
          d = sdMath.PointDistanceFromPlane(pts, worldPoint);
          if (Math.Abs(d) > 0.0)
          {
            this.RectWidth = Math.Abs(d);
          }
        }
      }
      this.RegenAll();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private double DistanceFromPlane(Point3D a)
    {
      // Projects a onto the plane through the Y-axis end, the Z-axis end and the origin of the
      // local axes, and returns how far a lies from it.
      Point3D[] pts = new Point3D[]
      {
        new Point3D(this.ocsPoints[1]),
        new Point3D(this.ocsPoints[2]),
        new Point3D(this.ocsPoints[3])
      };
      Point3D b = sdMath.ProjectPointOntoPlane(pts, a);
      return b.Distance(a);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void OnVertexPress(int vertexNum, Point2D pt0)
    {
      bool onPlane = false;
      this.ScreenToWorld(pt0, ref onPlane);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void UpdateCopyMotion(Point2D pt0)
    {
      base.UpdateCopyMotion(pt0);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void EndCopyMotion(bool undo)
    {
      if (this.editEntities == null)
      {
        return;
      }
      sdMTextBit sdMTextBit = null;
      // The copied text that was shown while dragging is the first sdMTextBit among the edit
      // entities.
      for (int i = 0; i < this.editEntities.Count; i++)
      {
        if (this.editEntities[i] is sdMTextBit)
        {
          sdMTextBit = (this.editEntities[i] as sdMTextBit);
          break;
        }
      }
      // For grips other than the insertion point, the dragged copy's corners are taken over before
      // the vertex is set.
      if (this.motionState.Index != 0)
      {
        for (int j = 0; j < 4; j++)
        {
          this.Corners[j] = sdMTextBit.Corners[j];
        }
      }
      Point3D point3D = this.VertexList[this.motionState.Index];
      // An active object snap supplies the exact world point; otherwise the recorded screen point
      // is mapped back onto the plane.
      if (this.document.ObjectSnap && this.document.Osnap.SnapType != OSnapType.none)
      {
        point3D = this.document.Osnap.WorldPoint;
        this.SetWorldVertex(this.motionState.Index, this.document.Osnap.WorldPoint);
      }
      else
      {
        this.SetWindowVertex(this.motionState.Index, this.motionState.ScreenPoint);
      }
      // Only insertion-point moves go through MoveObject, and only when undo is requested.
      if (undo && this.motionState.Index == 0)
      {
        this.document.MoveObject(this, point3D, this.motionState.Index);
      }
      this.motionState.ScreenPoint.x = 10000.0;
      // Motion state, edit copies and vertex indices are disposed and cleared before the
      // document's temporary object list is emptied and the entity regenerates.
      if (this.editEntities != null)
      {
        for (int k = 0; k < this.editEntities.Count; k++)
        {
          this.editEntities[k].Dispose(true);
        }
        this.editEntities.Clear();
        this.editEntities = null;
      }
      this.motionState = null;
      if (this.editVertexIndices != null)
      {
        this.editVertexIndices.Clear();
        this.editVertexIndices = null;
      }
      this.document.Objects.Clear();
      this.Regen();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void DrawTransformed(IRenderer a, bool b)
    {
      a.PushMatrix();
      a.MultMatrix16(this.glMatrix);
      this.Layout.Render(a, b);
      a.PopMatrix();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void GetAllPoint(Point3DList points)
    {
      // Adds only the four corners, unlike AppendVertices, which also adds the insertion point.
      for (int i = 0; i < this.Corners.Length; i++)
      {
        points.Add(this.Corners[i]);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void DrawAtScale(IRenderer a, double b)
    {
      if (this.Frozen)
      {
        return;
      }
      // The caller supplies the size here. Below the renderer's limit a single point is drawn;
      // fill and frame are never drawn by this method.
      if (b < a.TooSmallLimit)
      {
        a.DrawSinglePoint(this.VertexList[0]);
        return;
      }
      this.DrawTransformed(a, false);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void DrawWithLimits(IRenderer a, double b, double c, bool d)
    {
      if (this.Frozen)
      {
        return;
      }
      // Same three-level detail choice as DrawBody, but the caller supplies the size and text
      // length, and the fill is drawn in the fill colour.
      if (b < a.TooSmallLimit)
      {
        a.DrawSinglePoint(this.VertexList[0]);
      }
      else if (c < a.SmallLimitText)
      {
        a.Draw2DPolygon(this.Corners, 4);
      }
      else
      {
        this.DrawTransformed(a, d);
      }
      if (this.Fill)
      {
        a.Set2DColor(this.fillColor._colorOgl);
        a.Draw2DPolygon(this.Corners, 4);
      }
      if (this.DrawFrame)
      {
        a.DrawLineLoop(this.Corners);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void DrawByDetail(IRenderer a)
    {
      if (this.Frozen)
      {
        return;
      }
      // Like DrawBody, except that glyphs are drawn with colour on and the fill uses the fill
      // colour.
      if (this.BoundingSphereRadius < a.TooSmallLimit)
      {
        a.DrawSinglePoint(this.VertexList[0]);
      }
      else if (this.textLength < a.SmallLimitText)
      {
        a.Draw2DPolygon(this.Corners, 4);
      }
      else
      {
        this.DrawTransformed(a, true);
      }
      if (this.Fill)
      {
        a.Set2DColor(this.fillColor._colorOgl);
        a.Draw2DPolygon(this.Corners, 4);
      }
      if (this.DrawFrame)
      {
        a.DrawLineLoop(this.Corners);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void SetStyleDirect(sdBitTextStyle a)
    {
      this.TextStyle = a;
      return;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void RebuildLayout()
    {
      // Order matters: the scale is set before the content is laid out, and the font style is
      // applied last. Corners and glMatrix are not updated until UpdateLayout runs.
      this.Layout.Scale = this.WidthFactor;
      this.Layout.Clear();
      this.Layout.SetContent(this.TextContent, this.TextHeight, this);
      this.Layout.ApplyFontStyle(this.TextStyle);
      return;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Point3D[] GetBoundingPoint()
    {
      // Returns a new array, so callers can replace its entries without touching Corners.
      return (Point3D[])this.Corners.Clone();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double GetTextWidth()
    {
      // An empty layout reports the wrap width instead of a measured width.
      TextNode node = this.Layout.GetFirst();
      if (node == null)
      {
        return this.RectWidth;
      }
      sdBitmapText bitmapText = node.BitmapText;
      string text = "";
      for (int i = 0; i < this.Layout.Entries.Count; i++)
      {
        node = (this.Layout.Entries[i] as TextNode);
        text += node.Text;
      }
      // All entries are joined and measured as one string, using the first entry's style and
      // height with a width factor of 1.0.
      sdBox boundingBox = this.Document.TextStyles[bitmapText.Style].GetBoundingBox(text, bitmapText.Height, 1.0);
      return boundingBox.GetWidth();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void UpdateLayout()
    {
      if (this.Layout == null)
      {
        return;
      }
      // Wraps the text at RectWidthValue and may write a new value back into it. The bounds list
      // then holds the layout box at indices 1 to 4.
      this.Layout.LayoutBitmapText(this.LineSpacing, ref this.RectWidthValue, this);
      Point3DList point3DList = this.Layout.GetBounds();
      if (!(this.DimensionOwner is sdDimBase))
      {
        // For text not owned by a dimension, a box wider than RectWidth is kept as
        // overflowCorners. The box is then forced to span exactly 0 to RectWidth. For example,
        // with RectWidth 10 and text 12 wide, the overflow keeps 12 while Corners span 10.
        if (Math.Abs(point3DList._array[1].x - point3DList._array[2].x) > this.RectWidth)
        {
          this.overflowCorners = new Point3D[4];
          Array.Copy(point3DList._array, 1, this.overflowCorners, 0, 4);
        }
        else
        {
          this.overflowCorners = null;
        }
        point3DList._array[1].x = 0.0;
        point3DList._array[2].x = this.RectWidth;
        point3DList._array[3].x = this.RectWidth;
        point3DList._array[4].x = 0.0;
      }
      this.Corners[0] = point3DList[1];
      this.Corners[1] = point3DList[2];
      this.Corners[2] = point3DList[3];
      this.Corners[3] = point3DList[4];
      Point3D textPos = this.GetTextPos();
      Point3D a = this.VertexList[0];
      Point3D point3D = a - textPos;
      sdMatrix oCSMatrix = this.GetOCSMatrix();
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.SetIdentity();
      // Corners and the whole bounds list are taken from layout space into world space through the
      // local axes, before any translation.
      sdMatrix = new sdMatrix(oCSMatrix.mat);
      this.VertexList.Clear();
      this.VertexList.AddRange(point3DList);
      sdMatrix.TransFormPts(this.Corners, 4);
      sdMatrix.TransFormPts(this.VertexList, this.VertexList.Count);
      if (this.overflowCorners != null)
      {
        sdMatrix.TransFormPts(this.overflowCorners, 4);
      }
      // The translation moves the justification point onto the saved insertion point a. For
      // example, with a at (5,0,0), middleCenter and corners (0,0) to (10,2), textPos is (5,1) and
      // the shift is (0,-1,0).
      textPos = this.GetTextPos();
      point3D = a - textPos;
      sdMatrix translation = new sdMatrix();
      translation.TranslateDirect(point3D.x, point3D.y, point3D.z);
      translation.TransFormPts(this.Corners, 4);
      translation.TransFormPts(this.VertexList, this.VertexList.Count);
      if (this.overflowCorners != null)
      {
        translation.TransFormPts(this.overflowCorners, 4);
      }
      // The translation is combined with the axis matrix so glMatrix holds the full
      // layout-to-world mapping in a single matrix.
      sdMatrix.matrix4x4PreMultiply(translation.mat, sdMatrix.mat);
      sdMatrix.Past4x4to16MatrixOpenGL(sdMatrix.mat, this.glMatrix);
      this.Layout.RefreshGeometry();
      // The bounds list replaced the vertices, so the insertion point is put back, and the axes
      // are moved so their origin sits on it.
      this.VertexList[0] = a;
      this.TranslateAxes(a - this.ocsPoints[3]);
      this.UpdateBounds();
      this.Layout.UpdateOutline();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void MoveBy(Point3D a)
    {
      sdMatrix oCSMatrix = this.GetOCSMatrix();
      sdMatrix sdMatrix = new sdMatrix();
      // The translation is combined with the axis matrix to refresh glMatrix. ApplyMatrix then
      // moves the stored points by the same vector, and bounds are refreshed last.
      sdMatrix.TranslateDirect(a.x, a.y, a.z);
      sdMatrix.matrix4x4PreMultiply(sdMatrix.mat, oCSMatrix.mat);
      sdMatrix.Past4x4to16MatrixOpenGL(oCSMatrix.mat, this.glMatrix);
      this.ApplyMatrix(sdMatrix);
      this.UpdateBounds();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void SetContentOnly(string a)
    {
      // Stores the text without laying it out and resets glMatrix to the inverse of identity,
      // which is identity.
      this.TextContent = a;
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.SetIdentity();
      sdMatrix sdMatrix2 = sdMatrix.Inverse();
      sdMatrix.Past4x4to16Matrix(sdMatrix2.mat, this.glMatrix);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal Point3D GetCenter()
    {
      // Midpoint of the bottom-left to top-right diagonal.
      return this.Corners[0].midPoint(this.Corners[2]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double GetHalfWidth()
    {
      // Half the diagonal length, not half the bottom edge.
      return this.Corners[0].Distance(this.Corners[2]) / 2.0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double GetHeightDistance()
    {
      // Length of the left edge, from bottom-left to top-left.
      return this.Corners[0].Distance(this.Corners[3]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void AlignToAxis(Point3D a, Point3D b)
    {
      sdMatrix sdMatrix = new sdMatrix();
      // The local axis points are re-mapped by the matrix built from a and b. glMatrix is then
      // rebuilt from the new axes alone, with no translation to the insertion point.
      sdMath.GetMatrixAx(a, b, sdMatrix);
      sdMatrix.TransFormPts(this.ocsPoints, 4);
      sdMatrix ocsMatrix = this.GetOCSMatrix();
      sdMatrix.Past4x4to16MatrixOpenGL(ocsMatrix.mat, this.glMatrix);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void OffsetVertex(int vertexNum, Point3D vec)
    {
      // The box corners are shifted by the same vector as the vertex, so they stay aligned with it
      // without a relayout.
      base.OffsetVertex(vertexNum, vec);
      for (int i = 0; i < this.Corners.Length; i++)
      {
        this.Corners[i] = this.Corners[i] + vec;
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
    {
      if (this.VertexList.Count == 0)
      {
        return;
      }
      // The corners are placed by glMatrix and then by mat. The results are written into the
      // entity's own bound points as well as the ref outputs.
      Point3D[] array = this.GetTransformedCorners();
      mat.TransFormPts(array);
      this.maxBoundPoint.X = array[0].X;
      this.maxBoundPoint.Y = array[0].Y;
      this.maxBoundPoint.Z = array[0].Z;
      this.minBoundPoint.X = array[0].X;
      this.minBoundPoint.Y = array[0].Y;
      this.minBoundPoint.Z = array[0].Z;
      // Both extremes start at the first corner, so a value cannot exceed the maximum and fall
      // below the minimum at once. The else-if is therefore enough to check both.
      for (int i = 1; i < 4; i++)
      {
        if (this.maxBoundPoint.X < array[i].X)
        {
          this.maxBoundPoint.X = array[i].X;
        }
        else if (this.minBoundPoint.X > array[i].X)
        {
          this.minBoundPoint.X = array[i].X;
        }
        if (this.maxBoundPoint.Y < array[i].Y)
        {
          this.maxBoundPoint.Y = array[i].Y;
        }
        else if (this.minBoundPoint.Y > array[i].Y)
        {
          this.minBoundPoint.Y = array[i].Y;
        }
        if (this.maxBoundPoint.Z < array[i].Z)
        {
          this.maxBoundPoint.Z = array[i].Z;
        }
        else if (this.minBoundPoint.Z > array[i].Z)
        {
          this.minBoundPoint.Z = array[i].Z;
        }
      }
      middle = this.maxBoundPoint.midPoint(this.minBoundPoint);
      boundSphere = middle.Distance(this.maxBoundPoint);
      // Text length is the distance between the second and third transformed corners.
      TextLen = array[1].Distance(array[2]);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void UpdateBounds()
    {
      if (this.VertexList.Count == 0)
      {
        return;
      }
      // Refreshes the bounds centre, sphere radius and text length that the level-of-detail checks
      // in the draw methods depend on.
      Point3D[] array = this.GetTransformedCorners();
      this.maxBoundPoint = array[0];
      this.minBoundPoint = array[0];
      for (int i = 1; i < 4; i++)
      {
        if (this.maxBoundPoint.x < array[i].x)
        {
          this.maxBoundPoint.x = array[i].x;
        }
        else if (this.minBoundPoint.x > array[i].x)
        {
          this.minBoundPoint.x = array[i].x;
        }
        if (this.maxBoundPoint.y < array[i].y)
        {
          this.maxBoundPoint.y = array[i].y;
        }
        else if (this.minBoundPoint.y > array[i].y)
        {
          this.minBoundPoint.y = array[i].y;
        }
        if (this.maxBoundPoint.z < array[i].z)
        {
          this.maxBoundPoint.z = array[i].z;
        }
        else if (this.minBoundPoint.z > array[i].z)
        {
          this.minBoundPoint.z = array[i].z;
        }
      }
      this.middlePoint = this.maxBoundPoint.midPoint(this.minBoundPoint);
      this.BoundingSphereRadius = this.middlePoint.Distance(this.maxBoundPoint);
      this.textLength = array[1].Distance(array[2]);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void CollectPointArray(ref Point3D[] Allpts)
    {
      Point3D[] array = this.GetTransformedCorners();
      if (array != null)
      {
        // The caller receives a new array holding the four corners; a null result leaves Allpts
        // unchanged.
        Allpts = new Point3D[array.Length];
        Array.Copy(array, 0, Allpts, 0, array.Length);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override Point3D GetFirstPoint()
    {
      Point3D[] array = this.GetTransformedCorners();
      return array[0];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void ExpandBounds(ref Point3D max, ref Point3D mini)
    {
      // Widens the caller's bounds to include each transformed corner.
      foreach (Point3D point3D in this.GetTransformedCorners())
      {
        if (max.X < point3D.X)
        {
          max.X = point3D.X;
        }
        else if (mini.X > point3D.X)
        {
          mini.X = point3D.X;
        }
        if (max.Y < point3D.Y)
        {
          max.Y = point3D.Y;
        }
        else if (mini.Y > point3D.Y)
        {
          mini.Y = point3D.Y;
        }
        if (max.Z < point3D.Z)
        {
          max.Z = point3D.Z;
        }
        else if (mini.Z > point3D.Z)
        {
          mini.Z = point3D.Z;
        }
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal Point3D[] GetTransformedCorners()
    {
      Point3D[] array = new Point3D[4];
      // Uses the first four points of the layout's bounds, which differ from the indices 1 to 4
      // that UpdateLayout copies into Corners.
      Point3DList point3DList = this.Layout.GetBounds();
      for (int i = 0; i < 4; i++)
      {
        array[i] = point3DList[i];
      }
      sdMatrix sdMatrix = new sdMatrix();
      sdMatrix.PastOpenGL16to4x4Matrix(this.glMatrix, sdMatrix.mat);
      sdMatrix.TransFormPts(array);
      return array;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
    {
      // A zero or negative radius means the bounds were never computed, so the bounds are left
      // unchanged.
      if (this.BoundingSphereRadius <= 0.0)
      {
        return;
      }
      Point3D[] array = this.GetTransformedCorners();
      for (int i = 0; i < array.Length; i++)
      {
        // Each corner is projected into window coordinates before being compared, so the extents
        // are in screen space.
        Point3D windowPointEx = render.GetWindowPointEx(array[i]);
        if (mak.X < windowPointEx.X)
        {
          mak.X = windowPointEx.X;
        }
        else if (min.X > windowPointEx.X)
        {
          min.X = windowPointEx.X;
        }
        if (mak.Y < windowPointEx.Y)
        {
          mak.Y = windowPointEx.Y;
        }
        else if (min.Y > windowPointEx.Y)
        {
          min.Y = windowPointEx.Y;
        }
        if (mak.Z < windowPointEx.Z)
        {
          mak.Z = windowPointEx.Z;
        }
        else if (min.Z > windowPointEx.Z)
        {
          min.Z = windowPointEx.Z;
        }
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
    {
      Point3D[] array = this.GetTransformedCorners();
      int cornerCount = array.Length;
      double horizontal = 0.0;
      double vertical = 0.0;
      for (int i = 0; i < cornerCount; i++)
      {
        Point3D point3D = array[i];
        // Each corner gets horizontal and vertical frustum values. The four tests are independent,
        // so one corner can update several probes.
        frus.GetFrustumZoomValue(ref point3D, ref horizontal, ref vertical);
        if (horizontal < mostLeft.Distance)
        {
          mostLeft.Position = point3D;
          mostLeft.Distance = horizontal;
        }
        if (horizontal > mostRight.Distance)
        {
          mostRight.Position = point3D;
          mostRight.Distance = horizontal;
        }
        if (vertical < mostTop.Distance)
        {
          mostTop.Position = point3D;
          mostTop.Distance = vertical;
        }
        if (vertical > mostBottom.Distance)
        {
          mostBottom.Position = point3D;
          mostBottom.Distance = vertical;
        }
      }

    }

    /// <summary>
    /// Reads the argument from i up to the next ';'. On return i sits on the semicolon, so the
    /// caller's loop increment steps past it. Without a ';' the argument runs to the end of the
    /// string, and i is left at the length, which ends the caller's loop.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string ReadUntilSemicolon(ref int i, string paras)
    {
      // The buffer is as long as the whole string, so the argument can never outrun it.
      char[] array = new char[paras.Length];
      int charCount = 0;
      while (i < paras.Length && paras[i] != ';')
      {
        array[charCount++] = paras[i];
        i++;
      }
      return new string(array, 0, charCount);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal ArrayList ParseFormatCodes(string text)
    {
      ArrayList arrayList = new ArrayList();
      char[] array = new char[text == null ? 0 : text.Length];
      if (text == null)
      {
        return null;
      }
      int length = text.Length;
      int lastIndex = length - 1;
      int charCount = 0;
      for (int i = 0; i < lastIndex; i++)
      {
        if (text[i] == '\\')
        {
          if (text[i + 1] == 'A')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'C')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'F')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'H')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'L')
          {
            i++;
          }
          else if (text[i + 1] == 'l')
          {
            i++;
          }
          else if (text[i + 1] == 'M')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'O')
          {
            i++;
          }
          else if (text[i + 1] == 'o')
          {
            i++;
          }
          else if (text[i + 1] == 'P')
          {
            i++;
          }
          else if (text[i + 1] == 'Q')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'S')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'T')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'U')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else if (text[i + 1] == 'W')
          {
            i++;
            this.ReadUntilSemicolon(ref i, text);
          }
          else
          {
            i++;
            array[charCount++] = text[i];
          }
        }
        else if (text[i] != '{' && text[i] != '}')
        {
          array[charCount++] = text[i];
        }
      }
      return arrayList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double GetBaseHeight()
    {
      // Returns the style's filledWidth, which the Text and Height setters divide into TextHeight
      // to get heightRatio.
      return this.TextStyle.filledWidth;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal double GetNaturalWidth()
    {
      // Measures the raw content with the style's cell widths, without wrapping.
      return this.TextStyle.MeasureCellWidth(this.TextContent);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public double GetTextExactLength()
    {
      Point3D[] array = this.GetOutlinePoints();
      double result = array[0].Distance(array[1]);
      return result;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Serialize(BinaryWriter writer)
    {
      // Writes a string from the string table, then the format version 1, then the base data, then
      // the fields. ReadFields must read the fields in exactly this order.
      writer.Write(StringTable.GetString2(21486));
      int value = 1;
      writer.Write(value);
      base.Serialize(writer);
      writer.Write(this.TextContent);
      writer.Write((short)this.Justification);
      writer.Write(this.Style);
      writer.Write(this.TextHeight);
      writer.Write(this.WidthScale);
      writer.Write(this.RectWidthValue);
      writer.Write(this.RotationAngle);
      // The fill colour follows only when its flag is set, and the reader checks the same flag.
      writer.Write(this.hasFillColor);
      if (this.hasFillColor)
      {
        this.fillColor.Serialize(writer);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Deserialize(BinaryReader reader)
    {
      // Vertices are cleared before the base data refills them. Any version other than 1 throws
      // before anything else is read.
      this.VertexList.Clear();
      int version = reader.ReadInt32();
      if (version != 1)
      {
        throw new Exception(StringTable.GetString2(16));
      }
      base.Deserialize(reader);
      this.ReadFields(reader);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void ReadFields(BinaryReader a)
    {
      this.TextContent = a.ReadString();
      this.Justification = (TextJustification)a.ReadInt16();
      string text = a.ReadString();
      // The name goes through the Style setter, so an unknown style or a missing document leaves
      // the current TextStyle in place.
      this.Style = text;
      this.TextHeight = a.ReadDouble();
      this.WidthScale = a.ReadDouble();
      this.RectWidthValue = a.ReadDouble();
      this.RotationAngle = a.ReadDouble();
      this.hasFillColor = a.ReadBoolean();
      if (this.hasFillColor)
      {
        this.fillColor.Deserialize(a);
      }
      // The layout is rebuilt from the loaded fields, but corners and glMatrix wait for the next
      // UpdateLayout.
      this.RebuildLayout();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
    {
      dw.WriteStringValue(0, StringTable.GetString2(12544));
      dw.WriteHandle(this.EntityId);
      // When the text belongs to a leader, a 102 reactor group holding the leader's handle under
      // code 330 is written.
      if (this.Leader != null)
      {
        dw.WriteStringValue(102, StringTable.GetString2(10814));
        dw.WriteIntegerCode(330, this.Leader.EntityId);
        dw.WriteStringValue(102, StringTable.GetString2(10852));
      }
      if (dw.IsSupportedVersion())
      {
        dw.WriteStringValue(100, StringTable.GetString2(12990));
      }
      dw.WriteStringValue(8, this.LayerName);
      this.WriteDxfCommon(sw, dw);
      if (dw.IsSupportedVersion())
      {
        dw.WriteStringValue(100, StringTable.GetString2(21464));
      }
      // The insertion point is mapped into the text plane defined by the normal, which is written
      // at the end as the 210/220/230 extrusion.
      Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
      point3D.Normalize();
      sdMatrix sdMatrix = new sdMatrix();
      sdMath.GetOcsMatrix(point3D, sdMatrix);
      sdMatrix toPlane = sdMatrix.Inverse();
      Point3D ocsInsertPoint = this.VertexList[0];
      toPlane.TransFormPts(ref ocsInsertPoint);
      dw.WriteDoubleValue(10, ocsInsertPoint.x);
      dw.WriteDoubleValue(20, ocsInsertPoint.y);
      dw.WriteDoubleValue(30, ocsInsertPoint.z);
      dw.WriteDoubleValue(40, this.Height);
      // Markers are encoded before the text is written under group code 1.
      string text = MarkerText.EncodeMarkers(this.Text);
      dw.WriteStringValue(1, text);
      dw.WriteStringValue(7, this.Style);
      // The wrap width is written under both 41 and 42.
      dw.WriteDoubleValue(41, this.RectWidth);
      dw.WriteDoubleValue(42, this.RectWidth);
      // Group 71 takes values 1 to 9, running left to right and top to bottom: topLeft is 1,
      // middleCenter is 5 and bottomRight is 9. Plain left, center and right map like the top row,
      // and every other value writes 1.
      if (this.Align == TextJustification.topLeft || this.Align == TextJustification.left)
      {
        dw.WriteIntValue(71, 1);
      }
      else if (this.Align == TextJustification.topCenter || this.Align == TextJustification.center)
      {
        dw.WriteIntValue(71, 2);
      }
      else if (this.Align == TextJustification.topRight || this.Align == TextJustification.right)
      {
        dw.WriteIntValue(71, 3);
      }
      else if (this.Align == TextJustification.middleLeft)
      {
        dw.WriteIntValue(71, 4);
      }
      else if (this.Align == TextJustification.middleCenter)
      {
        dw.WriteIntValue(71, 5);
      }
      else if (this.Align == TextJustification.middleRight)
      {
        dw.WriteIntValue(71, 6);
      }
      else if (this.Align == TextJustification.bottomLeft)
      {
        dw.WriteIntValue(71, 7);
      }
      else if (this.Align == TextJustification.bottomCenter)
      {
        dw.WriteIntValue(71, 8);
      }
      else if (this.Align == TextJustification.bottomRight)
      {
        dw.WriteIntValue(71, 9);
      }
      else
      {
        dw.WriteIntValue(71, 1);
      }
      dw.WriteDoubleValue(44, this.LineSpaceFactor);
      // The rotation angle is taken straight from the world-space X-axis vector, without mapping
      // it into the text plane first.
      Point3D xAxis = this.ocsPoints[0] - this.ocsPoints[3];
      double value = sdMath.FindAngle(xAxis);
      dw.WriteDoubleValue(50, value);
      dw.WriteDoubleValue(210, point3D.x);
      dw.WriteDoubleValue(220, point3D.y);
      dw.WriteDoubleValue(230, point3D.z);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void NormalizeToOcs()
    {
      sdMatrix oCSMatrix = this.GetOCSMatrix();
      sdMatrix oCSMatrix2 = this.GetOCSMatrix(false);
      Point3D zero = new Point3D(0.0, 0.0, 0.0);
      // The column lengths of the second axis matrix give the per-axis scale, and the Y length
      // later scales the height.
      sdMath.MatrixColumnMagnitudes(oCSMatrix2.mat, ref zero);
      this.ResetOcsAxes();
      oCSMatrix.TransFormPts(this.ocsPoints);
      Point3D point3D = this.ocsPoints[2] - this.ocsPoints[3];
      point3D.Normalize();
      Point3D[] array = new Point3D[2];
      array[0] = this.ocsPoints[0];
      array[1] = this.ocsPoints[3];
      // An exact +Z normal needs no in-plane mapping. Any other normal maps the X-axis end and the
      // origin into the plane before the angle is taken.
      if (point3D.x == 0.0 && point3D.y == 0.0 && point3D.z == 1.0)
      {
        oCSMatrix2.SetIdentity();
      }
      else
      {
        sdMatrix sdMatrix = new sdMatrix();
        sdMath.GetOcsMatrix(point3D, sdMatrix);
        oCSMatrix2 = sdMatrix.Inverse();
        oCSMatrix2.TransFormPts(array);
      }
      Point3D textDirection = array[0] - array[1];
      double rotation = sdMath.FindAngle(textDirection);
      this.RotationAngle = rotation;
      // For example, a Y scale of 2 turns a height of 5 into 10.
      this.TextHeight *= zero.y;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ApplyMatrix(sdMatrix mat)
    {
      base.ApplyMatrix(mat);
      Point3D point3D = new Point3D(0.0, 0.0, 0.0);
      sdMath.MatrixColumnMagnitudes(mat.mat, ref point3D);
      // The height changes only when the Y column length differs from 1 by more than 0.001.
      // Through the Height setter, this change also rebuilds the layout. For example, 2 doubles
      // the height, while 1.0005 is ignored.
      if (Math.Abs(point3D.y - 1.0) > 0.001)
      {
        this.Height *= point3D.y;
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void AttachToDocument(sdDrawArea d)
    {
      // The layout is bound to the new draw area before the base attaches the entity.
      this.Layout.SetDrawArea(d);
      base.AttachToDocument(d);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegenAll()
    {
      this.UpdateLayout();
      this.UpdateBounds();
      // Clears the regeneration flag only after both the layout and the bounds have been
      // refreshed.
      this.needsRegen = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public sdBase CloneFast()
    {
      // The fresh entity's placeholder vertices are cleared before CloneInto fills it with the
      // base data.
      sdMTextBit sdMTextBit = new sdMTextBit(this.document);
      sdMTextBit.VertexList.Clear();
      this.CloneInto(sdMTextBit);
      sdMTextBit.Layout = this.Layout.Clone();
      sdMTextBit.TextContent = this.TextContent;
      sdMTextBit.Justification = this.Justification;
      sdMTextBit.document = this.document;
      // The style is looked up by name in the document, so the copy gets whatever that lookup
      // returns, which may be null.
      sdBitTextStyle sdBitTextStyle = this.document.FontBitmapList.Find(this.Style);
      sdMTextBit.TextStyle = sdBitTextStyle;
      sdMTextBit.TextHeight = this.TextHeight;
      sdMTextBit.WidthScale = this.WidthScale;
      sdMTextBit.RotationAngle = this.RotationAngle;
      sdMTextBit.RectWidthValue = this.RectWidthValue;
      // The rebuilt layout comes from the copied fields. The stored corners and overflow box are
      // then copied over without a relayout. Unlike Clone, this does not refresh the bounds.
      sdMTextBit.RebuildLayout();
      if (this.overflowCorners != null)
      {
        if (sdMTextBit.overflowCorners == null)
        {
          sdMTextBit.overflowCorners = new Point3D[4];
        }
        Array.Copy(this.overflowCorners, sdMTextBit.overflowCorners, 4);
      }
      Array.Copy(this.Corners, sdMTextBit.Corners, 4);
      return sdMTextBit;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override sdBase Clone()
    {
      sdMTextBit sdMTextBit = new sdMTextBit(this.document);
      sdMTextBit.VertexList.Clear();
      this.CloneInto(sdMTextBit);
      sdMTextBit.Layout = this.Layout.Clone();
      sdMTextBit.TextContent = this.TextContent;
      sdMTextBit.Justification = this.Justification;
      sdMTextBit.document = this.document;
      sdBitTextStyle sdBitTextStyle = this.document.FontBitmapList.Find(this.Style);
      sdMTextBit.TextStyle = sdBitTextStyle;
      sdMTextBit.TextHeight = this.TextHeight;
      sdMTextBit.WidthScale = this.WidthScale;
      sdMTextBit.RotationAngle = this.RotationAngle;
      sdMTextBit.RectWidthValue = this.RectWidthValue;
      sdMTextBit.RebuildLayout();
      // Unlike CloneFast, bounds are refreshed here, before the corners are copied.
      sdMTextBit.UpdateBounds();
      if (this.overflowCorners != null)
      {
        if (sdMTextBit.overflowCorners == null)
        {
          sdMTextBit.overflowCorners = new Point3D[4];
        }
        Array.Copy(this.overflowCorners, sdMTextBit.overflowCorners, 4);
      }
      Array.Copy(this.Corners, sdMTextBit.Corners, 4);
      return sdMTextBit;

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Regen()
    {
      this.RegenAll();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Dispose(bool disposing)
    {
      this.DimensionOwner = null;
      // The layout is released before its reference is dropped. The text is reset to an empty
      // string rather than null, and the base disposes last.
      if (this.Layout != null)
      {
        this.Layout.Release();
        this.Layout = null;
      }
      this.TextStyle = null;
      this.Corners = null;
      this.TextContent = "";
      this.glMatrix = null;
      this.fillColor = null;
      this.Leader = null;
      base.Dispose(disposing);

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void OnReset()
    {
      // The layout is rebuilt from the stored fields first, then corners, glMatrix and bounds are
      // recomputed.
      this.RebuildLayout();
      this.RegenAll();

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static sdMTextBit()
    {
      // Runs once before the type is first used. LicenseManager.Validate throws when no valid
      // license is granted, which blocks any use of the class.
      LicenseManager.Validate(typeof(sdMTextBit));
    }
  }

 }
