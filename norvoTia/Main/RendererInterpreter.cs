using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.RenderEngine;
using norvoTia.View;

namespace norvoTia.Main
{
	/// <summary>
	/// Passes the drawing area's view requests to the OpenGL render engine, whose viewport set-up
	/// is not part of IRenderer.
	/// </summary>
	internal class RendererInterpreter
	{
		/// <summary>
		/// Loads the projection and model-view matrices of viewport; with push set the previous
		/// model-view is pushed first, for the caller to pop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ActiveViewMultiplyMatrix(sdViewport viewport, bool push, IRenderer renderer)
		{
			sdRender render = renderer as sdRender;
			if (render != null && viewport != null)
			{
				render.ApplyViewPortMatrix(viewport, push);
			}
		}

		/// <summary>
		/// Draws the xor (rubber band) objects of draw inside view.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawXorView(sdViewport view, IRenderer renderer, sdDrawArea draw)
		{
			sdRender render = renderer as sdRender;
			if (render != null && view != null)
			{
				render.SetupXorViewport(view, draw);
			}
		}
	}
}
