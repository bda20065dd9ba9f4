using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.Objects.Solid;

namespace norvoTia.Main
{
	// State shared by the Parallel.For bodies of the boolean operation in sdDrawArea.Boolean.cs. Each
	// body works on its own index only, so the tasks need no locking.

	/// <summary>
	/// Solids prepared one task each before face pairs are collected with the bounds matrix.
	/// </summary>
	internal class PairBuffer
	{
		internal List<sd3dSolid> tempParallel;

		/// <summary>
		/// Computes the bounds of every face of solid index.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RunSolidTask(int index)
		{
			tempParallel[index].PrepareFaces();
		}
	}

	/// <summary>
	/// Solids prepared one task each before the brute-force pair search through the registry.
	/// </summary>
	internal class BruteForceBuffer
	{
		internal List<sd3dSolid> tempParallel;

		/// <summary>
		/// Refreshes the bounds of every face of solid index from its vertices.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RunSolidTaskAlt(int index)
		{
			sd3dSolid solid = tempParallel[index];
			for (int i = 0; i < solid.Faces.Count; i++)
			{
				solid.Faces[i].UpdateBounds();
			}
		}
	}

	/// <summary>
	/// One flag per face pair of SolidA and SolidB, set when the bounds of the two faces meet.
	/// </summary>
	internal class FacePairMatrix
	{
		internal sd3dSolid SolidA;
		internal sd3dSolid SolidB;
		internal bool[,] allPair;

		/// <summary>
		/// Fills row i: face i of SolidA against every face of SolidB.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ComputeFacePairs(int i)
		{
			sd3dFace face = SolidA.Faces[i];
			for (int k = 0; k < SolidB.Faces.Count; k++)
			{
				sd3dFace other = SolidB.Faces[k];
				allPair[i, k] = face.IsFaceInBounds(other.BoundsMin, other.BoundsMax, other);
			}
		}
	}

	/// <summary>
	/// The pair list and the result solid shared by the per-pair passes.
	/// </summary>
	internal class InterPairContext
	{
		internal List<sdInterectPairRat> InterPair;
		internal sd3dSolid andSolid;
		internal ObjectListRat InterSegObj;
		internal sdDrawArea Owner;

		/// <summary>
		/// Coplanar pass: merges or prepares the split of a coplanar pair and records whether
		/// the pair was handled. Only pairs with parallel normals can be coplanar: the split
		/// tests a single vertex of FaceB against FaceA's plane, which a vertex of a crossing
		/// face may also lie on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ComputeInterPair(int i)
		{
			InterPair[i].HasIntersection = InterPair[i].AreNormalsParallel() && InterPair[i].IntersectFacesWithSplit(andSolid, InterSegObj, Owner);
		}

		/// <summary>
		/// Cuts each face of pair i against the other, collecting the touched faces in its
		/// faceList.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void IntersectSegments(int i)
		{
			InterPair[i].IntersectAndCollect(andSolid, InterSegObj, Owner, true);
		}

		/// <summary>
		/// Finds whether the crossings of pair i overlap, which enables the pair for the serial
		/// intersection pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ComputeContactFlag(int i)
		{
			InterPair[i].Intersect(andSolid, InterSegObj, Owner, true);
		}
	}

	/// <summary>
	/// Faces the pair passes found needing their coordinate system, each listed once.
	/// ParentContext is the pass context they came from.
	/// </summary>
	internal class FaceBatch
	{
		internal InterPairContext ParentContext;
		internal List<sd3dFace> fList;

		/// <summary>
		/// Builds the coordinate system (plane matrices) of face i, which the intersection
		/// passes found it needs, so the serial pass finds it ready.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ProcessFaceBatch(int i)
		{
			fList[i].BuildCoordinateSystem();
		}
	}
}
