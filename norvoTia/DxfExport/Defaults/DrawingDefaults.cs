/*
 * Holds default values for a drawing entity: unit scale vector and X/Y scales, an origin at zero,
 * a normal along +Z, empty text fields, and a style and layer name read from the string table.
 * License validation runs in the static constructor before any instance is made.
 */
namespace DxfExport.Defaults
{

    using Point3D = norvoTia.sdGeometry.Point3D;
    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;

    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class DrawingDefaults
    {
        public Point3D ScaleVector = new Point3D(1, 1, 1);
        public double Height;
        public double ScaleX = 1;
        public double ScaleY = 1;
        /// <summary>
        /// ScaleZ starts at 0, unlike ScaleX and ScaleY, even though ScaleVector has Z = 1.
        /// </summary>
        public double ScaleZ;
        public double Spacing;
        public Point3D Origin = new Point3D(0, 0, 0);
        public Point3D NormalVector = new Point3D(0, 0, 1);
        /// <summary>
        /// In DXF, colour number 256 means BYLAYER: the entity takes its layer's colour.
        /// </summary>
        public int ByLayerColorIndex = 256;
        public string Description = "";
        public string Notes = "";
        public string Tag = "";
        public string StyleName = Resources.StringTable.GetString2(10662);
        public string LayerName = Resources.StringTable.GetString2(3172);
        public int Priority;
        public string Suffix = "";

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal DrawingDefaults()
        {
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DrawingDefaults()
        {
            global::System.ComponentModel.LicenseManager.Validate(typeof(DrawingDefaults));
        }
    }
}
