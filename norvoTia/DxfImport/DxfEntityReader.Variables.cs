/*
 * Matches a key line that the caller has already read against entries from Resources.StringTable,
 * and on a match reads the lines after it from the StreamReader through ReadCleanLine.
 * ReadIntVariable reads one value line per recognised key and keeps only a color value.
 * ReadDimStyleVariable reads two lines per key and stores the parsed value on SecondaryDimStyle,
 * DimStyle, drawArea or the reader's own name and version fields. The caller must pass the reader
 * positioned right after the key line, because each branch consumes the lines that follow it.
 * SetEntityColor and SetColorIndex turn an integer color index into ByBlock, ByLayer or an own
 * index, and GetUniqueSettingsFilePath picks an unused file path under the user's application data
 * folder.
 */
using System;
using System.Runtime.CompilerServices;
using norvoTia;
using System.IO;
using System.Windows.Forms;
namespace DxfImport
{
	internal partial class DxfEntityReader
	{
		/// <summary>
		/// Compares the key line against a fixed chain of string table entries, checked in order.
		/// On the first match it reads exactly one more line from reader and returns 1. Otherwise
		/// it reads nothing and returns 0. A return of 1 tells the caller that the value line has
		/// already been consumed and must not be taken as the next key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int ReadIntVariable(string MetinSatiri, StreamReader reader,
		   DxfEntityStore.ColorApplier colorApplier)
		{

			// This is the only key whose value is stored. It is parsed into
			// colorApplier.PackedRgbColor, and this branch then returns 1 like the others.
			if (MetinSatiri == Resources.StringTable.GetString2(13192))
			{
				// Consumes the value line that follows the key. This is the right line only if the
				// reader has not moved since the key was read.
				MetinSatiri = ReadCleanLine(reader);
				// When the line is not a valid integer, such as an empty line or 1.5, TryParse
				// sets PackedRgbColor to 0 and raises no error.
				int.TryParse(MetinSatiri, out colorApplier.PackedRgbColor);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
			   if (MetinSatiri == Resources.StringTable.GetString2(13212))
			{

				// This branch and every branch after it read and drop their value line. The key is
				// recognised and the stream stays aligned, but nothing is stored.
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(10996))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
				if (MetinSatiri == Resources.StringTable.GetString2(13220))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
					if (MetinSatiri == Resources.StringTable.GetString2(11056))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
						if (MetinSatiri == Resources.StringTable.GetString2(13230))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
							if (MetinSatiri == Resources.StringTable.GetString2(10370))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
								if (MetinSatiri == Resources.StringTable.GetString2(12236))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
									if (MetinSatiri == Resources.StringTable.GetString2(12174))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
										if (MetinSatiri == Resources.StringTable.GetString2(11026))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
											if (MetinSatiri == Resources.StringTable.GetString2(12956))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
												if (MetinSatiri == Resources.StringTable.GetString2(11250))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
													if (MetinSatiri == Resources.StringTable.GetString2(13242))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
														if (MetinSatiri == Resources.StringTable.GetString2(13252))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
															if (MetinSatiri == Resources.StringTable.GetString2(12774))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
															if (MetinSatiri == Resources.StringTable.GetString2(13262))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																	if (MetinSatiri == Resources.StringTable.GetString2(13274))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																		if (MetinSatiri == Resources.StringTable.GetString2(11300))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																			if (MetinSatiri == Resources.StringTable.GetString2(12212))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																				if (MetinSatiri == Resources.StringTable.GetString2(11312))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																					if (MetinSatiri == Resources.StringTable.GetString2(12224))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																						if (MetinSatiri == Resources.StringTable.GetString2(11324))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}
			else
																							if (MetinSatiri == Resources.StringTable.GetString2(11242))
			{

				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = Resources.StringTable.GetString2(13202);
				return 1;
			}

			// No key matched, so no line was read and the stream still sits just after the key
			// line.
			return 0;
		}

