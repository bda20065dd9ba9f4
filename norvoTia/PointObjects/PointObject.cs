/*
 * Represents a single point. The constructor stores one vertex at the origin, and both drawing
 * paths pass that first vertex to a renderer. CollectPointArray copies the stored points into a
 * new array. As with the surface type, the license is checked once before first use.
 */
using System;
using System.Linq;
using System.Management;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Numerics;
using Color = System.Drawing.Color;

using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using Licensing3;
using DrawState;



namespace PointObjects
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class PointObject : sdBase
    {
        static PointObject()
        {
            LicenseManager.Validate(typeof(PointObject));
        }

        internal PointObject() {
            // Capacity 1 fits the single origin point. The drawing methods index slot 0, so they
            // rely on this point being present.
            this.VertexList = new Point3DList(1);
            this.VertexList.Add(new Point3D(0, 0, 0));
        }

     
        internal override void RenderGeometry(IRenderer a)
        {
          
        }

        internal override void CollectPointArray(ref Point3D[] a)
        {
            // When there is no backing array, the caller's array is left unchanged.
            if (VertexList._array != null)
            {
                // The copy uses Count rather than the backing array's length, which may be larger.
                // With the one default point, the result has length 1.
                a = new Point3D[VertexList.Count];
                Array.Copy(this.VertexList._array, 0, a, 0, this.VertexList.Count);
            }
        }
        
        internal override void RenderShaded(IRenderer a)
        {
            a.DrawVertex(this.VertexList[0]);
        }
        internal override void DrawWireframe()
        {
            // This override receives no renderer, so it draws through the document's active one.
            IRenderer a = document.ActiveRenderer;
            a.DrawVertex(this.VertexList[0]);
        }

        internal override void ExportTo(DrawLists a)
        {
            
        }

        
        internal override void RenderOverlay(IRenderer a)
        {
         
        }

        internal override void DrawColored(bool a)
        {
           
        }
    }
}
