using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;

namespace norvoTia.Objects
{
	/// <summary>
	/// Raster image placed in the drawing: a flat rectangle carrying one texture of the texture
	/// manager. The four corners are kept in VertexList (lower left, lower right, upper right,
	/// upper left) and the insertion point is the OCS origin, ocsPoints[3].
	/// </summary>
	[Serializable]
	public class sdImage : sdBase
	{
		private sdTextureItem textureItem;
		// Size of the picture in pixels and the world length of one pixel.
		private double pixelWidth;
		private double pixelHeight;
		private double imageScale = 1;
		// Handle of the image's reactor object in a DXF export, set by AssignHandle.
		internal int HandleId;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdImage()
		{
			VertexList = new Point3DList(4);
		}

		/// <summary>
		/// Binds the image to item and builds its rectangle with the lower left corner at pos,
		/// width*scale wide and height*scale high along the image's own X and Y axes. With
		/// register set the image is entered in item.Images. Returns false, leaving the image
		/// unchanged, when the item has no loaded texture or the size is not positive.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool InitializeTexture(sdTextureItem item, Point3D pos, double scale, sdDrawArea d, bool register, double width, double height)
		{
			if (item == null || item.ID <= 0 || width <= 0 || height <= 0 || scale <= 0)
			{
				return false;
			}
			textureItem = item;
			pixelWidth = width;
			pixelHeight = height;
			imageScale = scale;
			if (d != null)
			{
				document = d;
			}

			Point3D ux = ocsPoints[0] - ocsPoints[3];
			Point3D uy = ocsPoints[1] - ocsPoints[3];
			Point3D uz = ocsPoints[2] - ocsPoints[3];
			ux.Normalize();
			uy.Normalize();
			uz.Normalize();
			Point3D origin = new Point3D(pos);
			ocsPoints[3] = origin;
			ocsPoints[0] = origin + ux;
			ocsPoints[1] = origin + uy;
			ocsPoints[2] = origin + uz;

			Point3D du = ux * (width * scale);
			Point3D dv = uy * (height * scale);
			VertexList.Clear();
			VertexList.Add(origin);
			VertexList.Add(origin + du);
			VertexList.Add(origin + du + dv);
			VertexList.Add(origin + dv);

			if (register && !item.Images.Contains(this))
			{
				item.Images.Add(this);
			}
			UpdateBounds();
			return true;
		}

		/// <summary>
		/// Draws the image unless it is frozen or hidden.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawIfVisible(IRenderer render)
		{
			if (Frozen || GetHidden())
			{
				return;
			}
			DrawBody(render);
		}

