using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Frustum;
using norvoTia.External.Rendering;

using OffsetTools;

using Debug = System.Diagnostics.Debug;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace ArrowSymbols.Secondary {
    /// <summary>
    /// Arrow head drawn directly from its own vertices. It has no sdInsert member,
    /// so drawing is fully controlled by this class.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))] 
    internal class ArrowMarker
    {
		internal Boolean IsHighlighted;
		/// <summary>
		/// Real world triangle vertices
		/// </summary>
		internal Point3D[] Vertices;
        internal Point3D StartPoint;
        internal Point3D EndPoint;
        internal Point3D Position;

        private Color color;
        internal float[] ColorComponents;
        private sdMatrix rotationMatrix;
        internal sdBase Source;

		static ArrowMarker ()
		{
			LicenseManager.Validate (typeof(ArrowMarker));
		}
		
        public Color Color
		{
			get
			{
				return this.color;
			}
			set
			{
				color = value;
				ColorComponents[0] = color.R / 255.0f;
				ColorComponents[1] = color.G / 255.0f;
				ColorComponents[2] = color.B / 255.0f;
			}
		}
		
        public ArrowMarker (sdBase thedim)
		{
			// There are four slots, but every transform here touches only the first three. So
			// Vertices[3] stays at the unscaled (-0.166, 1, 0).
			Vertices = new Point3D [4];

			//arrow head related
			color = new Color ();
			ColorComponents = new float [4];
			rotationMatrix = new sdMatrix ();
			Source = thedim;		
			
			Point3D Origin = new Point3D (0.0, 0.0, 0.0);
			double ArrowRadial = 0.18;

			// Define local arrow head vertices.
			Vertices [0] = new Point3D (0.0, 0.0, 0.0); // pointed head
			Vertices [1] = new Point3D (0.166, 1.0, 0.0);
			Vertices [2] = new Point3D (-0.166, 1.0, 0.0);
			Vertices [3] = new Point3D (-0.166, 1.0, 0.0); //for annlinetexture

			sdMatrix matrixS = new sdMatrix ();
			matrixS.SetIdentity ();
			matrixS.Scale (ArrowRadial, ArrowRadial, ArrowRadial, Origin);
			sdMatrix.TransFormPts (Vertices, matrixS.mat, 3);
		} // end of constructor	
		
		/// <summary>
		/// Creates an arrow head block with the given name in the draw area.
		/// </summary>
        public static void CreateArrowBlock (String blockName, sdDrawArea sdDrawAr, double ArrowRadial)
		{
			Point3D [] points = new Point3D [4];
			Point3D Origin = new Point3D (0.0, 0.0, 0.0);
   
			points [0] = new Point3D (0.0, 0.0, 0.0); // pointed head
			// The block shape points along +X, with its base at x = -1. The instance vertices
			// instead run from the tip along +Y.
			points [1] = new Point3D (-1.0, 0.166, 0.0);
			points [2] = new Point3D (-1.0, -0.166, 0.0);
			// The last point repeats the tip, so the solid's outline is closed.
			points [3] = new Point3D (0.0, 0.0, 0.0);

			//Transform the arrow head coordinates.
			sdMatrix matrixS = new sdMatrix ();
			matrixS.SetIdentity ();
			matrixS.Scale (ArrowRadial, ArrowRadial, ArrowRadial, Origin);
			// All four points are scaled here, unlike the instance vertices.
			sdMatrix.TransFormPts (points, matrixS.mat, 4);
			Point3DList vertList = new Point3DList (points);

			List<sdBase> test = new List<sdBase>();

			sdSolid sdSolidS = sdDrawAr.AddSolid (vertList); 
			// ByBlock lets the solid take the colour of whichever insert shows it.
			sdSolidS.LineColor.ByColor = ByType.ByBlock;
			test.Add (sdSolidS);

			// The block's base point is the origin, which is the arrow tip, so an insert placed at
			// a point puts the tip there.
			sdDrawAr.AddBlock (test, blockName, new Point3D (0, 0, 0), AddBlockType.retain);
			// The solid only served as the block's template: it is erased from the drawing (taken
			// out of the entity list and flagged), so no stray arrow stays at the origin.
			sdDrawAr.DeleteObj (sdSolidS);
			sdDrawAr.Blocks.CompleteAll();
		}
		
		/// <summary>
		/// Generates pickable object for redline dimension.
		/// This redline dimension consists of 3 sdLine objects.
		/// pick region has offset that makes redline easier to pick on.
		/// </summary>
        public void AddPickLines (IRenderer localDC , List<sdSelectBase> selList)
		{
			sdSelectLine newSelectLine = null;

			//Add a sequence of lines based on the arrowhead vertex list.
			newSelectLine = new sdSelectLine (Vertices [0], Vertices[1]);
			newSelectLine.PickExtra (localDC, selList);

			newSelectLine = new sdSelectLine (Vertices[1], Vertices[2]);
			newSelectLine.PickExtra (localDC, selList);

			newSelectLine = new sdSelectLine (Vertices[2], Vertices[0]);
			newSelectLine.PickExtra (localDC, selList);
			                 
		} // end of Pick
		
		/// <summary>
		/// Rebuilds the arrowhead vertices with the given scale, rotation and position.
		/// </summary>
		/// <param name="scale"></param>
        public void RebuildGeometry (double scale)
		{
			Point3D Origin = new Point3D (0.0, 0.0, 0.0);

			// Define local arrow head vertices.
			Vertices [0] = new Point3D (0.0, 0.0, 0.0); // pointed head
			Vertices [1] = new Point3D (0.166, 1.0, 0.0);
			Vertices [2] = new Point3D (-0.166, 1.0, 0.0);

			sdMatrix matrixS = new sdMatrix ();
			matrixS.SetIdentity ();
			matrixS.Scale (scale, scale, scale, Origin);

			matrixS.matrix4x4PreMultiply (rotationMatrix.mat, matrixS.mat);
			matrixS.Translate (Position.x, Position.y, Position.z);
			sdMatrix.TransFormPts (Vertices, matrixS.mat, 3);
		}
		
		/// <summary>
		/// Sets direction, position, color and scale, and rebuilds the vertices.
		/// </summary>
        internal void Configure (Point3D startPoint, Point3D endPoint, Point3D position, Color arrowColor, double scale)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
			Position = position;

			Color = arrowColor;

			sdMatrix matrixS = new sdMatrix ();

			sdMath.GetMatrixAy (StartPoint, EndPoint, matrixS);

			rotationMatrix = matrixS;
			
			// Unlike SetGeometry, this rebuilds the vertices, so the drawn triangle follows the
			// new settings at once.
			RebuildGeometry (scale);
		}

		/// <summary>
		/// Sets direction, position and color.
		/// </summary>
        internal void SetGeometry (Point3D startPoint, Point3D endPoint, Point3D position,  Color arrowColor)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
			Position = position;

			Color = arrowColor;

			sdMatrix matrixS = new sdMatrix ();
			sdMath.GetMatrixAy (StartPoint, EndPoint, matrixS);

			rotationMatrix = matrixS;
		}
		/// <summary>
		/// draw for pick, draw without texture
		/// </summary>
		/// <param name="localDC"></param>
		/// <param name="getLineLoop"></param>
        internal void DrawArrow (IRenderer localDC, Boolean getLineLoop)
		{
			if (getLineLoop) {
				// The outline is drawn as a line loop for picking. The filled triangles are used
				// otherwise.
				localDC.DrawLineLoop (new Point3D[] { Vertices[0], Vertices[1], Vertices[2] });
			} else {
				localDC.DrawTriangles (Vertices, ColorComponents);
			}
			
		}
		
		/// <summary>
		/// used by draw
		/// </summary>
        internal void RenderArrow (IRenderer localDC)
		{
			localDC.PushMatrix();
			localDC.DrawTriangles (Vertices, ColorComponents);
			localDC.PopMatrix();
		}
		
        internal void RenderOriented (IRenderer localDC, Point3D rotationOrigin, Point3D direction, Point3D translateOrigin, float[] ptrPickarrowheadcolorS)
		{
			sdMatrix matrixS = new sdMatrix ();
			sdMath.GetMatrixAy (rotationOrigin, direction, matrixS);
			sdMatrix matrixSInverse = matrixS.Inverse ();
			localDC.PushMatrix ();
			localDC.Translate (translateOrigin.X, translateOrigin.Y,translateOrigin.Z);
			localDC.MultMatrix44 (matrixSInverse.mat);
			localDC.DrawTriangles (this.Vertices, ptrPickarrowheadcolorS);
			localDC.PopMatrix ();
			
		}
		/// <summary>
		/// computes window bbox coordinates and updates zoom value in the object
		/// </summary>
		/// <param name="WinMin"></param>
		/// <param name="WinMax"></param>
		/// <param name="localDC"></param>
        internal void UpdateBounds (ref Point3D WinMin, ref Point3D WinMax, IRenderer localDC)
		{
			Point3D[] points = new Point3D[3];  
			points[0] = new Point3D (Vertices[0]);
			points[1] = new Point3D (Vertices[1]);
			points[2] = new Point3D (Vertices[2]);
			
			// Only the first three vertices are projected to window coordinates.
			for (int i = 0; i < 3; i++) {
				Point3D winPoints = localDC.GetWindowPointEx (points[i]);

				if (winPoints.X < WinMin.X) {
					WinMin.X = winPoints.X;
				}
				if (winPoints.X > WinMax.X) {
					WinMax.X = winPoints.X;
				}
				
				if (winPoints.Y < WinMin.Y) {					
					WinMin.Y = winPoints.Y;
				}
				if (winPoints.Y > WinMax.Y) {
					WinMax.Y = winPoints.Y;
				}
				
				if (winPoints.Z < WinMin.Z) {					
					WinMin.Z = winPoints.Z;
				}
				if (winPoints.Z > WinMax.Z) {
					WinMax.Z = winPoints.Z;
				}
			}
		}
		
		
		/// for each x, y, z we need to compare the world points for Min(x, y, z) and Max(x, y, z)
        internal void UpdateExtents (BoundsProbe minDistance,
	                          BoundsProbe maxDistance, 
	                          BoundsProbe minRadius, 
	                          BoundsProbe maxRadius, 
	                           sdFrustum localFrustum)
		{	
			// The count is fixed at three, so the fourth vertex never affects the zoom extents.
			int iVertexCount = 3;
			double Dist = 0.0;
			double R2 = 0.0; 
			for (int i = 0; i < iVertexCount; i++) {
				Point3D projectedPoint = this.Vertices[i];
				// Dist and R2 are overwritten for each vertex. The probes must start at extreme
				// values so that the first vertex can replace them.
				localFrustum.GetFrustumZoomValue (ref projectedPoint, ref Dist, ref R2);			

				//Assigns the min/max zoom values. Depends on the status of all vertices.
				if (Dist < minDistance.Distance) {

					// The min and max tests are independent, so a single vertex can set both the
					// minimum and the maximum.
					minDistance.Position = projectedPoint;
					minDistance.Distance = Dist; 
				}

				if (Dist > maxDistance.Distance) {
					
					maxDistance.Position = projectedPoint;
					maxDistance.Distance = Dist; 
				}

				//2D information must be updated
				if (R2 < minRadius.Distance) {
					
					minRadius.Position = projectedPoint;
					minRadius.Distance = R2;
																			   
				}
				if (R2 > maxRadius.Distance) {					
					maxRadius.Position = projectedPoint;
					maxRadius.Distance = R2;
			
				}
				
			} //end of i		
		}
		
        internal void ReleaseResources ()
		{
			// This class has no insert, so clearing the arrays is all the cleanup there is.
			this.Vertices = null;
			this.ColorComponents = null;
			this.rotationMatrix = null;
		}
	}; // end of class
} // end of namespace
