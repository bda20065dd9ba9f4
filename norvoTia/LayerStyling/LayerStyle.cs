/*
 * Holds style settings for a draw area: a color, line type, line width and layer reference, plus a
 * layer name that is edited through a converter-backed property. Setting LayerName also looks the
 * layer up in the draw area's layer table. The constructor writes only the name field, so the
 * layer reference stays at its default until the LayerName setter or SetLayer runs.
 */
using Licensing3;
using System.ComponentModel;
using norvoTia.Constants;
using norvoTia.Main;
using System.Drawing;
using norvoTia.SymbolTable;
using LayerNameConverters;

namespace LayerStyling {
[LicenseProvider(typeof(LicenseKeyProvider))]
    internal class LayerStyle
    {
        private norvoTia.SymbolTable.sdLayer layer;
        private Color color;
        private EnumLineType lineType;
        private float lineWidth;

        internal sdDrawArea DrawArea;
        internal string layerName;
        public sdLayer GetLayer()
        {
            return layer;
        }
        public void SetLayer(sdLayer value)
        {
            layer = value;
        }
        public Color GetColor()
        {
            return color;
        }
        public void SetColor(Color value)
        {
            color = value;
        }
        public EnumLineType GetLineType()
        {
            return lineType;
        }
        public void SetLineType(EnumLineType value)
        {
            lineType = value;
        }
        public float GetLineWidth()
        {
            return lineWidth;
        }
        public void SetLineWidth(float value)
        {
            lineWidth = value;
        }

        [TypeConverter(typeof(LayerNameConverter))]
        public string LayerName
        {
            get
            {
                return layerName;
            }
            set
            {
                layerName = value;
                // Whatever Find returns for the new name replaces the stored layer, keeping name
                // and reference paired; DrawArea must be assigned before this setter is used.
                layer = DrawArea.Layers.Find(value);
            }
        }

        static LayerStyle()
        {
            // Validated once per type before first use; a failed license check makes the type
            // initializer throw.
            LicenseManager.Validate(typeof(LayerStyle));
        }

        public LayerStyle(sdDrawArea drawArea)
        {
            // The field is written directly, bypassing the property, so no layer lookup happens
            // here.
            layerName = "0";
            DrawArea = drawArea;
        }
    }
}
