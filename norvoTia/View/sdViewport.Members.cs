using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;

namespace norvoTia.View
{
	public partial class sdViewport : IViewPort
	{
		/// <summary>
		/// 4x4 identity that the constructor fills and copies into GlMatrix and zoomMatrix.
		/// </summary>
		internal double[,] Ident = new double[4, 4];

		/// <summary>
		/// Left pixel of the viewport in the draw area; the same value as OriginX.
		/// </summary>
		public int X
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewOriginX;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewOriginX = value;
			}
		}

		/// <summary>
		/// Bottom pixel of the viewport in the draw area; the same value as OriginY.
		/// </summary>
		public int Y
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ViewOriginY;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ViewOriginY = value;
			}
		}
	}
}
