using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.Professional;
using norvoTia.SymbolTable;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;

namespace norvoTia.Professional
{
	/// <summary>
	/// Represents a collection of 3d solid objects as saved in STL format.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class STLDocument
	{
		private string _Title;

		/// <summary>
		/// Returns the title in the header and tail of the file.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			// The header line is "solid " followed by the title; an empty title still gives "solid
			// ".
			return "solid " + _Title;
		}

		/// <summary>
		/// Creates a new instance of the STLDocument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public STLDocument()
		{
			this._Title = "";
		}

		/// <summary>
		/// Creates a new instance of the STLDocument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public STLDocument(string n)
		{
			this._Title = "";
			this._Title = n;
		}

		/// <summary>
		/// Saves the data currently in the sdDrawArea class to a file.
		/// </summary>
		/// <param name="filename">Path and name of the file where you wish to save the data.</param> 
		/// <param name="draw">Instance of the sdDrawArea class to save to file.</param> 
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save(string filename, sdDrawArea draw)
		{
			// Creates the file or overwrites an existing one at this path.
			StreamWriter sw = new StreamWriter(filename);
			sw.WriteLine(this.ToString());

			int i;
			for (i = 0; i < draw.Entities.Count; i++)
			{
				// Entities that are not sd3dSolid are skipped, so a drawing without solids still
				// gets the header and footer lines.
				sd3dSolid solid = draw.Entities[i] as sd3dSolid;
				if (solid != null)
				{
					solid.WriteTriangles(sw);
				}
			}

			sw.Write("endsolid " + this.ToString());
			sw.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static STLDocument()
		{
			// Runs once before the first use of the type; if validation throws, the type cannot be
			// used and the exception comes back wrapped in a TypeInitializationException.
			LicenseManager.Validate(typeof(STLDocument));
		}
	}

}
