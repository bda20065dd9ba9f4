/*
 * Exposes one dimension style's settings as editable properties and pushes each change onto the
 * dimensions of a drawing area. Most setters write the new value into the held sdDimStyle, call
 * CopyDimStyle to apply that style to the sdDimAngular and sdDimRotated entities in draw, then
 * call ZoomAll and Refresh so the view redraws; Regen runs the same three steps. The constructor
 * takes the display area, the style and a second area realDraw, and the TextStyle setter resolves
 * the chosen style name against both areas' text style tables.
 */
namespace norvoTia.SymbolTable
{
    using System.ComponentModel;
    using norvoTia.Constants;
    using norvoTia.Main;
    using norvoTia.Professional.Misc;
    using norvoTia.Objects;
    using Converters.DimTextStyle;
    using Licensing3;


    /// <summary>
    /// Summary description for DimensionStyleProp.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class DimensionStyleProp
    {
        #region Data Members
        /// <summary>
        /// Area whose entities receive the style in CopyDimStyle and which is zoomed and refreshed
        /// after each change.
        /// </summary>
        public sdDrawArea draw;

        /// <summary>
        /// Second drawing area; only the TextStyle setter reads it, to look up a text style by
        /// name.
        /// </summary>
        public sdDrawArea realDraw;

        /// <summary>
        /// Style being edited: getters read from it and setters write into it before it is copied
        /// onto the entities.
        /// </summary>
        sdDimStyle ds;

        public double ArrowSize
        {
            
            get
            {
                return ds.ArrowSize;
            }
            set
            {
                ds.ArrowSize = value;
                // Changing ds alone does not touch the drawn dimensions; the copy gives each of
                // them the new value, ZoomAll refits the view to the entities and Refresh repaints
                // it.
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public bool DimLine1
        {
            
            get
            {
                return ds.DimLine1;
            }
            set
            {
                ds.DimLine1 = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public bool DimLine2
        {
            
            get
            {
                return ds.DimLine2;
            }
            set
            {
                ds.DimLine2 = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public bool ExtLine1
        {
            
            get
            {
                return ds.ExtLine1;
            }
            set
            {
                ds.ExtLine1 = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public bool ExtLine2
        {
            
            get
            {
                return ds.ExtLine2;
            }
            set
            {
                ds.ExtLine2 = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public double ExtLineExt
        {
            
            get
            {
                return ds.ExtLineExt;
            }
            set
            {
                ds.ExtLineExt = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        /// <summary>
        /// Category groups this property under Text in a property grid.
        /// </summary>
        [Category("Text")]
        public double textHeight
        {
            
            get
            {
                return ds.TextHeight;
            }
            set
            {
                ds.TextHeight = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        /// <summary>
        /// DimTextStyleConverter is registered as the type converter a property grid uses for this
        /// string value.
        /// </summary>
        [TypeConverter(typeof(DimTextStyleConverter))]
        [Category("Text")]
        public string TextStyle
        {
            
            get
            {
                return ds.GetTextStyle().Style;
            }
            set
            {
                sdTextStyle ts;
                // The name is first resolved in draw's table, so the entities updated by the copy
                // below get draw's style object.
                ts = draw.TextStyles.Find(value);
                ds.SetTextStyle(ts);

                CopyDimStyle(ds);

                // After the copy, ds is switched to the style of the same name from realDraw, so
                // ds ends up holding realDraw's object while draw's entities keep the name taken
                // from draw's.
                ts = realDraw.TextStyles.Find(value);
                ds.SetTextStyle(ts);

                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public sdColor TextColor
        {
            
            get
            {
                return ds.TextColor;
            }
            set
            {
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public sdColor TextFillColor
        {
            
            get
            {
                return ds.TextFillColor;
            }
            set
            {
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public int Precision
        {
            
            get
            {
                return ds.Precision;
            }
            set
            {
                ds.Precision = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public DimentionUnit DimUnit
        {
            
            get
            {
                return ds.DimUnit;
            }
            set
            {
                ds.DimUnit = value;
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public sdColor DimLineColor
        {
            
            get
            {
                return ds.DimLineColor;
            }
            set
            {
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public sdColor ExtLineColor
        {
            get
            {
                return ds.ExtLineColor;
            }
            set
            {
                CopyDimStyle(ds);
                draw.ZoomAll();
                draw.Refresh();
            }
        }

        public bool TextFill
        {
            
            get
            {
                return ds.TextFill;
            }
            set
            {
                ds.TextFill = value;
                // Regen performs the same copy, zoom and refresh sequence as the other setters.
                Regen();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Public form of the copy, zoom and refresh sequence, usable when ds has changed without
        /// going through a setter here.
        /// </summary>
        public void Regen()
        {
            CopyDimStyle(ds);
            draw.ZoomAll();
            draw.Refresh();
        }

        #endregion

        static DimensionStyleProp()
        {
            // Runs once before the type is first used; LicenseManager.Validate throws a
            // LicenseException when no valid license is granted.
            LicenseManager.Validate(typeof(DimensionStyleProp));
        }

        /// <summary>
        /// DimensionStyleProp Constructor
        /// </summary>
        /// <param name="d"> sdDrawArea d</param>
        /// <param name="dimsty"> sdDimStyle dimsty</param>
        /// <param name="real"> sdDrawArea real</param>
        public DimensionStyleProp(sdDrawArea d, sdDimStyle dimsty, sdDrawArea real)
        {
            // All three fields must be set before the TextStyle assignment below, because that
            // setter reads draw, realDraw and ds.
            realDraw = real;
            draw = d;
            ds = dimsty;
            // Assigning the style's own name runs the TextStyle setter, which applies the style to
            // draw's dimensions and re-points ds at realDraw's text style of that name.
            TextStyle = dimsty.GetTextStyle().Style;

            // The TextStyle setter has already zoomed and refreshed once; these calls repeat it
            // after construction.
            draw.ZoomAll();
            draw.Refresh();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ds"> sdDimStyle ds</param>
        public void CopyDimStyle(sdDimStyle ds)
        {
            // The parameter ds hides the field, so the style passed in is the one applied;
            // entities that are neither sdDimAngular nor sdDimRotated are left unchanged.
            for (int i = 0; i < draw.Entities.Count; i++)
            {
                if ( draw.Entities[i] is sdDimAngular)
                {
                    sdDimAngular dimAngular = draw.Entities[i] as sdDimAngular;
                    // SetDimStyle runs first, then the text style name is set from the same style.
                    dimAngular.SetDimStyle(ds);

                    dimAngular.TextStyle = ds.GetTextStyle().Style;

                    // continue skips the sdDimRotated test once an angular dimension has been
                    // handled.
                    continue;
                }

                if (draw.Entities[i] is sdDimRotated)
                {
                    sdDimRotated dr = draw.Entities[i] as sdDimRotated;
                    dr.SetDimStyle(ds);

                    dr.TextStyle = ds.GetTextStyle().Style;  
                    continue;
                }
            } 
        }
    }
}
