using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Hatch;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.SymbolTable;
using norvoTia.SymbolTable.Collections;
using norvoTia.Time;
using norvoTia.Utility;
using norvoTia.View;
using Converters.Passthrough;
using Converters.LineType;
using Converters.Color;
using Converters.BitTextStyle;
using Converters.PropertyValue;
using LayerNameConverters;
using TextBoundsCache;
using Culling;
using TemporaryObjects;
using NorvoTia.RubberBand;

namespace norvoTia.Main
{
    /// <summary>
    /// Class that encapsules an IDrawArea object.
    /// </summary>
    /// 
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Gets or sets the current active Hatch pattern.
        /// </summary>
        [Category("ActiveProperties")]
        public sdHatchPattern ActiveHatchPattern
        {
            get { return CurrentHatchPattern;}
            set { CurrentHatchPattern = value; }
        }

        /// <summary>
        /// Gets or sets the current active linecolor.
        /// </summary>
        [TypeConverter(typeof(Converters.Color.ColorConverter))]
        [Category("ActiveProperties")]
        public sdColor ActiveLineColor
        {
            get { return CurrentColor; }
            // Assignments are ignored; to change the color, set ActiveLineColorIndex instead.
            set { ; }
        }

        /// <summary>
        /// Gets or sets the current active color index.
        /// </summary>
        public int ActiveLineColorIndex
        {
            get { return CurrentColor.ColorIndex; }
            // The index is written into the current color object itself, so every holder of that
            // object sees the change.
            set { CurrentColor.ColorIndex = value; }
        }

        /// <summary>
        /// Gets or sets the current active linetype object.
        /// </summary>
        [Category("ActiveProperties")]
        public sdLineType ActiveLineType
        {
            get { return CurrentLineType; }
            set { CurrentLineType = value; }
        }

