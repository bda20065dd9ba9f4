namespace norvoTia.Objects.Solid
{
	public partial class sd3dSolid
	{
		// Set when the solid's faces changed so that the smooth (Gouraud) normals are rebuilt on
		// the next shaded draw; the draw clears it.
		internal bool smoothNormalsDirty;

		/// <summary>
		/// Values of Kind that mark a solid's state. Kind 10 and 11 tag the two operands of a
		/// boolean (sdDrawArea); a solid whose Kind is Deleted no longer counts as a neighbour.
		/// </summary>
		internal static class EnumStatus
		{
			internal const int Deleted = -1;
		}

		/// <summary>
		/// Removes the edge from the solid's edge list (first occurrence, by reference).
		/// </summary>
		internal void RemoveEdge(sd3dEdge edge)
		{
			Edges.Remove(edge);
		}
	}
}
