using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.Objects;

namespace norvoTia.Main
{
	/// <summary>
	/// The static members through which the obfuscator routed the emptying of object lists. Each
	/// caller hands them the lists in the order of the ClearLists beside it (RenderCache,
	/// SceneRenderer), so each one empties the list it is given.
	/// </summary>
	public partial class sdDrawArea
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateObjectList(List<sdBase> objects)
		{
			objects.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SubmitAnnotations(ArrayList annotations)
		{
			annotations.Clear();
		}
	}
}
