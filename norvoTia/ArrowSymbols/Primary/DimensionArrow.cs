using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Frustum;
using norvoTia.External.Rendering;

using FrustumCulling;
using CullingLines;
using Export;

using Debug = System.Diagnostics.Debug;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace ArrowSymbols.Primary {

    /// <summary>
    /// A arrow head for marking red line dimension. 
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class DimensionArrow  {

		/// <summary>
		/// The insert is what gets drawn and exported. When it is null, every insert-based method
		/// does nothing, except MoveInsert.
		/// </summary>
		internal sdInsert Insert; //retain block
		internal Boolean IsActive; 
		/// <summary>
		/// Real world triangle vertices
		/// </summary>
		internal Point3D [] Vertices;
        internal Point3D StartPoint;
        internal Point3D EndPoint;
        internal Point3D Position;
        
        private Color color;
        internal float [] ColorComponents;
        private sdMatrix rotationMatrix;
        internal sdBase Source;
		private sdDrawArea drawArea;
        
		private string blockName;

		static DimensionArrow ()
		{
			LicenseManager.Validate (typeof(DimensionArrow));
		}

        public string BlockName
		{
			get
			{
				return blockName;
			}
			set
			{
				// A name with no matching block in the draw area is ignored, so the current name
				// and insert stay as they are.
				if (drawArea.Blocks.Find (value) == null)
					return;
			
				blockName = value;
			
				sdMatrix matrixS = new sdMatrix ();
				matrixS.SetIdentity ();
				
				Point3D Origin = new Point3D (1, 1, 1);
				Point3D currOriegin = new Point3D (0, 0, 0);
				if (Insert != null) {
					// grab the matrix of character block
					matrixS = Insert.GetTransform ();
					Origin = new Point3D (Insert.ScaleX,
						Insert.ScaleY,
						Insert.ScaleZ);
					currOriegin = Insert.VertexList [0];
					// The old insert is disposed before the new one is created, so the arrow only
					// ever holds one insert.
					Insert.Dispose (true);
				}
				sdBlock sdBlockS = drawArea.Blocks.Find (blockName);
				// This reads drawArea, which the constructor assigns last, so BlockName can only
				// be set after construction.
				Insert = drawArea.CreateInsert (sdBlockS);
			}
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
				// Channels are scaled to the 0..1 range: R=255 gives 1.0 and R=128 gives about
				// 0.502. The fourth component is never written here and stays 0 from construction.
				ColorComponents[0] = color.R / 255.0f;
				ColorComponents[1] = color.G / 255.0f;
				ColorComponents[2] = color.B / 255.0f;
			}
		}

        public DimensionArrow (sdBase thedim, sdDrawArea targetDrawArea)
		{
			Vertices = new Point3D [3];

			//arrow head related
			color = new Color ();
			ColorComponents = new float [4];
			rotationMatrix = new sdMatrix ();
			Source = thedim;		
			
			Point3D Origin = new Point3D (0.0, 0.0, 0.0);
			// The local shape is scaled by 0.18, so the tip stays at the origin and the base
			// corners become (±0.02988, 0.18, 0).
			double ArrowRadial = 0.18;

			// Define local arrow head vertices.
			Vertices [0] = new Point3D (0.0, 0.0, 0.0); // pointed head
			Vertices [1] = new Point3D (0.166, 1.0, 0.0);
			Vertices [2] = new Point3D (-0.166, 1.0, 0.0);
			sdMatrix matrixS = new sdMatrix ();
			matrixS.SetIdentity ();
			// Scaling is about the origin, so the pointed head keeps its place at (0,0,0).
			matrixS.Scale (ArrowRadial, ArrowRadial, ArrowRadial, Origin);
			sdMatrix.TransFormPts (Vertices, matrixS.mat, 3);

			drawArea = targetDrawArea;
		} // end of constructor	
		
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
			// The three edges 0-1, 1-2 and 2-0 close the triangle outline, so every side of the
			// head can be picked.
			newSelectLine.PickExtra (localDC, selList);

			newSelectLine = new sdSelectLine (Vertices[1], Vertices[2]);
			newSelectLine.PickExtra (localDC, selList);

			newSelectLine = new sdSelectLine (Vertices[2], Vertices[0]);
			newSelectLine.PickExtra (localDC, selList);
			                 
		} // end of Pick
		
		/// <summary>
		/// Adds the three edges of the arrowhead to the line list of the shape.
		/// </summary>
        internal void ExportEdges (FrustumCullShape shape)
		{
			shape.Lines.Add (new LineItem (
				Vertices [0],
				Vertices [1]));
				
			shape.Lines.Add (new LineItem (
				Vertices [1],
				Vertices [2]));

			shape.Lines.Add (new LineItem (
				Vertices [2],
				Vertices [0]));
		}
		/// <summary>
		/// Checks at least one line segment is inside frustum.
		/// </summary>
        internal Boolean IsInFrustum (sdFrustumClass frustum)
		{
			// This returns true as soon as one edge is visible. It returns false only when all
			// three edges lie outside.
			if (frustum.LineInFrustum (Vertices [0], Vertices [1])) {
				return true;
			}

			if (frustum.LineInFrustum (Vertices [1], Vertices [2])) {
				return true;
			}

			if (frustum.LineInFrustum (Vertices [2], Vertices [0])) {
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Rebuilds the arrowhead vertices with the given scale, rotation and position.
		/// </summary>
		/// <param name="scale"></param>
        public void RebuildGeometry (double scale)
		{
			// The fixed local shape is rebuilt on every call, so repeated calls do not compound
			// the scale.
			Point3D Origin = new Point3D (0.0, 0.0, 0.0);

			// Define local arrow head vertices.
			Vertices [0] = new Point3D (0.0, 0.0, 0.0); // pointed head
			Vertices [1] = new Point3D (0.166, 1.0, 0.0);
			Vertices [2] = new Point3D (-0.166, 1.0, 0.0);

			sdMatrix matrixS = new sdMatrix ();
			matrixS.SetIdentity ();
			matrixS.Scale (scale, scale, scale, Origin);

			// The order is scale, then rotation, then translation. Because the tip sits at the
			// origin, it lands exactly on Position. For example, with scale 2 the base corners are
			// (±0.332, 2, 0) before rotation.
			matrixS.matrix4x4PreMultiply (rotationMatrix.mat, matrixS.mat);
			matrixS.Translate (Position.x, Position.y, Position.z);
			sdMatrix.TransFormPts (Vertices, matrixS.mat, 3);
		}
		
		/// <summary>
		/// Sets direction, position, color and scale, and updates the block insert.
		/// </summary>
        internal void Configure (
			Point3D startPoint,
			Point3D endPoint,
			Point3D position,
			Color arrowColor,
			double scale)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
			Position = position;

			Color = arrowColor;

			sdMatrix matrixS = new sdMatrix ();

			Point3D tmp;

			// Only the rotation and the insert are updated here. Vertices are not rebuilt, so the
			// drawn triangle keeps its old geometry until RebuildGeometry runs.
			tmp = sdMath.CrossProduct (EndPoint, StartPoint);
			sdMath.GetMatrixAy (StartPoint, tmp, matrixS);

			rotationMatrix = matrixS;
			
			if (Insert != null) {
				// The insert always gets a uniform scale on all three axes.
				Insert.SetFromMatrix (Position, new Point3D (scale, scale, scale), rotationMatrix);
				Insert.RegenAll ();
			}
		}

		/// <summary>
		/// Applies a new scale to the block insert, keeping its position and transform.
		/// </summary>
        internal void SetInsertPosition (sdMatrix matrixS, Point3D Scale)
		{
			if (Insert != null) {
				// grab the matrix of character block
				matrixS = Insert.GetTransform ();
				Insert.SetFromMatrix (Insert.VertexList [0], Scale, matrixS);
				Insert.RegenAll ();
			}
		}
		
        public List<sdBase> ExplodeToList ()
		{
			List<sdBase> newBaseList = new List<sdBase>();
			
			if (Insert != null) {
				newBaseList.AddRange(Insert.ExplodeBlock (false));
			}

			return newBaseList;
		}
		
		
		/// <summary>
		/// Moves pick region by matrix manipulation.
		/// used by move operation
		/// </summary>
		/// <param name="matrixS"></param>
        internal void ApplyTransform (sdMatrix matrixS)
		{
			if (Insert != null) {
				Insert.ApplyMatrix (matrixS);
				Insert.UpdateTransform ();
			}
		}

		/// <summary>
		/// Sets direction, position and color.
		/// </summary>
        internal void SetGeometry (
			Point3D startPoint,
			Point3D endPoint,
			Point3D position,
			Color arrowColor)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
			Position = position;

			// Vertices are not rebuilt here; call RebuildGeometry afterwards to move the drawn
			// triangle.
			Color = arrowColor;

			sdMatrix matrixS = new sdMatrix ();
			sdMath.GetMatrixAy (StartPoint, EndPoint, matrixS);

			rotationMatrix = matrixS;
		}		

        internal void ChangeDrawArea (sdDrawArea newDrawArea)
		{
			if (Insert != null) {
				Insert.AttachToDocument (newDrawArea);
			}
			drawArea = newDrawArea;
		}		

        internal void HideInsert (IRenderer localDC)
		{
			if (Insert != null) {
				Insert.DrawColored (false);
			}
		}
		
        internal void MoveInsert (Point3D Transpoint)
		{
			// There is no null check, so Insert must exist before this is called.
			Insert.Move(Transpoint);
		}
		
		
        internal void ExportToStream (StreamWriter sW, DxfWriter dxfWriter)
		{
			// A block made of one solid is written as a standalone solid with the insert transform
			// applied. Any other block content is written as the insert itself.
			if ( (Insert != null) &&
				(Insert.Block.Children.Count == 1) &&
				(Insert.Block.Children[0] is sdSolid ) ) {
				
				sdSolid sdMySolid = Insert.Block.Children[0].Clone () as sdSolid;
				sdMySolid.LayerName = drawArea.ActiveLayerStr;
				sdMySolid.ApplyMatrix (Insert.GetTransform ());
				// Each written entity takes the writer's next id, and the counter advances so ids
				// are not repeated.
				sdMySolid.EntityId = dxfWriter.EntityIdCounter;
				dxfWriter.EntityIdCounter++;
				// save color
				Color savedColor = sdMySolid.LineColor.RGBColor;
				//Local dim object color (Color by block)
				sdMySolid.LineColor.RGBColor = (Source as sdDimBase).dimStyleData.DimLineColor.RGBColor;
				sdMySolid.LineColor.ByColor = (Source as sdDimBase).dimStyleData.DimLineColor.ByColor;
				// save vertices so we can restore after we finish writing.
				Point3D[] savedVertices = new Point3D[sdMySolid.VertexList.Count];
				for (int i = 0; i < sdMySolid.VertexList.Count; i++) {
					savedVertices[i] = sdMySolid.VertexList[i];
					// Z is forced to 0 so the exported solid is flat.
					sdMySolid.VertexList._array[i].z = 0;
				}
				sdMySolid.WriteDxfBody (sW, dxfWriter);

				// restore vertices
				for (int j = 0; j < sdMySolid.VertexList.Count; j++) {
					sdMySolid.VertexList[j] = savedVertices[j];
				}
				sdMySolid.LineColor.RGBColor = savedColor;
				sdMySolid.Dispose (true);
			}
			else {
				if (Insert != null)
				{
					Insert.EntityId = dxfWriter.EntityIdCounter;
					dxfWriter.EntityIdCounter++;
					// save color
					Color savedColor = Insert.LineColor.RGBColor;
					//Local dim object color (Color by block)
					Insert.LineColor.RGBColor = (Source as sdDimBase).dimStyleData.DimLineColor.RGBColor;
					Insert.LineColor.ByColor = (Source as sdDimBase).dimStyleData.DimLineColor.ByColor;

					Insert.WriteDxfBody (sW, dxfWriter);
					// restore color
					Insert.LineColor.RGBColor = savedColor;
				}
			}
			
            
		}
		
		
        internal void DrawInsert (IRenderer renderer, Boolean colored)
		{
			if (Insert != null)
			{
				Insert.DrawBlockPass(renderer, true);
			}

		}

		/// <summary>
		/// filling draw type
		/// </summary>
        internal void RenderArrow (IRenderer localDC)
		{
			// The push and pop keep the renderer's matrix stack balanced around the draw.
			localDC.PushMatrix ();
			localDC.DrawTriangles (Vertices, ColorComponents);
			localDC.PopMatrix ();
		}
		
        internal void RenderOriented (IRenderer localDC, Point3D rotationOrigin, Point3D direction, Point3D translateOrigin, float[] ptrPickarrowheadcolorS)
		{
			sdMatrix matrixS = new sdMatrix ();
			sdMath.GetMatrixAy (rotationOrigin, direction, matrixS);
			// The translation is applied first and the inverse orientation second, so the stored
			// vertices are drawn turned by the inverse of the rotation from rotationOrigin and
			// direction.
			sdMatrix matrixSInverse = matrixS.Inverse ();
			localDC.PushMatrix ();
			localDC.Translate (translateOrigin.X, translateOrigin.Y,translateOrigin.Z);
			localDC.MultMatrix44 (matrixSInverse.mat);
			localDC.DrawTriangles (this.Vertices, ptrPickarrowheadcolorS);
			localDC.PopMatrix ();
			
		}
		
		/// <summary>
		/// need to dispose sdBlock (sdInsert's member) if you do not use this text dim any more 
		/// </summary>
        internal void ReleaseResources ()
		{
			// After this the object cannot be reused, because the Color setter and the geometry
			// methods would hit null arrays.
			this.Vertices = null;
			this.ColorComponents = null;
			this.rotationMatrix = null;

			if (Insert != null) 
			{
				Insert.Dispose (true);
			}

		}
			
        internal void UpdateBounds (ref Point3D winMin, ref Point3D winMax, IRenderer localDC)
		{
		}
		
	}; // end of class
} // end of namespace
