using System;
using System.ComponentModel;
using System.IO;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;

namespace norvoTia.Objects
{
	/// <summary>
	/// Class that represent solid face 
	/// </summary>
	[Serializable]
	[LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
	public class sdSolid : sdBase, IShadingstatus, ILit, Normals.IShadedMesh
	{
		internal bool GouraudFlag;
		internal bool WireFrameFlag;
		internal bool shadedFlag;
		private Point3D normal;
		public bool Use2Dcolor;
		private int textureId;
		private bool haveTexture;
		public sdTextureItem TextureItem;
		private Point2DList texturePoints;

		static sdSolid()
		{
			// The licence is checked once, when the type is first used, before any instance is
			// built.
			LicenseManager.Validate(typeof (sdSolid));
		}

		public sdSolid()
		{
			shadedFlag = true;
			normal = new Point3D(0, 0, 0);
			Use2Dcolor = true;
			texturePoints = new Point2DList();
			VertexList = new Point3DList();
		}

		/// <summary>
		/// Check whether shaded/enabled or not for this solid.
		/// </summary>
		public bool ShadedOn
		{
			get { return shadedFlag; }
			set { shadedFlag = value; }
		}

		/// <summary>
		/// Check whether Gouraud Shading is enabled or not.      
		/// </summary>
		public bool GouraudOn
		{
			get { return GouraudFlag; }
			set { GouraudFlag = value; }
		}

		/// <summary>
		/// Whether Wireframe is showed on or not.     
		///  </summary>
		public bool WireFrameOn
		{
			get { return WireFrameFlag; }
			set { WireFrameFlag = value; }
		}

		/// <summary>
		/// Creates the culling shape from the face edges.
		/// </summary>
		/// <returns></returns>
		internal override FrustumCulling.FrustumCullShape CreateCullInfo()
		{
			var a = new FrustumCulling.FrustumCullShape();
			for (int i = 0; i < VertexList.Count; i++)
			{
				// The modulo closes the loop, so the last vertex pairs with vertex 0 and the edge
				// count equals the vertex count.
				a.Lines.Add(new CullingLines.LineItem(VertexList[i], VertexList[(i + 1)%VertexList.Count]));
			}
			return a;
		}

		/// <summary>
		/// Generate texture on face
		/// </summary>
		/// <param name="item">sdTextureItem to use</param>
		/// <param name="size">extent of size.</param>
		public void GenerateTexture(sdTextureItem item, double size)
		{
			TextureItem = item;
			textureId = item.ID;
			haveTexture = true;
			// The four points follow vertices 0 to 3 in order, so vertex 0 maps to (0, size) and
			// vertex 2 to (size, 0). Points are appended, not replaced, so calling this again adds
			// four more.
			texturePoints.Add(new Point2D(0, size));
			texturePoints.Add(new Point2D(size, size));
			texturePoints.Add(new Point2D(size, 0));
			texturePoints.Add(new Point2D(0, 0));
		}

		/// <summary>
		/// Generate texture in the plane of the face
		/// </summary>
		/// <param name="item">sdTextureItem to use</param>
		/// <param name="size">extent of size.</param>	
		public void GenerateTextureOnPlane(sdTextureItem item, double size)
		{
			TextureItem = item;
			textureId = item.ID;
			haveTexture = true;
			// This works on a copy so that VertexList keeps its world coordinates while the copy
			// is turned into the face's own XY plane.
			var vts = new Point3DList(VertexList);
			var matTOp = new sdMatrix();
			sdMath.GetMatrixDxf(sdMath.Normal(vts.ToArray()), matTOp);
			sdMatrix matXY = matTOp.Inverse();
			matXY.TransFormPts(vts);
			var box = new sdBox();
			box.SetBoundingBox(vts);
			for (int i = 0; i < vts.Count; i++)
			{
				// Subtracting the box minimum puts the lowest corner at (0, 0), and dividing by
				// size gives repeat counts. With x = 5, min.x = 1 and size = 2, u comes out as 2.
				// Z is dropped by To2D.
				Point3D a = vts[i] - box.min;
				a.x = a.x/size;
				a.y = a.y/size;
				texturePoints.Add(a.To2D);
			}
		}

		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			// If there is no backing array, Allpts is left exactly as it was passed in.
			if (VertexList._array != null)
			{
				Allpts = new Point3D[VertexList.Count];
				Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
			}
		}

		/// <summary>
		/// To Select.
		/// </summary>
		/// <param name="list"></param>
		/// <param name="mat"></param>
		/// <param name="p"></param>
		/// <param name="topPa"></param>		
		internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
		{
			var so = new Solids.SolidObject(p, topPa);
			so.pObj = this;
			so.transform = mat;
			list.Objects.Add(so);
		}

		/// <summary>
		/// Draws the face with the xor color.
		/// </summary>
		/// <param name="render"></param>
		internal override void RenderOverlay(IRenderer render)
		{
			render.SetXorColor(LineColor._colorOgl);
			DrawBody3(render);
		}

		/// <summary>
		/// Function Draw.
		/// </summary>
		/// <param name="render"></param>
		internal override void DrawBody(IRenderer render)
		{
			// A frozen face draws nothing here or in DrawWireframe and DrawBody3.
			if (Frozen)
			{
				return;
			}
			render.DrawPolygon(this.VertexList);
		}

		/// <summary>
		/// Draw.
		/// </summary>
		/// <param name="render"></param>
		internal override void Draw(IRenderer render)
		{
			DrawBody3(render);
		}


		/// <summary>
		/// Function Draw one.
		/// </summary>
		/// <param name="render"></param>
		internal override void RenderGeometry(IRenderer render)
		{
			DrawBody3(render);
		}

		/// <summary>
		/// Draw swap.
		/// </summary>
		/// <param name="render"></param>
		internal override void RenderShaded(IRenderer render)
		{
			DrawBody3(render);
		}

		/// <summary>
		/// Real draw 2D.
		/// </summary>
		/// <param name="color"></param>
		internal override void DrawColored(bool color)
		{
			IRenderer render = document.ActiveRenderer;
			if (Use2Dcolor)
				render.DisableLight();
			else
				render.EnableLight();
			if (color)
			{
				if (color && LineColor.ByColor != ByType.ByBlock)
				{
					// Any alpha below 1 sends the face through the transparent path. Opaque faces
					// set the 2D colour and are drawn with the normal.
					if (LineColor._colorOgl[3]<1)
					{
						render.DrawTransparentPolygon(VertexList.ToArray(),LineColor._colorOgl);
					}
					else
					{	
						render.Set2DColor(LineColor._colorOgl);
						render.DrawPolygon(VertexList, normal);
					}
				}
				else
				{
					render.DrawPolygon(VertexList, normal);
				}
			}
			else
			{
				// Without colour, the face is drawn as a 2D polygon, and no normal is used.
				render.Draw2DPolygon(VertexList);
			}
		}


		/// <summary>
		/// Draws the face highlighted.
		/// </summary>
		/// <param name="render"></param>
		internal override void DrawHighlight(IRenderer render)
		{
			DrawBody3(render);
		}

		/// <summary>
		/// Function real draw temporary.
		/// </summary>
		internal override void DrawWireframe()
		{
			if (Frozen)
			{
				return;
			}
			var render = document.ActiveRenderer;
			render.DrawPolygon(this.VertexList);
		}

		/// <summary>
		/// Draw shaded object.
		/// </summary>
		/// <param name="render"></param>
		public void DrawShadedObj(IRenderer render)
		{
			SetDrawColors(render);
			DrawBody3(render);
		}

		/// <summary>
		/// Performs real draw texture.
		/// </summary>
		/// <param name="a"></param>
		internal void DrawBody3(IRenderer a)
		{
			if (Frozen)
			{
				return;
			}
			// Use2Dcolor draws the face in flat colour without lighting, and clearing it lets the
			// normal take part in lighting.
			if (Use2Dcolor)
				a.DisableLight();
			else
				a.EnableLight();
			if (haveTexture)
			{
				a.TextureType(false);
				// Transparency runs from 0 to 255 and is scaled to 0–1, so 128 gives about 0.502.
				// Only the first texture id of the item is used.
				a.DrawTextureNoColor(TextureItem.Ids[0], this.VertexList, texturePoints, (float) (Transparency / 255.0));
			}
			else
			{
				a.DrawPolygon(this.VertexList, normal, LineColor._colorOgl);
			}
		}

		/// <summary>
		/// Adds this face to the shaded objects.
		/// </summary>
		/// <param name="p"></param>
		internal override void ExportTo(DrawState.DrawLists p)
		{
			p.ShadedObjects.Add(this);
		}

		/// <summary>
		/// Perform select all solid operation.
		/// </summary>
		/// <param name="col"></param>
		internal override void CollectEntities(System.Collections.Generic.List<sdBase> col)
		{
			col.Add(this);
		}

		/// <summary>
		/// To Serialize faces.
		/// </summary>
		/// <param name="writer"></param>
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(21974));
			int version = 1;
			writer.Write(version);
			base.Serialize(writer);
		}

		/// <summary>
		/// To deserialize faces.
		/// </summary>
		/// <param name="reader"></param>
		public override void Deserialize(BinaryReader reader)
		{
			// Reading starts at the version, so the caller must already have consumed the leading
			// string that Serialize writes. Serialize always writes version 1, and any version
			// other than 1 or 2 throws.
			int version = reader.ReadInt32();
			switch (version)
			{
				case 1:
					base.Deserialize(reader);
					DeserealizeV1(reader);
					break;
				case 2:
					base.Deserialize(reader);
					DeserealizeV2(reader);
					break;
				default:
					throw (new Exception("Invalid version"));
			}
		}

		/// <summary>
		/// Function deserialize version 1.
		/// </summary>
		/// <param name="a"></param>
		void DeserealizeV1(BinaryReader a)
		{
		}

		/// <summary>
		/// Function deserialize version 2.
		/// </summary>
		/// <param name="a"></param>
		void DeserealizeV2(BinaryReader a)
		{
			DeserealizeV1(a);
			// Version 2 carries one extra string after the version 1 data. It is read only to
			// advance the stream, and its value is discarded.
			a.ReadString();
		}

		/// <summary>
		/// Function BoundSphere.
		/// </summary>
		/// <param name="middle"></param>
		/// <param name="boundSphere"></param>
		/// <param name="TextLen"></param>
		/// <param name="mat"></param>
		internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
		{
			// An empty face returns at once and leaves middle and boundSphere exactly as they were
			// passed in.
			if (VertexList.Count == 0)
			{
				return;
			}
			Point3D TopLeft = maxBoundPoint;
			Point3D BotRight = minBoundPoint;
			mat.TransFormPts(ref BotRight);
			mat.TransFormPts(ref TopLeft);
			// The centre is taken between the transformed corners of the stored bounding box.
			middle = TopLeft.midPoint(BotRight);
			boundSphere = middle.Distance(TopLeft);
		}

		/// <summary>
		/// To save DXF.
		/// </summary>
		/// <param name="sw"></param>
		/// <param name="dw"></param>
		internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
		{
			dw.WriteStringValue(0, "3DFACE");
			base.WriteDxfBody(sw, dw);
			if (dw.IsSupportedVersion())
			{
				dw.WriteStringValue(100, "AcDbFace");
			}
			// DXF stores corners 0, 1, 2, 3 in groups 10–13, in that order, so the third corner
			// goes to group 12 and the fourth to group 13. The last corner is the one that closes the outline
			// back to the first.
			dw.WriteDoubleValue(10, VertexList[0].X);
			dw.WriteDoubleValue(20, VertexList[0].Y);
			dw.WriteDoubleValue(30, VertexList[0].Z);
			dw.WriteDoubleValue(11, VertexList[1].X);
			dw.WriteDoubleValue(21, VertexList[1].Y);
			dw.WriteDoubleValue(31, VertexList[1].Z);
			// A triangle repeats its third vertex as the fourth corner. Any count other than 3
			// reads VertexList[3], so it needs four vertices, and fewer than two fail at the first
			// write.
			if (VertexList.Count == 3)
			{
				dw.WriteDoubleValue(12, VertexList[2].X);
				dw.WriteDoubleValue(22, VertexList[2].Y);
				dw.WriteDoubleValue(32, VertexList[2].Z);
				dw.WriteDoubleValue(13, VertexList[2].X);
				dw.WriteDoubleValue(23, VertexList[2].Y);
				dw.WriteDoubleValue(33, VertexList[2].Z);
			}
			else
			{
				dw.WriteDoubleValue(12, VertexList[2].X);
				dw.WriteDoubleValue(22, VertexList[2].Y);
				dw.WriteDoubleValue(32, VertexList[2].Z);
				dw.WriteDoubleValue(13, VertexList[3].X);
				dw.WriteDoubleValue(23, VertexList[3].Y);
				dw.WriteDoubleValue(33, VertexList[3].Z);
			}
		}


		/// <summary>
		/// Clone
		/// </summary>
		/// <returns></returns>
		public override sdBase Clone()
		{
			var s = new sdSolid();
			// Bounds are recomputed after the copy so the clone's bounding box matches its copied
			// vertices.
			CloneInto(s);
			s.UpdateBounds();
			return s;
		}

		/// <summary>
		/// Recompute face and vertex normal.
		/// </summary>
		public void ReComputeFaceAndVertexNormal()
		{
			// With fewer than three vertices the normal is left unchanged, and it starts out as
			// (0, 0, 0). Only the first three vertices are used, so a fourth corner off their
			// plane does not affect it.
			if (VertexList.Count < 3)
			{
				return;
			}
			var v = new Point3D[3];
			v[0] = new Point3D(VertexList[0]);
			v[1] = new Point3D(VertexList[1]);
			v[2] = new Point3D(VertexList[2]);
			normal = sdMath.Normal(v);
		}
	}
}