		/// <summary>
		/// Draws the textured rectangle in the current colour; without a texture only the frame
		/// is drawn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer render)
		{
			if (VertexList.Count < 4)
			{
				return;
			}
			render.DisableLight();
			if (textureItem != null && textureItem.ID > 0)
			{
				render.TextureType(textureItem.clampEdge);
				render.DrawTexture(textureItem.Ids[0], VertexList, 1.0);
			}
			else
			{
				render.DrawPolygon(VertexList);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Draw(IRenderer render)
		{
			DrawIfVisible(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderGeometry(IRenderer render)
		{
			DrawIfVisible(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(IRenderer render)
		{
			if (Frozen || !IsVisibleIn(render))
			{
				return;
			}
			render.Set2DColor(LineColor._colorOgl);
			DrawBody(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawHighlight(IRenderer render)
		{
			DrawIfVisible(render);
		}

		/// <summary>
		/// Draws the frame with the xor colour.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderOverlay(IRenderer render)
		{
			if (VertexList.Count < 4)
			{
				return;
			}
			render.SetXorColor(LineColor._colorOgl);
			render.DrawPolygon(VertexList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			if (Frozen || VertexList.Count < 4)
			{
				return;
			}
			document.Renderer.DrawPolygon(VertexList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawColored(bool color)
		{
			IRenderer render = document.Renderer;
			if (color)
			{
				render.Set2DColor(LineColor._colorOgl);
			}
			DrawIfVisible(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExportTo(DrawState.DrawLists p)
		{
			p.FlatObjects.Add(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			if (VertexList._array != null)
			{
				Allpts = new Point3D[VertexList.Count];
				Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddToHold(SceneObjects.ObjectGroups list, sdMatrix mat, sdBase pa, sdBase topPa)
		{
			ImageHolders.ImageHold hold = new ImageHolders.ImageHold(pa, topPa);
			hold.pObj = this;
			hold.transform = mat;
			list.Objects.Add(hold);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectEntities(System.Collections.Generic.List<sdBase> col)
		{
			col.Add(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase Clone()
		{
			sdImage image = new sdImage();
			CloneInto(image);
			image.textureItem = textureItem;
			image.pixelWidth = pixelWidth;
			image.pixelHeight = pixelHeight;
			image.imageScale = imageScale;
			if (textureItem != null)
			{
				textureItem.Images.Add(image);
			}
			image.UpdateBounds();
			return image;
		}

		/// <summary>
		/// Gives the image's reactor object the next export handle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AssignHandle(ref int id)
		{
			HandleId = id;
			id += 1;
		}

		/// <summary>
		/// Writes the reactor object that ties this image to its image definition in the
		/// objects part of a DXF export.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void WriteDxfHeader(StreamWriter sw, Export.DxfWriter dw)
		{
			dw.WriteStringValue(0, "IMAGEDEF_REACTOR");
			dw.WriteIntegerCode(5, HandleId);
			dw.WriteIntegerCode(330, EntityId);
			dw.WriteStringValue(100, "AcDbRasterImageDefReactor");
			dw.WriteIntValue(90, 2);
			dw.WriteIntegerCode(330, EntityId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
		{
			if (VertexList.Count < 4)
			{
				return;
			}
			dw.WriteStringValue(0, "IMAGE");
			base.WriteDxfBody(sw, dw);
			dw.WriteStringValue(100, "AcDbRasterImage");
			dw.WriteIntValue(90, 0);
			// Insertion point, then the world vectors of one pixel along the width and the height.
			Point3D u = (VertexList[1] - VertexList[0]) * (1.0 / pixelWidth);
			Point3D v = (VertexList[3] - VertexList[0]) * (1.0 / pixelHeight);
			dw.WriteCoordinateTriple(10, VertexList[0].x, VertexList[0].y, VertexList[0].z);
			dw.WriteCoordinateTriple(11, u.x, u.y, u.z);
			dw.WriteCoordinateTriple(12, v.x, v.y, v.z);
			dw.WriteDoubleValue(13, pixelWidth);
			dw.WriteDoubleValue(23, pixelHeight);
			if (textureItem != null)
			{
				dw.WriteIntegerCode(340, textureItem.handle);
			}
			dw.WriteIntValue(70, 7);
			dw.WriteIntValue(280, 0);
			dw.WriteIntValue(281, 50);
			dw.WriteIntValue(282, 50);
			dw.WriteIntValue(283, Transparency * 100 / 255);
			dw.WriteIntegerCode(360, HandleId);
			dw.WriteIntValue(71, 1);
			dw.WriteIntValue(91, 2);
			dw.WriteDoubleValue(14, -0.5);
			dw.WriteDoubleValue(24, -0.5);
			dw.WriteDoubleValue(14, pixelWidth - 0.5);
			dw.WriteDoubleValue(24, pixelHeight - 0.5);
		}

		/// <summary>
		/// Writes the type name, the version, the base data and then the texture path, the pixel
		/// size and the scale. Deserialize starts at the version.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write("RasterImage");
			int version = 1;
			writer.Write(version);
			base.Serialize(writer);
			writer.Write(textureItem != null && textureItem.Path != null ? textureItem.Path : "");
			writer.Write(pixelWidth);
			writer.Write(pixelHeight);
			writer.Write(imageScale);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize(BinaryReader reader)
		{
			int version = reader.ReadInt32();
			switch (version)
			{
				case 1:
					base.Deserialize(reader);
					string path = reader.ReadString();
					pixelWidth = reader.ReadDouble();
					pixelHeight = reader.ReadDouble();
					imageScale = reader.ReadDouble();
					// The texture is found again by its path; an image whose texture is not loaded
					// keeps its rectangle and draws only its frame.
					if (document != null && document.TextureMng != null)
					{
						textureItem = document.TextureMng.Find(path);
						if (textureItem != null && !textureItem.Images.Contains(this))
						{
							textureItem.Images.Add(this);
						}
					}
					UpdateBounds();
					break;
				default:
					throw new Exception(Resources.StringTable.GetString2(16));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose(bool disposing)
		{
			if (textureItem != null)
			{
				textureItem.Images.Remove(this);
				textureItem = null;
			}
			base.Dispose(disposing);
		}
	}
}
