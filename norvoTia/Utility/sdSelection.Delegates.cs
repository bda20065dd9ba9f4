using System.Collections.Generic;
using norvoTia.External.Rendering;
using norvoTia.Objects;

namespace norvoTia.Utility
{
	public partial class sdSelection
	{
		/// <summary>
		/// Draws the grips of the selected objects; when attached it replaces the default
		/// per-object grip drawing.
		/// </summary>
		public delegate void DrawGripsEventHandler(List<sdBase> objects, IRenderer render);

		/// <summary>
		/// Raised when the selection has been cleared; the selection passes itself as sender.
		/// </summary>
		public delegate void ClearAll(object sender);
	}
}
