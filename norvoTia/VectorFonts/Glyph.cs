using System.IO;

namespace VectorFonts
{
	/// <summary>
	/// One shape of a vector font file: its character code, its name and its shape bytes.
	/// </summary>
	internal struct Glyph
	{
		internal ushort Code;
		internal string Name;
		internal byte[] Data;
	}

	/// <summary>
	/// One escape-code range of an extended (big) font file header.
	/// </summary>
	internal struct GlyphDirectoryEntry
	{
		internal ushort Start;
		internal ushort End;

		internal void Read(BinaryReader reader)
		{
			Start = reader.ReadUInt16();
			End = reader.ReadUInt16();
		}
	}
}
