using System.Collections;

namespace FontGlyphs
{
	/// <summary>
	/// Glyphs of a vector font by character, with the first display list id of the font; the
	/// list of character c is ListBase + c.
	/// </summary>
	internal class GlyphCollection
	{
		/// <summary>CharacterGlyph by char; a missing character reads as null.</summary>
		internal Hashtable Glyphs = new Hashtable();

		internal int ListBase;

		internal int BaseListId
		{
			get { return ListBase; }
		}
	}
}
