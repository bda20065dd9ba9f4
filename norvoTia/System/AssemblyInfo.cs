using System;
using System.Runtime.InteropServices;

[assembly: Guid("6FF4EEDA-FBEA-480C-8EDA-A69C6EBD8436")]

[assembly: System.Reflection.AssemblyCompanyAttribute("PT Melnodor.Co")]
[assembly: System.Reflection.AssemblyProductAttribute("StyleCad BIM Pro")]
[assembly: System.Reflection.AssemblyVersionAttribute("4.0.1.0")]
[assembly: System.Reflection.AssemblyFileVersionAttribute("5.0.0.1")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("norvoTia.Tests")]

namespace System
{
	internal static class AssemblyInfo
	{
		public const String Version = "5.0.0.1";
	}
}
