/*
 * Groups the draw area's display settings for a property grid, where ExpandableObjectConverter
 * lets the object expand in place. A few values live in fields here: osnap size, hover grip color,
 * ground opacity, material settings and pick tolerance. The rest read and write through the
 * sdDrawArea given to the constructor, mostly its cursor object and Osnap, so setting them changes
 * that draw area directly. A license check runs once in the static constructor.
 */
using System.ComponentModel;
using System.Drawing;
namespace norvoTia.Visual
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdGlobalVisualProperty
    {
        /// <summary>
        /// Holds the pick tolerance, read and written by GetPickTolerance and SetPickTolerance.
        /// </summary>
        double m_sceneLight;
        int m_OsnapSize;
        norvoTia.Main.sdDrawArea m_drawarea;
        Materials.MaterialSettings m_material;
        Color m_HoverGripColor;

        int m_groundOpacity;
        static sdGlobalVisualProperty()
        {
            LicenseManager.Validate(typeof(sdGlobalVisualProperty));
        }
        /// <summary>
        /// m_drawarea must be assigned before SetPickTolerance, because that call reaches the
        /// cursor object through it; the defaults are osnap size 20, green hover grips, opacity 200
        /// and pick tolerance 5.
        /// </summary>
        internal sdGlobalVisualProperty(norvoTia.Main.sdDrawArea d)
        {
            m_OsnapSize = 20;
            m_HoverGripColor = System.Drawing.Color.FromArgb(0, 255, 0);
            m_groundOpacity = 200;
            m_drawarea = d;
            SetPickTolerance(5.0);
            m_material = new Materials.MaterialSettings();
        }

        public int GroundOpacity
        {
            set
            {
                m_groundOpacity = value;
            }
            get
            {
                return m_groundOpacity;
            }
        }
        internal Materials.MaterialSettings GetVisualStyle()
        {
            return m_material;
        }
        internal void SetVisualStyle(Materials.MaterialSettings value)
        {
            m_material = value;
        }
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Color HoverGripColor
        {
            get { return m_HoverGripColor; }
            set { m_HoverGripColor = value; }
        }

        /// <summary>
        /// Read-only, because it comes from the renderer's TooSmallLimit.
        /// </summary>
        public double PixelSize
        {
            get
            {
                return m_drawarea.Renderer.TooSmallLimit;
            }
        }
        internal double GetPickTolerance()
        {
            return m_sceneLight;
        }
        /// <summary>
        /// Stores the value and also pushes it to the cursor's pick size, so both stay equal only
        /// when changed through this method.
        /// </summary>
        internal void SetPickTolerance(double value)
        {
            m_sceneLight = value;
            m_drawarea.GetCursorObject().SetPickSize(m_sceneLight);
        }
        internal double GetGridSize()
        {
            return m_drawarea.GetCursorObject().GetCrossSize();
        }
        internal void SetGridSize(double value)
        {
            m_drawarea.GetCursorObject().SetCrossSize(value);
        }
        internal Color GetGridColor()
        {
            return m_drawarea.GetCursorObject().GetCrossColor();
        }
        internal void SetGridColor(Color value)
        {
            m_drawarea.GetCursorObject().SetCrossColor(value);
        }
        /// <summary>
        /// The background color is stored as the cursor object's box color.
        /// </summary>
        internal Color GetBackgroundColor()
        {
            return m_drawarea.GetCursorObject().GetBoxColor();
        }
        internal void SetBackgroundColor(Color value)
        {
            m_drawarea.GetCursorObject().SetBoxColor(value);
        }
        /// <summary>
        /// Stored only in Osnap; the separate OsnapSize field below is never passed to it.
        /// </summary>
        public double SnapSize
        {
            set
            {
                m_drawarea.Osnap.SetSnapSize(value);
            }
            get
            {
                return m_drawarea.Osnap.GetSnapSize();
            }
        }
        public Color SnapColor
        {
            get
            {
                return m_drawarea.Osnap.GetSnapColor();
            }
            set
            {
                m_drawarea.Osnap.SetSnapColor(value);
            }
        }

        public norvoTia.Objects.sdWindowSelectionRect WindowSelectionRect
        {
            get { return m_drawarea.WindowSelectionRectObj; }
        }
        public int OsnapSize
        {
            get { return m_OsnapSize; }
            set { m_OsnapSize = value; }
        }
       
    }
}
