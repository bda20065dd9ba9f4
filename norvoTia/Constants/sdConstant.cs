/*
 * Defines the named option sets used across the drawing code: code pages, drawing tools and
 * states, line types and weights, selection, surface smoothing, dimension styling, view directions
 * and print modes. Only LineWeightEnum and DimentionUnit set values explicitly. Every other enum
 * numbers its members from zero in declaration order, so inserting or moving a member shifts the
 * value of each member after it.
 */
using System;

namespace norvoTia.Constants
{
    /// <summary>
    /// The number in a member name is not its value, because numbering is positional: ANSI_1252 is
    /// 21, and DrawingDefault, the last member, is 32.
    /// </summary>
    public enum CodePageEnum
    {

        SYSTEM,			// The standard system font
        ASCII,			// printable ascii
        ISO8859_1,		// Western
        ISO8859_2,      // Eastern
        ISO8859_3,
        ISO8859_4,      // Estonian
        DOS437,			// US
        DOS850,			// Western
        DOS852,			// Eastern
        DOS855,			// Russian
        DOS857,
        DOS860,			// Portuguese
        DOS861,			// Icelandic
        DOS863,			// French Canada
        MAC_ROMAN,		// Western
        BIG5,			// Chinese
        KSC5601,		// Korean
        JOHAB,			// Korean
        DOS866,			// Cyrillic (DOS)
        ANSI_1250,		// central Europe
        ANSI_1251,		// belarus, bulgaria, macedonian, russia, serbo-croatian,ukraine
        ANSI_1252,		// western europe
        GB2312,			// Chinese (simplified)
        ANSI_1253,		// greek
        ANSI_1254,		// turkish
        ANSI_1255,		// hebrew
        ANSI_1256,		// arabic
        ANSI_1257,		// baltic
        ANSI_874,	    // thai
        ANSI_932,		// japanese
        ANSI_1200,
        ANSI_1258,
        DrawingDefault
    }

    public enum DimAngularType
    {
        normal,
        ThreePoint
    }

    public enum DrawToolType{ 
        none,Arc,Circle,Select,
        Rectangle,Ellipse,Line,
        Polyline,Polygon,Point2D,
        Image, Dim
        ,DimAlign,DimX,DimY
        ,DimensionAngular,DimRadius
        ,DimDiameter
        ,DimLinear
        ,ZoomWindow,Zoom,RubberBand
        ,Text
        ,lwPolyline
        ,Curve
        ,MainEx
        ,Rotate,Revolve
        ,Cloud,Donut,Ray,ConstructionLine
        ,Extend,Fillet,Chamfer,Offset
        ,Multiline,UCS
        ,Paste,InsertBlock,Print,AddBlock
        ,Trim,
        Pan,zoomRealtime,Orbit3D,Walk3D,
        /// <summary>
        /// Sentinel after the last tool. It is 47 because 47 tools from none through Walk3D come
        /// before it, and it stays equal to the tool count only while every tool is declared above
        /// it.
        /// </summary>
        NumberOfDrawTools
    }

    public enum DrawingState{
        DrawSelectObjectOnly,
        RubberbandRect,
        /// <summary>
        /// Sentinel equal to 2, the number of states above it.
        /// </summary>
        NumberOfState
    }

    /// <summary>
    /// SOLID, ByLayer and ByBlock take 0 to 2, so the first pattern style, DASHED, is 3.
    /// </summary>
    public enum EnumLineType
        {
	    SOLID,
	    ByLayer,
	    ByBlock,
	    DASHED,
	    DASHED0,
	    BORDER,
	    BORDER2,
	    BORDERX2,
	    CENTER,
	    CENTER2,
	    CENTERX2,
	    DASHDOT,
	    DASHDOT0,
	    DASHDOT2,
	    DASHDOTDOT0,
	    DASHDOTX2,
	    DASHED2,
	    DASHEDX2,
	    DIVIDE,
	    DIVIDE2,
	    DIVIDEX2,
	    DOT,
	    DOT0,
	    DOT2,
	    DOTX2,
	    HIDDEN,
	    HIDDE2,
	    HIDDENX2,
	    INVISIBLE,
	    PHANTOM,
	    PHANTOM2,
	    PHANTOMX2,
         /// <summary>
         /// Sentinel equal to 32, the number of line types declared above it.
         /// </summary>
         count
        }

    /// <summary>
    /// DASHED comes first, so the default value 0 is the dashed style, not Normal.
    /// </summary>
    public enum HighLightConst
        {
	        DASHED,
	        Normal,
	        Dot
        }

