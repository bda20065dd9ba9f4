/*
 * Reads a line-based drawing stream one line at a time through ReadCleanLine or ReadRawLine and
 * fills the drawing area's tables: layers, text styles, line types and block records, plus a few
 * header values. Each Read* table method loops, compares each line with marker strings from
 * StringTable, reads the following line as that marker's value, and stops once a line equals the
 * string at index 3172. ParseInt and ParseDouble parse every number with the NumberFormatInfo
 * built in the constructor, so results ignore the current thread culture. BlockDefinitions,
 * CurrentLayerName and CurrentTextStyleName persist between calls. drawArea must be assigned
 * before any Read* method runs, because each one dereferences it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using DxfEntityStore;
using Licensing3;
using Resources;

namespace DxfImport
{
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal partial class DxfEntityReader
	{
		internal List<DimensionArrowBlocks> DeferredEntities;

		private norvoTia.SymbolTable.sdDimStyle DimStyle;

		private norvoTia.SymbolTable.sdDimStyle SecondaryDimStyle;

		private static int InstanceCounter;

		internal int Resolution;

		internal string DxfVersion;

		internal static string HeaderMarker;

		/// <summary>
		/// DxfVersion is compared with this string and DxfVersion2000 by ordinal string equality,
		/// so case and whitespace must match exactly.
		/// </summary>
		internal static string DxfVersion2000;

		internal static string DxfVersion2004;

		private Hashtable MlinesByStyleName;

		private List<norvoTia.Objects.sdLeader> Leaders;

		private Hashtable AnnotationsByHandle;

		internal ArrayList PendingInserts;

		private norvoTia.Main.sdDrawArea drawArea;

		/// <summary>
		/// Passed to every ParseInt and ParseDouble call; the constructor fills its signs and
		/// separators from the string table.
		/// </summary>
		private NumberFormatInfo InvariantFormat;

		/// <summary>
		/// Starts as a string-table default; ReadHeaderVariable overwrites it when it finds the
		/// matching header marker.
		/// </summary>
		internal string CurrentLayerName;

		internal string CurrentTextStyleName;

		internal Hashtable ExportHelperOwners;

		/// <summary>
		/// Maps block name to BlockDefinition; the first record with a given name is kept.
		/// </summary>
		private Hashtable BlockDefinitions;

		internal string ActiveSymbol;

		internal string ActiveText;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DxfEntityReader()
		{
			DeferredEntities = new List<DimensionArrowBlocks>();
			MlinesByStyleName = new Hashtable();
			Leaders = new List<norvoTia.Objects.sdLeader>();
			AnnotationsByHandle = new Hashtable();
			PendingInserts = new ArrayList();
			InvariantFormat = new NumberFormatInfo();
			CurrentLayerName = StringTable.GetString2(3172);
			CurrentTextStyleName = StringTable.GetString2(10302);
			ExportHelperOwners = new Hashtable();
			BlockDefinitions = new Hashtable();
			ActiveSymbol = "";
			ActiveText = "";
			InvariantFormat.NumberGroupSizes = new int[1]
			{
  3
			};
			InvariantFormat.CurrencyGroupSizes = new int[1]
			{
  3
			};
			InvariantFormat.PercentGroupSizes = new int[1]
			{
  3
			};
			InvariantFormat.PositiveSign = StringTable.GetString2(10910);
			InvariantFormat.NegativeSign = StringTable.GetString2(10916);
			InvariantFormat.NumberDecimalSeparator = StringTable.GetString2(10922);
			// The same string is the group separator for numbers, currency and percent; with
			// NumberStyles.Any the parsers accept it between digits.
			InvariantFormat.NumberGroupSeparator = StringTable.GetString2(78);
			InvariantFormat.CurrencyGroupSeparator = StringTable.GetString2(78);
			InvariantFormat.CurrencyDecimalSeparator = StringTable.GetString2(10922);
			InvariantFormat.CurrencySymbol = StringTable.GetString2(10928);
			InvariantFormat.NaNSymbol = StringTable.GetString2(10934);
			InvariantFormat.PositiveInfinitySymbol = StringTable.GetString2(10256);
			InvariantFormat.NegativeInfinitySymbol = StringTable.GetString2(10944);
			InvariantFormat.PercentDecimalSeparator = StringTable.GetString2(10922);
			InvariantFormat.PercentGroupSeparator = StringTable.GetString2(78);
			InvariantFormat.PercentSymbol = StringTable.GetString2(10966);
			InvariantFormat.PerMilleSymbol = StringTable.GetString2(10972);
			InvariantFormat.NativeDigits = new string[10]
			{
  StringTable.GetString2(3172),
  StringTable.GetString2(4816),
  StringTable.GetString2(10978),
  StringTable.GetString2(10984),
  StringTable.GetString2(10990),
  StringTable.GetString2(10996),
  StringTable.GetString2(11002),
  StringTable.GetString2(11008),
  StringTable.GetString2(11014),
  StringTable.GetString2(11020)
			};
			InvariantFormat.NumberDecimalDigits = 2;
			InvariantFormat.CurrencyDecimalDigits = 2;
			InvariantFormat.NumberNegativePattern = 1;
			InvariantFormat.PercentDecimalDigits = 2;
		}

		/// <summary>
		/// Tries a parse with NumberStyles.Any first, then a hexadecimal parse, and returns 0 when
		/// both fail. Example: "42" gives 42; "1F" fails the first attempt and gives 31 from the
		/// second; "xyz" or a value too large for int gives 0, the same as a real zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int ParseInt(string text)
		{
			int result;
			if (int.TryParse(text, NumberStyles.Any, InvariantFormat, out result))
			{
				return result;
			}
			if (int.TryParse(text, NumberStyles.HexNumber, InvariantFormat, out result))
			{
				return result;
			}
			return 0;
		}

		/// <summary>
		/// Accepts signs, exponent, group separators and currency symbol as InvariantFormat defines
		/// them; any text that fails to parse, null included, yields 0.0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double ParseDouble(string text)
		{
			double result;
			if (double.TryParse(text, NumberStyles.Any, InvariantFormat, out result))
			{
				return result;
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsSupportedVersion()
		{
			if (DxfVersion == DxfVersion2000 || DxfVersion == DxfVersion2004)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only for the DxfVersion2004 string, so every version this accepts is also accepted
		/// by IsSupportedVersion.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsExtendedVersion()
		{
			if (DxfVersion == DxfVersion2004)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads one block record up to the terminating line, registers its name in
		/// BlockDefinitions and notes in HasMarker whether the inner scan finds the marker.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReadBlockRecord(StreamReader reader)
		{
			string text = "";
			BlockDefinition blockDefinition = new BlockDefinition();
			// Both values stay 0 unless their markers appear, and they are used only when the
			// block name contains the layout marker.
			int currentId = 0;
			int drawOrder = 0;
			do
			{
				text = ReadCleanLine(reader);
				if (text == StringTable.GetString2(10996))
				{
					text = ReadCleanLine(reader);
					drawOrder = ParseInt(text);
					// After a value is read, text is cleared so the do-while condition never
					// compares a value line with the terminator.
					text = "";
				}
				else if (text == StringTable.GetString2(11026))
				{
					// The value is read and dropped so the reader stays aligned on marker/value
					// pairs.
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11036))
				{
					text = ReadCleanLine(reader);
					currentId = ParseInt(text);
					text = "";
				}
				else if (text == StringTable.GetString2(10370))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(10978))
				{
					text = ReadCleanLine(reader);
					blockDefinition.Name = text;
					// For a duplicate name the table entry is left alone. The stored object is
					// this same instance, so a HasMarker set later in the loop still reaches the
					// table.
					if (!BlockDefinitions.Contains(text))
					{
						BlockDefinitions.Add(text, blockDefinition);
					}
					text = "";
				}
				else if (text == StringTable.GetString2(11046))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else
				{
					// An unrecognised line jumps to the loop condition, where a line equal to the
					// terminator ends the record.
					if (!(text == StringTable.GetString2(11056)))
					{
						continue;
					}
					// Scans until the closing string. HasMarker is set by a line equal to the
					// 11072 string, or by a line containing both the 11066 and 11072 strings.
					do
					{
						text = ReadCleanLine(reader);
						if (text.Contains(StringTable.GetString2(11066)))
						{
							if (text.Contains(StringTable.GetString2(11072)))
							{
								blockDefinition.HasMarker = true;
							}
						}
						else if (text == StringTable.GetString2(11072))
						{
							blockDefinition.HasMarker = true;
						}
					}
					while (text != StringTable.GetString2(10852));
				}
			}
			while (text != StringTable.GetString2(3172));
			// The layout is fetched by a fixed string-table name, not by the block name, and gets
			// the id and draw order read above.
			if (blockDefinition.Name.Contains(StringTable.GetString2(11090)))
			{
				norvoTia.View.sdLayout sdLayout = drawArea.GetLayout(StringTable.GetString2(11118));
				sdLayout.CurrentId = currentId;
				sdLayout.DrawOrder = drawOrder;
			}
		}

		/// <summary>
		/// Handles one header variable name that the caller has already read. For a recognised name
		/// it reads two more lines and uses the second as the value. An unrecognised name reads
		/// nothing, so the caller's position is unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadHeaderVariable(string line, StreamReader reader)
		{
			if (line == StringTable.GetString2(11132))
			{
				line = ReadCleanLine(reader);
				line = ReadCleanLine(reader);
				drawArea.gLineTypeScale = ParseDouble(line);
			}
			else if (line == StringTable.GetString2(11152))
			{
				line = ReadCleanLine(reader);
				line = ReadCleanLine(reader);
				// short.Parse uses the current culture and throws on text that is not a 16-bit
				// integer; the exception goes to the caller, unlike ParseInt, which returns 0.
				drawArea.ActivePointStyle = short.Parse(line);
			}
			else if (line == StringTable.GetString2(11170))
			{
				line = ReadCleanLine(reader);
				line = ReadCleanLine(reader);
				drawArea.ActivePointSize = ParseDouble(line);
			}
			else if (line == StringTable.GetString2(11188))
			{
				line = ReadCleanLine(reader);
				line = ReadCleanLine(reader);
				CurrentLayerName = line;
			}
			else if (line == StringTable.GetString2(11206))
			{
				line = ReadCleanLine(reader);
				line = ReadCleanLine(reader);
				CurrentTextStyleName = line;
			}
		}

		/// <summary>
		/// Scans the view list in order and returns the first view whose DrawOrder matches. It
		/// returns null when nothing matches, and also when the matching view is not an sdLayout,
		/// because the as cast yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private norvoTia.View.sdLayout FindLayoutByNumber(int layoutNumber)
		{
			for (int i = 0; i < drawArea.GetViewList().Count; i++)
			{
				if (drawArea.GetViewList()[i].DrawOrder == layoutNumber)
				{
					return drawArea.GetViewList()[i] as norvoTia.View.sdLayout;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads one layer record up to the terminator, then decodes the flags and adds the layer
		/// to drawArea.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadLayer(StreamReader reader)
		{
			string text = "";
			string layerName = "";
			bool frozen = false;
			int colorIndex = 0;
			int flags = 0;
			string lineTypeName = "";
			int lineWeight = 0;
			ColorApplier colorApplier = new ColorApplier();
			do
			{
				text = ReadCleanLine(reader);
				if (text == StringTable.GetString2(10978))
				{
					text = ReadRawLine(reader);
					layerName = text;
					// Replacing the value with a placeholder string, not clearing it, still keeps
					// the value line from reaching the terminator check.
					text = StringTable.GetString2(11230);
				}
				else if (text == StringTable.GetString2(10414))
				{
					text = ReadCleanLine(reader);
					flags = ParseInt(text);
					text = StringTable.GetString2(11230);
				}
				else if (text == StringTable.GetString2(11242))
				{
					text = ReadCleanLine(reader);
					colorIndex = ParseInt(text);
					text = StringTable.GetString2(11230);
				}
				else if (text == StringTable.GetString2(11002))
				{
					text = ReadRawLine(reader);
					lineTypeName = text;
				}
				else if (text == StringTable.GetString2(11250))
				{
					text = ReadRawLine(reader);
					lineWeight = ParseInt(text);
					text = "";
				}
				else if (ReadIntVariable(text, reader, colorApplier) == 1)
				{
					text = "";
				}
			}
			while (text != StringTable.GetString2(3172));
			// Powers of two are subtracted from the highest tested one down. Only the 4 bit sets
			// locked and only the final remainder sets frozen; 64, 32, 16, 8 and 2 are removed and
			// ignored. Example: 69 = 64 + 4 + 1 gives locked and frozen; 6 = 4 + 2 gives locked
			// only; 128 leaves 2 at the last step and gives both.
			bool locked = false;
			int remainingFlags = flags;
			int bits = remainingFlags / 64;
			if (bits >= 1)
			{
				remainingFlags -= 64;
			}
			bits = remainingFlags / 32;
			if (bits >= 1)
			{
				remainingFlags -= 32;
			}
			bits = remainingFlags / 16;
			if (bits >= 1)
			{
				remainingFlags -= 16;
			}
			bits = remainingFlags / 8;
			if (bits >= 1)
			{
				remainingFlags -= 8;
			}
			bits = remainingFlags / 4;
			if (bits >= 1)
			{
				remainingFlags -= 4;
				locked = true;
			}
			bits = remainingFlags / 2;
			if (bits >= 1)
			{
				remainingFlags -= 2;
			}
			bits = remainingFlags;
			// A negative colour index also marks the layer frozen, whatever the flags say.
			if (bits >= 1 || colorIndex < 0)
			{
				frozen = true;
			}
			if (layerName != "")
			{
				// When Layers.Add returns null, none of the properties below are applied.
				norvoTia.SymbolTable.sdLayer sdLayer = drawArea.Layers.Add(layerName);
				if (sdLayer != null)
				{
					// A negative line weight is made positive before the cast to LineWeightEnum.
					lineWeight = Math.Abs(lineWeight);
					sdLayer.Frozen = frozen;
					sdLayer.LineColor.ColorIndex = colorIndex;
					sdLayer.Locked = locked;
					sdLayer.LineWeight = (norvoTia.Constants.LineWeightEnum)lineWeight;
					// The line type is looked up by the name read from this record and copied into
					// the layer's own line type.
					norvoTia.SymbolTable.sdLineType lineType = drawArea.LineTypes.Find(lineTypeName);
					sdLayer.LineType.CopyFrom(lineType);
				}
			}
		}

		/// <summary>
		/// Keeps the style name, font file, text value and height and width factors, and discards
		/// the other values. The style is added only when a font file name was read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadTextStyle(StreamReader reader)
		{
			string text = "";
			string styleName = "";
			double heightFactor = 0.0;
			double widthFactor = 0.0;
			string fontFileName = "";
			string fontData = "";
			ColorApplier colorApplier = new ColorApplier();
			do
			{
				text = ReadCleanLine(reader);
				if (text == StringTable.GetString2(10978))
				{
					text = ReadRawLine(reader);
					styleName = text;
					text = "";
				}
				else if (text == StringTable.GetString2(10996))
				{
					text = ReadRawLine(reader);
					fontData = text;
					text = "";
				}
				else if (text == StringTable.GetString2(10414))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11260))
				{
					text = ReadCleanLine(reader);
					heightFactor = ParseDouble(text);
					text = "";
				}
				else if (text == StringTable.GetString2(11268))
				{
					text = ReadCleanLine(reader);
					widthFactor = ParseDouble(text);
					text = "";
				}
				else if (text == StringTable.GetString2(11276))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11284))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11292))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(10990))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(10984))
				{
					text = ReadRawLine(reader);
					fontFileName = text;
					text = "";
				}
				else if (text == StringTable.GetString2(11300))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11312))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11324))
				{
					// Two different markers both write fontFileName, so whichever appears later in
					// the record wins.
					text = ReadRawLine(reader);
					fontFileName = text;
					text = "";
				}
				else if (ReadIntVariable(text, reader, colorApplier) == 1)
				{
					text = "";
				}
			}
			while (text != StringTable.GetString2(3172));
			// Lowercasing before the comparison maps any casing of the default style name onto its
			// string-table spelling; this matches only when that spelling is all lower case.
			if (styleName.ToLower() == StringTable.GetString2(10302))
			{
				styleName = StringTable.GetString2(10302);
			}
			try
			{
				// Returning inside the try skips the style without logging anything.
				if (fontFileName == "")
				{
					return;
				}
				// Add receives the width and height factors, and the returned style gets them
				// again along with the text value. A factor whose marker is absent stays 0.0.
				norvoTia.SymbolTable.sdTextStyle sdTextStyle = drawArea.TextStyles.Add(fontFileName, styleName, norvoTia.Constants.CodePageEnum.SYSTEM, widthFactor, heightFactor);
				if (sdTextStyle != null)
				{
					sdTextStyle.TextValue = fontData;
					sdTextStyle.WidthFactor = widthFactor;
					sdTextStyle.Height = heightFactor;
				}
			}
			catch (Exception ex)
			{
				new norvoTia.Diagnostics.BugLogger(ex);
			}
		}

		/// <summary>
		/// Reads one line-type record: its name, a description, and up to dashCount dash lengths.
		/// The line type is added only if at least one dash was kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadLineType(StreamReader reader)
		{
			string text = "";
			string lineTypeName = "";
			string comments = "";
			int dashCount = 0;
			double[] array = null;
			List<double> dashes = null;
			ColorApplier colorApplier = new ColorApplier();
			do
			{
				text = ReadCleanLine(reader);
				if (text == StringTable.GetString2(10978))
				{
					text = ReadRawLine(reader);
					lineTypeName = text;
					text = "";
				}
				else if (text == StringTable.GetString2(10414))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(10984))
				{
					comments = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11336))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11344))
				{
					text = ReadRawLine(reader);
					// The count is parsed as a double and truncated, so 4.0 and 4.9 both give 4. A
					// new list replaces any dashes collected earlier.
					dashCount = (int)ParseDouble(text);
					dashes = new List<double>();
					text = "";
				}
				else if (text == StringTable.GetString2(11260))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11352))
				{
					text = ReadCleanLine(reader);
					// Dash values that arrive before the count, or past it, are dropped. Example:
					// a count of 2 followed by 0.5, -0.25 and 0.1 keeps only 0.5 and -0.25.
					if (dashes != null && dashes.Count < dashCount)
					{
						dashes.Add(ParseDouble(text));
					}
					text = "";
				}
				else if (text == StringTable.GetString2(11360))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11368))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11036))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11376))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11276))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11384))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11392))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (text == StringTable.GetString2(11020))
				{
					text = ReadCleanLine(reader);
					text = "";
				}
				else if (ReadIntVariable(text, reader, colorApplier) == 1)
				{
					text = "";
				}
			}
			while (text != StringTable.GetString2(3172));
			if (dashes != null)
			{
				array = dashes.ToArray();
			}
			// A record with no kept dash values, such as one with a zero count, adds nothing to
			// LineTypes.
			if (array != null && array.Length > 0)
			{
				norvoTia.SymbolTable.sdLineType sdLineType = drawArea.LineTypes.Add(lineTypeName, array);
				sdLineType.Comments = comments;
			}
		}
	}
}
