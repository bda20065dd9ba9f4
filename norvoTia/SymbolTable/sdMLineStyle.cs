/*
 * Holds one multiline style (name, description, start and end angles, a color and a list of offset
 * elements) and writes it as DXF group codes or reads and writes it in a tagged binary form.
 * ExportText and WriteBinary emit the same fields in a fixed order, and ReadVersion1 must read
 * them back in exactly the WriteBinary order. ElemOffsetComparer orders the element list by offset
 * for SortElements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using DxfImport;
using Export;
using Sorting;
using norvoTia.Professional.Misc;
namespace norvoTia.SymbolTable
{
		/// <summary>
		/// A multiline style record; the license check in the static constructor runs before the
		/// first instance is created.
		/// </summary>
		[LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
		public class sdMLineStyle
		{
			/// <summary>
			/// Starts with empty strings, both angles at 90, no elements and a color owned by this
			/// style.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public sdMLineStyle()
			{
				this.style = "";
				this.description = "";
				this.startAngle = 90.0;
				this.endAngle = 90.0;
				this.elemProperties = new List<global::norvoTia.SymbolTable.MElemProperty>();
				this.color = new sdColor(this);
			}

			/// <summary>
			/// LicenseManager.Validate throws if no valid license is found, so the type cannot be
			/// used without one.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			static sdMLineStyle()
			{
				LicenseManager.Validate(typeof(sdMLineStyle));
			}

			/// <summary>
			/// Detaches the color from this owner and disposes every element, leaving color null
			/// and the list empty.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Dispose()
			{
				if (this.color != null)
				{
					this.color.ClearOwner();
				}
				this.color = null;
				for (int j = 0; j < this.elemProperties.Count; j++)
				{
					this.elemProperties[j].Dispose();
				}
				this.elemProperties.Clear();
			}

			public string Style
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.style;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.style = value;
				}
			}

			public string Description
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.description;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.description = value;
				}
			}

			public double StartAngle
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.startAngle;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.startAngle = value;
				}
			}

			public double EndAngle
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.endAngle;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.endAngle = value;
				}
			}

			public List<MElemProperty> MelemProp
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.elemProperties;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.elemProperties = value;
				}
			}

			/// <summary>
			/// Adds two elements at offsets -0.5 and 0.5, then sorts them; because the comparer
			/// puts larger offsets first when descending is false, the list ends as 0.5 then -0.5.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void AddDefaultElements()
			{
				var elem = new MElemProperty();
				elem.ElemOffset = -0.5;
				this.elemProperties.Add(elem);
				elem = new MElemProperty();
				elem.ElemOffset = 0.5;
				this.elemProperties.Add(elem);
				this.SortElements();
			}

			/// <summary>
			/// With descending false, the comparer returns -1 when x has the larger offset, so the
			/// list sorts from largest offset to smallest.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void SortElements()
			{
				var sortobj = new ElemOffsetComparer();
				sortobj.descending = false;
				this.elemProperties.Sort(sortobj);
			}

			/// <summary>
			/// Writes the record's group codes in order: entity name, owner handle, two 102/330
			/// groups, subclass marker, name (2), description (3), color, angles (51, 52), element
			/// count (71), then each element's own output.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void ExportText(StreamWriter outfile, DxfWriter dxfFile, global::norvoTia.Main.sdDrawArea drw)
			{
				dxfFile.WriteStringValue(0, global::Resources.StringTable.GetString2(13956));
				dxfFile.SetOwnerHandle(this.handle);
				dxfFile.WriteStringValue(102, global::Resources.StringTable.GetString2(10814));
				dxfFile.WriteStringValue(330, global::Resources.StringTable.GetString2(12016));
				dxfFile.WriteStringValue(102, global::Resources.StringTable.GetString2(10852));
				dxfFile.WriteStringValue(330, global::Resources.StringTable.GetString2(12016));
				dxfFile.WriteStringValue(100, global::Resources.StringTable.GetString2(16100));
				dxfFile.WriteStringValue(2, this.style);
				dxfFile.WriteStringValue(3, this.description);
				// A true color goes out as code 420 when the writer reports an extended version,
				// and otherwise as the nearest indexed color under code 62; an indexed color is
				// written directly under code 62.
				if (this.color.UseTrueType == true)
				{
					if (dxfFile.IsExtendedVersion() == true)
					{
						var col = this.color.RGBColor;
						string hexFormat = global::Resources.StringTable.GetString2(14870);
						// The R, G and B texts are joined in that order and parsed as one
						// hexadecimal number, giving the integer value for code 420.
						string scolor = col.R.ToString(hexFormat) + col.G.ToString(hexFormat) + col.B.ToString(hexFormat);
						int iColor = int.Parse(scolor, System.Globalization.NumberStyles.HexNumber);
						dxfFile.WriteIntValue(420, iColor);
					}
					else
					{
						dxfFile.WriteIntValue(62, global::DxfImport.DxfEntityReader.GetColorIndex(this.color.RGBColor, drw));
					}
				}
				else
				{
					dxfFile.WriteIntValue(62, this.color.ColorIndex);
				}
				dxfFile.WriteDoubleValue(51, this.startAngle);
				dxfFile.WriteDoubleValue(52, this.endAngle);
                // The count under code 71 must match the number of element blocks written by the
                // loop below.
                dxfFile.WriteIntValue(71, this.elemProperties.Count);
				for (int j = 0; j < this.elemProperties.Count; j++) 
				{
					MElemProperty melem = this.elemProperties[j];
					melem.WriteDxf(outfile, dxfFile, drw);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void WriteBinary(BinaryWriter outFile)
			{
				// Tag 1 marks the layout that Deserialize hands to ReadVersion1; the handle is not
				// part of the binary form.
				int tag = 1;
				outFile.Write(tag);
				this.color.Serialize(outFile);
				outFile.Write(this.style);
				outFile.Write(this.description);
				outFile.Write(startAngle);
				outFile.Write(endAngle);
				outFile.Write(this.elemProperties.Count);
				for (int j = 0; j < this.elemProperties.Count; j++) 
				{
					MElemProperty melem = this.elemProperties[j];
					melem.Serialize(outFile);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal virtual void Deserialize(BinaryReader reader)
			{
				// Any tag other than 1 raises an exception, so data written under a different tag
				// cannot be read.
				int tag = reader.ReadInt32();
				switch (tag)
				{
					case 1:
					{
						this.ReadVersion1(reader);
						return;
					}
					default:
					{
						throw new Exception(global::Resources.StringTable.GetString2(16));
					}
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ReadVersion1(BinaryReader inFile)
			{
				// A fresh color owned by this style replaces the current one before its fields are
				// read.
				this.color = new sdColor(this);
				this.color.Deserialize(inFile);
				this.style = inFile.ReadString();
				this.description = inFile.ReadString();
				this.startAngle = inFile.ReadDouble();
				this.endAngle = inFile.ReadDouble();
				// Elements are appended to the current list without clearing it, so only an
				// instance with an empty list ends up holding exactly the stored elements.
				int count = inFile.ReadInt32();
				for (int i = 0; i < count; i += 1)
				{
					var elem = new MElemProperty();
					elem.Deserialize(inFile);
					this.elemProperties.Add(elem);
				}
			}

			/// <summary>
			/// Passed to SetOwnerHandle during DXF export.
			/// </summary>
			internal int handle;
			private sdColor color;
			internal string style;
			private string description;
			private double startAngle;
			private double endAngle;
			internal List<MElemProperty> elemProperties;
		}


}

namespace Sorting
{
	using norvoTia.SymbolTable;
	using global::System.Collections.Generic;
	using global::System.ComponentModel;
	using global::System.Runtime.CompilerServices;

		/// <summary>
		/// Compares two elements by ElemOffset alone, and equal offsets compare as 0.
		/// </summary>
		[LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
		internal class ElemOffsetComparer : IComparer<MElemProperty>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			static ElemOffsetComparer()
			{
				LicenseManager.Validate(typeof(ElemOffsetComparer));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			int IComparer<MElemProperty>.Compare(MElemProperty x, MElemProperty y)
			{
				// When descending is true, a larger offset returns 1, so the sort runs from
				// smallest offset to largest.
				if (this.descending == true)
				{
					if (x.ElemOffset > y.ElemOffset)
					{
						return 1;
					}
					if (x.ElemOffset == y.ElemOffset)
					{
						return 0;
					}
					return -1;
				}
				// When descending is false the signs are reversed, so the larger offset sorts
				// first.
				if (x.ElemOffset > y.ElemOffset)
				{
					return -1;
				}
				if (x.ElemOffset == y.ElemOffset)
				{
					return 0;
				}
				return 1;
			}

			public bool descending;
		}


}
