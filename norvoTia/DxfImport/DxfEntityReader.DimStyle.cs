/*
 * Reads one dimension style record from a DXF text stream and merges it into the drawing's
 * dimension-style table. ReadDimStyle reads alternating code and value lines. Each code is matched
 * against string-table entries; the value line that follows is either parsed into a working
 * sdDimStyle, kept in a local, or read and dropped. Codes that match none of these go to
 * ReadIntVariable. When the terminating code arrives, the working style is copied onto a new or
 * existing style with the same name. Its arrow block names and text style are then applied by name
 * lookup.
 */
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.SymbolTable;

namespace DxfImport
{
	internal partial class DxfEntityReader
	{
		/// <summary>
		/// Consumes lines from reader up to and including the terminating code line, so the caller
		/// resumes right after this record. The drawing (this.drawArea) is modified only if a name
		/// was read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadDimStyle(StreamReader reader)
		{
			string line = "";
			string textStyleName = "";
			// The working style starts as a copy of the reader's current DimStyle, so any field
			// the record never mentions keeps that current value when it is copied onto the
			// target.
			sdDimStyle dimStyle = new sdDimStyle(this.drawArea);
			dimStyle.Copy(this.DimStyle);
			// Arrow block and text style names are held as strings until the loop ends, because
			// they are resolved against drawing tables only afterwards; "" means not read.
			string dimblkName = "";
			string dimblk1Name = "";
			string dimblk2Name = "";
			// A fresh applier is created per call and handed to ReadIntVariable for codes this
			// method does not match itself.
			DxfEntityStore.ColorApplier colorApplier = new DxfEntityStore.ColorApplier();
			// Kept apart from dimStyle and assigned to the target just before the copy, with a
			// default of 1.0 when the record has no such code.
			double linearScale = 1.0;
			do
			{
				// Each pass reads one code line; the chain of comparisons below acts as a dispatch
				// on that code.
				line = this.ReadCleanLine(reader);
				if (line == Resources.StringTable.GetString2(10978))
				{
					// A matched branch reads the following value line itself, so the next pass
					// starts on a code line again.
					line = this.ReadRawLine(reader);
					dimStyle.Name = line;
					// Clearing line stops a value that happens to equal the terminator text from
					// ending the loop in the while test.
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11260))
				{
					line = this.ReadCleanLine(reader);
					dimStyle.OverallScale = this.ParseDouble(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11268))
				{
					line = this.ReadCleanLine(reader);
					dimStyle.ArrowSize = this.ParseDouble(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11292))
				{
					line = this.ReadRawLine(reader);
					dimStyle.ExtLineOffset = this.ParseDouble(line);
					line = "";
					continue;
				}
				// Branches that only read and clear skip a code's value, keeping code/value pairs
				// aligned without storing anything.
				if (line == Resources.StringTable.GetString2(11400))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11384))
				{
					line = this.ReadCleanLine(reader);
					dimStyle.ExtLineExt = this.ParseDouble(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11392))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11376))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11408))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11416))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11276))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(10984))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(10990))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11036))
				{
					line = this.ReadRawLine(reader);
					textStyleName = line;
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(10414))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11284))
				{
					line = this.ReadCleanLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11336))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11344))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11360))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				// The flag becomes true only for values of zero or less. For example, 0 gives true
				// and 1 gives false.
				if (line == Resources.StringTable.GetString2(11368))
				{
					line = this.ReadCleanLine(reader);
					int value = this.ParseInt(line);
					dimStyle.ExtLine1 = (value <= 0);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11424))
				{
					line = this.ReadCleanLine(reader);
					int value = this.ParseInt(line);
					dimStyle.ExtLine2 = (value <= 0);
					line = "";
					continue;
				}
				// Any positive value selects Above, and zero or a negative value selects Center.
				// For example, 1 gives Above and 0 gives Center.
				if (line == Resources.StringTable.GetString2(11432))
				{
					line = this.ReadCleanLine(reader);
					int value = this.ParseInt(line);
					dimStyle.TextVerJust = ((value > 0) ? DimTextVerJust.Above : DimTextVerJust.Center);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11440))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11448))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11456))
				{
					line = this.ReadRawLine(reader);
					// Unlike most branches, line is not cleared here, so the parsed value string
					// is what the while condition tests against the terminator.
					dimStyle.TextHeight = this.ParseDouble(line);
					continue;
				}
				if (line == Resources.StringTable.GetString2(11466))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11476))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11486))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11496))
				{
					line = this.ReadRawLine(reader);
					// The scale is stored only in the local and is applied to the target after the
					// loop.
					linearScale = this.ParseDouble(line);
					continue;
				}
				if (line == Resources.StringTable.GetString2(11506))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11516))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11526))
				{
					line = this.ReadRawLine(reader);
					dimStyle.DimGap = this.ParseDouble(line);
					continue;
				}
				if (line == Resources.StringTable.GetString2(11536))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11546))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11556))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11566))
				{
					line = this.ReadRawLine(reader);
					// Only exactly 1 sets the flag. For example, 2 or 0 both leave it false.
					dimStyle.DimLineForce = (this.ParseInt(line) == 1);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11576))
				{
					line = this.ReadRawLine(reader);
					dimStyle.TextInside = (this.ParseInt(line) == 1);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11586))
				{
					line = this.ReadRawLine(reader);
					dimStyle.SuppressArrows = (this.ParseInt(line) == 1);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11596))
				{
					line = this.ReadRawLine(reader);
					// The parsed index goes through SetColorIndex into the style's existing color
					// object rather than replacing that object.
					int colorIndex = this.ParseInt(line);
					SetColorIndex(dimStyle.DimLineColor, colorIndex);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11606))
				{
					line = this.ReadRawLine(reader);
					int colorIndex = this.ParseInt(line);
					SetColorIndex(dimStyle.ExtLineColor, colorIndex);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11616))
				{
					line = this.ReadRawLine(reader);
					int colorIndex = this.ParseInt(line);
					SetColorIndex(dimStyle.TextColor, colorIndex);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11626))
				{
					line = this.ReadRawLine(reader);
					// Three different codes all write Precision, so whichever of them appears last
					// in the record decides the value.
					dimStyle.Precision = this.ParseInt(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11636))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11646))
				{
					line = this.ReadRawLine(reader);
					dimStyle.Precision = this.ParseInt(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11656))
				{
					line = this.ReadRawLine(reader);
					dimStyle.Precision = this.ParseInt(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11666))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11676))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11686))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11696))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11706))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11716))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11726))
				{
					line = this.ReadRawLine(reader);
					// The integer is cast straight to the enum without a range check, so a value
					// outside the defined members is stored as is.
					dimStyle.TextMovement = (TextMoveEnum)this.ParseInt(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11736))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11746))
				{
					line = this.ReadRawLine(reader);
					int value = this.ParseInt(line);
					dimStyle.DimLine1 = (value <= 0);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11756))
				{
					line = this.ReadRawLine(reader);
					int value = this.ParseInt(line);
					dimStyle.DimLine2 = (value <= 0);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11766))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11776))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11786))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11796))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11806))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11816))
				{
					line = this.ReadRawLine(reader);
					dimStyle.DimFit = (DimFitEnum)this.ParseInt(line);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11826))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11836))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11846))
				{
					line = this.ReadRawLine(reader);
					// The single block name is kept apart from the per-end names; after the loop
					// it takes precedence over both of them.
					dimblkName = line;
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11856))
				{
					line = this.ReadRawLine(reader);
					dimblk1Name = line;
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11866))
				{
					line = this.ReadRawLine(reader);
					dimblk2Name = line;
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11876))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				if (line == Resources.StringTable.GetString2(11886))
				{
					line = this.ReadRawLine(reader);
					line = "";
					continue;
				}
				// A line that no branch above matched is offered to ReadIntVariable. A return of 1
				// clears line so it cannot end the loop; any other return leaves line for the
				// terminator test.
				if (this.ReadIntVariable(line, reader, colorApplier) == 1)
				{
					line = "";
				}
			} while (line != Resources.StringTable.GetString2(3172));
			// If the record yields no name, nothing is added to or changed in the drawing.
			if (dimStyle.Name == null)
			{
				return;
			}
			sdDimStyle target;
			// Styles are matched by name. An existing style is updated in place rather than
			// duplicated.
			if ((target = this.drawArea.DimStyles.Find(dimStyle.Name)) == null)
			{
				// A new style takes the first entry of the drawing's font styles, so at least one
				// font style must exist when a new name is seen.
				target = this.drawArea.DimStyles.Add(dimStyle.Name, this.drawArea.TextStyles.FontStyles[0].Style);
			}
			// Add may return null, in which case the parsed values are dropped.
			if (target != null)
			{
				// LinearScale is written to the target before Copy runs.
				target.LinearScale = linearScale;
				target.Copy(dimStyle);
				// When the single block name was read, it sets both ends. Otherwise each end is
				// set only if its own name was read, so an end the record does not name keeps the
				// target's existing block name.
				if (dimblkName != "")
				{
					target.Dimblk1Name = dimblkName;
					target.Dimblk2Name = dimblkName;
				}
				else
				{
					if (dimblk1Name != "")
					{
						target.Dimblk1Name = dimblk1Name;
					}
					if (dimblk2Name != "")
					{
						target.Dimblk2Name = dimblk2Name;
					}
				}
				// Linear search by TextValue. The first style whose value equals the name read
				// from the record is applied, and the method returns. If none matches, the target
				// keeps whatever text style it already had.
				int i = 0;
				while (i < this.drawArea.TextStyles.FontStyles.Count)
				{
					sdTextStyle textStyle = this.drawArea.TextStyles.FontStyles[i];
					if (textStyle.TextValue == textStyleName)
					{
						target.SetTextStyle(textStyle);
						return;
					}
					i++;
				}
			}
		}
	}
}