    /// <summary>
    /// Holds only pattern styles. DASHED is 0 here but 3 in EnumLineType, and this enum has 27
    /// members against 32 there, so an integer cast between the two enums does not keep the name.
    /// </summary>
    public enum LineTypeEnum{
	    DASHED,
	    DASHED0,
	    BORDER,
	    BORDER2,
	    BORDERX2,
	    CENTER,
	    CENTER2,
	    CENTERX2,
	    DASHDOT,
	    DASHDOT0,
	    DASHDOT2,
	    DASHDOTDOT0,
	    DASHDOTX2,
	    DASHED2,
	    DASHEDX2,
	    DIVIDE,
	    DIVIDEX2,
	    DOT,
	    DOT0,
	    DOT2,
	    DOTX2,
	    HIDDEN,
	    HIDDEN2,
	    INVISIBLE,
	    PHANTOM,
	    PHANTOM2,
	    PHANTOMX2
    }

    public enum LineWeightEnum
        {
	        /// <summary>
	        /// ByBlock is -2 and ByLayer, left implicit, becomes -1. lw_0 then restarts explicitly
	        /// at 0, and each lw_ member's value matches the number in its name, for example lw_25
	        /// is 25.
	        /// </summary>
	        ByBlock = -2,
	        ByLayer,
	        lw_0 = 0,
	        lw_5 = 5,
	        lw_9 = 9,
	        lw_13 = 13,
	        lw_15 = 15,
	        lw_18 = 18,
	        lw_20 = 20,
	        lw_25 = 25,
	        lw_30 = 30,
	        lw_35 = 35,
	        lw_40 = 40,
	        lw_50 = 50,
	        lw_53 = 53,
	        lw_60 = 60,
	        lw_70 = 70,
	        lw_80 = 80,
	        lw_90 = 90,
	        lw_100 = 100,
	        lw_106 = 106,
	        lw_120 = 120,
	        lw_140 = 140,
	        lw_158 = 158,
	        lw_200 = 200,
	        lw_211 = 211
        }

    public enum SelectionMode{ 
        None,All,AllInWindow,CrossWindow,Auto
    }

    public enum SmoothSurType{
        NoFitted,
        QuadraticB,
	    CubicB,
	    BezierSur
    }

    public enum TextMoveEnum
        {
	        KeepDimLineWithText,
	        MoveTextAddLeader,
	        MoveTextNoLeader
        }

    /// <summary>
    /// Holds 30 directions numbered from TOP at 0, with the isometric ones last, SWISOMETRIC at 26
    /// through NWISOMETRIC at 29.
    /// </summary>
    public enum ViewMode{
        TOP, BOTTOM, LEFT, RIGHT, FRONT, BACK,
        BACKBOTTOM, BACKBOTTOMLEFT, BACKBOTTOMRIGHT, BACKLEFT, BACKRIGHT,
        BACKTOP, BACKTOPLEFT, BACKTOPRIGHT, FRONTBOTTOM, FRONTBOTTOMLEFT,
        FRONTBOTTOMRIGHT, FRONTLEFT, FRONTRIGHT, FRONTTOP, FRONTTOPLEFT,
        FRONTTOPRIGHT,
        TOPRIGHT,BOTTOMRIGHT,TOPLEFT,BOTTOMLEFT,
        SWISOMETRIC,SEISOMETRIC,NEISOMETRIC,NWISOMETRIC

    }

    public enum UtilityMethodEnum{
        NONE,DIST,GETPOINT,RECT,WINDOWSELECT
    }

    public enum DimTextHorJust
        {
             Align,
		     Horizontal
        }
    public enum DimTextVerJust
        {
             Center,
		     Above
        }

    public enum DimFitEnum
        {
		    TextAndArrows,
		    Arrows,
		    Text,
		    BestFit
        }

    public enum DimType
        {
		    aligned,
		    Rotated,
		    Radial,
		    Dimeter
        }

    public enum DimentionUnit
        {
		    /// <summary>
		    /// Starts at 1, so Decimal is 2 and WinDesk is 6; a default-initialised value of this
		    /// type is 0, which names no member.
		    /// </summary>
		    Scientific = 1,
		    Decimal,
		    Engineering,
		    Architectural,
		    Fractional,
            WinDesk
        }

    public enum DisplayType{
	        POINTS,
	        WIRE,
	        SHADED,
	        GOURAUD
	    }

    public enum PrintDisplay{
             Window,
             Display,    // Display Area
		     Extend,      // Extent
             PD_PIXEL,   // print preview rendered as a bitmap
             PD_CAD      // print preview drawn to scale
        }
}
