using System;
using System.Collections.Generic;
using norvoTia.Main;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable.Collections;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	public class SolidTests
	{
		// The solid's own parity test along a vertical ray (sd3dSolid.IsContain), run the way the
		// library's callers run it: pending placement applied, face bounds computed, then the test.
		internal static bool Inside(sd3dSolid s, double x, double y, double z)
		{
			s.ApplyPendingTransform();
			s.PrepareFaces();
			return s.IsContain(new Point3DRat(new Point3D(x, y, z)));
		}

		// Every face's normal points out of the solid: just off a point inside a face triangle
		// (uneven weights keep it off the other faces' triangle edges) along the normal is
		// outside, just behind it inside.
		internal static void AssertFacesPointOutward(sd3dSolid s)
		{
			foreach (sd3dFace face in s.Faces)
			{
				Point3DRat[] t = face.Triangles[0].GetRationalPoints(s);
				Point3D p0 = t[0].To3D, p1 = t[1].To3D, p2 = t[2].To3D;
				Point3D c = new Point3D(0.21 * p0.x + 0.33 * p1.x + 0.46 * p2.x, 0.21 * p0.y + 0.33 * p1.y + 0.46 * p2.y, 0.21 * p0.z + 0.33 * p1.z + 0.46 * p2.z);
				Point3D n = face.GetRationalNormal().To3D;
				double k = 0.0137 / Math.Sqrt(n.x * n.x + n.y * n.y + n.z * n.z);
				string where = "face " + s.Faces.IndexOf(face) + " normal " + n + " at " + c;
				Assert.False(Inside(s, c.x + n.x * k, c.y + n.y * k, c.z + n.z * k), where);
				Assert.True(Inside(s, c.x - n.x * k, c.y - n.y * k, c.z - n.z * k), where);
			}
		}

		static void AssertBox(sd3dSolid s, double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
		{
			sdBox b = s.GetBoundingBox();
			Assert.Equal(minX, b.min.x, 6);
			Assert.Equal(minY, b.min.y, 6);
			Assert.Equal(minZ, b.min.z, 6);
			Assert.Equal(maxX, b.max.x, 6);
			Assert.Equal(maxY, b.max.y, 6);
			Assert.Equal(maxZ, b.max.z, 6);
		}

		[Fact]
		public void BoxAndSphereAddedToTheDocumentHaveTheirFacesAndBounds()
		{
			WithDocument(doc =>
			{
				sd3dSolid box = doc.AddSolidBox(new Point3D(1, 2, 3), 10, 8, 6);
				Assert.Contains(box, doc.Entities);
				Assert.Equal(6, box.Faces.Count);
				foreach (sd3dFace face in box.Faces)
				{
					Assert.Equal(4, face.VertexList.Count);
				}
				Assert.Equal(8, box.Vertices.Count);
				AssertBox(box, -4, -2, 0, 6, 6, 6);
				Assert.True(Inside(box, 2.3, 3.9, 1.1));
				Assert.False(Inside(box, 7.3, 3.9, 1.1));
				Assert.False(Inside(box, 2.3, 3.9, 6.7));
				AssertFacesPointOutward(box);

				sd3dSolid sphere = doc.AddSolidSphere(new Point3D(20, 0, 0), 5);
				AssertBox(sphere, 15, -5, -5, 25, 5, 5);
				Assert.True(Inside(sphere, 21.1, 0.7, 1.3));
				Assert.False(Inside(sphere, 24.1, 3.9, 0.3));
			});
		}

		[Fact]
		public void EndPointSnapOnAPlacedBoxTakesTheDrawnCorner()
		{
			WithDocument(doc =>
			{
				sd3dSolid box = doc.AddSolidBox(new Point3D(1, 2, 3), 10, 8, 6);
				doc.Osnap.EndPoint = true;
				doc.Osnap.Center = false;
				Point3D corner = new Point3D(6, 6, 6);
				Point3D w = doc.Renderer.GetWindowPointEx(corner);
				doc.GetActiveViewport().GetSnapToEx(new Point2D(w.X, w.Y), 5, new List<sdSelectBase> { box });
				AssertPoint(corner, doc.Osnap.WorldPoint);
			});
		}

		// Two 10-unit boxes: A spans [-5,5] on every axis, B spans [0,10].
		static sd3dSolid BoxA(sdDrawArea doc) { return doc.CreateSolidBox(new Point3D(0, 0, 0), 10, 10, 10); }
		static sd3dSolid BoxB(sdDrawArea doc) { return doc.CreateSolidBox(new Point3D(5, 5, 5), 10, 10, 10); }

		[Fact]
		public void UnionOfOverlappingBoxesCoversBoth()
		{
			WithDocument(doc =>
			{
				sd3dSolid u = doc.AddSolidOpUnion(BoxA(doc), BoxB(doc));
				Assert.NotNull(u);
				Assert.Contains(u, doc.Entities);
				// Each box keeps three whole faces and three L-shaped ones.
				Assert.Equal(12, u.Faces.Count);
				AssertBox(u, -5, -5, -5, 10, 10, 10);
				Assert.True(Inside(u, -4.1, -2.7, -3.3));  // only in A
				Assert.True(Inside(u, 8.3, 8.9, 7.1));     // only in B
				Assert.True(Inside(u, 2.3, 3.9, 1.1));     // in both
				Assert.False(Inside(u, 8.3, -2.7, 1.1));   // in neither
				Assert.False(Inside(u, -4.1, 8.9, 7.1));
				AssertFacesPointOutward(u);
			});
		}

		[Fact]
		public void SubtractionOfOverlappingBoxesCutsTheCorner()
		{
			WithDocument(doc =>
			{
				sd3dSolid d = doc.AddSolidOpSubtract(BoxA(doc), BoxB(doc));
				Assert.NotNull(d);
				Assert.Contains(d, doc.Entities);
				// Three whole faces of A, three notched ones and the three walls of the notch.
				Assert.Equal(9, d.Faces.Count);
				AssertBox(d, -5, -5, -5, 5, 5, 5);
				Assert.True(Inside(d, -4.1, -2.7, -3.3));
				Assert.True(Inside(d, 2.3, 3.9, -1.1));    // under the notch
				Assert.False(Inside(d, 2.3, 3.9, 1.1));    // in the notch
				Assert.False(Inside(d, 8.3, 8.9, 7.1));
				AssertFacesPointOutward(d);
			});
		}

		[Fact]
		public void SubtractingABarThatPiercesTheBoxLeavesASquareTunnel()
		{
			WithDocument(doc =>
			{
				// Box and bar are centred at z 100: the faces around the tunnel's mouth are sorted
				// by their normals, so away from the origin the tunnel must still be cut. The bar
				// spans x [-10,10] and y, z [-2,2] about that centre, so it goes in through the
				// box's x = -5 face and out through its x = 5 face, each left with a square hole.
				sd3dSolid bar = doc.CreateSolidBox(new Point3D(0, 0, 100), 20, 4, 4);
				sd3dSolid d = doc.AddSolidOpSubtract(doc.CreateSolidBox(new Point3D(0, 0, 100), 10, 10, 10), bar);
				Assert.NotNull(d);
				// Four whole faces of the box, the two holed ones and the four walls of the tunnel.
				Assert.Equal(10, d.Faces.Count);
				AssertBox(d, -5, -5, 95, 5, 5, 105);
				Assert.False(Inside(d, 0.3, 0.7, 101.1));  // in the tunnel
				Assert.True(Inside(d, 0.3, 0.7, 103.3));   // in the wall above it
				Assert.True(Inside(d, 4.1, 3.1, 98.7));    // beside it
				AssertFacesPointOutward(d);
			});
		}

		[Fact]
		public void IntersectionOfOverlappingBoxesIsTheSharedCube()
		{
			WithDocument(doc =>
			{
				sd3dSolid i = doc.AddSolidOpIntersect(BoxA(doc), BoxB(doc));
				Assert.NotNull(i);
				Assert.Equal(6, i.Faces.Count);
				AssertBox(i, 0, 0, 0, 5, 5, 5);
				Assert.True(Inside(i, 2.3, 3.9, 1.1));
				Assert.False(Inside(i, -4.1, -2.7, -3.3));
				Assert.False(Inside(i, 8.3, 8.9, 7.1));
				AssertFacesPointOutward(i);
			});
		}

		// Two 10-unit boxes standing on z = 0, so their tops and bottoms lie in the same planes:
		// A spans [-5,5] in x and y, and B (the box above) [0,10].
		static sd3dSolid FlatBoxA(sdDrawArea doc) { return doc.CreateSolidBox(new Point3D(0, 0, 5), 10, 10, 10); }
		
		[Fact]
		public void UnionAndSubtractionOfBoxesSharingTopAndBottomPlanes()
		{
			WithDocument(doc =>
			{
				sd3dSolid u = doc.CreateSolidOpUnion(FlatBoxA(doc), BoxB(doc));
				Assert.NotNull(u);
				// One top and one bottom face over both boxes, and eight walls.
				Assert.Equal(10, u.Faces.Count);
				AssertBox(u, -5, -5, 0, 10, 10, 10);
				Assert.True(Inside(u, -4.1, -2.7, 3.3));   // only in A
				Assert.True(Inside(u, 8.3, 8.9, 7.1));     // only in B
				Assert.True(Inside(u, 2.3, 3.9, 1.1));     // in both
				Assert.False(Inside(u, 8.3, -2.7, 1.1));   // in neither
				Assert.False(Inside(u, 2.3, 3.9, 10.7));   // above the shared top
				AssertFacesPointOutward(u);

				sd3dSolid d = doc.CreateSolidOpSubtract(FlatBoxA(doc), BoxB(doc));
				Assert.NotNull(d);
				// L-shaped top and bottom, A's four walls (two cut short) and the notch's two.
				Assert.Equal(8, d.Faces.Count);
				AssertBox(d, -5, -5, 0, 5, 5, 10);
				Assert.True(Inside(d, -4.1, -2.7, 3.3));
				Assert.True(Inside(d, 2.3, -3.9, 9.1));
				Assert.False(Inside(d, 2.3, 3.9, 1.1));    // in the notch, the full height
				Assert.False(Inside(d, 2.3, 3.9, 9.1));
				AssertFacesPointOutward(d);

				// A bar standing on A's top: the top keeps the bar's foot as a hole, and the holed
				// face is triangulated whole (the vertical line at (0.4, -4.1) crosses it).
				sd3dSolid t = doc.CreateSolidOpUnion(FlatBoxA(doc), doc.CreateSolidBox(new Point3D(0, 0, 15), 4, 4, 10));
				Assert.NotNull(t);
				Assert.Equal(11, t.Faces.Count);
				AssertBox(t, -5, -5, 0, 5, 5, 20);
				Assert.True(Inside(t, 0.4, -4.1, 3.3));
				Assert.True(Inside(t, 0.3, 0.7, 15.1));    // in the bar
				Assert.False(Inside(t, 4.1, 0.7, 15.1));   // beside it
				AssertFacesPointOutward(t);

				// A box standing on A's whole top cuts no face: A comes back whole, triangles too.
				sd3dSolid n = doc.CreateSolidOpSubtract(FlatBoxA(doc), doc.CreateSolidBox(new Point3D(0, 0, 15), 10, 10, 10));
				Assert.Equal(6, n.Faces.Count);
				AssertBox(n, -5, -5, 0, 5, 5, 10);
				AssertFacesPointOutward(n);
			});
		}

		// A circle drawn at z = 3 and extruded 10 up, once straight and once with a taper angle:
		// both solids stand on the circle's plane and reach 10 above it.
		[Fact]
		public void ExtrudingACircleAtAnElevationStartsOnItsPlaneWithOrWithoutTaper()
		{
			WithDocument(doc =>
			{
				sd3dSolid straight = doc.CreateSolidExtruded(doc.AddCircle(new Point3D(0, 0, 3), 2), 10);
				Assert.Equal(3, straight.GetBoundingBox().min.z, 6);
				Assert.Equal(13, straight.GetBoundingBox().max.z, 6);

				sd3dSolid tapered = doc.CreateSolidExtruded(doc.AddCircle(new Point3D(0, 0, 3), 2), 10, 5);
				Assert.Equal(3, tapered.GetBoundingBox().min.z, 6);
				Assert.Equal(13, tapered.GetBoundingBox().max.z, 6);
			});
		}

		[Fact]
		public void SubtractingACornerNotchWhoseEdgesLieOnTheBoxEdges()
		{
			WithDocument(doc =>
			{
				// The cut [3,5]x[3,5]x[8,10] shares A's top and two of its walls, so three of its
				// edges lie on A's edges.
				sd3dSolid d = doc.CreateSolidOpSubtract(FlatBoxA(doc), doc.CreateSolidBox(new Point3D(4, 4, 9), 2, 2, 2));
				Assert.NotNull(d);
				// A's six faces (three of them notched) and the notch's two walls and floor.
				Assert.Equal(9, d.Faces.Count);
				AssertBox(d, -5, -5, 0, 5, 5, 10);
				Assert.True(Inside(d, 4.1, 3.7, 7.3));     // under the notch
				Assert.True(Inside(d, 2.3, 4.1, 9.1));     // beside it
				Assert.False(Inside(d, 4.1, 3.7, 9.1));    // in the notch
				AssertFacesPointOutward(d);
			});
		}

		[Fact]
		public void UnionAndSubtractionOfBoxesTouchingFaceToFace()
		{
			WithDocument(doc =>
			{
				// B spans [5,15] in x, so its x = 5 face is A's x = 5 face turned the other way.
				sd3dSolid u = doc.CreateSolidOpUnion(FlatBoxA(doc), doc.CreateSolidBox(new Point3D(10, 0, 5), 10, 10, 10));
				Assert.NotNull(u);
				AssertBox(u, -5, -5, 0, 15, 5, 10);
				Assert.True(Inside(u, 4.9, 0.3, 3.3));
				Assert.True(Inside(u, 5.1, 0.3, 3.3));
				Assert.False(Inside(u, 15.3, 0.3, 3.3));
				AssertFacesPointOutward(u);

				// Subtracting it cuts nothing: A comes back whole.
				sd3dSolid d = doc.CreateSolidOpSubtract(FlatBoxA(doc), doc.CreateSolidBox(new Point3D(10, 0, 5), 10, 10, 10));
				Assert.Equal(6, d.Faces.Count);
				AssertBox(d, -5, -5, 0, 5, 5, 10);
				AssertFacesPointOutward(d);
			});
		}

		[Fact]
		public void ExtrusionWithATaperAngleNarrowsTheTop()
		{
			WithDocument(doc =>
			{
				sdLwPolyline square = doc.CreateLwPolyline();
				square.AddVertex(new Point3D(0, 0, 0));
				square.AddVertex(new Point3D(10, 0, 0));
				square.AddVertex(new Point3D(10, 10, 0));
				square.AddVertex(new Point3D(0, 10, 0));
				square.Closed = true;
				// tan(angle) = 0.1: over a height of 10 each side comes in by 1.
				sd3dSolid s = doc.AddSolidExtruded(square, 10, Math.Atan(0.1) * 180 / Math.PI);
				Assert.NotNull(s);
				AssertBox(s, 0, 0, 0, 10, 10, 10);
				foreach (sd3dVertex v in s.Vertices)
				{
					Point3D p = v.rationalPoint.To3D;
					if (Math.Abs(p.z - 10) < 1e-9)
					{
						Assert.True(Math.Abs(p.x - 1) < 1e-6 || Math.Abs(p.x - 9) < 1e-6, "top x " + p.x);
						Assert.True(Math.Abs(p.y - 1) < 1e-6 || Math.Abs(p.y - 9) < 1e-6, "top y " + p.y);
					}
				}
			});
		}

		/// <summary>
		/// A planar mesh built from an outline is triangulated: a 10 x 10 square gives two
		/// triangles covering its area, and with a 4 x 4 square hole in it eight triangles that
		/// leave the hole open.
		/// </summary>
		[Fact]
		public void PlanarMeshOfAnOutlineWithOrWithoutAHoleHasItsTriangles()
		{
			WithDocument(doc =>
			{
				List<Point2D> outline = new List<Point2D> { new Point2D(0, 0), new Point2D(10, 0), new Point2D(10, 10), new Point2D(0, 10) };
				Polygon hole = new Polygon();
				hole.profile.AddRange(new[] { new Point2D(3, 3), new Point2D(7, 3), new Point2D(7, 7), new Point2D(3, 7) });
				Polygons holes = new Polygons();
				holes.Add(hole);

				sdPolyface plain = doc.BuildPlanarMesh(true, null, outline);
				Assert.Contains(plain, doc.Entities);
				Assert.Equal(2, plain.FaceList.Count);
				Assert.Equal(100, MeshArea(plain), 6);

				sdPolyface holed = doc.BuildPlanarMesh(true, holes, outline);
				Assert.Equal(8, holed.FaceList.Count);
				Assert.Equal(84, MeshArea(holed), 6);
			});
		}

		static double MeshArea(sdPolyface mesh)
		{
			double area = 0;
			foreach (norvoTia.MeshIndex.Face3d face in mesh.FaceList)
			{
				Point3D a = mesh.VertexList[face.RealIndex[0]], b = mesh.VertexList[face.RealIndex[1]], c = mesh.VertexList[face.RealIndex[2]];
				area += Math.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2;
			}
			return area;
		}

		/// <summary>
		/// The unique view of a vertex list refuses a batch that holds one vertex twice, as an
		/// array or as a list, and is left as it was.
		/// </summary>
		[Fact]
		public void UniqueVertexListRefusesABatchHoldingAVertexTwice()
		{
			WithDocument(doc =>
			{
				Point3DList points = new Point3DList();
				points.Add(new Point3D(0, 0, 0));
				sdVertex vertex = doc.AddPolyface(points).Vertices[0];
				VertexL unique = VertexL.Unique(new VertexL());
				Assert.Throws<ArgumentException>(() => unique.AddRange(new[] { vertex, vertex }));
				Assert.Throws<ArgumentException>(() => unique.AddRange(new VertexL(new[] { vertex, vertex })));
				Assert.Empty(unique);
			});
		}

		/// <summary>
		/// A box whose top is cut along its diagonal into two coplanar triangles gets one whole
		/// top back when the two are merged after a subtraction, as after a union, and the
		/// diagonal leaves the solid.
		/// </summary>
		[Fact]
		public void MergingASplitTopAfterSubtractionGivesTheBoxItsWholeTopBack()
		{
			WithDocument(doc =>
			{
				sd3dSolid box = doc.CreateSolidBox(new Point3D(0, 0, 0), 10, 10, 10);
				sd3dFace top = box.Faces.Find(f => f.GetRationalNormal().To3D.z > 0);
				List<sd3dEdgePointer> p = top.EdgePointers2;
				sd3dEdge diagonal = new sd3dEdge(p[0].FirstVertex(), p[2].FirstVertex());
				box.Edges.Add(diagonal);
				Solids.FaceSplitting.FaceSplitter splitter = new Solids.FaceSplitting.FaceSplitter(top);
				box.RemoveFace(top);
				// The halves run p0, p1 and the diagonal back, and p2, p3 and the diagonal forward.
				for (int h = 0; h < 2; h++)
				{
					sd3dFace half = new sd3dFace();
					half.Plane2.CopyFrom(top.Plane2);
					for (int i = 2 * h; i < 2 * h + 2; i++)
					{
						p[i].GetEdge().RemoveFacePointer(top);
						half.AddEdgePointer(p[i].GetEdge(), p[i].get_dir());
						half.VertexList.Add(p[i].FirstVertex());
					}
					half.AddEdgePointer(diagonal, h == 1);
					half.VertexList.Add(p[2 * h + 2 & 3].FirstVertex());
					box.AddFace(half);
					splitter.Faces.Add(half);
				}
				Assert.True(splitter.ApplyFaceSplit(box, BooleanOperations.BooleanOperation2.Subtraction, new List<sd3dFace>()));
				Assert.Equal(6, box.Faces.Count);
				Assert.Equal(4, box.Faces.Find(f => f.GetRationalNormal().To3D.z > 0).EdgePointers2.Count);
				Assert.DoesNotContain(diagonal, box.Edges);
			});
		}

		/// <summary>
		/// Collinear edges of a face are joined across the place where its edge list starts: a
		/// square whose bottom side is held as three edges, the first of them starting mid-side,
		/// keeps one bottom edge.
		/// </summary>
		[Fact]
		public void CollinearEdgesAcrossTheStartOfTheEdgeListJoinIntoOne()
		{
			WithDocument(doc =>
			{
				double[,] xy = { { 4, 0 }, { 7, 0 }, { 10, 0 }, { 10, 10 }, { 0, 10 }, { 0, 0 } };
				sd3dVertex[] v = new sd3dVertex[6];
				for (int i = 0; i < 6; i++)
				{
					v[i] = new sd3dVertex(new Point3DRat(new Point3D(xy[i, 0], xy[i, 1], 0)), null);
				}
				sd3dFace face = new sd3dFace();
				for (int i = 0; i < 6; i++)
				{
					face.AddEdgePointer(new sd3dEdge(v[i], v[(i + 1) % 6]), true);
				}
				face.GroupCollinearEdges(null);
				Assert.Equal(4, face.EdgePointers2.Count);
			});
		}
	}
}
