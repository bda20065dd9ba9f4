/*
 * Holds one textured quad for a draw area: four Points, four Vertices and a single texture id that
 * the renderer assigns when the object is built. Display passes these arrays as they stand to the
 * renderer's DrawPortionView.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Utility;

namespace norvoTia.Utility
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdPortionImage
    {
        internal bool IsReady;

        public int saizView;

        public int[] TextureIds;
        public RectangleD rect;
        
        private sdDrawArea drawArea;
        public Point3D[] Vertices;
        public Point3D[] Points;
        internal Point3D Origin;
        internal int DetailLevel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdPortionImage()
        {
            LicenseManager.Validate(typeof(sdPortionImage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdPortionImage(sdDrawArea d)
        {
            IsReady = true;
            // A one-element array lets AssignTextureID write the id into slot 0, which Display
            // later reads.
            TextureIds = new int[1];
            rect = new RectangleD();
            // Vertices entries start null, while each Points entry is set to the origin below.
            Vertices = new Point3D[4];
            Points = new Point3D[4];
            Origin = new Point3D();
            drawArea = d;
            // The constructor needs a draw area whose Renderer is already set, since the id is
            // requested here.
            drawArea.Renderer.AssignTextureID(TextureIds);
            for(int i = 0; i < 4; i++)
                Points[i] = new Point3D(0, 0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetOffset(Point2D a, double b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyViewport(View.sdViewport a)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Display()
        {
            drawArea.Renderer.DrawPortionView(Points, Vertices, TextureIds[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Prepare()
        {
        }
    }
}
