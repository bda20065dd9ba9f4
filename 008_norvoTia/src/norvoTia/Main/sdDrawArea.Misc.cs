using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.Objects;

namespace norvoTia.Main
{
	/// <summary>
	/// Helpers the selection and highlight lists call on their objects before they are drawn.
	/// </summary>
	public partial class sdDrawArea
	{
		/// <summary>
		/// Brings every object of the list up to date before it is drawn: an object whose geometry
		/// is marked for regeneration (needsRegen) is regenerated now, the way IsVisibleIn does it
		/// at its first frustum test. Dimensions only have the flag cleared, as there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PrepareObjects(List<sdBase> objects)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				sdBase obj = objects[i];
				if (obj.needsRegen)
				{
					obj.needsRegen = false;
					if (!(obj is sdDimBase))
						obj.Regen();
				}
			}
		}

		/// <summary>
		/// Same as PrepareObjects for the arrow blocks of dimensions and leaders: the insert of
		/// each DimensionArrow in the list is regenerated when it is marked for it. Arrows without
		/// an insert are skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SubmitAnnotations(ArrayList annotations)
		{
			List<sdBase> inserts = new List<sdBase>();
			for (int i = 0; i < annotations.Count; i++)
			{
				ArrowSymbols.Primary.DimensionArrow arrow = annotations[i] as ArrowSymbols.Primary.DimensionArrow;
				if (arrow != null && arrow.Insert != null)
					inserts.Add(arrow.Insert);
			}
			PrepareObjects(inserts);
		}
	}
}
