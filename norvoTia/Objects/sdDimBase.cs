/*
 * Defines the shared base for dimension objects. It holds a dimension style copy, a multiline text
 * object and two arrow symbols, and keeps all three in step with the dimension when it is attached
 * to a drawing, moved, cloned, purged or disposed. Most properties read from and write to the
 * style copy (dimStyleData) and set needsRegen, so a derived type can rebuild its geometry later.
 * The helpers turn a measured length or a fraction into display text using the current Precision
 * and unit. The drawing and export overrides are empty here and are left to derived dimensions.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.Objects
{
  /// <summary>
  /// The license check runs in the static constructor, so the first use of the type fails with a
  /// license exception from LicenseManager when no valid license is found.
  /// </summary>
  [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  /// <summary>
  /// All the sub objects derived from sdDimBase use this object to
  /// support common simple dimensioning properties
  /// </summary>
  public class sdDimBase : sdBase, norvoTia.Interface.IUnLitSingleRender, norvoTia.Interface.IDimension
  {
    #region creation
    [MethodImpl(MethodImplOptions.NoInlining)]
    static sdDimBase()
    {
      // LicenseManager.Validate throws when the provider rejects the type, so no sdDimBase can be
      // built without a valid license.
      System.ComponentModel.LicenseManager.Validate(typeof(sdDimBase));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal sdDimBase(norvoTia.Main.sdDrawArea d)
    {
      // Starting the override as an empty string means TextOverride never returns null unless a
      // caller sets it to null.
      this.textOverride = "";
      // With ownsBlock true and blockName empty, SetPurged skips the block lookups until a block
      // name is assigned.
      this.ownsBlock = true;
      this.blockName = "";
      // The array always has two slots, for the start and the end arrow; both are filled below,
      // but ArrowBlock2 and SetPurged still allow the second one to be null.
      this.arrowBlocks = new ArrowSymbols.Primary.DimensionArrow[2];
      this.precisionFormat =
        Resources.StringTable.GetString2(19312);
      this.document = d;
      // The vertex list is created with 5 because Measurement reads VertexList[3] and
      // VertexList[4].
      this.VertexList = new norvoTia.sdGeometry.Point3DList(5);
      this.textObject = new norvoTia.Objects.sdMText(d);
      this.textObject.document = d;
      // The text gets one vertex at the origin, which is its insertion point until a derived
      // dimension places it.
      this.textObject.AddMeshVertex(new norvoTia.MeshIndex.sdVertex(
            new norvoTia.sdGeometry.Point3D(0.00, 0, 0.0), textObject));
      this.arrowBlocks[0] = new ArrowSymbols.Primary.DimensionArrow(this, d);
      this.arrowBlocks[1] = new ArrowSymbols.Primary.DimensionArrow(this, d);
      // The dimension keeps its own style object and copies a named style into it later in
      // SetDimStyle, so changes made here do not reach the shared table entry.
      this.dimStyleData = new norvoTia.SymbolTable.sdDimStyle(this.document);
      this.dimStyleData.OwnerEntity = this;
      // The back-links (style owner and text owner) let the style and the text find this dimension
      // again; CloneInto resets the text's link to the clone.
      this.textObject.DimensionOwner = this;
    }
    #endregion


    #region collect points
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void CollectPointArray(ref norvoTia.sdGeometry.Point3D[] Allpts)
    {
      // Allpts is replaced only when the list has a backing array; otherwise the caller's array is
      // left unchanged.
      if (VertexList._array != null)
      {
        // Only Count points are copied, not the whole backing array, which may hold unused slots
        // past Count.
        Allpts = new norvoTia.sdGeometry.Point3D[this.VertexList.Count];
        System.Array.Copy(VertexList._array, 0, Allpts, 0,
                      this.VertexList.Count);
      }
    }
    #endregion

    #region support function
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string FormatReducedFraction(long a, long b)
    {
      // The fraction is rewritten on a base of 2^Precision. For example, Precision 4 gives scale
      // 16, and a/b = 3/8 becomes factor 2, a = 6 and denominator = 16.
      double scale = System.Math.Pow(2.0, Precision);
      double factor = (double)(scale / b);
      int denominator = (int)scale;
      // The cast truncates, so a numerator that does not fall exactly on the 2^Precision grid is
      // rounded toward zero.
      a = (long)(a * factor);
      // A fraction smaller than one step of the grid is shown as the smallest step instead of
      // zero. For example, Precision 2 with 1/16 gives a = 0, so the result is 1 over 4.
      if (a == 0)
      {
        a = 1;
        return a.ToString() + Resources.StringTable.GetString2(656) + denominator.ToString();
      }

      int i = 0;
      // Each pass halves both parts while the numerator is even, at most four times. Tracing 6/16:
      // the first pass gives 3/8, then 3 is odd, so 3/8 is returned.
      do
      {
        if (a % 2 == 0)
        {
          a = a / 2;
          denominator = denominator / 2;
        }
        else
        {
          return a.ToString() + Resources.StringTable.GetString2(656) +
              denominator.ToString();
        }
        i++;
      } while (i < 4);
      return a.ToString() + Resources.StringTable.GetString2(656) +
          denominator.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string FormatFraction(norvoTia.sdGeometry.Fraction a)
    {
      // A zero Denominator makes these long operations throw DivideByZeroException.
      long remainder = a.Numerator % a.Denominator;
      // The whole part is taken by integer division. For example, 7/4 gives m_int 1 and remainder
      // 3, which reads as 1, a separator, then 3/4 at Precision 2.
      int m_int = (int)(a.Numerator / a.Denominator);
      string result = "";
      // A fraction with no remainder is shown as the whole number alone, so 8/4 becomes "2".
      if (remainder != 0)
      {
        result = m_int.ToString() + Resources.StringTable.GetString2(90) +
            FormatReducedFraction(remainder, a.Denominator);
      }
      else
      {
        result = m_int.ToString();
      }
      return result;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string FormatMeasurement(double a)
    {

      // With fewer than two vertices there is no measured span yet, so the text is left empty.
      if (this.VertexList.Count < 2)
        return "";

      // A new sdUnits is built on each call, taking Precision and the style's unit at the time of
      // the call, so a later change to either needs a new call.
      norvoTia.Professional.Misc.sdUnits units = new norvoTia.Professional.Misc.sdUnits();
      units.Precision = Precision;
      units.Units = this.dimStyleData.DimUnit;
      return units.ConverToFormatUnit(a);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void UpdatePrecisionFormat()
    {
      // The format starts from a fixed template, and Precision then picks how much of it to keep.
      precisionFormat = Resources.StringTable.GetString2(19324);
      // A precision of zero uses a separate whole-number format instead of trimming the template.
      if (this.dimStyleData.Precision == 0)
      {
        precisionFormat = Resources.StringTable.GetString2(3172);
        return;
      }

      // Remove deletes 10 - Precision characters starting at index 2. For example, Precision 3
      // removes 7 characters, so a higher precision keeps more of the template. A Precision above
      // 10 gives a negative count, and String.Remove then throws ArgumentOutOfRangeException.
      precisionFormat = precisionFormat.Remove(2, 10 - this.dimStyleData.Precision);

    }
    #endregion

    #region change color
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void SetColor2(System.Drawing.Color c)
    {
      // Only colors that follow the layer or block take the passed RGB value; a color set
      // explicitly on the dimension keeps its own value.
      if (this.DimLineColor.ByColor == norvoTia.Constants.ByType.ByLayer ||
        this.DimLineColor.ByColor == norvoTia.Constants.ByType.ByBlock)
      {
        // DimLineColor returns the style copy's color object, so this assignment changes
        // dimStyleData directly.
        DimLineColor.RGBColor = c;
      }

      if (TextFillColor.ByColor == norvoTia.Constants.ByType.ByLayer ||
          TextFillColor.ByColor == norvoTia.Constants.ByType.ByBlock)
      {
        TextFillColor.RGBColor = c;
      }

      if (TextColor.ByColor == norvoTia.Constants.ByType.ByLayer ||
           TextColor.ByColor == norvoTia.Constants.ByType.ByBlock)
      {
        TextColor.RGBColor = c;
      }
    }
    #endregion

    #region Object function default functions for concrecte object classes
    /// <summary>
    /// Let the object know which draw area it is in
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
      AttachToDocument(norvoTia.Main.sdDrawArea d)
    {
      // The base is attached first, then every owned part is moved to the same draw area, so that
      // arrows, text and style do not point at the old document.
      base.AttachToDocument(d);
      if (this.arrowBlocks[0] != null)
        this.arrowBlocks[0].ChangeDrawArea(d);

      if (this.arrowBlocks[1] != null)
        this.arrowBlocks[1].ChangeDrawArea(d);

      if (Text != null)
        Text.AttachToDocument(d);

      this.dimStyleData.DrawArea = d;
    }

    /// <summary>
    /// provide the object picture to norvoTia
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
      AddToHold
      (
      SceneObjects.ObjectGroups list,
      norvoTia.sdGeometry.sdMatrix mat,
      norvoTia.Objects.sdBase pa, norvoTia.Objects.sdBase topPa)
    {
      // The hold records both the direct parent and the top parent together with the transform, so
      // a dimension inside a nested block can be placed with the full matrix.
      DimensionHolders.DimensionHold hold = new DimensionHolders.DimensionHold(pa, topPa);
      hold.pObj = this;
      hold.transform = mat;
      list.Objects.Add(hold);
    }


    #region Purged flag of a particular graph object
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override bool GetPurged()
    {
      return base.GetPurged();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
      SetPurged(bool value)
    {

      // Purging spreads from the dimension to everything it depends on: its named style, its text,
      // its block and its arrow inserts.
      base.SetPurged(value);

      // The style is looked up by name in the document table rather than using dimStyleData,
      // because the local copy is not the table entry.
      norvoTia.SymbolTable.sdDimStyle style =
          document.DimStyles.Find(this.dimStyleData.NameText);

      style.SetPurged(value);
      textObject.SetPurged(value);

      if (this.blockName != "")
      {
        sdBlock sdb =
           this.Document.Blocks.Blocks[blockName] as sdBlock;

        if (sdb != null)
        {
          // An owned block follows the dimension's purged state; a block the dimension does not
          // own is always marked purged here.
          if (ownsBlock == true)
          {
            sdb.SetPurged(value);
          }
          else
          {
            sdb.SetPurged(true);
          }
        }
      }


      // The block is looked up again through Blocks.Find, and if found it receives the same value
      // as the dimension.
      if (this.blockName != "")
      {
        norvoTia.Objects.sdBlock sdb = this.Document.Blocks.Find(this.blockName);

        if (sdb != null)
        {
          sdb.SetPurged(value);
        }
      }

      // Each arrow's insert is purged with the dimension so its arrow block follows the same
      // state.
      if (arrowBlocks[0] != null)
        arrowBlocks[0].Insert.SetPurged(value);

      if (arrowBlocks[1] != null)
        arrowBlocks[1].Insert.SetPurged(value);
    }

    /// <summary>
    /// This method is empty in this type; the ArrowBlock1 and ArrowBlock2 setters call it after
    /// changing a block name so a derived dimension can rebuild its arrows.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal virtual void UpdateArrows()
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal virtual void OnGeometryChanged2()
    {
    }

    /// <summary>
    /// Writes the arrows' block handles to the extended data of a DXF dimension, under 343 and
    /// 344. An arrow without a block reference has no handle to write, so its pair is left out.
    /// </summary>
    internal void WriteArrowBlockHandles(Export.DxfWriter dw)
    {
      for (int i = 0; i < 2; i++)
      {
        // The loop reads arrowBlocks[i].Insert for both slots, so both arrow objects must exist
        // when this is called.
        if (arrowBlocks[i].Insert != null)
        {
          // Group 1070 carries the code, 343 for the first arrow and 344 for the second, and group
          // 1005 then carries that arrow block's owner handle.
          dw.WriteIntValue(1070, 343 + i);
          dw.WriteStringValue(1005, arrowBlocks[i].Insert.Block.OwnerHandle);
        }
      }
    }

    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
    ExportTo(DrawState.DrawLists p)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal virtual void
    DrawWithBounds(norvoTia.External.Rendering.IRenderer render, bool drawColor, double boundsphere, double textsize)
    {
    }

    /// <summary>
    /// Destroy wil be called when the object is removed
    /// from the drawing list. Make sure reset all the
    /// necessary object when it is destroyed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Dispose(bool disposing)
    {
      // The base is disposed first; each arrow that exists then releases its own resources.
      base.Dispose(disposing);
      if (arrowBlocks != null)
      {
        if (arrowBlocks[0] != null)
          arrowBlocks[0].ReleaseResources();

        if (arrowBlocks[1] != null)
          arrowBlocks[1].ReleaseResources();
      }
    }
    #endregion



    #region Support function
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void OnReset()
    {
      // Only a derived type that implements IRegenAll is regenerated on reset; otherwise reset
      // does nothing here.
      if ((this as norvoTia.Interface.IRegenAll) != null)
      {
        (this as norvoTia.Interface.IRegenAll).RegenAll();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override sdBase CloneInto(sdBase pObj)
    {
      // pObj must be an sdDimBase; any other type leaves clone null and the first member access
      // below throws.
      sdDimBase clone = pObj as sdDimBase;
      base.CloneInto(pObj);
      // The text is copied rather than shared, so editing the clone's text does not change this
      // dimension.
      clone.textObject = textObject.CloneFast() as sdMText;
      clone.textObject.document = document;
      // The height of the copied text is read before the style copy and written back after it, so
      // the clone keeps this text height whatever the style copy sets in between.
      double height = clone.textObject.Height;
      clone.dimKind = this.dimKind;
      clone.dimStyleData.Copy(this.dimStyleData);
      clone.textObject.TextHeight = height;
      clone.dimStyleData.TextHorJustValue = dimStyleData.TextHorJustValue;
      clone.dimStyleData.TextVerJustValue = dimStyleData.TextVerJustValue;
      clone.TextOverride = TextOverride;
      // The first arrow's block name is copied without a check, while the second is copied only
      // when this dimension has a second arrow.
      clone.arrowBlocks[0].BlockName = this.ArrowBlock1;
      clone.Precision = Precision;
      // The copied text still points at this dimension, so its owner is reset to the clone.
      clone.textObject.DimensionOwner = clone;

      if (this.arrowBlocks[1] != null)
        clone.arrowBlocks[1].BlockName = this.ArrowBlock2;

      // A clone that can regenerate rebuilds all its geometry; any other clone only recomputes its
      // bounds.
      if ((clone as norvoTia.Interface.IRegenAll) != null)
      {
        (clone as norvoTia.Interface.IRegenAll).RegenAll();
      }
      else
      {
        clone.UpdateBounds();
      }

      return clone;
    }
    #endregion

    #region Graph display to the screen
    /// <summary>
    /// This and the other drawing overrides below have empty bodies in this type, so they draw
    /// nothing unless a derived type overrides them.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
    RenderOverlay(norvoTia.External.Rendering.IRenderer render)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
    DrawBody(norvoTia.External.Rendering.IRenderer render)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
        Draw(norvoTia.External.Rendering.IRenderer render)
    {
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
        DrawHighlight(norvoTia.External.Rendering.IRenderer render)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
     RenderShaded(norvoTia.External.Rendering.IRenderer render)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
      DrawColored(bool color)
    {
    }
    #endregion


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
RenderGeometry(norvoTia.External.Rendering.IRenderer render)
    {
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void
            DrawWireframe()
    {

    }

    #region Common Utility: Set dim style
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void SetDimStyle(norvoTia.SymbolTable.sdDimStyle ds)
    {
      try
      {
        // The named style is copied into the dimension's own style object, and the text, colors
        // and lineweights are then taken from that copy.
        this.dimStyleData.Copy(ds);

        // Setting Precision through the property also rebuilds precisionFormat and marks the
        // object for regeneration.
        Precision = this.dimStyleData.Precision;
        Text.document = document;
        Text.Style = this.dimStyleData.GetTextStyle().Style;

        // A text style height of zero means the height is not fixed by the text style, so the
        // dimension style's TextHeight is used instead.
        if (dimStyleData.GetTextStyle().Height == 0)
        {
          Text.Height = this.dimStyleData.TextHeight;
        }
        else
          Text.Height = this.dimStyleData.GetTextStyle().Height;

        // The text is always centred on its insertion point, whatever the style's own
        // justification values are.
        Text.Align = norvoTia.External.Rendering.TextJustification.middleCenter;
        // The color index is copied only when it lies between 0 and 254; outside that range the
        // text keeps its current index, while the RGB value and the By mode are still copied.
        if (dimStyleData.TextColor.ColorIndex >= 0 && dimStyleData.TextColor.ColorIndex < 255)
        {
          Text.LineColor.ColorIndex = dimStyleData.TextColor.ColorIndex;
        }
        Text.LineColor.RGBColor = dimStyleData.TextColor.RGBColor;
        Text.LineColor.ByColor = dimStyleData.TextColor.ByColor;
        Text.FillColor.RGBColor = dimStyleData.TextFillColor.RGBColor;
        Text.FillColor.ByColor = dimStyleData.TextFillColor.ByColor;
        TextFill = dimStyleData.TextFill;

        // Passing the layer's color updates only the colors set ByLayer or ByBlock (see
        // SetColor2), after the text colors have been copied from the style.
        SetColor2(LayerPtr.LineColor.RGBColor);
        textObject.DrawFrame = dimStyleData.TextFrame;
        // Assigning through the ExtLw and DimLw setters also recomputes extLineWeight and
        // dimLineWeight.
        this.ExtLw = ds.ExtLw;
        this.DimLw = ds.DimLw;
        // Any exception in these steps is caught and ignored, so a failure partway through keeps
        // the values already assigned and skips the rest, including needsRegen.
        this.needsRegen = true;
      }
      catch
      {
      }
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    public norvoTia.Utility.sdBox GetTextBoundingBox()
    {
      // When no text object exists, null is returned instead of an empty box.
      if (this.Text == null)
        return null;

      return this.Text.GetBoundingBox();
    }

    #region Overriden Functions
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Move(norvoTia.sdGeometry.Point3D t)
    {
      // Exactly four ocsPoints are shifted, and every vertex in VertexList is shifted too, so both
      // point sets stay in the same place relative to each other.
      for (int m_int = 0; m_int < 4; m_int++)
      {
        ocsPoints[m_int].x += t.x;
        ocsPoints[m_int].y += t.y;
        ocsPoints[m_int].Z += t.Z;
      }

      for (int i = 0; i < VertexList.Count; i++)
      {
        this.VertexList[i] = this.VertexList[i] + t;
      }
      // Arrows and text are moved separately because they are not stored in VertexList.
      for (int i = 0; i < arrowBlocks.Length; i++)
        arrowBlocks[i].MoveInsert(t);

      // The text bounds are refreshed before the dimension's own bounds, which may enclose the
      // text.
      this.Text.Move(t);
      this.Text.UpdateBounds();
      this.UpdateBounds();
    }

    #endregion

    #region properties
    /// <summary>
    /// DimStyle Name for the dimension string
    /// </summary>
    [TypeConverter(
      typeof(Converters.DimStyle.DimStyleConverter))]
    [Category(
   "\t\t\t\t\t\t\tMisc")]
    public string DimStyle
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.Name;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Without a document there is no style table to search, so the assignment is ignored.
        if (
          document == null)
          return;
        // The arrow size lock that the ArrowSize setter sets is cleared before the new style is
        // applied.
        dimStyleData.ArrowSizeLocked = false;

        norvoTia.SymbolTable.sdDimStyle style = document.DimStyles.Find(value);
        SetDimStyle(style);
      }
    }

    /// <summary>
    /// The arrow object name defined for the dimension objects
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public string ArrowBlock1
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return arrowBlocks[0].BlockName;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Unlike ArrowBlock2, this setter does not check that the arrow exists.
        arrowBlocks[0].BlockName = value;
        UpdateArrows();
      }
    }

    /// <summary>
    /// The arrow object name defined for the dimension objects
    /// </summary>

    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    [TypeConverter(
      typeof(ArrowConverters.ArrowBlockConverter))]
    public string ArrowBlock2
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The second arrow may be null, in which case the getter returns an empty string and the
        // setter ignores the value.
        if (this.arrowBlocks[1] != null)
          return this.arrowBlocks[1].BlockName;

        return "";
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        if (this.arrowBlocks[1] != null)
        {
          arrowBlocks[1].BlockName =
              (value);
          UpdateArrows();
        }

      }
    }

    /// <summary>
    /// The arrow size setting. This will overwrite the arrow size in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public double ArrowSize
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.ArrowSize;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Setting a size here locks it on the style copy; assigning DimStyle clears the lock
        // again.
        dimStyleData.ArrowSizeLocked = true;
        dimStyleData.ArrowSize = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// Dimline color. This will overwrite the color in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public norvoTia.Professional.Misc.sdColor DimLineColor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The getter returns the live color object from the style copy, and the setter ignores its
        // value, so changes must be made on the returned object.
        return dimStyleData.DimLineColor;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }
    /// <summary>
    /// If the dimension start arrow should be drawn.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public bool DimLine1
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.DimLine1;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimLine1 = value;
      }
    }

    /// <summary>
    /// If the dimension end arrow should be drawn.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public bool DimLine2
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.DimLine2;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimLine2 = value;
      }
    }

    /// <summary>
    /// The lineweight used for the dimlines.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public norvoTia.Constants.LineWeightEnum DimLw
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.DimLwValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimLwValue = value;

        // ByLayer takes the layer's lineweight times LineWeightRatio, ByBlock uses 1.0, and any
        // other value uses its own enum number times the ratio. For example, a value numbered 25
        // gives 25 times LineWeightRatio.
        if (value == norvoTia.Constants.LineWeightEnum.ByLayer)
          dimLineWeight = (int)LayerPtr.LineWeight *
           norvoTia.SymbolTable.LineWeightManipulate.LineWeightRatio;
        else
          if (value == norvoTia.Constants.LineWeightEnum.ByBlock)
          dimLineWeight = 1.0f;
        else
          dimLineWeight = norvoTia.SymbolTable.LineWeightManipulate.LineWeightRatio *
        (int)dimStyleData.DimLwValue;
      }
    }

    /// <summary>
    /// The lineweight used for the ext lines.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public norvoTia.Constants.LineWeightEnum ExtLw
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.ExtLwValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.ExtLwValue = value;

        // The same three cases as DimLw apply, but here they set the extension line weight.
        if (value == norvoTia.Constants.LineWeightEnum.ByLayer)
          extLineWeight = (int)LayerPtr.LineWeight *
           norvoTia.SymbolTable.LineWeightManipulate.LineWeightRatio;
        else
          if (value == norvoTia.Constants.LineWeightEnum.ByBlock)
          extLineWeight = 1.0f;
        else
          extLineWeight = norvoTia.SymbolTable.LineWeightManipulate.LineWeightRatio *
         (int)dimStyleData.ExtLwValue;
      }
    }

    /// <summary>
    /// The offset size to the object from the ext lines.
    /// </summary>
    [Category(
   "\t\t\t\t\t\tLine and Arrows")]
    public double ExtLineOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.ExtLineOffsetValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.ExtLineOffsetValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// Text inside alignment. This will overwrite the setting in dimStyle.
    /// This variable is always replaced by dimsytle one.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public virtual bool TextInsideAlign
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // These alignment flags are stored only on the style copy, so a later SetDimStyle replaces
        // them with the named style's values.
        return dimStyleData.TextInsideAlign;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.TextInsideAlign = value;
      }
    }

    /// <summary>
    /// Text outside alignment. This will overwrite the setting in dimStyle.
    /// This variable is always replaced by dimsytle one.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public virtual bool TextOutsideAlign
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.TextOutsideAlign; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { dimStyleData.TextOutsideAlign = value; }
    }

    /// <summary>
    /// The dimension text style name. This will overwrite the setting in dimStyle.
    /// </summary> 
    [TypeConverter(
      typeof(Converters.TextStyle.TextStyleConverter))]
    [Category(
   "\t\t\t\t\tText")]
    public string TextStyle
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return textObject.Style;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Only the text object's style changes; the style copy's text style is left as it was.
        textObject.Style = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The gap left at dimension text. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public virtual double DimGap
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.DimGapValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // An unchanged value returns early, so needsRegen is not set without reason.
        if (dimStyleData.DimGapValue == value)
          return;

        dimStyleData.DimGapValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The override text is stored here and needsRegen is set; building the displayed text from it
    /// is left to the regeneration.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public string TextOverride
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return textOverride;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        textOverride = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The text height. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public double TextHeight
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.TextHeight;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.TextHeight = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The dimension text color. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public norvoTia.Professional.Misc.sdColor TextColor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The getter returns the text's live line color, and the setter ignores its value, so
        // changes must be made on the returned object.
        return Text.LineColor;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// The testing alignment of the dimension text horizontally. This 
    /// will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public norvoTia.Constants.DimTextHorJust TextHorJust
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.TextHorJustValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.TextHorJustValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The testing alignment of the dimension text vertically. This will overwrite 
    /// the setting in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public virtual norvoTia.Constants.DimTextVerJust TextVerJust
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.TextVerJustValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.TextVerJustValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// Draw the frame of the text. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public bool DrawTextFrame
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.TextFrame;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Unlike most setters here, this one does not set needsRegen; SetDimStyle copies this flag
        // to the text's DrawFrame.
        dimStyleData.TextFrame = value;

      }
    }

    /// <summary>
    /// Fill the background of the text.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public bool TextFill
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return textObject.Fill;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // The fill flag lives on the text object rather than on the style copy; SetDimStyle sets
        // it from the style's TextFill.
        textObject.Fill = value;

      }
    }

    /// <summary>
    /// The fill color of the dimension text.
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public norvoTia.Professional.Misc.sdColor TextFillColor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // As with TextColor, the getter returns the text's live fill color and assignments are
        // ignored.
        return textObject.FillColor;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
      }
    }

    /// <summary>
    /// The actual measurement value. (read only)
    /// </summary>
    [Category(
   "\t\t\t\t\tText")]
    public virtual double Measurement
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The measurement is the straight distance between vertex 3 and vertex 4, so the list must
        // hold at least five points before this is read.
        return norvoTia.sdGeometry.sdMath.Distance(this.VertexList[3], this.VertexList[4]);
      }
    }

    /// <summary>
    /// The dimension text and arrow placement rule. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
    "\t\t\t\tFit")]
    public norvoTia.Constants.DimFitEnum DimFit
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.DimFitValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimFitValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The overall scale for the dimension object. This will overwrite the setting in dimStyle.
    /// </summary> 
    [Category(
   "\t\t\t\tFit")]
    public double OverallScale
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.OverallScaleValue; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // An unchanged scale returns early, so needsRegen is not set.
        if (dimStyleData.OverallScaleValue == value)
          return;
        dimStyleData.OverallScaleValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// A flag to force the dimension line to be drawn. This will overwrite the setting in dimStyle.
    /// </summary> 
    [Category(
   "\t\t\t\tFit")]
    public bool DimLineForce
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.DimLineForceFlag; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimLineForceFlag = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// The movement switch when the text is moved from original position.
    /// </summary> 
    [Category(
   "\t\t\t\tFit")]
    public norvoTia.Constants.TextMoveEnum TextMovement
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.TextMovementValue; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.TextMovementValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// A flag to move the dimension line inside the original ext lines or outsides
    /// </summary> 
    [Category(
   "\t\t\t\tFit")]
    public bool DimLineInside
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.DimLineInsideFlag; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimLineInsideFlag = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// A flag to put the text to inside the original ext lines or outsides
    /// </summary> 
    [Category(
   "\t\t\t\tFit")]
    public bool TextInside
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.TextInsideFlag; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.TextInsideFlag = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    /// Dimension precision for real number. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
"\t\t\tPrimary Units")]
    public int Precision
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.Precision; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // The value is stored first because UpdatePrecisionFormat reads it back from dimStyleData.
        dimStyleData.Precision = value;
        UpdatePrecisionFormat();
        this.needsRegen = true;
      }
    }

    /// <summary>
    ///The linear measurement scale factor. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
"\t\t\tPrimary Units")]
    public double LinearScale
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.LinearScaleValue; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.LinearScaleValue = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    ///Dimension Unit for the measurement. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
"\t\t\tPrimary Units")]
    public norvoTia.Constants.DimentionUnit DimUnit
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.DimUnit; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.DimUnit = value;
        // The text is rewritten at once in the new unit from Measurement times LinearScale. For
        // example, a measurement of 2 with LinearScale 10 is formatted as 20.
        this.Text.Text = FormatMeasurement((this.Measurement) *
                          this.LinearScale);
        this.needsRegen = true;
      }

    }

    /// <summary>
    ///Prefix for the dimension text. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
"\t\t\tPrimary Units")]
    public string Prefix
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return dimStyleData.Prefix;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.Prefix = value;
        this.needsRegen = true;
      }
    }

    /// <summary>
    ///Suffix for the dimension text. This will overwrite the setting in dimStyle.
    /// </summary>
    [Category(
"\t\t\tPrimary Units")]
    public string Suffix
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.Suffix; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        dimStyleData.Suffix = value;
        this.needsRegen = true;
      }
    }
    /// <summary>
    /// This flag is only stored on the style copy and does not set needsRegen.
    /// </summary>
    public bool SuppressArrows
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimStyleData.SuppressArrowsFlag; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { dimStyleData.SuppressArrowsFlag = value; }
    }

    /// <summary>
    /// The kind is read-only here; it is set through dimKind, and CloneInto copies it.
    /// </summary>
    public norvoTia.Constants.DimType DimensionType
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return dimKind; }
    }

    public sdMText Text
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return textObject; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { textObject = value; }
    }
    #endregion

    #region Member Variables
    string textOverride;
    /// <summary>
    /// When true, the block named by blockName follows the dimension's purged state; when false,
    /// SetPurged marks that block purged.
    /// </summary>
    internal bool ownsBlock;
    /// <summary>
    /// An empty name means the dimension has no block, and SetPurged then skips the block lookups.
    /// </summary>
    internal string blockName;

    /// <summary>
    /// The arrow blocks at both ends of the dimension
    /// </summary>
    internal ArrowSymbols.Primary.DimensionArrow[] arrowBlocks;

    internal bool isUpdating;

    /// <summary>
    /// Decimal formation
    /// </summary>
    internal string precisionFormat;

    /// <summary>
    /// This is the dimension's own copy of a named style. Most properties read and write it, and
    /// SetDimStyle refills it from the style table.
    /// </summary>
    internal norvoTia.SymbolTable.sdDimStyle dimStyleData;

    /// <summary>
    /// Dimension type to indicate what type of dimension for
    /// current one.
    /// </summary>
    internal norvoTia.Constants.DimType dimKind;

    /// <summary>
    /// The text object
    /// </summary>
    internal sdMText textObject;

    /// <summary>
    /// Set by the DimLw setter to the dimension line's drawing weight.
    /// </summary>
    internal float dimLineWeight;

    /// <summary>
    /// Set by the ExtLw setter to the extension line's drawing weight.
    /// </summary>
    internal float extLineWeight;

    internal Layers2.MTextNode layerLink;
    #endregion
  }

}
