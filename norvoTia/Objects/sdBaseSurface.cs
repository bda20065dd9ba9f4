/*
 * Holds the state shared by surface objects: visibility, closed and filled flags, a root vertex, a
 * vertex list and an edge angle. The static constructor checks the type's license before any
 * instance exists. Setting EdgeAngle regenerates geometry only when the instance is an sdPolyface.
 * Dispose runs base cleanup first, then detaches and drops every vertex and the root vertex.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Numerics;
using System.ComponentModel;

using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.MeshIndex;
using norvoTia.sdGeometry;
using Licensing3;
using DrawState;



namespace norvoTia.Objects
{
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdBaseSurface : sdBase
    {
        static sdBaseSurface()
        {
            // This runs once, before the type is first used; if validation throws, the type cannot
            // be used at all.
            LicenseManager.Validate(typeof(sdBaseSurface));
        }

        internal override void ExportTo(DrawLists p)
        {
        }

        internal bool IsClosed;
        internal bool IsVisible;
        internal bool IsFilled;
        
        internal MeshIndex.sdVertex RootVertex;
        internal List<MeshIndex.sdVertex> VertexStore;
        /// <summary>
        /// The getter returns the stored list itself, not a copy. Dispose reads Count through it,
        /// so it must not be null at disposal.
        /// </summary>
        public List<MeshIndex.sdVertex> Vertices {
            get{ return VertexStore;}
            set {VertexStore = value;}
        }

        private double edgeAngle;
        public double EdgeAngle {
            get { return edgeAngle; }

            set {
                edgeAngle = value;
                // Any other subclass only stores the value. Assigning an unchanged angle still
                // triggers a full regeneration.
                if (this is sdPolyface)
                    ((this) as sdPolyface).RegenAll();
                
            }
        }

        internal override void RenderGeometry(IRenderer render)
        {
            
        }

        internal override void RenderOverlay(IRenderer render)
        {

           
        }
      
        internal override void DrawBody(IRenderer render)
        {
           

        }

        internal override void Draw(IRenderer render)
        {
            
        }
        
        internal override void DrawHighlight(IRenderer render)
        {
           
        }
     
        internal override void RenderShaded(IRenderer render)
        {
            
        }

        internal override void DrawColored(bool color)
        {
            
        }

        internal override void DrawWireframe()
        {
          
        }

    
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // An index loop is used because each slot is overwritten with null after its vertex is
            // detached.
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i].Detach();
                Vertices[i] = null;
            }
            Vertices.Clear();
            // The root vertex may never have been set, so it is detached only when present.
            if (this.RootVertex!= null)
                RootVertex.Detach();
            RootVertex = null;
         
        }
       

        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
       
        }
        public sdBaseSurface()
            : base()
        {
            this.IsVisible = true;
            this.Vertices = new List<MeshIndex.sdVertex>();
            // The field is written directly so that construction never calls RegenAll on a
            // half-built polyface.
            this.edgeAngle = 30;
           
        }
       
       
    }
}
