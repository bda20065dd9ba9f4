/*
 * Builds attribute and block objects from a text stream of code lines, each followed by a value
 * line. Both readers loop over lines and compare each one with strings fetched from StringTable.
 * ReadAttribute collects a single attribute's fields until a terminator line, then places the text
 * with a matrix transform. ReadBlock hands each entity start line to the matching entity reader,
 * including ReadAttribute, and adds the results to one sdBlock. Along the way it updates shared
 * reader state: ActiveSymbol, ActiveText, PendingInserts and the drawing's active text style.
 */
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.Interface;
using DxfEntityStore;
using Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Main;

namespace DxfImport
{
	internal partial class DxfEntityReader
	{
		/// <summary>
		/// Reads one attribute until the line matching StringTable entry 3172, and returns null
		/// when the visibility value is 1. Any field that is not read keeps its default: a height
		/// and width factor of 1, rotation 0, direction (0,0,1), position at the origin and color
		/// index 256. Because the entry is read to its terminator before the null is returned, the
		/// reader is left past it either way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdAttribute ReadAttribute(StreamReader reader)
		{
			new Point3D(1.0, 1.0, 1.0);
			Point3D pos = new Point3D(0.0, 0.0, 0.0);
			Point3D dir = new Point3D(0.0, 0.0, 1.0);
			string value = "";
			string prompt = "";
			string tag = "";
			string style = "";
			double widthFactor = 1.0;
			double rotation = 0.0;
			double height = 1.0;
			string layerName = "";
			string line = "";
			// Passed unchanged to SetEntityColor when no color line is read.
			int colorIndex = 256;
			ColorApplier colorApplier = new ColorApplier();
			int pendingIndex = 0;
			int layoutNumber = 0;
			bool visible = true;
			do
			{
				line = ReadCleanLine(reader);
				// Each code line is followed by its value line. Clearing line after a value is
				// consumed keeps a value that happens to equal the terminator code from ending the
				// loop early.
				if (line == StringTable.GetString2(11014))
				{
					layerName = ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12174))
				{
					// Only a parsed value of exactly 1 hides the attribute; any other number
					// leaves it visible.
					line = ReadRawLine(reader);
					if (ParseInt(line) == 1)
					{
						visible = false;
					}
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11026))
				{
					line = ReadRawLine(reader);
					layoutNumber = ParseInt(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11242))
				{
					line = ReadCleanLine(reader);
					colorIndex = ParseInt(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11896))
				{
					line = ReadCleanLine(reader);
					pos.x = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11904))
				{
					line = ReadCleanLine(reader);
					pos.y = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12252))
				{
					line = ReadCleanLine(reader);
					pos.z = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11912))
				{
					// This value is read and dropped. The read is still needed, so the value line
					// is not taken for a code on the next pass.
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11920))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12260))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11260))
				{
					line = ReadCleanLine(reader);
					height = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11268))
				{
					line = ReadCleanLine(reader);
					widthFactor = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11276))
				{
					line = ReadCleanLine(reader);
					rotation = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12040))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11008))
				{
					style = ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(10414))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11284))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11336))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11344))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(11360))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12182))
				{
					line = ReadCleanLine(reader);
					dir.x = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12192))
				{
					line = ReadCleanLine(reader);
					dir.y = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12202))
				{
					line = ReadCleanLine(reader);
					dir.z = ParseDouble(line);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(10370))
				{
					line = ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(4816))
				{
					// String fields such as value, tag, prompt, style and layer name use
					// ReadRawLine, while most numeric fields use ReadCleanLine.
					value = ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(10978))
				{
					tag = ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(10984))
				{
					prompt = ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == StringTable.GetString2(12236))
				{
					line = ReadCleanLine(reader);
					pendingIndex = ParseInt(line);
					line = "";
					continue;
				}
				// Any line not matched above goes to ReadIntVariable, which can feed colorApplier.
				// A return of 1 clears the line. Otherwise the line is kept, so an unmatched line
				// equal to the terminator ends the loop.
				if (ReadIntVariable(line, reader, colorApplier) == 1)
				{
					line = "";
				}
			}
			while (!(line == StringTable.GetString2(3172)));
			if (!visible)
			{
				return null;
			}
			sdAttribute sdAttribute = new sdAttribute();
			sdAttribute.pendingIndex = pendingIndex;
			// Layout number 0 is used when no layout line was read.
			sdAttribute.viewport = FindLayoutByNumber(layoutNumber);
			sdAttribute.document = drawArea;
			// A style that is found becomes drawArea's active style, which persists for later
			// entities. When the name is not found, the style that was already active is applied
			// instead.
			sdTextStyle sdTextStyle = drawArea.TextStyles.Find(style);
			if (sdTextStyle != null)
			{
				drawArea.ActiveTextStyle = sdTextStyle;
			}
			sdAttribute.ApplyTextStyle(drawArea.ActiveTextStyle);
			sdAttribute.Tag = tag;
			sdAttribute.Prompt = prompt;
			sdAttribute.Value = value;
			sdAttribute.TextHeight = height;
			// A rotation built from ocsPoints[3] and ocsPoints[2] with the negated rotation angle
			// is applied to the four corner points. GetMatrixDxf then receives dir and the same
			// matrix, and the matrix is applied again, to the corners and to pos.
			sdMatrix sdMatrix = new sdMatrix();
			sdMatrix.SetIdentity();
			sdMatrix.Rotate(sdAttribute.ocsPoints[3], sdAttribute.ocsPoints[2], 0.0 - rotation);
			sdMatrix.TransFormPts(sdAttribute.ocsPoints, 4);
			sdMath.GetMatrixDxf(dir, sdMatrix);
			sdMatrix.TransFormPts(sdAttribute.ocsPoints, 4);
			sdMatrix.TransFormPts(ref pos);
			// The transformed position shifts each corner. For example, pos (2,3,0) adds 2 to
			// every x and 3 to every y.
			for (int i = 0; i < 4; i++)
			{
				sdAttribute.ocsPoints[i].x += pos.x;
				sdAttribute.ocsPoints[i].y += pos.y;
				sdAttribute.ocsPoints[i].z += pos.z;
			}
			// The corner at index 3 is added after the shift, so the vertex is already in placed
			// coordinates.
			sdAttribute.VertexList.Add(sdAttribute.ocsPoints[3]);
			sdAttribute.Rotation = rotation;
			sdAttribute.WidthFactor = widthFactor;
			sdAttribute.Style = style;
			// Height receives the same value as TextHeight.
			sdAttribute.Height = height;
			sdAttribute.LayerName = layerName;
			// The color index is applied first, so colors gathered by colorApplier during
			// the read can override it.
			SetEntityColor(sdAttribute, colorIndex);
			colorApplier.ApplyLineColor(sdAttribute);
			return sdAttribute;
		}

		/// <summary>
		/// Reads one block until the line matching StringTable entry 12678. Each entity start line
		/// sets ActiveText to that same string before the matching reader is called. Entity readers
		/// that return null add nothing. Any exception ends the loop, and the block built so far is
		/// returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdBlock ReadBlock(StreamReader reader)
		{
			string text;
			Point3D pos = new Point3D(0.0, 0.0, 0.0);
			sdBlock BlockFather = new sdBlock();
			BlockFather.document = drawArea;
			BlockFather.BlockName = "";
			ColorApplier colorApplier = new ColorApplier();
			List<string> list = new List<string>();
			try
			{
				do
				{
					text = ReadCleanLine(reader);
					list.Add(text);
					if (text == StringTable.GetString2(10978))
					{
						text = ReadRawLine(reader);
						// Every name line updates ActiveSymbol, but only the first one names the
						// block.
						ActiveSymbol = text;
						if (BlockFather.BlockName == "")
						{
							BlockFather.BlockName = text;
						}
					}
					else if (text == StringTable.GetString2(10996))
					{
						text = ReadRawLine(reader);
						// The value is consumed and then cleared, so it cannot be mistaken for the
						// terminator.
						text = "";
					}
					else if (text == StringTable.GetString2(11026))
					{
						text = ReadRawLine(reader);
						// The raw value line is stored as the block's owner handle.
						BlockFather.OwnerHandle = text;
						text = "";
					}
					else if (text == StringTable.GetString2(11896))
					{
						text = ReadRawLine(reader);
						pos.x = ParseDouble(text);
						text = "";
					}
					else if (text == StringTable.GetString2(11904))
					{
						text = ReadCleanLine(reader);
						pos.y = ParseDouble(text);
					}
					else if (text == StringTable.GetString2(12252))
					{
						text = ReadCleanLine(reader);
						pos.z = ParseDouble(text);
					}
					else if (text == StringTable.GetString2(10414))
					{
						text = ReadRawLine(reader);
						ParseInt(text);
					}
					else if (text == StringTable.GetString2(11284))
					{
						text = ReadRawLine(reader);
					}
					else if (text == StringTable.GetString2(11014))
					{
						string layerName = ReadRawLine(reader);
						// BlockFather is never reassigned, so this test always passes.
						if (BlockFather != null)
						{
							BlockFather.LayerName = layerName;
						}
					}
					else if (text == StringTable.GetString2(11002))
					{
						string lineType = ReadRawLine(reader);
						if (BlockFather != null)
						{
							BlockFather.LineType = lineType;
						}
					}
					else if (text == StringTable.GetString2(12346))
					{
						ActiveText = StringTable.GetString2(12346);
						ReadLineObject(reader);
					}
					else if (text == StringTable.GetString2(12364))
					{
						ActiveText = StringTable.GetString2(12364);
						sdBase sdBase = ReadPolyline(reader);
						if (sdBase != null)
						{
							BlockFather.AddObject(sdBase);
						}
					}
					else if (text == StringTable.GetString2(12384))
					{
						ActiveText = StringTable.GetString2(12384);
						sdBase curve = ReadCurve(reader);
						if (curve != null)
						{
							BlockFather.AddObject(curve);
						}
					}
					else if (text == StringTable.GetString2(12400))
					{
						ActiveText = StringTable.GetString2(12400);
						sd3DFace sd3DFace = Read3DFace(reader);
						if (sd3DFace != null)
						{
							BlockFather.AddObject(sd3DFace);
						}
					}
					else if (text == StringTable.GetString2(12416))
					{
						ActiveText = StringTable.GetString2(12416);
						sdSolid sdSolid = ReadSolid(reader);
						if (sdSolid != null)
						{
							BlockFather.AddObject(sdSolid);
						}
					}
					else if (text == StringTable.GetString2(12430))
					{
						ActiveText = StringTable.GetString2(12430);
						ArcEntity sdArc = ReadArc(reader);
						if (sdArc != null)
						{
							BlockFather.AddObject(sdArc);
							// Arcs are regenerated after being added to the block, while LW
							// polylines are regenerated before.
							sdArc.Regen();
						}
					}
					else if (text == StringTable.GetString2(12440))
					{
						ActiveText = StringTable.GetString2(12440);
						sdCircle sdCircle = ReadCircle(reader);
						if (sdCircle != null)
						{
							BlockFather.AddObject(sdCircle);
						}
					}
					else if (text == StringTable.GetString2(12456))
					{
						ActiveText = StringTable.GetString2(12456);
						sdInsert sdInsert = ReadInsert(reader, drawArea);
						if (sdInsert != null)
						{
							if (sdInsert.ownerBlock == null)
							{
								// An insert without an owner block goes into PendingInserts, which
								// is shared across reads, and is still added to this block.
								PendingInserts.Add(sdInsert);
							}
							BlockFather.AddObject(sdInsert);
						}
					}
					else if (text == StringTable.GetString2(12472))
					{
						ActiveText = StringTable.GetString2(12472);
						sdBase lwPolyline = ReadLwPolyline(reader);
						if (lwPolyline != null)
						{
							lwPolyline.Regen();
							BlockFather.AddObject(lwPolyline);
						}
					}
					else if (text == StringTable.GetString2(12496))
					{
						ActiveText = StringTable.GetString2(12496);
						sdLine sdLine = ReadLine(reader);
						if (sdLine != null)
						{
							BlockFather.AddObject(sdLine);
						}
					}
					else if (text == StringTable.GetString2(12508))
					{
						ActiveText = StringTable.GetString2(12508);
						sdBase ray = ReadRay(reader);
						if (ray != null)
						{
							BlockFather.AddObject(ray);
						}
					}
					else if (text == StringTable.GetString2(12518))
					{
						ActiveText = StringTable.GetString2(12518);
						sdBase constructionLine = ReadConstructionLine(reader);
						if (constructionLine != null)
						{
							BlockFather.AddObject(constructionLine);
						}
					}
					else if (text == StringTable.GetString2(12532))
					{
						ActiveText = StringTable.GetString2(12532);
						sdText sdText = ReadText(reader);
						if (sdText != null)
						{
							sdText.UpdateBounds();
							BlockFather.AddObject(sdText);
						}
					}
					else if (text == StringTable.GetString2(12544))
					{
						ActiveText = StringTable.GetString2(12544);
						sdMText sdMText = ReadMText(reader);
						if (sdMText != null)
						{
							sdMText.UpdateBounds();
							BlockFather.AddObject(sdMText);
						}
					}
					else if (text == StringTable.GetString2(12558))
					{
						ActiveText = StringTable.GetString2(12558);
						sdLeader sdLeader = ReadLeader(reader);
						if (sdLeader != null)
						{
							sdLeader.UpdateBounds();
							BlockFather.AddObject(sdLeader);
						}
					}
					else if (text == StringTable.GetString2(12574))
					{
						ActiveText = StringTable.GetString2(12574);
						sdBase point = ReadPoint(reader);
						if (point != null)
						{
							point.UpdateBounds();
							BlockFather.AddObject(point);
						}
					}
					else if (text == StringTable.GetString2(12588))
					{
						ActiveText = StringTable.GetString2(12588);
						sdPolyhatch sdPolyhatch = ReadPolyhatch(reader);
						if (sdPolyhatch != null)
						{
							BlockFather.AddObject(sdPolyhatch);
						}
					}
					else if (text == StringTable.GetString2(12602))
					{
						ActiveText = StringTable.GetString2(12602);
						sdBase dimension = ReadDimension(reader);
						if (dimension != null)
						{
							((IRegenAll)dimension).RegenAll();
							BlockFather.AddObject(dimension);
						}
					}
					else if (text == StringTable.GetString2(12624))
					{
						ActiveText = StringTable.GetString2(12624);
						sdBase attribute = ReadAttribute(reader);
						if (attribute != null)
						{
							// Attributes go to the separate Attributes list, not through
							// AddObject. Invisible attributes arrive as null and are skipped.
							BlockFather.Attributes.Add(attribute);
						}
					}
					else if (text == StringTable.GetString2(12640))
					{
						ActiveText = StringTable.GetString2(12640);
						sdBase ellipse = ReadEllipse(reader);
						if (ellipse != null)
						{
							BlockFather.AddObject(ellipse);
						}
					}
					else if (text == StringTable.GetString2(12658))
					{
						// ReadLayout consumes the layout entry, and its result is not stored on
						// the block.
						ReadLayout(reader);
					}
					else if (ReadIntVariable(text, reader, colorApplier) == 1)
					{
						// As in ReadAttribute, a value handled by ReadIntVariable is cleared so it
						// cannot end the loop.
						text = "";
					}
				}
				while (text != StringTable.GetString2(12678));
			}
			catch (Exception)
			{
			}
			// The base point parsed into pos is replaced here, so the block's vertex list always
			// starts with the origin.
			pos = new Point3D(0.0, 0.0, 0.0);
			BlockFather.VertexList.Add(pos);
			return BlockFather;
		}

		/// <summary>
		/// Looks up a block by name in the drawing's block table. The result depends on what
		/// Blocks.Find returns when the name is missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private sdBlock FindBlock(string name)
		{
			return drawArea.Blocks.Find(name);
		}
	}
}
