using System;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dEdgePointer
	{
		// Loop tracing mark: set once a use has been taken into a traced loop (face rebuilding
		// and FaceSplitter), cleared by ResetEdgeMarks / ResetIntersectionState.
		internal bool IsVisited;

		// Set on both uses of an edge that appears twice in one edge list, so the pair can be
		// dropped as an inner seam (RemoveSharedEdgePointers, FaceSplitter).
		internal bool IsPaired;

		// Mark of the contour walk in sd3dFace.cs (a use already placed in a contour).
		internal bool IsUsed;

		// Third flag of AddEdgePointer/AddEdge: the use lies on the face boundary (true) or was
		// added for an intersection (false); sd3dFacePointer.GetEdgeFlag reads it back.
		internal bool onFace;
	}
}
