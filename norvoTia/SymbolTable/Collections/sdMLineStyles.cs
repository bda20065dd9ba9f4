/*
 * Keeps a named list of multiline styles. Names are compared case-insensitively. Add and
 * TryAddStyle refuse names already present, but ReadStyles appends without that check. AssignIds
 * numbers the styles in list order, DrawAll exports each one, and Serialize and Deserialize share
 * one binary layout.
 */
using Export;
using norvoTia.Main;
using Licensing3;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace norvoTia.SymbolTable.Collections
{
	[LicenseProvider(typeof(LicenseKeyProvider))]
	public class sdMLineStyles
	{
		/// <summary>
		/// Set to null by Dispose; ResetToDefault creates a new list after calling it.
		/// </summary>
		private List<sdMLineStyle> mLineStyles;

		public List<sdMLineStyle> MLineStyles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.mLineStyles;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sdMLineStyles()
		{
			// Runs once before the type is first used; a failed check throws instead of letting
			// instances be created.
			LicenseManager.Validate(typeof(sdMLineStyles));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdMLineStyles()
		{
			this.mLineStyles = new List<sdMLineStyle>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			if (this.mLineStyles != null)
			{
				// Each style is disposed and its slot cleared before the list is emptied and
				// dropped.
				for (int i = 0; i < this.mLineStyles.Count; i++)
				{
					this.mLineStyles[i].Dispose();
					this.mLineStyles[i] = null;
				}
				this.mLineStyles.Clear();
			}
			this.mLineStyles = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdMLineStyle Find(string name)
		{
			foreach (var current in this.MLineStyles)
			{
				// The first match wins, so "Solid" and "SOLID" count as the same style.
				bool nameMatches = current.style.ToLower() == name.ToLower();
				if (nameMatches)
				{
					return current;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdMLineStyle Add(string name)
		{
			sdMLineStyle existing = this.Find(name);
			sdMLineStyle result;
			// A duplicate name yields null rather than the existing style, so callers must check
			// for null.
			if (existing != null)
			{
				result = null;
			}
			else
			{
				sdMLineStyle newStyle = new sdMLineStyle();
				this.MLineStyles.Add(newStyle);
				newStyle.style = name;
				result = newStyle;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Remove(string name)
		{
			foreach (var current in this.MLineStyles)
			{
				bool nameMatches = current.style.ToLower() == name.ToLower();
				if (nameMatches)
				{
					// The break is required, because changing the list while foreach runs would
					// make the next step of the enumeration throw; only the first match is
					// removed.
					this.MLineStyles.Remove(current);
					break;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetToDefault()
		{
			this.Dispose();
			this.mLineStyles = new List<sdMLineStyle>();
			// The list was just replaced with an empty one, so Add cannot find a duplicate here
			// and returns a style.
			var defaultStyle = Add(StringTable.GetString2(10302));
			defaultStyle.AddDefaultElements();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyFrom(sdMLineStyles source)
		{
			for (int i = 0; i < source.mLineStyles.Count; i++)
			{
				var lineStyle = source.mLineStyles[i];
				// Styles whose names already exist here are skipped, and the ones added are the
				// same objects the source list holds.
				this.TryAddStyle(lineStyle);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int IndexOfStyle(string styleName)
		{
			for (int i = 0; i < this.mLineStyles.Count; i++)
			{
				var lineStyle = this.mLineStyles[i];
				bool nameMatches = lineStyle.Style.ToLower() == styleName.ToLower();
				if (nameMatches)
				{
					return i;
				}
			}
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool TryAddStyle(sdMLineStyle lineStyle)
		{
			int existingIndex = IndexOfStyle(lineStyle.Style);
			bool result;
			if (existingIndex >= 0)
			{
				result = false;
			}
			else
			{
				this.mLineStyles.Add(lineStyle);
				result = true;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AssignIds(ref int nextId)
		{
			// Starting with nextId 5 and three styles gives handles 5, 6 and 7, and leaves nextId
			// at 8 for the next caller.
			for (int i = 0; i < this.mLineStyles.Count; i++)
			{
				this.mLineStyles[i].handle = nextId;
				nextId++;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawAll(StreamWriter writer, DxfWriter dxfWriter, sdDrawArea drawArea)
		{
			for (int i = 0; i < this.mLineStyles.Count; i++)
			{
				this.mLineStyles[i].ExportText(writer, dxfWriter, drawArea);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Serialize(BinaryWriter writer)
		{
			// Layout: version 1, then the count, then each style's own record; ReadStyles reads
			// them back in this order.
			writer.Write(1);
			writer.Write(this.MLineStyles.Count);
			for (int i = 0; i < this.MLineStyles.Count; i++)
			{
				var lineStyle = this.MLineStyles[i];
				lineStyle.WriteBinary(writer);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void Deserialize(BinaryReader reader)
		{
			int version = reader.ReadInt32();
			switch (version)
			{
				case 1:
					ReadStyles(reader);
					break;
				default:
					// Any version other than 1 is rejected before anything is read.
					throw new Exception(StringTable.GetString2(16));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadStyles(BinaryReader reader)
		{
			int styleCount = reader.ReadInt32();
			for (int i = 0; i < styleCount; i++)
			{
				var lineStyle = new sdMLineStyle();
				lineStyle.Deserialize(reader);
				// Read styles are appended to what the list already holds, without a name check.
				this.MLineStyles.Add(lineStyle);
			}
		}
	}
}
