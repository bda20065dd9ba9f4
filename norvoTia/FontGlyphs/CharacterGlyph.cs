using System.Collections.Generic;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace FontGlyphs
{
	/// <summary>
	/// Pen state of a vector (shape) font while a glyph is decoded, and the result for one
	/// character. Positions on PositionStack are in glyph units relative to the character
	/// origin; the top is the current pen position. AdvanceX/AdvanceY hold where the character
	/// starts (after drawing, where the next one starts). Drawn points are placed at
	/// (Advance + position) * FontSize.
	/// </summary>
	internal class CharacterGlyph
	{
		/// <summary>True while the glyph is being compiled into a display list.</summary>
		internal bool IsDisplayList;

		/// <summary>1 when the pen is down (moves draw), 0 when it is up.</summary>
		internal int Mode = 1;

		/// <summary>False to skip the next command (vertical-only command).</summary>
		internal bool IsDrawing = true;

		internal double Scale = 1;

		internal double FontSize = 1.0;

		internal char Character;

		internal double AdvanceX;

		internal double AdvanceY;

		internal Stack<Point3D> PositionStack = new Stack<Point3D>();

		/// <summary>Points drawn with the pen down.</summary>
		internal GlyphPath Path = new GlyphPath();

		/// <summary>When set, every pen position, drawn or not, is recorded here too.</summary>
		internal GlyphPath SecondaryPath;

		/// <summary>Outline (drawn points) of the glyph.</summary>
		internal GlyphPath Outline
		{
			get { return Path; }
		}

		/// <summary>Pen travel of the glyph along x.</summary>
		internal double Advance
		{
			get { return AdvanceX; }
		}

		/// <summary>Metrics of this glyph.</summary>
		internal CharacterGlyph Metrics
		{
			get { return this; }
		}

		internal double GetAdvance()
		{
			return Advance;
		}

		/// <summary>
		/// Current pen position; the origin when the stack is empty.
		/// </summary>
		internal Point3D GetCurrentPosition()
		{
			if (PositionStack.Count == 0)
			{
				return default(Point3D);
			}
			return PositionStack.Peek();
		}

		internal void SetCurrentPosition(Point3D p)
		{
			if (PositionStack.Count > 0)
			{
				PositionStack.Pop();
			}
			PositionStack.Push(p);
		}

		/// <summary>
		/// Places a glyph position in drawing units.
		/// </summary>
		internal Point3D Place(Point3D p)
		{
			return new Point3D((AdvanceX + p.x) * FontSize, (AdvanceY + p.y) * FontSize, 0);
		}

		/// <summary>
		/// Moves the pen to (x, y). With the pen down the segment is drawn through renderer (when
		/// given) and recorded in Path.
		/// </summary>
		internal virtual void LineTo(object context, IRenderer renderer, double x, double y)
		{
			Point3D to = new Point3D(x, y, 0);
			Point3D b = Place(to);
			if (Mode == 1)
			{
				Point3D a = Place(GetCurrentPosition());
				if (renderer != null)
				{
					renderer.DrawLine(a, b);
				}
				Path.Add(a);
				Path.Add(b);
			}
			if (SecondaryPath != null)
			{
				SecondaryPath.Add(b);
			}
			SetCurrentPosition(to);
		}
	}
}
