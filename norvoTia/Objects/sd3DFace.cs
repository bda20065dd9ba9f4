/*
 * Represents a three- or four-corner 3D face. It keeps its corners in the inherited VertexList,
 * derives one face normal from them, and passes that geometry to the renderer, frustum culling,
 * DXF export and binary serialization. Regen and ReComputeFaceAndVertexNormal both go through
 * ComputeNormal, which writes the Normal that the shaded draw paths and GetTriangles later read.
 * The normal is therefore current only if one of those has run since the corners last changed.
 * Three flags pick the drawing mode: wireframe starts on and both shading modes start off, and
 * ExportTo and the render methods branch on them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

using norvoTia.Interface;
using System.Numerics;

namespace norvoTia.Objects
{
	/// <summary>
	/// 3Dface object representation in norvoTia API.
	/// </summary>
    
    /*
     * [[ 3Dface object representation ]]
     *
     * This entity can represent triangular or
     * rectangular three-dimensional mesh faces
     *
     * A rectangular mesh face is seen
     * as two triangular faces that share a
     * common vertex
     */
    
	[Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sd3DFace : sdBase, 
		IShadingstatus, 
		Normals.IShadedMesh
	{
		/// <summary>
		/// This variable is incremented each time a face is added
		/// to the drawing
		/// </summary>
		public static Int32 FaceCount;

		/// <summary>
		/// Face normal used by every shaded draw call and copied to each vertex in GetTriangles; it
		/// is the zero vector until ComputeNormal runs.
		/// </summary>
		private sdGeometry.Point3D faceNormal;

		/// <summary>
		/// These back the GouraudOn, WireFrameOn and ShadedOn properties; being internal, code
		/// elsewhere in the assembly can also change them without going through the properties.
		/// </summary>
		internal bool gouraudFlag;
		internal bool wireFrameFlag;
		internal bool shadedFlag;
		#region Constructor
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sd3DFace() : base()
		{
			faceNormal = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			// A new face draws its outline by default; shading stays off until ShadedOn or
			// GouraudOn is set.
			wireFrameFlag = true;

			// Built with an argument of 4; CreateCullInfo and WriteDxfBody both work on four
			// corners.
			VertexList = new sdGeometry.Point3DList(4);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sd3DFace()
		{
			// The static constructor runs once before the type is first used;
			// LicenseManager.Validate throws a LicenseException when no valid license is granted,
			// so no face can be created without one.
			LicenseManager.Validate(typeof(sd3DFace));
		}
		#endregion


		#region ObjectType

		/// <summary>
		/// Thie entity type name
		/// </summary>
		[Browsable(false)]
		public string ObjectType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{ 
				// Fixed entity name, the same text WriteDxfBody emits as group 0.
				return "3DFACE";
			}
		}

        #endregion
		//Faceted Shaded Object Section

		#region Normal
		/// <summary>
		/// Gets or sets value indicating the normal of the face
		/// </summary>
		internal sdGeometry.Point3D Normal
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return faceNormal; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { faceNormal = value; }
		}
        #endregion

		#region Shaded
		/// <summary>
		/// Gets or sets value indicating if a face is shaded using flat 
		/// shading technique
		/// </summary>
		public bool ShadedOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				return shadedFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
				shadedFlag = value;
			}
		}
		#endregion

		#region Gouraud
		/// <summary>
		/// Gets or sets value indicating if a face is shaded using Gourand 
		/// shading technique
		/// </summary>
		public bool GouraudOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				return gouraudFlag;
			} 
			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
				gouraudFlag = value;
			}
		}
        #endregion


		#region WireFrameOn
		/// <summary>
		/// Gets or sets value indicating if a face boundaries are painted 
		/// </summary>
		public bool WireFrameOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				return wireFrameFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
				wireFrameFlag = value;
			} 
		}
		#endregion

		#region Regen
		// [[ Regen ]]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Regen() 
		{
			// The base work runs first and the normal is then recomputed from VertexList;
			// needsRegen is cleared last, so if either step throws the face stays marked for
			// regeneration.
			base.Regen(); //sdBase

			ComputeNormal();  //_sd3DFace

			needsRegen = false;
		}
		#endregion
 
		#region Clone

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase Clone()
		{
			sd3DFace nObject = new sd3DFace();

			// CloneInto fills the new face from this one's base state, and UpdateBounds then works
			// on the copy.
			CloneInto(nObject); //sdBase

			nObject.UpdateBounds();  //_sd3DFace

			return nObject;
		}
        #endregion 

		#region _InternalAPI
		
		#region ReComputeFaceAndVertexNormal
		/// <summary>
		/// Recompute the face normal associated to this entity
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReComputeFaceAndVertexNormal()
		{
			// Only the face normal is recomputed; GetTriangles gives every vertex that same
			// normal, so there is no separate vertex normal to refresh.
			ComputeNormal(); //_sd3DFace

			return;
		}
		#endregion


		#region CreateCullInfo

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override FrustumCulling.FrustumCullShape CreateCullInfo()
		{
			FrustumCulling.FrustumCullShape nSol = new FrustumCulling.FrustumCullShape();

			// Only a four-corner face yields cull triangles; any other count returns a shape with
			// no triangles.
			if (VertexList.Count == 4)
			{
				// The quad is split along the 0–2 diagonal into corners (0,1,2) and (0,2,3), so
				// both halves share corners 0 and 2.
				nSol.Triangles.Add(
					new CullingTriangles.TriangleItem(VertexList [0], VertexList [1], VertexList [2]));

				nSol.Triangles.Add(
					new CullingTriangles.TriangleItem(VertexList [0], VertexList [2], VertexList [3]));
			}

			return nSol;
		}

		#endregion

		#region CollectPointArray

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(
			ref sdGeometry.Point3D[] Allpts)
		{
			// When the backing array is null, Allpts is left as the caller passed it. Otherwise it
			// is replaced by a new array holding only the first Count points, not the whole
			// backing array.
			if (VertexList._array != null)
			{
				Allpts = new sdGeometry.Point3D [VertexList.Count];
				Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
			}

			return;
		}

        #endregion 

		#region ExportTo

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExportTo(
			DrawState.DrawLists p)
		{
			// The two checks are independent, so a face with both flags set lands in both lists,
			// and one with neither lands in none.
			if (WireFrameOn)
			{
				p.WireObjects.Add(this);
			}

			if (ShadedOn)
			{
				p.ShadedObjects.Add(this);
			}

			return;
		}

		#endregion 

		#region OnSelected

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OnSelected()
		{
			// Selections are counted on the static FaceCount, which all faces share and which is
			// never reset here.
			FaceCount++;
		}

		#endregion

		#region GetTriangles

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GetTriangles(
			float[] vert,
			float[] color,
			float[] normal,
			ref int count,
			ref int NumVert)
		{
			// Each stored corner is written as three floats at index count into vert, normal and
			// color alike, so the three arrays advance in step, with count rising by 3 and NumVert
			// by 1 per corner. A four-corner face starting at count 0 fills indices 0..11 and
			// leaves count at 12. The arrays must already have room.
			sdGeometry.Point3D SurfNormal = Normal;

			for (int i = 0; i < VertexList.Count; i++)
			{
				int xi = count;

				vert [xi] = (float)VertexList [i].X;
				vert [xi + 1] = (float)VertexList [i].Y;
				vert [xi + 2] = (float)VertexList [i].Z;

				normal [xi] = (float) SurfNormal.X;
				normal [xi + 1] = (float) SurfNormal.Y;
				normal [xi + 2] = (float) SurfNormal.Z;

				// Only the first three components of LineColor._colorOgl are copied per vertex.
				color [xi] = LineColor._colorOgl [0];
				color [xi + 1] = LineColor._colorOgl [1];
				color [xi + 2] = LineColor._colorOgl [2];

				NumVert++;
				count += 3;
			}

			return;
		}

		#endregion 

		#region GetTrianglesTransformed

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GetTriangles(
			float[] vert,
			float[] color,
			float[] normal,
			ref int count,
			ref int NumVert,
			sdGeometry.sdMatrix mat)
		{
			// The corner list is copied and transformed by mat, and the result is written in the
			// same layout as the untransformed overload.
			sdGeometry.Point3DList Allpts = new sdGeometry.Point3DList();

			CopyVerticesTo(Allpts); //sdBase

			mat.TransFormPts(Allpts, Allpts.Count);

			// The normal is a direction, so it is transformed as the segment from the origin to
			// its tip. Subtracting the two transformed ends cancels any translation, and Normalize
			// removes scaling. For example, a translation by (5,0,0) maps (0,0,0) and (0,0,1) to
			// (5,0,0) and (5,0,1), giving back (0,0,1).
			sdGeometry.Point3D[] oldNorm = new sdGeometry.Point3D [2];
			oldNorm [0] = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			oldNorm [1] = Normal;

			mat.TransFormPts(oldNorm);

			sdGeometry.Point3D SurfNormal = oldNorm [1] - oldNorm [0];
			SurfNormal.Normalize();

			for (int i = 0; i < Allpts.Count; i++)
			{
				int xi = count;

				vert [xi] = (float)Allpts [i].X;
				vert [xi + 1] = (float)Allpts [i].Y;
				vert [xi + 2] = (float)Allpts [i].Z;

				normal [xi] = (float) SurfNormal.X;
				normal [xi + 1] = (float) SurfNormal.Y;
				normal [xi + 2] = (float) SurfNormal.Z;

				color [xi] = LineColor._colorOgl [0];
				color [xi + 1] = LineColor._colorOgl [1];
				color [xi + 2] = LineColor._colorOgl [2];

				NumVert++;
				count += 3;
			}

			return;
		}

		#endregion 

		#region BuildWireLines

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BuildWireLines(
			float[] wireLine,
			float[] colorLine,
			ref int count,
			ref int NumVert,
			sdGeometry.sdMatrix mat)
		{

			return;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
		{
			
		}

		#endregion

		#region DrawObject

		/// <summary>
		/// Draw the object
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawPolygonOrLine(
			norvoTia.External.Rendering.IRenderer renderer,
			sdGeometry.Point3D polygonNormal,
			bool outlineOnly)
		{
			// Draws either an outline or a filled polygon lit with the caller's normal rather than
			// the stored one; a frozen face draws nothing.
			if (Frozen)
			{
				return;
			}

			if (outlineOnly)
			{
				renderer.DrawLine(VertexList, true);
				return;
			}

			renderer.DrawPolygonEx(VertexList, polygonNormal, LineColor._colorOgl);
		}
		#endregion

		#region RenderGeometry

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderGeometry(
			norvoTia.External.Rendering.IRenderer render)
		{
			if (Frozen)
			{
				return;
			}

			if (!IsVisibleIn(render))
			{
				
				return;
			}

			//Dimension Detected
			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(middlePoint);
				return;
			}

			if (WireFrameOn)
			{
				// The XOR background color is set before the outline; the fill below passes
				// LineColor directly.
				render.SetXORBackgroundColor(LineColor._colorOgl);
				render.DrawLine(VertexList, true);
			}

			// Flat and Gouraud shading take the same call with the single face normal, so both
			// modes draw one filled polygon.
			if (ShadedOn || GouraudOn)
			{
				render.DrawPolygon(VertexList, Normal, LineColor._colorOgl);
			}
		}

		#endregion

		#region RenderOverlay

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderOverlay(
			norvoTia.External.Rendering.IRenderer render)
		{
			// The overlay draws the outline in XOR with the line color, whatever the mode flags or
			// Frozen say.
			render.SetXorColor(LineColor._colorOgl);
			render.DrawLineLoop(VertexList._array);
			return;
		}

		#endregion 

		#region Draw

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Draw(norvoTia.External.Rendering.IRenderer render)
		{
			// Outline from the raw backing array; no color is set here.
			render.DrawLineLoop(VertexList._array);
			return;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawHighlight(norvoTia.External.Rendering.IRenderer render)
		{
			// Highlight passes the list and the line color in one call instead of setting a color
			// first.
			render.DrawLineLoop(VertexList, LineColor._colorOgl);

			return;
		}

		#endregion 

		#region DrawWireframe

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			if (Frozen)
			{
				return;
			}

			// Uses the owning document's active renderer rather than one passed in, so document
			// must be set.
			norvoTia.External.Rendering.IRenderer render =
				document.ActiveRenderer;

			render.DrawLineLoop(VertexList._array);
			return;
		}

		#endregion 

		#region DrawColored

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawColored(
			bool color)
		{
			if (Frozen)
			{
				return;
			}
			norvoTia.External.Rendering.IRenderer render = document.ActiveRenderer;

			if (WireFrameOn)
			{
				// With color false, the outline uses whatever 2D color the renderer already has.
				if (color)
				{
					render.Set2DColor(LineColor._colorOgl);
				}
				render.DrawLine(VertexList, true);
			}

			if (ShadedOn || GouraudOn)
			{
				render.DrawPolygonEx(VertexList, Normal, LineColor._colorOgl);
			}
		}

		#endregion

		#region RenderShaded

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(
			norvoTia.External.Rendering.IRenderer render)
		{
			

			if (Frozen)
			{
				return;
			}

			if (!IsVisibleIn(render))
			{
				return;
			}

			//Dimension Detected
			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(middlePoint);
				// DispStatus records the outcome: point when the face collapses to a dot, pass
				// when it is drawn in full; a frozen or invisible face leaves it unchanged.
				InteractionAttributes.DispStatus = norvoTia.External.Rendering.DisplayStatus.point;
				return;
			}

			InteractionAttributes.DispStatus = norvoTia.External.Rendering.DisplayStatus.pass;

			if (WireFrameOn)
			{
				render.Set2DColor(LineColor._colorOgl);

				render.DrawLine(VertexList, true);
			}

			if (ShadedOn || GouraudOn)
			{
				render.DrawPolygonEx(VertexList, Normal, LineColor._colorOgl);
			}

			// ApplyLineWidth runs only on the full-draw path, after both the outline and the fill.
			ApplyLineWidth();

			return;
		}
        #endregion 

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawShadedObj(norvoTia.External.Rendering.IRenderer render)
		{
			if (Frozen)
			{
				return;
			}

			// Draws the fill whatever the shading flags say, but still collapses to a point when
			// too small.
			if (BoundingSphereRadius < render.TooSmallLimit)
			{
				render.DrawSinglePoint(middlePoint);
				return;
			}

			render.DrawPolygon(VertexList, Normal, LineColor._colorOgl);
		}

		#region DrawBody

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(
			norvoTia.External.Rendering.IRenderer render)
		{
			
			
			if (Frozen)
			{
				return;
			}

			render.DrawLineLoop(VertexList._array);
		}

		#endregion 

		#region ComputeNormal

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ComputeNormal()
		{
			// Consistency Check
			sdGeometry.Point3D[] Ptsx = new sdGeometry.Point3D [3];
			sdGeometry.Point3DList locPts = new sdGeometry.Point3DList();
			// Collects distinct corners, treating points within 1e-05 of each other as equal. For
			// example, corners A, B, C, C give A, B, C, so a triangle stored with a repeated
			// corner yields three points.
			for (int i = 0; i < VertexList.Count; i++)
			{
				if (!locPts.ContainsValue(VertexList[i], 1e-05))
				{
					locPts.Add(VertexList[i]);
				}
			}

			// With fewer than three distinct corners, the first three stored corners are used as
			// they are, so VertexList must hold at least three.
			if (locPts.Count < 3)
			{
				Ptsx [0] = new sdGeometry.Point3D(VertexList [0]);
				Ptsx [1] = new sdGeometry.Point3D(VertexList [1]);
				Ptsx [2] = new sdGeometry.Point3D(VertexList [2]);
			}
			else
			{
				// Otherwise every distinct corner goes to sdMath.Normal.
				Ptsx = locPts.ToArray();
			}

			Normal = sdGeometry.sdMath.Normal(Ptsx);
		}

		#endregion

		#region WriteDxfBody

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody(System.IO.StreamWriter sw, Export.DxfWriter dw)
		{
			dw.WriteStringValue(
				0, "3DFACE");

			base.WriteDxfBody(sw, dw); //sdBase

           
			// The subclass marker is written only when the writer reports a supported DXF version.
			if (dw.IsSupportedVersion())
				dw.WriteStringValue(100, "AcDbFace");   // DXF Meta Tag

			// Corners go out as group codes 10/20/30 through 13/23/33, each code on its own line
			// followed by its value. Values use the invariant culture, so the decimal separator is
			// always a dot. All four corners are written, so VertexList needs at least four.
			sw.WriteLine("10");
			sw.WriteLine(VertexList[0].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("20");
			sw.WriteLine(VertexList[0].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("30");
			sw.WriteLine(VertexList[0].Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("11");
			sw.WriteLine(VertexList[1].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("21");
			sw.WriteLine(VertexList[1].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("31");
			sw.WriteLine(VertexList[1].Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("12");
			sw.WriteLine(VertexList[2].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("22");
			sw.WriteLine(VertexList[2].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("32");
			sw.WriteLine(VertexList[2].Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("13");
			sw.WriteLine(VertexList[3].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("23");
			sw.WriteLine(VertexList[3].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sw.WriteLine("33");
			sw.WriteLine(VertexList[3].Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
        #endregion 
		#region Serialization

		#region Serialize
		/// <summary>
		/// 3DFACE SuRROGATE
		/// Provides a Proper Serialization for 3DFACE
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(System.IO.BinaryWriter writer)
		{
			// The type name is written ahead of the version, but Deserialize starts reading at the
			// version, not at this name.
			writer.Write("sd3DFace");

			int ClassVersion = 1;

			writer.Write(ClassVersion); // version of this class

			base.Serialize(writer); //sdBase
		}

		#endregion

		#region Deserialize

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize(System.IO.BinaryReader reader)
		{
			// Only version 1 is understood, and it hands all remaining data to sdBase; any other
			// version number throws.
			int version = reader.ReadInt32();         // read the version

			switch (version)
			{
				case 1:
					{
						base.Deserialize(reader);    //sdBase

						return;
					}
			}

			throw new Exception("Invalid Version for sd3DFace");
		}

        #endregion 
		#endregion 
		#endregion
	}
}