		/// <summary>
		/// Maps a color index onto entity.LineColor: 0 gives ByBlock, -1 or 256 give ByLayer, and
		/// every other value gives ByOwn with the index stored. ColorIndex is written only in the
		/// ByOwn case, so after 0, -1 or 256 it keeps whatever index it held before.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetEntityColor(norvoTia.Objects.sdBase entity, int colorIndex)
		{
			if (colorIndex == 0)
				entity.LineColor.ByColor = norvoTia.Constants.ByType.ByBlock;
			else
			if (colorIndex == -1 || colorIndex == 256)
				entity.LineColor.ByColor = norvoTia.Constants.ByType.ByLayer;
			else
			{
				// For example, 7 gives ByOwn with ColorIndex 7. Values like -5 or 300 also land
				// here, because only 0, -1 and 256 are singled out.
				entity.LineColor.ByColor = norvoTia.Constants.ByType.ByOwn;
				entity.LineColor.ColorIndex = colorIndex;
			}
		}

		/// <summary>
		/// Applies the same mapping as SetEntityColor to a bare sdColor, so the dimension style's
		/// line, extension line and text colors can use it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetColorIndex(norvoTia.Professional.Misc.sdColor color, int colorIndex)
		{
			if (colorIndex == 0)
				color.ByColor = norvoTia.Constants.ByType.ByBlock;
			else
			if (colorIndex == -1 || colorIndex == 256)
				color.ByColor = norvoTia.Constants.ByType.ByLayer;
			else
			{
				color.ByColor = norvoTia.Constants.ByType.ByOwn;
				color.ColorIndex = colorIndex;
			}
		}

