// Stand-in for the log of the project's renamed Triangle.NET copy (TriangleNetR.Log): one shared
// instance passing the warnings the mesher's options report to the trace listeners.
using System.Diagnostics;

namespace TriangleNetR
{
	public sealed class Log
	{
		private static readonly Log instance = new Log();

		public static Log Instance
		{
			get { return instance; }
		}

		public void Warning(string message, string location)
		{
			Trace.TraceWarning(location + ": " + message);
		}
	}
}
