using System.Threading;
using norvoTia.sdGeometry;

namespace ImageMapper
{
	/// <summary>
	/// One cube face of the panorama conversion, run on the thread pool. Each work item maps its
	/// face from the shared locked panorama and saves it; the last one to finish sets doneEvent.
	/// TotalThreadCount and doneEvent must be set before the items are queued.
	/// </summary>
	internal class GenerateMapThread
	{
		internal static int TotalThreadCount;

		internal static ManualResetEvent doneEvent;

		private readonly Line3D l0;
		private readonly Line3D l1;
		private readonly Spherical2cube owner;
		private readonly int width;
		private readonly int height;
		private readonly double radius;
		private readonly string fileName;
		private readonly UnsafeBitmap source;

		/// <summary>
		/// l0 is the top edge of the face and l1 the edge going down from the same corner; the
		/// face is width × height pixels and is written to fileName. sub is the extra margin the
		/// caller added to the cube size and is already part of l0 and l1.
		/// </summary>
		internal GenerateMapThread(Line3D l0, Line3D l1, Spherical2cube owner, int width, int sub, int height, double radius, string fileName, UnsafeBitmap source)
		{
			this.l0 = l0;
			this.l1 = l1;
			this.owner = owner;
			this.width = width;
			this.height = height;
			this.radius = radius;
			this.fileName = fileName;
			this.source = source;
		}

		internal void ThreadPoolCallback(object threadContext)
		{
			try
			{
				owner.GenerateMap(l0, l1, width, height, radius, source, fileName);
			}
			finally
			{
				if (Interlocked.Decrement(ref TotalThreadCount) == 0)
				{
					doneEvent.Set();
				}
			}
		}
	}
}
