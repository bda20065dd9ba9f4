/*
 * Builds a solid of revolution. Each profile point is turned step by step about an axis into a
 * ring of vertices, which are added to Vertices. A topology builder then joins the rings with
 * edges grouped in EdgeSets and with quad or triangle faces, and adds two caps when the sweep is
 * not a full turn. RevolveAroundAxis, RevolveAroundZ and TryRevolve share one path: sample the
 * rings, call BuildRevolvedTopology, give every face a DisplayFaceCsRat, then call UpdateBounds
 * and RebuildTriangles. The face builders depend on a positional edge-set layout: ring edges of
 * ring i at 2i, cross edges to the next ring at 2i+1, and the last ring wrapping to ring 0.
 * AddEdgeIfMissing and RemoveVertex match list entries by reference identity.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using norvoTia.Interface;
using norvoTia.sdGeometry;
using norvoTia.Professional;
using Geometry.Topology;
using Geometry2;
using Mathematics.RationalNumbers;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dSolid : sdBase, ILit, IShadingstatus, Drawing2.GouraudObject, IParallel
	{
		/// <summary>
		/// Revolves profileCount points about the line from axisStart to axisEnd, in segments
		/// steps, and adds the vertices, edges and faces to this solid. Each ring gets exactly
		/// segments vertices at 0, step, ..., (segments-1)*step, where step = sweepAngle/segments.
		/// For a 90 degree sweep in 4 segments that is 0, 22.5, 45 and 67.5. A sweep above 360
		/// builds no geometry, but the display-face pass and bounds update still run over whatever
		/// Faces already holds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RevolveAroundAxis(Point3D[] profile, int profileCount, int segments, double sweepAngle, Point3D axisStart, Point3D axisEnd)
		{
			// One ring per profile point, holding that point's revolved copies in order around the
			// sweep.
			SolidMesh[] rings = new SolidMesh[profileCount];
			// Two sets per ring, its ring edges and its cross edges to the next ring, matching the
			// i*2 and i*2+1 indexing in BuildRevolvedTopology.
			EdgeSet[] edgeSets = new EdgeSet[profileCount * 2];
			for (int i = 0; i < rings.Length; i++)
			{
				rings[i] = new SolidMesh();
			}
			for (int i = 0; i < edgeSets.Length; i++)
			{
				edgeSets[i] = new EdgeSet();
			}
			// This is a working copy whose slots are rotated one step at a time, so profileCount
			// must not exceed 1000.
			Point3D[] points = new Point3D[1000];
			int pointCount = 0;
			for (int i = 0; i < profileCount; i++)
			{
				points[pointCount++] = profile[i];
			}
			double angle = sweepAngle;
			sdMatrix matrix = new sdMatrix();
			// Written as a negated comparison, so only sweeps above 360 are skipped, and exactly
			// 360 yields a closed surface.
			if (!(angle > 360.0))
			{
				double step = angle / segments;
				for (int j = 0; j < profileCount; j++)
				{
					for (int k = 0; k < segments; k++)
					{
						// The vertex is taken before the rotation, so the first vertex of each
						// ring is the unrotated profile point.
						sd3dVertex vertex = new sd3dVertex(points[j].To3DRat, this);
						Vertices.Add(vertex);
						rings[j].Points.Add(points[j]);
						rings[j].Vertices.Add(vertex);
						// The matrix is reset and rebuilt on each pass, so it holds one step's
						// rotation. Because it is applied to the already turned point, the point
						// has turned k*step after k passes.
						matrix.SetIdentity();
						matrix.Rotate(axisStart, axisEnd, step);
						matrix.TransFormPts(ref points[j]);
					}
					// Index records how many vertices the ring holds. The topology builders read
					// it, and skip rings whose Index is 1 or less.
					rings[j].Index = segments;
				}
				// Only an exact 360 counts as closed, which adds the wrap-around edges and quads
				// and leaves out the caps.
				BuildRevolvedTopology(profileCount, rings, edgeSets, angle == 360.0);
			}
			// Each face, including the caps of an open sweep, gets a new display face filled
			// through AddVertexOnce and given the face's EdgePointers2.
			for (int j = 0; j < Faces.Count; j++)
			{
				Faces[j].OwnerSolid = this;
				DisplayFaceCsRat displayFace = new DisplayFaceCsRat();
				Faces[j].DisplayFaceList.Add(displayFace);
				int count = Faces[j].VertexList.Count;
				for (int k = 0; k < count; k++)
				{
					displayFace.AddVertexOnce(Faces[j].VertexList[k]);
				}
				displayFace.EdgePointers.AddRange(Faces[j].EdgePointers2);
			}
			// Bounds and triangles are refreshed only after every face has its display face.
			UpdateBounds();
			RebuildTriangles();
		}

		/// <summary>
		/// Same revolve as RevolveAroundAxis, but the whole profile is first turned 90 degrees
		/// about the X axis and then swept about the Z axis. Every point is snapped to roundDigits
		/// decimals, and every vertex coordinate to 6 rational digits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RevolveAroundZ(Point3D[] profile, int profileCount, int segments, double sweepAngle)
		{
			SolidMesh[] rings = new SolidMesh[profileCount];
			EdgeSet[] edgeSets = new EdgeSet[profileCount * 2];
			for (int i = 0; i < rings.Length; i++)
			{
				rings[i] = new SolidMesh();
			}
			for (int i = 0; i < edgeSets.Length; i++)
			{
				edgeSets[i] = new EdgeSet();
			}
			sdMatrix alignMatrix = new sdMatrix();
			alignMatrix.SetIdentity();
			// The copy below reads from profile after this call, so the sweep starts from the
			// turned points.
			alignMatrix.Rotate(Point3D.Zero, Point3D.UnitX, 90.0);
			alignMatrix.TransFormPts(profile, profile.Length);
			// The axis runs from (0,0,-1) to the origin, that is, along Z; axisEnd keeps its zero
			// constructor values.
			Point3D axisStart = new Point3D(0.0, 0.0, 0.0);
			Point3D axisEnd = new Point3D(0.0, 0.0, 0.0);
			axisStart.x = 0.0;
			axisStart.y = 0.0;
			axisStart.z = -1.0;
			Point3D[] points = new Point3D[1000];
			int pointCount = 0;
			for (int i = 0; i < profileCount; i++)
			{
				points[pointCount++] = profile[i];
			}
			double angle = sweepAngle;
			sdMatrix matrix = new sdMatrix();
			if (!(angle > 360.0))
			{
				double step = angle / segments;
				for (int j = 0; j < profileCount; j++)
				{
					for (int k = 0; k < segments; k++)
					{
						// The rounded value is stored back into points[j], so each later rotation
						// starts from the rounded point rather than the raw one.
						points[j] = new Point3D(Math.Round(points[j].x, roundDigits), Math.Round(points[j].y, roundDigits), Math.Round(points[j].z, roundDigits));
						Point3DRat ratPoint = points[j].To3DRat;
						// Vertices carry this rational rounded to 6 digits, while rings[j].Points
						// keeps the double rounded to roundDigits.
						ratPoint = new Point3DRat(Rational.RoundEx(ratPoint.x, 6), Rational.RoundEx(ratPoint.y, 6), Rational.RoundEx(ratPoint.z, 6));
						sd3dVertex vertex = new sd3dVertex(ratPoint, this);
						Vertices.Add(vertex);
						rings[j].Points.Add(points[j]);
						rings[j].Vertices.Add(vertex);
						matrix.SetIdentity();
						matrix.Rotate(axisStart, axisEnd, step);
						matrix.TransFormPts(ref points[j]);
					}
					rings[j].Index = segments;
				}
				BuildRevolvedTopology(profileCount, rings, edgeSets, angle == 360.0);
			}
			for (int j = 0; j < Faces.Count; j++)
			{
				Faces[j].OwnerSolid = this;
				DisplayFaceCsRat displayFace = new DisplayFaceCsRat();
				Faces[j].DisplayFaceList.Add(displayFace);
				int count = Faces[j].VertexList.Count;
				for (int k = 0; k < count; k++)
				{
					displayFace.AddVertexOnce(Faces[j].VertexList[k]);
				}
				displayFace.EdgePointers.AddRange(Faces[j].EdgePointers2);
			}
			UpdateBounds();
			RebuildTriangles();
		}

		/// <summary>
		/// Revolves profile about the axis through axisOrigin along axisDirection into
		/// caller-supplied rings and edgeSets. These need at least profile.Length and
		/// 2*profile.Length slots, and their elements are replaced with new objects. Returns false
		/// as soon as RepairFace fails for a face, in which case later faces get no display face
		/// and bounds and triangles are not rebuilt; otherwise returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool TryRevolve(Point3D[] profile, SolidMesh[] rings, EdgeSet[] edgeSets, int segments, double sweepAngle, Point3D axisOrigin, Point3D axisDirection)
		{
			int profileCount = profile.Length;
			for (int i = 0; i < rings.Length; i++)
			{
				rings[i] = new SolidMesh();
			}
			for (int i = 0; i < edgeSets.Length; i++)
			{
				edgeSets[i] = new EdgeSet();
			}
			Point3D[] points = new Point3D[1000];
			int pointCount = 0;
			for (int i = 0; i < profileCount; i++)
			{
				points[pointCount++] = profile[i];
			}
			double angle = sweepAngle;
			sdMatrix matrix = new sdMatrix();
			if (!(angle > 360.0))
			{
				Point3D lhs = axisOrigin;
				Point3D rhs = axisDirection;
				double step;
				// A full turn spreads segments steps over 360, so the closing edge joins the last
				// vertex back to the first. An open sweep uses segments-1 steps so the last vertex
				// lands on sweepAngle: 90 degrees in 4 segments gives 0, 30, 60 and 90.
				if (angle == 360.0)
				{
					step = angle / segments;
				}
				else
				{
					step = angle / (segments - 1);
				}
				for (int j = 0; j < profileCount; j++)
				{
					for (int k = 0; k < segments; k++)
					{
						sd3dVertex vertex = new sd3dVertex(points[j].To3DRat, this);
						Vertices.Add(vertex);
						rings[j].Points.Add(points[j]);
						rings[j].Vertices.Add(vertex);
						matrix.SetIdentity();
						// The axis is given as a point and a direction, so its second point is
						// origin plus direction.
						matrix.Rotate(lhs, lhs + rhs, step);
						matrix.TransFormPts(ref points[j]);
					}
					rings[j].Index = segments;
				}
				BuildRevolvedTopology(profileCount, rings, edgeSets, angle == 360.0);
			}
			for (int j = 0; j < Faces.Count; j++)
			{
				Faces[j].OwnerSolid = this;
				DisplayFaceCsRat displayFace = new DisplayFaceCsRat();
				Faces[j].DisplayFaceList.Add(displayFace);
				int count = Faces[j].VertexList.Count;
				for (int k = 0; k < count; k++)
				{
					displayFace.AddVertexOnce(Faces[j].VertexList[k]);
				}
				displayFace.EdgePointers.AddRange(Faces[j].EdgePointers2);
				// Repair runs after the display face is filled, so a face that fails keeps the
				// display face it was given.
				if (!Faces[j].RepairFace())
				{
					return false;
				}
			}
			UpdateBounds();
			RebuildTriangles();
			return true;
		}

		/// <summary>
		/// Uses the same edge and quad layout as BuildRevolvedTopology, with three differences.
		/// Side-face normals are recomputed with Parallel.For before the caps are added, the caps
		/// take their normals from UpdateNormal, and IsMarked on the edge sets is left untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildRevolvedTopologyParallel(int ringCount, SolidMesh[] rings, EdgeSet[] edgeSets, bool closed)
		{
			int setIndex = 0;
			int markInterval = ringCount / 4;
			int markedRings = 0;
			int markedEdges = 0;
			if (markInterval == 0)
			{
				markInterval = 100;
			}
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[j], rings[i].Vertices[j + 1]);
						Edges.Add(edge);
						edge.Flagged = ((i % markInterval == 0 && markedRings < 4) ? true : false);
						edgeSets[setIndex].Edges.Add(edge);
					}
					if (closed)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[rings[i].Index - 1], rings[i].Vertices[0]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
						edge.Flagged = ((i % markInterval == 0 && markedRings < 4) ? true : false);
					}
					setIndex++;
					markedEdges = 0;
					if (rings[i + 1].Index > 1)
					{
						for (int k = 0; k < rings[i].Index; k++)
						{
							sd3dEdge edge = new sd3dEdge(rings[i].Vertices[k], rings[i + 1].Vertices[k]);
							Edges.Add(edge);
							edgeSets[setIndex].Edges.Add(edge);
							if (k % markInterval == 0 && markedEdges < 4)
							{
								markedEdges++;
								edge.Flagged = true;
							}
							else
							{
								edge.Flagged = false;
							}
						}
					}
					setIndex++;
				}
				if (i % markInterval == 0)
				{
					markedRings++;
				}
			}
			markedEdges = 0;
			if (rings[ringCount - 1].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[j], rings[ringCount - 1].Vertices[j + 1]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				if (closed)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[rings[ringCount - 1].Index - 1], rings[ringCount - 1].Vertices[0]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				setIndex++;
				markedEdges = 0;
				if (rings[0].Index > 1)
				{
					for (int k = 0; k < rings[ringCount - 1].Index; k++)
					{
						sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[k], rings[0].Vertices[k]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
						if (k % markInterval == 0 && markedEdges < 4)
						{
							edge.Flagged = true;
							markedEdges++;
						}
						else
						{
							edge.Flagged = false;
						}
					}
				}
				setIndex++;
			}
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1 && rings[i + 1].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						int ringEdges = i * 2;
						int crossEdges = ringEdges + 1;
						int nextRingEdges = ringEdges + 2;
						AddQuadFace(rings, edgeSets, j, j + 1, i, i + 1, ringEdges, crossEdges, nextRingEdges);
					}
					if (closed)
					{
						int ringEdges = i * 2;
						int crossEdges = ringEdges + 1;
						int nextRingEdges = ringEdges + 2;
						AddQuadFace(rings, edgeSets, rings[i].Index - 1, 0, i, i + 1, ringEdges, crossEdges, nextRingEdges);
					}
				}
			}
			if (rings[ringCount - 1].Index > 1 && rings[0].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					int ringEdges = (ringCount - 1) * 2;
					int crossEdges = ringEdges + 1;
					int nextRingEdges = 0;
					AddQuadFace(rings, edgeSets, j, j + 1, ringCount - 1, 0, ringEdges, crossEdges, nextRingEdges);
				}
				if (closed)
				{
					int ringEdges = (ringCount - 1) * 2;
					int crossEdges = ringEdges + 1;
					int nextRingEdges = 0;
					AddQuadFace(rings, edgeSets, rings[ringCount - 1].Index - 1, 0, ringCount - 1, 0, ringEdges, crossEdges, nextRingEdges);
				}
			}
			// Only the side quads exist at this point, so the parallel pass covers them, and the
			// caps set their own normals below.
			Parallel.For(0, Faces.Count, RecalculateFaceNormal);
			if (!closed)
			{
				sd3dFace face = new sd3dFace();
				Faces.Add(face);
				for (int i = 0; i < ringCount; i++)
				{
					face.AddVertex(rings[i].Vertices[0]);
					face.AddEdge(edgeSets[i * 2 + 1 % ringCount].Edges[0], true);
					edgeSets[i * 2 + 1 % ringCount].Edges[0].Flagged = true;
				}
				face.UpdateNormal();
				face = new sd3dFace();
				Faces.Add(face);
				for (int i = ringCount - 1; i >= 0; i--)
				{
					int count = edgeSets[i * 2 + 1 % ringCount].Edges.Count;
					face.AddVertex(rings[i].Vertices[rings[i].Vertices.Count - 1]);
					face.AddEdge(edgeSets[i * 2 + 1 % ringCount].Edges[count - 1], false);
					edgeSets[i * 2 + 1 % ringCount].Edges[count - 1].Flagged = true;
				}
				face.UpdateNormal();
			}
		}

		/// <summary>
		/// Joins the rings into a quad mesh. For each ring i, one set gets the edges between
		/// consecutive vertices around the sweep. The next set gets edges from each vertex to the
		/// same slot in ring i+1, with the last ring pairing with ring 0 so the profile is treated
		/// as a closed loop. AddQuadFace then builds one quad per vertex pair from sets 2i, 2i+1
		/// and 2i+2 (0 for the last ring), and open sweeps get a start cap and an end cap. The
		/// fixed 2i indexing holds only while every ring has Index above 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildRevolvedTopology(int ringCount, SolidMesh[] rings, EdgeSet[] edgeSets, bool closed)
		{
			int setIndex = 0;
			// Picks up to four rings, spaced ringCount/4 apart, whose ring edges are Flagged; with
			// fewer than 4 rings the interval becomes 100, so only ring 0 qualifies. With
			// ringCount 10 the interval is 2, so rings 0, 2, 4 and 6 are flagged. Ring 8 is not,
			// because markedRings has already reached 4.
			int markInterval = ringCount / 4;
			int markedRings = 0;
			int markedEdges = 0;
			if (markInterval == 0)
			{
				markInterval = 100;
			}
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[j], rings[i].Vertices[j + 1]);
						Edges.Add(edge);
						edge.Flagged = ((i % markInterval == 0 && markedRings < 4) ? true : false);
						edgeSets[setIndex].Edges.Add(edge);
					}
					if (closed)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[rings[i].Index - 1], rings[i].Vertices[0]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
						edge.Flagged = ((i % markInterval == 0 && markedRings < 4) ? true : false);
					}
					// IsMarked is false for ring-edge sets and true for cross-edge sets.
					edgeSets[setIndex].IsMarked = false;
					setIndex++;
					markedEdges = 0;
					if (rings[i + 1].Index > 1)
					{
						for (int k = 0; k < rings[i].Index; k++)
						{
							sd3dEdge edge = new sd3dEdge(rings[i].Vertices[k], rings[i + 1].Vertices[k]);
							Edges.Add(edge);
							edgeSets[setIndex].Edges.Add(edge);
							// The same interval is applied to the vertex slot k, flagging at most
							// four cross edges per set; with interval 2 these are slots 0, 2, 4
							// and 6.
							if (k % markInterval == 0 && markedEdges < 4)
							{
								markedEdges++;
								edge.Flagged = true;
							}
							else
							{
								edge.Flagged = false;
							}
						}
						edgeSets[setIndex].IsMarked = true;
					}
					setIndex++;
				}
				// Counted even for rings that were skipped, so the quota follows ring positions
				// rather than rings actually flagged.
				if (i % markInterval == 0)
				{
					markedRings++;
				}
			}
			markedEdges = 0;
			// The last ring is handled separately because its cross edges go back to ring 0; its
			// ring edges are not assigned a Flagged value here.
			if (rings[ringCount - 1].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[j], rings[ringCount - 1].Vertices[j + 1]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				if (closed)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[rings[ringCount - 1].Index - 1], rings[ringCount - 1].Vertices[0]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				edgeSets[setIndex].IsMarked = false;
				setIndex++;
				markedEdges = 0;
				if (rings[0].Index > 1)
				{
					for (int k = 0; k < rings[ringCount - 1].Index; k++)
					{
						sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[k], rings[0].Vertices[k]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
						if (k % markInterval == 0 && markedEdges < 4)
						{
							edge.Flagged = true;
							markedEdges++;
						}
						else
						{
							edge.Flagged = false;
						}
					}
					edgeSets[setIndex].IsMarked = true;
				}
				setIndex++;
			}
			// Adds one quad per neighbouring vertex pair between ring i and i+1, plus the quad
			// across the seam from slot Index-1 to slot 0 when closed.
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1 && rings[i + 1].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						int ringEdges = i * 2;
						int crossEdges = ringEdges + 1;
						int nextRingEdges = ringEdges + 2;
						AddQuadFace(rings, edgeSets, j, j + 1, i, i + 1, ringEdges, crossEdges, nextRingEdges);
					}
					if (closed)
					{
						int ringEdges = i * 2;
						int crossEdges = ringEdges + 1;
						int nextRingEdges = ringEdges + 2;
						AddQuadFace(rings, edgeSets, rings[i].Index - 1, 0, i, i + 1, ringEdges, crossEdges, nextRingEdges);
					}
				}
			}
			// Quads between the last ring and ring 0 close the profile loop, taking their second
			// ring edges from set 0.
			if (rings[ringCount - 1].Index > 1 && rings[0].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					int ringEdges = (ringCount - 1) * 2;
					int crossEdges = ringEdges + 1;
					int nextRingEdges = 0;
					AddQuadFace(rings, edgeSets, j, j + 1, ringCount - 1, 0, ringEdges, crossEdges, nextRingEdges);
				}
				if (closed)
				{
					int ringEdges = (ringCount - 1) * 2;
					int crossEdges = ringEdges + 1;
					int nextRingEdges = 0;
					AddQuadFace(rings, edgeSets, rings[ringCount - 1].Index - 1, 0, ringCount - 1, 0, ringEdges, crossEdges, nextRingEdges);
				}
			}
			// An open sweep leaves two openings, filled by a start cap through the first vertex of
			// every ring and an end cap through the last.
			if (!closed)
			{
				sd3dFace face = new sd3dFace();
				Faces.Add(face);
				for (int i = 0; i < ringCount; i++)
				{
					face.AddVertex(rings[i].Vertices[0]);
					// Because % binds before +, the index is i*2+1 whenever ringCount is above 1.
					// The cap therefore uses the first cross edge of ring i, which joins ring i to
					// ring i+1 at slot 0.
					face.AddEdge(edgeSets[i * 2 + 1 % ringCount].Edges[0], true);
					edgeSets[i * 2 + 1 % ringCount].Edges[0].Flagged = true;
				}
				// The start cap's normal is computed from the indices GetApexIndices returns for
				// the +Z reference direction. The end cap reuses the same three rings.
				List<int> normalIndices = face.GetApexIndices(new Point3DRat((Rational)0, (Rational)0, (Rational)1));
				face.UpdateNormalFromIndices(normalIndices);
				face.BuildDisplayFace();
				face = new sd3dFace();
				Faces.Add(face);
				// ringOrder maps a position in the end cap to its ring: position p holds ring
				// ringCount-1-p.
				List<int> ringOrder = new List<int>();
				for (int i = ringCount - 1; i >= 0; i--)
				{
					ringOrder.Add(i);
					int count = edgeSets[i * 2 + 1 % ringCount].Edges.Count;
					face.AddVertex(rings[i].Vertices[rings[i].Vertices.Count - 1]);
					face.AddEdge(edgeSets[i * 2 + 1 % ringCount].Edges[count - 1], false);
					edgeSets[i * 2 + 1 % ringCount].Edges[count - 1].Flagged = true;
				}
				// Converts the start cap's indices, which equal ring numbers, to end-cap
				// positions; the mapping is its own inverse, so a ringOrder lookup does it. With
				// ringCount 5 and normalIndices 0, 2, 3 this gives 4, 2, 1, reversed to 1, 2, 4,
				// which are rings 3, 2 and 0 in reverse order. normalIndices must hold at least
				// three entries.
				List<int> capIndices = new List<int>
				{
					ringOrder[normalIndices[0]],
					ringOrder[normalIndices[1]],
					ringOrder[normalIndices[2]]
				};
				capIndices.Reverse();
				face.UpdateNormalFromIndices(capIndices);
				face.BuildDisplayFace();
			}
		}

		/// <summary>
		/// Builds the same rings into triangles. Besides the ring and cross sets it adds one
		/// diagonal set per ring, from slot j of ring i to slot j+1 of the next ring, stored after
		/// the first 2*ringCount sets, so edgeSets needs 3*ringCount entries. AddTriangleFaces
		/// receives diagonal set ringCount*2+i together with the usual sets. No caps are built, and
		/// cross and diagonal edges are not given a Flagged value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildTriangulatedTopology(int ringCount, SolidMesh[] rings, EdgeSet[] edgeSets, bool closed)
		{
			// With ten rings or fewer the interval is 1, so every ring may be flagged; with more,
			// rings are spaced ringCount/4 apart. For ringCount 20 the interval is 5 and rings 0,
			// 5, 10 and 15 are flagged.
			int markCount = 4;
			if (ringCount <= 10)
			{
				markCount = ringCount;
			}
			int setIndex = 0;
			int markInterval = ringCount / markCount;
			int markedRings = 0;
			if (markInterval == 0)
			{
				markInterval = 100;
			}
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[j], rings[i].Vertices[j + 1]);
						Edges.Add(edge);
						edge.Flagged = ((i % markInterval == 0 && markedRings <= markCount) ? true : false);
						edgeSets[setIndex].Edges.Add(edge);
					}
					if (closed)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[rings[i].Index - 1], rings[i].Vertices[0]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
						edge.Flagged = ((i % markInterval == 0 && markedRings <= markCount) ? true : false);
					}
					setIndex++;
					if (rings[i + 1].Index > 1)
					{
						for (int k = 0; k < rings[i].Index; k++)
						{
							sd3dEdge edge = new sd3dEdge(rings[i].Vertices[k], rings[i + 1].Vertices[k]);
							Edges.Add(edge);
							edgeSets[setIndex].Edges.Add(edge);
						}
					}
					setIndex++;
				}
				if (i % markInterval == 0)
				{
					markedRings++;
				}
			}
			// With markedRings reset, the last ring's edges are flagged only when its position
			// falls on the interval. With 8 rings they are; with 20 rings they are not, since 19 %
			// 5 is 4.
			markedRings = 0;
			if (rings[ringCount - 1].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[j], rings[ringCount - 1].Vertices[j + 1]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
					if ((ringCount - 1) % markInterval == 0 && markedRings <= markCount)
					{
						edge.Flagged = true;
					}
					else
					{
						edge.Flagged = false;
					}
				}
				if (closed)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[rings[ringCount - 1].Index - 1], rings[ringCount - 1].Vertices[0]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				setIndex++;
				if (rings[0].Index > 1)
				{
					for (int k = 0; k < rings[ringCount - 1].Index; k++)
					{
						sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[k], rings[0].Vertices[k]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
					}
				}
				setIndex++;
			}
			// Inside this loop (i + 1) % ringCount equals i + 1; the wrap to ring 0 is handled
			// separately below.
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[j], rings[(i + 1) % ringCount].Vertices[j + 1]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
					}
					if (closed)
					{
						sd3dEdge edge = new sd3dEdge(rings[i].Vertices[rings[i].Index - 1], rings[(i + 1) % ringCount].Vertices[0]);
						Edges.Add(edge);
						edgeSets[setIndex].Edges.Add(edge);
					}
					setIndex++;
				}
			}
			if (rings[ringCount - 1].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[j], rings[0].Vertices[j + 1]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				if (closed)
				{
					sd3dEdge edge = new sd3dEdge(rings[ringCount - 1].Vertices[rings[ringCount - 1].Index - 1], rings[0].Vertices[0]);
					Edges.Add(edge);
					edgeSets[setIndex].Edges.Add(edge);
				}
				setIndex++;
			}
			// Each cell between ring i and i+1 becomes triangles built from its ring, cross,
			// next-ring and diagonal sets.
			for (int i = 0; i < ringCount - 1; i++)
			{
				if (rings[i].Index > 1 && rings[i + 1].Index > 1)
				{
					for (int j = 0; j < rings[i].Index - 1; j++)
					{
						int ringEdges = i * 2;
						int crossEdges = ringEdges + 1;
						int nextRingEdges = ringEdges + 2;
						int diagonalEdges = ringCount * 2 + i;
						AddTriangleFaces(rings, edgeSets, j, j + 1, i, i + 1, ringEdges, crossEdges, nextRingEdges, diagonalEdges);
					}
					if (closed)
					{
						int ringEdges = i * 2;
						int crossEdges = ringEdges + 1;
						int nextRingEdges = ringEdges + 2;
						int diagonalEdges = ringCount * 2 + i;
						AddTriangleFaces(rings, edgeSets, rings[i].Index - 1, 0, i, i + 1, ringEdges, crossEdges, nextRingEdges, diagonalEdges);
					}
				}
			}
			if (rings[ringCount - 1].Index > 1 && rings[0].Index > 1)
			{
				for (int j = 0; j < rings[ringCount - 1].Index - 1; j++)
				{
					int ringEdges = (ringCount - 1) * 2;
					int crossEdges = ringEdges + 1;
					int nextRingEdges = 0;
					int diagonalEdges = ringCount * 2 + (ringCount - 1);
					AddTriangleFaces(rings, edgeSets, j, j + 1, ringCount - 1, 0, ringEdges, crossEdges, nextRingEdges, diagonalEdges);
				}
				if (closed)
				{
					int ringEdges = (ringCount - 1) * 2;
					int crossEdges = ringEdges + 1;
					int nextRingEdges = 0;
					int diagonalEdges = ringCount * 2 + (ringCount - 1);
					AddTriangleFaces(rings, edgeSets, rings[ringCount - 1].Index - 1, 0, ringCount - 1, 0, ringEdges, crossEdges, nextRingEdges, diagonalEdges);
				}
			}
		}

		/// <summary>
		/// Appends edge to Edges unless that same instance is already there. Returns true when it
		/// was found and nothing was added, and false when it was appended. Equal but distinct edge
		/// objects count as missing, and the scan is linear in Edges.Count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool AddEdgeIfMissing(sd3dEdge edge)
		{
			for (int i = 0; i < Edges.Count; i++)
			{
				if (ReferenceEquals(edge, Edges[i]))
				{
					return true;
				}
			}
			Edges.Add(edge);
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnVertexMoving(sd3dVertex vertex, Point3D position)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnVertexMoved(sd3dVertex vertex, Point3D position)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnEdgeRemoved(sd3dEdge edge)
		{
		}

		/// <summary>
		/// Removes only the first entry in Vertices that is this very instance; edges and faces
		/// using the vertex are left unchanged, and a vertex not in the list is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveVertex(sd3dVertex vertex)
		{
			// Breaking right after RemoveAt keeps the loop, whose count was taken before the
			// removal, from reading past the shortened list.
			int count = Vertices.Count;
			for (int i = 0; i < count; i++)
			{
				if (ReferenceEquals(vertex, Vertices[i]))
				{
					Vertices.RemoveAt(i);
					break;
				}
			}
		}
	}
}