		/// <summary>
		/// Matches a key line against a chain of string table entries. On a match it reads two
		/// lines, skips the first and parses the second as the value. Each matching call overwrites
		/// the stored field, so when a key appears more than once in the stream, the last
		/// occurrence decides the value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ReadDimStyleVariable(StreamReader reader, string MetinSatiri)
		{
			if (MetinSatiri == Resources.StringTable.GetString2(13286))
			{
				// The first line read is discarded and the second is parsed. Every branch below
				// follows this two-line pattern, so any match moves the stream forward by exactly
				// two lines.
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.TextHeight = ParseDouble(MetinSatiri);
			}
			else
				if (MetinSatiri == Resources.StringTable.GetString2(13304))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.OverallScale = ParseDouble(MetinSatiri);
			}
			else
					if (MetinSatiri == Resources.StringTable.GetString2(13326))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.ArrowSize = ParseDouble(MetinSatiri);
				return true;
			}
			else
					if (MetinSatiri == Resources.StringTable.GetString2(13344))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.ExtLineExt = ParseDouble(MetinSatiri);
			}
			else
						if (MetinSatiri == Resources.StringTable.GetString2(13362))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.Suffix = MetinSatiri;
				return true;
			}
			else
						if (MetinSatiri == Resources.StringTable.GetString2(13382))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.DimGap = ParseDouble(MetinSatiri);
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13400))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// ExtLine1 becomes false only when the value is 1; 0, 2 or any other value makes
				// it true.
				SecondaryDimStyle.ExtLine1 = value == 1 ? false : true;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13418))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				SecondaryDimStyle.ExtLine2 = value == 1 ? false : true;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13436))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// Only a value of 1 selects Above; 0 and every other value fall back to Center.
				if (value == 1)
					SecondaryDimStyle.TextVerJust =
					 norvoTia.Constants.DimTextVerJust.Above;
				else
					SecondaryDimStyle.TextVerJust =
					 norvoTia.Constants.DimTextVerJust.Center;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13454))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// This flag and the next two are true only when the value is exactly 1. That is
				// the reverse of the ExtLine and DimLine flags, where 1 gives false.
				SecondaryDimStyle.DimLineForce = value == 1;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13474))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				SecondaryDimStyle.TextInside = value == 1;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13492))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				SecondaryDimStyle.SuppressArrows = value == 1;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13512))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// An enum cast does not check its range, so an integer outside the enum's named
				// members is stored unchanged. The DimFit cast below works the same way.
				SecondaryDimStyle.TextMovement = (norvoTia.Constants.TextMoveEnum)value;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13534))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// As with ExtLine1, a value of 1 gives false and anything else gives true. The
				// same holds for DimLine2.
				SecondaryDimStyle.DimLine1 = value == 1 ? false : true;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13552))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				SecondaryDimStyle.DimLine2 = value == 1 ? false : true;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13570))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// This value is written to DimStyle, not to SecondaryDimStyle like the neighbouring keys.
				DimStyle.DimFit = (norvoTia.Constants.DimFitEnum)value;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13592))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				// Goes through SetColorIndex, so 0 stores ByBlock, -1 or 256 store ByLayer, and
				// other values store an own index on DimLineColor.
				SetColorIndex(SecondaryDimStyle.DimLineColor, value);
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13612))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				SetColorIndex(SecondaryDimStyle.ExtLineColor, value);
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13632))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				int value = ParseInt(MetinSatiri);
				SetColorIndex(SecondaryDimStyle.TextColor, value);
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13652))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.Name = MetinSatiri;
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13674))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				// This key and the next one both write Precision, so whichever of the two comes
				// later in the stream sets the final value.
				SecondaryDimStyle.Precision = ParseInt(MetinSatiri);
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13692))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.Precision = ParseInt(MetinSatiri);
				return true;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13712))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				SecondaryDimStyle.ExtLineOffset = ParseDouble(MetinSatiri);
				return true;
			}
			else
				if (MetinSatiri == Resources.StringTable.GetString2(11132))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				// drawArea is written directly, so this value and the point style and size below
				// change the drawing area's settings at the moment they are read.
				drawArea.gLineTypeScale = ParseDouble(MetinSatiri);
			}
			else
				if (MetinSatiri == Resources.StringTable.GetString2(11152))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				// Int16.Parse throws a FormatException or an OverflowException when the line is
				// not an integer or lies outside -32768 to 32767.
				drawArea.ActivePointStyle =
				 Int16.Parse(MetinSatiri);
			}
			else
				if (MetinSatiri == Resources.StringTable.GetString2(11170))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				drawArea.ActivePointSize = ParseDouble(MetinSatiri);
			}
			else
				if (MetinSatiri == Resources.StringTable.GetString2(11188))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				// Only the name is kept here. No layer is looked up or created at this point, and
				// the same applies to the text style name below.
				CurrentLayerName = MetinSatiri;
			}
			else
					if (MetinSatiri == Resources.StringTable.GetString2(11206))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				CurrentTextStyleName = MetinSatiri;
			}
			else
			if (MetinSatiri == Resources.StringTable.GetString2(13730))
			{
				MetinSatiri = ReadCleanLine(reader);
				MetinSatiri = ReadCleanLine(reader);
				// Storing the value line in DxfVersion changes what IsSupportedVersion and
				// IsExtendedVersion report from then on.
				DxfVersion = MetinSatiri;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns a path under the roaming application data folder that no file occupies at the
		/// time of the check. It does not create the file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUniqueSettingsFilePath()
		{
			var appDataFolder = Environment.GetFolderPath(
			 Environment.SpecialFolder.ApplicationData);
			var filePath = Path.Combine(appDataFolder, Resources.StringTable.GetString2(13750));
			var basePath = filePath;
			int counter = 0;
			// File.Exists is checked again on each pass, so the loop keeps going until it reaches
			// a name that does not exist yet.
			while (File.Exists(filePath))
			{
				// The counter is appended straight onto the whole base path, after any extension,
				// with no separator. If the base path and the base path plus 0 both exist, the
				// result is the base path plus 1.
				filePath = basePath + counter.ToString();
				counter++;
			}
			return filePath;

		}
	}
}
