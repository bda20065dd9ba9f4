using System.Collections.Generic;
using FontGlyphs;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace VectorFonts
{
	/// <summary>
	/// Glyph state that collects the strokes of the text as polylines instead of drawing them:
	/// each run of pen-down moves becomes one Point3DList in Paths.
	/// </summary>
	internal class PathBuilder : CharacterGlyph
	{
		internal List<Point3DList> Paths = new List<Point3DList>();

		private Point3DList current;

		internal void Begin()
		{
			Paths = new List<Point3DList>();
			current = null;
			Mode = 1;
			IsDrawing = true;
			Scale = 1;
			PositionStack.Clear();
			PositionStack.Push(default(Point3D));
		}

		internal void End()
		{
			Flush();
		}

		private void Flush()
		{
			if (current != null && current.Count > 1)
			{
				Paths.Add(current);
			}
			current = null;
		}

		internal override void LineTo(object context, IRenderer renderer, double x, double y)
		{
			Point3D to = new Point3D(x, y, 0);
			if (Mode == 1)
			{
				Point3D from = Place(GetCurrentPosition());
				// A stroke that does not start where the last one ended (a new character, or a
				// popped position) begins a new polyline.
				if (current == null || !current[current.Count - 1].Equal(from))
				{
					Flush();
					current = new Point3DList();
					current.Add(from);
				}
				current.Add(Place(to));
			}
			else
			{
				// A pen-up move ends the stroke.
				Flush();
			}
			SetCurrentPosition(to);
		}
	}
}
