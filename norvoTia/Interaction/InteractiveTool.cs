using norvoTia.External.Rendering;
using norvoTia.Main;

namespace Interaction
{
	/// <summary>
	/// Base of the mouse-driven tools that act on one drawing area: the area receives the mouse
	/// events and the render pass, and the tool reports when it is finished.
	/// </summary>
	internal abstract class InteractiveTool
	{
		internal sdDrawArea DrawArea;

		/// <summary>True once the tool has finished its job.</summary>
		internal bool done;

		internal InteractiveTool(sdDrawArea drawArea)
		{
			DrawArea = drawArea;
		}

		internal void SetDone(bool value)
		{
			done = value;
		}

		internal virtual void OnMouseDown(sdMouseEventArgs a)
		{
		}

		internal virtual void OnMouseMove(sdMouseEventArgs a)
		{
		}

		internal virtual void OnMouseUp(sdMouseEventArgs a)
		{
		}

		/// <summary>
		/// Called during drawing so the tool can add its own marks.
		/// </summary>
		internal virtual void OnRender(sdRenderMisc a)
		{
		}
	}
}