        /// <summary>
        /// Gets or sets the current active linetype in string format.
        /// </summary>
        [TypeConverter(typeof(LineTypeConverter))]
        [Category("ActiveProperties")]
        public string ActiveLineTypeStr
        {
            get
            {
                if(CurrentLineType!=null)
                {
                    // ByLayer and ByBlock take priority over the name, so a line type in either
                    // mode always reports the mode keyword rather than its own name.
                    if(CurrentLineType.ByLineType==ByType.ByLayer)
                        return "ByLayer";
                    else
                        if(CurrentLineType.ByLineType==ByType.ByBlock)
                        return "ByBlock";
                    else
                        return CurrentLineType.Name;
                }
                else
                    return "";
            }
            set
            {
                if(value=="ByLayer")
                {
                    // Selecting "ByLayer" swaps in the active layer's own line type object and
                    // then stamps ByLayer on it, so that object is flagged ByLayer for every other
                    // holder of it.
                    CurrentLineType=ActiveLayer.LineType;
                    CurrentLineType.ByLineType=ByType.ByLayer;
                }
                else if(value=="ByBlock")
                    CurrentLineType.ByLineType=ByType.ByBlock;
                else
                {
                    // Any other string is looked up by name; an unknown name leaves the current
                    // line type and its mode unchanged.
                    sdLineType tmpType=LineTypes.Find(value);
                    if(tmpType!=null)
                    {
                        CurrentLineType=tmpType;
                        // The looked-up table entry itself is marked ByOwn, so a later ByLayer or
                        // ByBlock selection on the same object changes the mode everyone sees for
                        // that entry.
                        CurrentLineType.ByLineType=ByType.ByOwn;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current active linewidth.
        /// </summary>
        [Category("ActiveProperties")]
        public float ActiveLineWidth
        {
            get { return CurrentLineWidth; }
            set { CurrentLineWidth = value; }
        }

        /// <summary>
        /// Gets or sets the current active layer in string format.
        /// </summary>
        [DefaultValue("0")]
        [TypeConverter(typeof(LayerNameConverter))]
        [Category("ActiveProperties")]
        public string ActiveLayerStr
        {
            get{return CurrentLayerName;}
            set 
            {
                // Only names found in the layer table are accepted; an unknown name leaves both
                // the layer object and the stored name unchanged, keeping the two in step.
                sdLayer layer=Layers.Find(value);
                if(layer!=null)
                {
                    CurrentLayer = layer;
                    // The name is stored exactly as passed in, so its case or spelling may differ
                    // from the table entry if the table lookup is lenient.
                    CurrentLayerName = value;
                }
            }
        }

        /// <summary>
        /// Gets the current active layer.
        /// </summary>
        [Category("ActiveProperties")]
        public sdLayer ActiveLayer
        {
            get { return CurrentLayer; }
        }

        /// <summary>
        /// Gets or sets the current active textstyle.
        /// </summary>
        /// 
        [TypeConverter(typeof(PropertyValueConverter))]
        [Category("ActiveProperties")]
        public sdTextStyle ActiveTextStyle
        {
            get { return CurrentTextStyle; }
            set { CurrentTextStyle = value; ; }
        }

        /// <summary>
        /// Gets or sets the current active textstyle in string format.
        /// </summary>
        [Browsable(false)]
        [Category("ActiveProperties")]
        public string ActiveTextStyleStr
        {
            get
            {
                return CurrentTextStyle.Style;
            }
            set
            {
                // An unknown style name leaves the current text style unchanged.
                sdTextStyle style=TextStyles.Find(value);
                if(style!=null)
                {
                    CurrentTextStyle=style;
                }
            }
        }

        /// <summary>
        /// Returns or sets the current horizontal and vertical justification.
        /// </summary>
        public TextJustification ActiveTextJustification
        {
            get{return CurrentJustification;}
            set{CurrentJustification=value;}
        }

        /// <summary>
        /// Returns or sets the current horizontal justification.
        /// </summary>
        public TextHoriJustification ActiveTextHoriJustification
        {
            get{return CurrentHorizontalJustification;}
            set{CurrentHorizontalJustification=value;}
        }


        /// <summary>
        /// Returns or sets the current vertical justification.
        /// </summary>
        public TextVertJustification ActiveTextVertJustification
        {
            get{return CurrentVerticalJustification;}
            set{CurrentVerticalJustification=value;}
        }

        /// <summary>
        /// Gets or sets the current bitmap font.
        /// </summary>
        [Category("ActiveProperties")]
        public sdBitTextStyle ActiveBitmapFont
        {
            get{return CurrentBitmapFont;}
            set{CurrentBitmapFont=value;}
        }

        /// <summary>
        /// Gets or sets the current active dimstyle
        /// </summary>
        /// 
        [Category("ActiveProperties")]
        [TypeConverter(typeof(PropertyValueConverter))]
        public sdDimStyle ActiveDimStyle
        {
            get
            {
                return CurrentDimStyle;
            }
            set
            {
                CurrentDimStyle=value;
            }
        }

        /// <summary>
        /// Gets or sets the current active dimstyle in string format
        /// </summary>
        /// 
        public string ActiveDimStyleStr
        {
            get
            {
                return CurrentDimStyle.Name;
            }
            set
            {
                // An unknown dimension style name leaves the current dimension style unchanged.
                sdDimStyle style=DimStyles.Find(value);
                if(style!=null)
                {
                    CurrentDimStyle=style;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current active fontbitmapfile.
        /// </summary>
        /// 
        [TypeConverter(typeof(BitTextStyleConverter))]
        [Category("ActiveProperties")]
        internal string ActiveBitmapFontName
        {
            get
            {
                return CurrentBitmapFont.Style;
            }

            set
            {
                // Assigning the name already in use returns early and skips the lookup.
                if(CurrentBitmapFont.Style==value)
                    return;
                // An unknown bitmap font name leaves the current bitmap font unchanged.
                sdBitTextStyle obj=FontBitmapList.Find(value);
                if(obj!=null)
                {
                    CurrentBitmapFont=obj;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current active textheigth.
        /// </summary>
        [Category("ActiveProperties")]
        public double ActiveTextHeight
        {
            get{return CurrentTextHeight;}
            set{CurrentTextHeight = value;}
        }

        /// <summary>
        /// Gets or sets the current active point size.
        /// </summary>
        /// 
        [DefaultValue(1f)]
        [Category("ActiveProperties")]
        public double ActivePointSize
        {
            get
            {
                return PointSizeValue;
            }
            set
            {
                // The value is stored before the loop because ActualPointSize reads
                // PointSizeValue; reversing the order would resize the points from the old value.
                PointSizeValue=value;
                // change all Points into the new ViewPointSize
                for(int i=0;i<Objects2.Count;i++)
                {
                    if(Objects2[i] is sdPoint)
                    {
                        sdPoint pTmp=Objects2[i] as sdPoint;
                        pTmp.SelectPointStyle(PointStyleValue,ActualPointSize);
                    }
                }
            }
        }

        /// <summary>
        /// Returns or sets if the pointsize is defined as pixel size.
        /// </summary>
        /// 
        internal bool GetUsesWorldPointSize()
        {
            // The world point size mode is kept in the isPixelPointSize flag; true means the stored
            // size is taken as a screen distance and converted to world units.
            return isPixelPointSize;
        }
        internal void SetUsesWorldPointSize(bool value)
        {
            isPixelPointSize=value;
        }

        /// <summary>
        /// Gets the actual point size if pixelsize mode is activated.
        /// </summary>
        /// 
        public double ActualPointSize
        {
            get
            {
                // When the mode flag is off, the stored size is used directly as a world distance.
                if(isPixelPointSize==false)
                    return PointSizeValue;
                else
                {
                    // Without a renderer no conversion is possible, and 0 is returned as the size.
                    if(Renderer==null)
                        return 0;

                    // calculate the size based on pixelsmode
                    Point3D pNULL=Renderer.GetWorldPointEx(new Point3D(0,0,0));
                    Point3D pTmp=Renderer.GetWorldPointEx(new Point3D(PointSizeValue,0,0));

                    // Distance is used instead of the x difference, so a rotated view still yields
                    // a positive length.
                    double dDist=pNULL.Distance(pTmp);
                    return dDist;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current Point Style.
        /// </summary>
        [DefaultValue(1)]
        [Category("ActiveProperties")]
        public int ActivePointStyle
        {
            get{return PointStyleValue;}
            set
            {
                // The style is stored first so later readers of PointStyleValue agree with what
                // the points were rebuilt with.
                PointStyleValue=value;
                 // change all Points into the new ViewPointSize
                 for(int i=0;i<Objects2.Count;i++)
                 {
                     if(Objects2[i] is sdPoint)
                     {
                        sdPoint pTmp=Objects2[i] as sdPoint;
                        // The point size is recomputed once per point here; in world size mode
                        // that means two renderer conversions each time.
                        pTmp.SelectPointStyle(value,ActualPointSize);
                     }
                 }
            }
        }

        /// <summary>
        /// Gets the width of the viewplane.
        /// </summary>
        /// 
        [TypeConverter(typeof(PassthroughConverter))]
        [Category("View")]
        public double ViewWidth
        {
            get
            {
                // This reads from whichever viewport is active when called, so the value changes
                // when the active viewport changes.
                return GetActiveViewport().ViewWidth;
            }
        }

        /// <summary>
        /// Gets the height of the viewplane.
        /// </summary>
        /// 
        [Category("View")]
        [TypeConverter(typeof(PassthroughConverter))]
        public double ViewHeight
        {
            get
            {
                return GetActiveViewport().ViewHeight;
            }
        }

        /// <summary>
        /// Gets or set the viewplane center position.
        /// </summary>
        /// <returns>Returns the x Coordinate of the viewplane center.</returns>
        /// 
        [Category("View")]
        public double ViewCenterX
        {
            get
            {
                return GetActiveViewport().ViewCenter.x;
            }
            set
            {
                // Only x is replaced; y and z are read from the current center, then the view is
                // redrawn at once, so each single-axis assignment triggers its own refresh.
                Point3D p=GetActiveViewport().ViewCenter;
                GetActiveViewport().SetViewPoint(value,p.y,p.Z);
                Refresh();
            }
        }

        /// <summary>
        /// Gets or set the viewplane center position.
        /// </summary>
        /// <returns>Returns the y Coordinate of the viewplane center.</returns>
        /// 
        [Category("View")]
        public double ViewCenterY
        {
            get
            {
                return GetActiveViewport().ViewCenter.y;
            }
            set
            {
                // Only y is replaced; x and z are kept from the current center, and the view is
                // redrawn straight away.
                Point3D p=GetActiveViewport().ViewCenter;
                GetActiveViewport().SetViewPoint(p.x,value,p.Z);
                Refresh();
            }
        }

        /// <summary>
        /// Gets or set the viewplane center position.
        /// </summary>
        /// <returns>Returns the z Coordinate of the viewplane center.</returns>
        /// 
        [Category("View")]
        public double ViewCenterZ
        {
            get
            {
                return GetActiveViewport().ViewCenter.z;
            }
            set
            {
                // Only z is replaced; x and y are kept from the current center, and the view is
                // redrawn straight away.
                Point3D p=GetActiveViewport().ViewCenter;
                GetActiveViewport().SetViewPoint(p.x,p.y,value);
                Refresh();
            }
        }

        /// <summary>
        /// Gets the layers object.
        /// </summary>
        /// <returns>Returns a sdLayers instance representing all available layer definitions.</returns>
        /// 
        [Category("Collections")]
        [TypeConverter("ExpandableObjectConverter")]
        public sdLayers Layers
        { 
            get { return LayerTable; }
        }

        /// <summary>
        /// Gets or sets the blocks object.
        /// </summary>
        /// <returns>Returns a sdBlocks instance representing all available private block definitions.</returns>
        /// 
        [Category("Collections")]
        [TypeConverter("ExpandableObjectConverter")]
        public sdBlocks Blocks
        {
            get { return BlockTable; }
            // Replacing the block table swaps the whole collection reference; entities that still
            // refer to blocks in the old table are not updated here.
            set{BlockTable=value;}
        }

        /// <summary>
        /// Gets the line type collection.
        /// </summary>
        /// <returns>Returns a collection containing all available Line Definitions.</returns>
        /// 
        [Category("Collections")]
        [TypeConverter("ExpandableObjectConverter")]
        public sdLineTypes LineTypes
        {
            get { return LineTypeTable; }
        }

        /// <summary>
        /// Gets the multiline type collection.
        /// </summary>
        /// <returns>Returns a collection containing all available multiline styles.</returns>
        /// 
        [TypeConverter("ExpandableObjectConverter")]
        [Category("Collections")]
        public sdMLineStyles MLineTypes
        {
            get{return MlineStyles;}
        }


        /// <summary>
        /// Gets the bitmapfont collection.
        /// </summary>
        /// <returns>Returns a collection containing all available Bitmap Fonts.</returns>
        /// 
        [Category("Collections")]
        public sdBitTextStyles FontBitmapList
        {
            get { return BitmapFontTable; }
        }

        /// <summary>
        /// Gets the dimstyles collection.
        /// </summary>
        /// 
        [Category("Collections")]
        public sdDimStyles DimStyles
        {
            get{return DimStyleTable;}
        }

        /// <summary>
        /// Gets all hatch pattern.
        /// </summary>
        /// 
        [Category("Collections")]
        public sdHatchPatterns HatchPatterns
        {
            get { return HatchPatternTable; }
        }

        /// <summary>
        /// Gets the textstyle collection.
        /// </summary>
        /// <returns>Returns a collection containing all available Textstyles.</returns>
        /// 
        [Category("Collections")]
        public sdTextStyles TextStyles
        {
            get { return TextStyleTable; }
        }

        /// <summary>
        /// Gets the entity collection.
        /// </summary>
        /// <returns>Returns a list containing all entities.</returns>
        /// 
        [Category("Collections")]
        public List<sdBase> Entities
        {
            // The live entity list is returned, not a copy, so adding or removing items changes
            // the drawing directly without going through any drawing area logic.
            get { return Objects2; }
        }

        /// <summary>
        /// Gets or sets the zoom direction. If this set to true (default) the zoomfactor will be calculated on the mouse position otherwise on the center of the screen.
        /// </summary>
        public bool ZoomDirection
        {
            get{return ZoomInward;}
            set{ZoomInward=value;}
        }

        /// <summary>
        /// Gets the sdInterpreter instance of the drawarea for executing commands.
        /// </summary>
        public sdInterpreter Inter
        {
            get{return CommandInterpreter;}
        }


        /// <summary>
        /// Gets the height of the device context.
        /// </summary>
        public int Height
        {
            get{return userControl.Height;}
        }

        /// <summary>
        /// Gets the width of the device context.
        /// </summary>
        public int Width
        {
            get{return userControl.Width;}
        }
        /// <summary>
        /// Initializes a new instance of the sdDrawArea class.
        /// </summary>
        /// 
        public sdDrawArea()
        {
            TrackBall = new VirtualTrackBall();
            ScreenOrigin = new Point2D(0, 0);
            DrawState = new TextBoundsCache2();
            FilterObject = new sdFilterObject();
            IsActive = true;
            PendingNames = new List<string>();
            DefaultTextStyle = new sdTextStyle();
            LegacyItems = new ArrayList();
            StringItems = new List<string>();
            Ground2 = new sdGround();
            Grounds = new List<sdGround>();
            AllowRedraw = true;
            LastCommand2 = "";
            SnapEnabled = true;
            SelectionModel = new SpatialIndexer();
            PropertyTable = new Hashtable();
            ShowCursor = true;
            StatusText = "";
            EventRouter = new ObjectBuffer();
            BoundingBox2 = new sdBox();
            // Drawing starts blocked and IsInitialized2 is set last, so the object begins in a
            // defined state before anything else configures it.
            IsDrawingBlocked = true;
            Title = "";
            WorldOrigin = new Point3D(0, 0, 0);
            LineWeight = LineWeightEnum.ByLayer;
            CrossHairSize = 5;
            PickBoxSize = 5;
            PromptText = "";
            DirtyItems = new List<RubberBandTool>();
            IsAutoScale = true;
            savedScale = 1;
            CommandInterpreter = new sdInterpreter { doc = this };
            ZoomInward = true;
            IsPanEnabled2 = true;
            ArrowCursor = new sdOwnCursor();
            CustomCursor = new sdOwnCursor();
            PanCursor = new sdOwnCursor();
            BoundsDirty = true;
            // NaN coordinates mark that no point has been picked yet; any comparison with NaN is
            // false, so code must test for it explicitly.
            LastPickPoint = new Point3D(double.NaN, double.NaN, double.NaN);
            IsSnapped = true;
            IsGridVisible = true;
            IsOrbitEnabled = true;
            IsSelectionEnabled = true;
            IsDragEnabled = true;
            LastViewPoint = default(Point3D);
            LastWorldPoint = default(Point3D);
            LastScreenPoint = default(Point2D);
            ScreenAnchor = default(Point2D);
            IsSmoothing = true;
            HatchSpacing = 10f;
            CurrentTextHeight = 0.2;
            DisplayOrigin = new Point3D(0, 0, 0);
            PickPoint = new Point3D(0, 0, 0);
            SnapDistance = 5;
            ResolutionLevel = 15;
            // The point size starts at 1, matching the DefaultValue attribute on ActivePointSize.
            PointSizeValue = 1;
            ShowHatch = true;
            IsMatrixDirty = true;
            LineScale = 1;
            LineTypeList = new List<sdLineType>();
            // The starting layer name comes from the resource string table, while no layer object
            // is chosen here, so ActiveLayer stays null until ActiveLayerStr is set to a name that
            // exists.
            CurrentLayerName = Resources.StringTable.GetString2(3172);
            // These three entries are the default color indices used by the drawing area.
            DefaultColorIndices = new int[] { 8, 4, 15 };
            DisplayTimer = new TimeGetTimeObj();
            SelectionList = new List<sdSelectBase>();
            AnimationDuration = 3000;
            animateOrientation = new AnimateOrientation();
            DefaultLineWidth = 1f;
            ZoomRate = 0.25;
            OrbitSpeed = 10f;
            DampingFactor = 0.3f;
            orbitCenter = new Point3D(0, 0, 0);
            FieldOfView = 30;
            CursorPosition = new Point2D(0, 0);
            IsPerspective = true;
            LayoutIndex = 100000;
            IsAnimating2 = true;
            RedrawMode = 2;
            IsInitialized2 = true;
        }
    }
}
