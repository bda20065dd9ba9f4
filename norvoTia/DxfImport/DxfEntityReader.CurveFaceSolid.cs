/*
 * Reads curve, 3D face and solid entities from a text stream of alternating code and value lines
 * and turns each into a drawing object. Each reader loops over code lines, matches them against
 * string-table markers, reads the value line that follows into a local, and stops at a fixed end
 * marker. Codes it does not match go to a shared helper along with a per-entity ColorApplier.
 * Afterwards, unless the entity was flagged hidden, the reader sets the shared drawArea's active
 * settings and creates the entity through drawArea. It then links the entity to its layout and
 * applies color with SetEntityColor first and the ColorApplier second.
 */
using norvoTia;
using norvoTia.Constants;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Main;
using DxfEntityStore;
using Resources;

namespace DxfImport
{
	internal partial class DxfEntityReader
	{
		/// <summary>
		/// Parses one curve record into an sdCurve, gathering control points, knots, layer, line
		/// style, layout and color, and returns null when the record is flagged hidden or when
		/// creating the curve throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdCurve ReadCurve(StreamReader reader)
		{
			string line;
			// Color code used when the record gives none; it is passed unchanged to
			// SetEntityColor.
			int color = 256;
			string layer = string.Empty;
			string labelText = "";
			List<double> knots = new List<double>();
			string lineType = StringTable.GetString2(10662);
			LineWeightEnum lineWeight = LineWeightEnum.ByLayer;
			double lineTypeScale = 1.0;
			Point3DList fitPoints = new Point3DList();
			Point3DList controlPoints = new Point3DList();
			ColorApplier colorApplier = new ColorApplier();
			int pendingIndex = 0;
			int layoutNumber = 0;
			bool visible = true;
			string name = "";
			// An x of double.MaxValue marks that no point is pending, so the first coordinate code
			// has nothing to flush into a list.
			Point3D point = new Point3D(double.MaxValue, 0.0, 0.0);
			// Decides which list the pending point goes to when it is flushed: a point started by
			// the code at 129 goes to controlPoints, and one started by the code at 163 goes to
			// fitPoints.
			bool inControlPoints = false;
			// In a do-while, continue jumps to the end test, which is why each handled branch
			// blanks line: a consumed value must not be mistaken for the end marker.
			do
			{
				line = ReadCleanLine(reader);
				try
				{
					if (line == StringTable.GetString2(10996))
					{
						line = ReadRawLine(reader);
						name = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11014))
					{
						line = ReadRawLine(reader);
						layer = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12174))
					{
						line = ReadRawLine(reader);
						int value = ParseInt(line);
						if (value == 1)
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
						color = ParseInt(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11002))
					{
						line = ReadRawLine(reader);
						lineType = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11416))
					{
						line = ReadRawLine(reader);
						lineTypeScale = ParseDouble(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11250))
					{
						line = ReadRawLine(reader);
						lineWeight = (LineWeightEnum)ParseInt(line);
						line = "";
						continue;
					}
					// Each x code ends the previous point, which is complete once the next x
					// arrives, and starts a new one. Points closed by this code always go to
					// controlPoints, whatever inControlPoints says.
					if (line == StringTable.GetString2(11928))
					{
						if (point.x != double.MaxValue)
						{
							controlPoints.Add(new Point3D(point));
						}
						point = default(Point3D);
						line = ReadRawLine(reader);
						point.x = ParseDouble(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11936))
					{
						line = ReadRawLine(reader);
						point.y = ParseDouble(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12244))
					{
						line = ReadRawLine(reader);
						point.z = ParseDouble(line);
						line = "";
						continue;
					}
					// Flushes the previous point using the old flag value, then sets the flag, so
					// the flag applies to the point that starts here. Example: x=1, y=2, then x=3
					// again here puts the point at x 1, y 2 into controlPoints.
					if (line == StringTable.GetString2(11896))
					{
						if (point.x != double.MaxValue)
						{
							if (inControlPoints)
							{
								controlPoints.Add(new Point3D(point));
							}
							else
							{
								fitPoints.Add(new Point3D(point));
							}
						}
						point = default(Point3D);
						line = ReadRawLine(reader);
						point.x = ParseDouble(line);
						line = "";
						inControlPoints = true;
						continue;
					}
					if (line == StringTable.GetString2(11904))
					{
						line = ReadRawLine(reader);
						point.y = ParseDouble(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12252))
					{
						line = ReadRawLine(reader);
						point.z = ParseDouble(line);
						line = "";
						continue;
					}
					// Mirrors the branch above but clears the flag, so the point that starts here
					// is later flushed into fitPoints.
					if (line == StringTable.GetString2(11912))
					{
						if (point.x != double.MaxValue)
						{
							if (inControlPoints)
							{
								controlPoints.Add(new Point3D(point));
							}
							else
							{
								fitPoints.Add(new Point3D(point));
							}
						}
						point = default(Point3D);
						line = ReadRawLine(reader);
						point.x = ParseDouble(line);
						line = "";
						inControlPoints = false;
						continue;
					}
					if (line == StringTable.GetString2(11920))
					{
						line = ReadRawLine(reader);
						point.y = ParseDouble(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12260))
					{
						line = ReadRawLine(reader);
						point.z = ParseDouble(line);
						line = "";
						continue;
					}
					// The value is parsed but not stored; reading it keeps the stream aligned so
					// the next read lands on a code line.
					if (line == StringTable.GetString2(10414))
					{
						line = ReadCleanLine(reader);
						ParseDouble(line);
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
						labelText = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11344))
					{
						line = ReadCleanLine(reader);
						labelText = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11360))
					{
						line = ReadCleanLine(reader);
						labelText = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11292))
					{
						line = ReadCleanLine(reader);
						labelText = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11400))
					{
						line = ReadCleanLine(reader);
						labelText = line;
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11384))
					{
						line = ReadCleanLine(reader);
						labelText = line;
						line = "";
						continue;
					}
					// Knots are appended in stream order and later copied as-is into the curve's
					// knot list.
					if (line == StringTable.GetString2(11260))
					{
						line = ReadCleanLine(reader);
						knots.Add(ParseDouble(line));
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(11268))
					{
						line = ReadCleanLine(reader);
						ParseDouble(line);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12182))
					{
						line = ReadCleanLine(reader);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12192))
					{
						line = ReadCleanLine(reader);
						line = "";
						continue;
					}
					if (line == StringTable.GetString2(12202))
					{
						line = ReadCleanLine(reader);
						line = "";
						continue;
					}
					// This branch falls through instead of using continue, so the blank line is
					// what keeps the loop running.
					if (line == StringTable.GetString2(12236))
					{
						line = ReadCleanLine(reader);
						pendingIndex = ParseInt(line);
						line = "";
					}
					else
					{
						// Any code not matched above goes to this helper. If it does not report 1,
						// line keeps the raw code so the loop's end test can see the end marker.
						// If it reports 1, the helper consumed a value and line is blanked.
						if (ReadIntVariable(line, reader, colorApplier) != 1)
						{
							continue;
						}
						line = "";
					}
				}
				catch (Exception)
				{
					// A parse failure drops that value. The loop then goes on to its end test with
					// line as it stood when the exception occurred.
					continue;
				}
			}
			while (line != StringTable.GetString2(3172));
			// The last point has no following x code to flush it, so it is flushed here using the
			// same flag rule.
			if (point.x != double.MaxValue)
			{
				if (inControlPoints)
				{
					controlPoints.Add(new Point3D(point));
				}
				else
				{
					fitPoints.Add(new Point3D(point));
				}
			}
			// Hidden records create nothing, so none of the drawArea settings below are changed
			// for them.
			if (!visible)
			{
				return null;
			}
			try
			{
				// These drawArea settings are assigned before CreateCurve so they are in place
				// when the curve is made. They also stay set on the shared drawArea after this
				// method returns.
				drawArea.ActiveLineWeight = lineWeight;
				drawArea.ActiveLineTypeStr = lineType;
				drawArea.ActiveLayerStr = layer;
				drawArea.ActiveLineTypeScale = lineTypeScale;
				sdCurve curve = drawArea.CreateCurve();
				curve.Label = name;
				curve.viewport = FindLayoutByNumber(layoutNumber);
				curve.pendingIndex = pendingIndex;
				// Only controlPoints become vertices. With no control points the curve is created
				// with no vertices.
				for (int i = 0; i < controlPoints.Count; i++)
				{
					curve.AddVertex(controlPoints[i]);
				}
				curve.knotValue.AddRange(knots);
				// ApplyLineColor runs after SetEntityColor, so any color the applier sets is
				// applied last.
				SetEntityColor(curve, color);
				colorApplier.ApplyLineColor(curve);
				curve.Label = labelText;
				return curve;
			}
			catch (Exception)
			{
				// Any failure while creating or filling the curve yields null instead of throwing
				// to the caller.
				return null;
			}
		}

		/// <summary>
		/// Parses one 3D face record into four corners plus layer, line weight, layout and color,
		/// returning null when the record is flagged hidden.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sd3DFace Read3DFace(StreamReader reader)
		{
			string line = "";
			string layer = string.Empty;
			int color = 256;
			Point3D[] corners = new Point3D[4];
			LineWeightEnum lineWeight = LineWeightEnum.ByLayer;
			ColorApplier colorApplier = new ColorApplier();
			int pendingIndex = 0;
			int layoutNumber = 0;
			bool visible = true;
			// Corners start at the origin, so any coordinate the record omits stays 0. For
			// example, a face with no fourth-corner codes gets corner 3 at (0, 0, 0).
			for (int i = 0; i < 4; i++)
			{
				corners[i] = new Point3D(0.0, 0.0, 0.0);
			}
			int value;
			do
			{
				line = ReadCleanLine(reader);
				if (line == StringTable.GetString2(11014))
				{
					line = ReadRawLine(reader);
					layer = line;
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12174))
				{
					line = ReadRawLine(reader);
					value = ParseInt(line);
					if (value == 1)
					{
						visible = false;
					}
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11026))
				{
					line = ReadRawLine(reader);
					layoutNumber = ParseInt(line);
					line = string.Empty;
					continue;
				}
				// Consumes and drops the value so the next read is a code line.
				if (line == StringTable.GetString2(10414))
				{
					ReadCleanLine(reader);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11242))
				{
					line = ReadCleanLine(reader);
					color = ParseInt(line);
					line = string.Empty;
					continue;
				}
				// Each of the twelve coordinate codes writes one component of one corner, so the
				// codes may arrive in any order. A repeated code overwrites the earlier value.
				if (line == StringTable.GetString2(11896))
				{
					line = ReadCleanLine(reader);
					corners[0].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11904))
				{
					line = ReadCleanLine(reader);
					corners[0].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12252))
				{
					line = ReadCleanLine(reader);
					corners[0].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11912))
				{
					line = ReadCleanLine(reader);
					corners[1].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11920))
				{
					line = ReadCleanLine(reader);
					corners[1].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12260))
				{
					line = ReadCleanLine(reader);
					corners[1].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11928))
				{
					line = ReadCleanLine(reader);
					corners[2].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11936))
				{
					line = ReadCleanLine(reader);
					corners[2].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12244))
				{
					line = ReadCleanLine(reader);
					corners[2].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11944))
				{
					line = ReadCleanLine(reader);
					corners[3].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11952))
				{
					line = ReadCleanLine(reader);
					corners[3].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12268))
				{
					line = ReadCleanLine(reader);
					corners[3].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				// Values for this code and for the line type code below are read and dropped.
				if (line == StringTable.GetString2(12276))
				{
					line = ReadCleanLine(reader);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11002))
				{
					line = ReadCleanLine(reader);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11250))
				{
					line = ReadRawLine(reader);
					lineWeight = (LineWeightEnum)ParseInt(line);
					line = string.Empty;
					continue;
				}
				// Like the curve reader, this branch relies on the blank line rather than continue
				// to keep looping.
				if (line == StringTable.GetString2(12236))
				{
					line = ReadCleanLine(reader);
					pendingIndex = ParseInt(line);
					line = string.Empty;
				}
				else
				{
					// Unmatched codes go to ParseRecord. Only a return of 1 blanks line; otherwise
					// the raw code reaches the end test.
					if (ParseRecord(line, reader, colorApplier) != 1)
					{
						continue;
					}
					line = "";
				}
			}
			while (line != StringTable.GetString2(3172));
			if (!visible)
			{
				return null;
			}
			// Only line weight and layer are set here. Line type and line type scale on drawArea
			// keep whatever values they already had.
			drawArea.ActiveLineWeight = lineWeight;
			drawArea.ActiveLayerStr = layer;
			// Corners are passed in stored order, without the coordinate transform that ReadSolid
			// applies.
			sd3DFace face = drawArea.Create3DFace(corners[0], corners[1], corners[2], corners[3]);
			face.pendingIndex = pendingIndex;
			face.viewport = FindLayoutByNumber(layoutNumber);
			// The face is shown as wireframe, unlike the solid below, which is shaded.
			face.WireFrameOn = true;
			SetEntityColor(face, color);
			colorApplier.ApplyLineColor(face);
			return face;
		}

		/// <summary>
		/// Parses one solid record into up to four corners and an extrusion direction. It
		/// transforms the corners by that direction's coordinate matrix and builds a shaded
		/// sdSolid, returning null when the record is flagged hidden.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdSolid ReadSolid(StreamReader reader)
		{
			string line = "";
			string layer = string.Empty;
			int color = 256;
			Point3D[] corners = new Point3D[4];
			// Defaults to the +Z axis, so a record without direction codes is transformed by the
			// matrix GetOcsMatrix builds for (0, 0, 1).
			Point3D extrusionDir = new Point3D(0.0, 0.0, 1.0);
			ColorApplier colorApplier = new ColorApplier();
			int layoutNumber = 0;
			bool visible = true;
			// Set only by the fourth corner's x code. A record that gives only its y or z still
			// counts as a three-corner solid.
			bool hasFourthCorner = false;
			int value;
			do
			{
				line = ReadCleanLine(reader);
				if (line == StringTable.GetString2(11014))
				{
					line = ReadRawLine(reader);
					layer = line;
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11026))
				{
					line = ReadRawLine(reader);
					layoutNumber = ParseInt(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12174))
				{
					line = ReadRawLine(reader);
					value = ParseInt(line);
					if (value == 1)
					{
						visible = false;
					}
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(10996))
				{
					ReadRawLine(reader);
					continue;
				}
				if (line == StringTable.GetString2(10414))
				{
					ReadCleanLine(reader);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11242))
				{
					line = ReadCleanLine(reader);
					color = ParseInt(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11896))
				{
					line = ReadCleanLine(reader);
					corners[0].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11904))
				{
					line = ReadCleanLine(reader);
					corners[0].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12252))
				{
					line = ReadCleanLine(reader);
					corners[0].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11912))
				{
					line = ReadCleanLine(reader);
					corners[1].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11920))
				{
					line = ReadCleanLine(reader);
					corners[1].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12260))
				{
					line = ReadCleanLine(reader);
					corners[1].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11928))
				{
					line = ReadCleanLine(reader);
					corners[2].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11936))
				{
					line = ReadCleanLine(reader);
					corners[2].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12244))
				{
					line = ReadCleanLine(reader);
					corners[2].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11944))
				{
					hasFourthCorner = true;
					line = ReadCleanLine(reader);
					corners[3].x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11952))
				{
					line = ReadCleanLine(reader);
					corners[3].y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12268))
				{
					line = ReadCleanLine(reader);
					corners[3].z = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12276))
				{
					line = ReadCleanLine(reader);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(11002))
				{
					line = ReadCleanLine(reader);
					line = string.Empty;
					continue;
				}
				// These three codes fill the extrusion direction one component at a time, and the
				// direction is used only after the loop ends.
				if (line == StringTable.GetString2(12182))
				{
					line = ReadCleanLine(reader);
					extrusionDir.x = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12192))
				{
					line = ReadCleanLine(reader);
					extrusionDir.y = ParseDouble(line);
					line = string.Empty;
					continue;
				}
				if (line == StringTable.GetString2(12202))
				{
					line = ReadCleanLine(reader);
					extrusionDir.z = ParseDouble(line);
					line = string.Empty;
				}
				else
				{
					// Same contract as in ReadCurve: a return of 1 means a value was consumed and
					// line is blanked; otherwise line keeps the raw code for the end test.
					if (ReadIntVariable(line, reader, colorApplier) != 1)
					{
						continue;
					}
					line = "";
				}
			}
			while (line != StringTable.GetString2(3172));
			if (!visible)
			{
				return null;
			}
			// GetOcsMatrix fills the new matrix from the extrusion direction, and TransFormPts
			// then rewrites the corners array in place before the outline is built from it.
			sdMatrix matrix = new sdMatrix();
			sdMath.GetOcsMatrix(extrusionDir, matrix);
			matrix.TransFormPts(corners);
			drawArea.ActiveLayerStr = layer;
			Point3DList outline = new Point3DList();
			// With four corners the outline takes indices 0, 1, 3, 2, so the stored third and
			// fourth corners are visited swapped. With three corners the third is repeated (0, 1,
			// 2, 2), so the list always holds four entries.
			if (hasFourthCorner)
			{
				outline.Add(corners[0]);
				outline.Add(corners[1]);
				outline.Add(corners[3]);
				outline.Add(corners[2]);
			}
			else
			{
				outline.Add(corners[0]);
				outline.Add(corners[1]);
				outline.Add(corners[2]);
				outline.Add(corners[2]);
			}
			// CreateSolid receives a new list built from the outline, not the outline list itself.
			sdSolid solid = drawArea.CreateSolid(new Point3DList(outline));
			solid.viewport = FindLayoutByNumber(layoutNumber);
			// Solids are shown shaded, with wireframe display turned off.
			solid.WireFrameOn = false;
			solid.ShadedOn = true;
			SetEntityColor(solid, color);
			colorApplier.ApplyLineColor(solid);
			return solid;
		}
	}
}
