/*
 * Triangulates an outline polygon with holes by advancing from a queue of edges. Execute copies
 * the outline and hole vertices into vertList and queues their boundary edges. For each queued
 * edge it picks the lowest-indexed vertex whose two new edges cross no known segment. Triangles
 * inside the outline and outside all holes are kept, and their new edges are queued in turn. The
 * instance fields accumulate, and duplicateIndex.Add throws on a repeated key, so each instance
 * supports one Execute call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.sdGeometry;
namespace norvoTia.sdGeometry
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  public class PolygonExt
  {
    /// <summary>
    /// Outline polygon; only declared and initialised here.
    /// </summary>
    public Polygon face = new Polygon();

    /// <summary>
    /// Polygon collection; only declared and initialised here.
    /// </summary>
    public Polygons shellist = new Polygons();

    /// <summary>
    /// LicenseManager.Validate throws LicenseException when no valid license is granted, so the
    /// type cannot be initialised without one; the other classes below follow the same pattern.
    /// </summary>
    static PolygonExt()
    {
      LicenseManager.Validate(typeof(PolygonExt));
    }
  }
}
namespace norvoTia.Triangulation
{
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  public class Triangulationclass
  {
    private List<Polygon> polygons = new List<Polygon>();

    /// <summary>
    /// Every input vertex in input order: outline first, then each hole. Triangle corners and
    /// LineIdx endpoints index into this list.
    /// </summary>
    public Point2DList vertList = new Point2DList();

    /// <summary>
    /// Every segment used for crossing tests: boundary edges plus each triangle edge added later.
    /// Unlike the work queue, it is never shrunk.
    /// </summary>
    private List<LineIdx> allLines = new List<LineIdx>();

    /// <summary>
    /// Output triangles, holding vertex indices into vertList.
    /// </summary>
    public List<TriangleClass> triangles = new List<TriangleClass>();

    /// <summary>
    /// Maps each vertex index to an IndexContainer of every index at the same position, starting
    /// with itself.
    /// </summary>
    private Hashtable duplicateIndex = new Hashtable();

    /// <summary>
    /// Known edges, each stored under a string key for both vertex orders. IsIntersecting uses a
    /// key hit to skip the crossing test.
    /// </summary>
    private Hashtable lineKeys = new Hashtable();

    static Triangulationclass()
    {
      LicenseManager.Validate(typeof(Triangulationclass));
    }

    public void Execute(Polygon poly, List<Polygon> opening)
    {
      List<LineIdx> list = new List<LineIdx>();
      int nextIndex = 0;
      // Outline vertex i gets index i and edge i→(i+1)%n, so the last edge closes to 0; for n=4
      // the edges are 0-1, 1-2, 2-3 and 3-0.
      for (int index = 0; index < poly.profile.Count; ++index)
      {
        list.Add(new LineIdx(index, (index + 1) % poly.profile.Count));
        allLines.Add(new LineIdx(index, (index + 1) % poly.profile.Count));
        vertList.Add(poly.profile[index]);
        ++nextIndex;
      }
      // Hole vertices are appended after the outline, each hole as a consecutive run. With a
      // 4-vertex outline and a 3-vertex hole, the hole edges are 4-5, 5-6 and 6-4, because
      // (2+1)%3+4 = 4.
      for (int index1 = 0; index1 < opening.Count; ++index1)
      {
        Polygon polygon = opening[index1];
        // holeStart is the first index of this hole, so the closing edge wraps back to that index
        // rather than to 0.
        int holeStart = nextIndex;
        for (int index2 = 0; index2 < polygon.profile.Count; ++index2)
        {
          list.Add(new LineIdx(nextIndex, (index2 + 1) % polygon.profile.Count + holeStart));
          allLines.Add(new LineIdx(nextIndex, (index2 + 1) % polygon.profile.Count + holeStart));
          vertList.Add(polygon.profile[index2]);
          ++nextIndex;
        }
      }
      // Each boundary edge is keyed in both orders. Hashtable.Add throws on an existing key, so
      // the input edges must be distinct, for example no polygon with only two vertices.
      for (int index = 0; index < list.Count; ++index)
      {
        string str = list[index].StartIdx.ToString() + Resources.StringTable.GetString2(78) + list[index].EndIdx.ToString();
        lineKeys.Add(str, list[index]);
        string endIdx = list[index].EndIdx.ToString();
        string source = Resources.StringTable.GetString2(78);
        string startIdx = list[index].StartIdx.ToString();
        string text = endIdx + source + startIdx;
        lineKeys.Add(text, list[index]);
      }
      // Pairwise position comparison. If hole vertex 5 lies on outline vertex 1, the entry for 1
      // is [1,5] and the entry for 5 is [5,1].
      for (int index1 = 0; index1 < vertList.Count; ++index1)
      {
        List<int> intList = new List<int>();
        intList.Add(index1);
        for (int index2 = 0; index2 < vertList.Count; ++index2)
        {
          if (index1 != index2)
          {
            Point2D point2D = vertList[index1];
            if (point2D.Equal(vertList[index2]))
              intList.Add(index2);
          }
        }
        IndexContainer indexContainer = new IndexContainer();
        indexContainer.idx.AddRange(intList);
        duplicateIndex.Add(index1, indexContainer);
      }
      // Float segments must exist before IsIntersecting reads allLines[i].line.
      for (int index = 0; index < allLines.Count; ++index)
        allLines[index].MakeLine(vertList);
      // Work queue: the front edge is processed and then removed, while new triangle edges join
      // the back.
      while (list.Count > 0)
      {
        int thirdIndex = -1;
        bool found = false;
        // Takes the first vertex by index that meets four conditions: it does not coincide with
        // either endpoint, neither new edge crosses a known segment, and the triangle has not been
        // built yet.
        for (int index = 0; index < vertList.Count; ++index)
        {
          if (index != list[0].StartIdx && index != list[0].EndIdx)
          {
            Point2D point2D = vertList[index];
            if (!point2D.Equal(vertList[list[0].StartIdx]) && !vertList[index].Equal(vertList[list[0].EndIdx]) && (!IsIntersecting(list[0].StartIdx, index) && !IsIntersecting(list[0].EndIdx, index)) && !IsTriangleExisting(list[0].StartIdx, list[0].EndIdx, index))
            {
              thirdIndex = index;
              found = true;
              break;
            }
          }
        }
        if (found)
        {
          TriangleClass triangleClass = new TriangleClass(list[0].StartIdx, list[0].EndIdx, thirdIndex);
          // Triangles lying in a hole or outside the outline, as across the notch of a concave
          // outline, are discarded without adding edges, so such regions are never grown from.
          if (!this.IsInHoles(opening, triangleClass) && !this.IsOutsideOutline(poly, triangleClass))
          {
            // The duplicate indices are filled before the triangle is stored, so
            // IsTriangleExisting also matches a triangle built from coincident copies of its
            // corners.
            triangleClass.MakeDuplicate(duplicateIndex);
            triangles.Add(triangleClass);
            // ContainsLine checks only the edges still queued. The keys are added under a Contains
            // guard because a boundary edge or an earlier edge may already own them.
            if (!ContainsLine(list[0].EndIdx, thirdIndex, list))
            {
              LineIdx lineIdx = new LineIdx(thirdIndex, list[0].EndIdx);
              list.Add(lineIdx);
              string str = thirdIndex.ToString() + Resources.StringTable.GetString2(78) + list[0].EndIdx.ToString();
              if (!lineKeys.Contains(str))
                lineKeys.Add(str, lineIdx);
              string endIdx = list[0].EndIdx.ToString();
              string source = Resources.StringTable.GetString2(78);
              string startIdx = thirdIndex.ToString();
              string text = endIdx + source + startIdx;
              if (!lineKeys.Contains(text))
                lineKeys.Add(text, lineIdx);
            }
            if (!ContainsLine(list[0].StartIdx, thirdIndex, list))
            {
              LineIdx lineIdx = new LineIdx(list[0].StartIdx, thirdIndex);
              list.Add(lineIdx);
              string str = thirdIndex.ToString() + Resources.StringTable.GetString2(78) + list[0].StartIdx.ToString();
              if (!lineKeys.Contains(str))
                lineKeys.Add(str, lineIdx);
              string startIdx = list[0].StartIdx.ToString();
              string source = Resources.StringTable.GetString2(78);
              string endIdx = thirdIndex.ToString();
              string text = startIdx + source + endIdx;
              if (!lineKeys.Contains(text))
                lineKeys.Add(text, lineIdx);
            }
            // The new edges become obstacles for later crossing tests even when they were not
            // queued.
            AddIntersectedLines(list[0].EndIdx, thirdIndex);
            AddIntersectedLines(list[0].StartIdx, thirdIndex);
          }
        }
        // The front edge is dropped whether or not a triangle was found, so an edge with no valid
        // third vertex is simply abandoned.
        list.RemoveAt(0);
      }
    }

    /// <summary>
    /// Tests the midpoints of the three edges rather than the corners, because the corners usually
    /// lie on a hole boundary. Returns true as soon as any midpoint is IN any hole.
    /// </summary>
    public bool IsInHoles(List<Polygon> holes, TriangleClass tri)
    {
      Point2DList midpoints = new Point2DList();
      midpoints.Add(vertList[tri.idx[0]].midPoint(vertList[tri.idx[1]]));
      midpoints.Add(vertList[tri.idx[1]].midPoint(vertList[tri.idx[2]]));
      midpoints.Add(vertList[tri.idx[2]].midPoint(vertList[tri.idx[0]]));
      for (int index1 = 0; index1 < midpoints.Count; ++index1)
      {
        for (int index2 = 0; index2 < holes.Count; ++index2)
        {
          PolygonContainSts polygonContainSts = holes[index2].ContainTest(midpoints[index1]);
          if (polygonContainSts == PolygonContainSts.IN)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Tested by the same edge midpoints as IsInHoles: any midpoint outside the outline is enough.
    /// </summary>
    private bool IsOutsideOutline(Polygon outline, TriangleClass tri)
    {
      for (int index = 0; index < tri.idx.Count; ++index)
      {
        if (outline.ContainTest(vertList[tri.idx[index]].midPoint(vertList[tri.idx[(index + 1) % tri.idx.Count]])) == PolygonContainSts.OUT)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Appends the undirected segment a-b to allLines unless a segment with the same endpoints, in
    /// either order, is already there, and builds its float line at once.
    /// </summary>
    public void AddIntersectedLines(int a, int b)
    {
      for (int index = 0; index < allLines.Count; ++index)
      {
        if (allLines[index].IsEqual(a, b))
          return;
      }
      LineIdx lineIdx = new LineIdx(a, b);
      allLines.Add(lineIdx);
      lineIdx.MakeLine(vertList);
    }

    /// <summary>
    /// Matches by index sets through each stored triangle's idxDuplicate, so corner order does not
    /// matter.
    /// </summary>
    private bool IsTriangleExisting(int a, int b, int c)
    {
      List<int> intList = new List<int>();
      intList.Add(a);
      intList.Add(b);
      intList.Add(c);
      for (int index = 0; index < triangles.Count; ++index)
      {
        if (triangles[index].IsEqual(intList))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Undirected membership test over the given list only.
    /// </summary>
    private bool ContainsLine(int a, int b, List<LineIdx> list)
    {
      for (int index = 0; index < list.Count; ++index)
      {
        if (list[index].IsEqual(a, b))
          return true;
      }
      return false;
    }

    /// <summary>
    /// A key hit means a-b is already a known edge, so it counts as non-crossing. Otherwise a-b
    /// crosses only a segment whose minY is below its maxY and that meets it with Ua strictly
    /// between 0 and 1. A crossing exactly at a or b, as with segments sharing a vertex, is
    /// therefore ignored.
    /// </summary>
    private bool IsIntersecting(int a, int b)
    {
      if (lineKeys.Contains(a.ToString() + Resources.StringTable.GetString2(78) + b.ToString()))
        return false;
      LineFloat a0 = new LineFloat(vertList[a], vertList[b]);
      a0.Update();
      PointFloat silang = new PointFloat();
      float Ua = 0.0f;
      float Ub = 0.0f;
      for (int index = 0; index < allLines.Count; ++index)
      {
        if (a0.maxY > (double) allLines[index].line.minY && a0.LineIntersectionLimit(allLines[index].line, ref silang, ref Ua, ref Ub) && ((double) Ua > 0.0 && (double) Ua < 1.0))
          return true;
      }
      return false;
    }
  }
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  public class IndexContainer
  {
    /// <summary>
    /// Vertex indices sharing one position; the first is the owning index.
    /// </summary>
    public List<int> idx = new List<int>();

    static IndexContainer()
    {
      LicenseManager.Validate(typeof(IndexContainer));
    }
  }
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  public class TriangleClass
  {
    /// <summary>
    /// Union of the duplicate sets of the three corners, filled by MakeDuplicate. It stays empty
    /// until then, and IsEqual with a non-empty list then returns false.
    /// </summary>
    public List<int> idxDuplicate = new List<int>();

    public List<int> idx = new List<int>();

    static TriangleClass()
    {
      LicenseManager.Validate(typeof(TriangleClass));
    }

    public TriangleClass(int i, int j, int k)
    {
      idx.Add(i);
      idx.Add(j);
      idx.Add(k);
    }

    /// <summary>
    /// Every corner must be a key in the hash. A missing key makes the as-cast yield null, and
    /// AddRange throws on null.
    /// </summary>
    public void MakeDuplicate(Hashtable hash)
    {
      for (int index = 0; index < idx.Count; ++index)
      {
        IndexContainer indexContainer = hash[idx[index]] as IndexContainer;
        idxDuplicate.AddRange(indexContainer.idx);
      }
    }

    /// <summary>
    /// Returns true when every index in source appears among the duplicates; an empty source
    /// returns true.
    /// </summary>
    public bool IsEqual(List<int> source)
    {
      for (int index1 = 0; index1 < source.Count; ++index1)
      {
        bool found = false;
        for (int index2 = 0; index2 < idxDuplicate.Count; ++index2)
        {
          if (source[index1] == idxDuplicate[index2])
            found = true;
        }
        if (!found)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Position-based check: each point of tri must equal some corner of this triangle looked up in
    /// pList. Repeated points in tri can match the same corner.
    /// </summary>
    public bool IsEqual(Point2DList tri, Point2DList pList)
    {
      Point2DList corners = new Point2DList();
      corners.Add(pList[idx[0]]);
      corners.Add(pList[idx[1]]);
      corners.Add(pList[idx[2]]);
      for (int index1 = 0; index1 < tri.Count; ++index1)
      {
        bool found = false;
        for (int index2 = 0; index2 < corners.Count; ++index2)
        {
          if (corners[index2].Equal(tri[index1]))
            found = true;
        }
        if (!found)
          return false;
      }
      return true;
    }
  }
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  public class LineIdx
  {
    public int StartIdx = 0;

    public int EndIdx = 0;

    /// <summary>
    /// Float copy of the segment. It stays null until MakeLine runs.
    /// </summary>
    public LineFloat line;

    static LineIdx()
    {
      LicenseManager.Validate(typeof(LineIdx));
    }

    public LineIdx(int a, int b)
    {
      StartIdx = a;
      EndIdx = b;
    }

    public bool IsContainPoint(int idx)
    {
      return StartIdx == idx || EndIdx == idx;
    }

    public void MakeLine(Point2DList vertList)
    {
      line = new LineFloat(vertList[StartIdx], vertList[EndIdx]);
    }

    /// <summary>
    /// Undirected comparison: (2,5) equals (5,2).
    /// </summary>
    public bool IsEqual(int a, int b)
    {
      if (a == StartIdx && b == EndIdx || a == EndIdx && b == StartIdx)
        return true;
      return false;
    }
  }
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  public class PointFloat
  {
    public float x = 0.0f;

    public float y = 0.0f;

    static PointFloat()
    {
      LicenseManager.Validate(typeof(PointFloat));
    }

    public PointFloat()
    {
    }

    public PointFloat(float a, float b)
    {
      x = a;
      y = b;
    }
  }
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  public class LineFloat
  {
    public PointFloat Start = new PointFloat();

    public PointFloat End = new PointFloat();

    private float deltaX = 0.0f;

    private float deltaY = 0.0f;

    public float minY = 0.0f;

    public float maxY = 0.0f;

    static LineFloat()
    {
      LicenseManager.Validate(typeof(LineFloat));
    }

    public LineFloat(Point2D a, Point2D b)
    {
      Start = new PointFloat((float) a.x, (float) a.y);
      End = new PointFloat((float) b.x, (float) b.y);
      Update();
    }

    /// <summary>
    /// Must be rerun after Start or End changes. The deltas feed the intersection maths, and
    /// minY/maxY feed the early filter in IsIntersecting.
    /// </summary>
    public void Update()
    {
      deltaX = End.x - Start.x;
      deltaY = End.y - Start.y;
      if (Start.y > (double) End.y)
      {
        maxY = Start.y;
        minY = End.y;
      }
      else
      {
        maxY = End.y;
        minY = Start.y;
      }
    }

    /// <summary>
    /// Ub is the position along the other line and Ua the position along this one. For this line
    /// (0,0)-(2,0) and the other (1,-1)-(1,1), Ub = -2/-4 = 0.5, pt = (1,0) and Ua = 1/2 = 0.5, so
    /// it returns true. For parallel lines the float division yields infinity or NaN, and both lead
    /// to false.
    /// </summary>
    public bool LineIntersectionLimit(LineFloat line, ref PointFloat pt, ref float Ua, ref float Ub)
    {
      Ub = ((line.Start.y - Start.y) * deltaX - (line.Start.x - Start.x) * deltaY) / (line.deltaX * deltaY - line.deltaY * deltaX);
      if ((double) Ub < 0.0 || (double) Ub > 1.0)
      {
        Ua = 0.0f;
        Ub = 0.0f;
        return false;
      }
      pt.x = line.deltaX * Ub + line.Start.x;
      pt.y = line.deltaY * Ub + line.Start.y;
      // A nearly vertical line measures Ua along y, which avoids dividing by a tiny x span.
      if (Math.Abs(deltaX) < 0.1)
      {
        Ua = (pt.y - Start.y) / deltaY;
      }
      else
      {
        Ua = (pt.x - Start.x) / deltaX;
      }
      if ((double) Ua >= 0.0 && (double) Ua <= 1.0)
        return true;
      return false;
    }

    /// <summary>
    /// The same computation on four explicit points. silang receives the crossing point, and Ua and
    /// Ub are always assigned.
    /// </summary>
    public bool LineIntersectionLimit(PointFloat a0, PointFloat a1, PointFloat b0, PointFloat b1, ref PointFloat silang, out float Ua, out float Ub)
    {
      Ub = ((b0.y - a0.y) * (a1.x - a0.x) - (b0.x - a0.x) * (a1.y - a0.y)) / ((b1.x - b0.x) * (a1.y - a0.y) - (b1.y - b0.y) * (a1.x - a0.x));
      if ((double) Ub < 0.0 || (double) Ub > 1.0)
      {
        Ua = 0.0f;
        Ub = 0.0f;
        return false;
      }
      silang.x = (b1.x - b0.x) * Ub + b0.x;
      silang.y = (b1.y - b0.y) * Ub + b0.y;
      if (Math.Abs(a1.x - a0.x) < 0.1)
      {
        float num = (silang.y - a0.y) / (a1.y - a0.y);
        Ua = num;
      }
      else
      {
        float num = (silang.x - a0.x) / (a1.x - a0.x);
        Ua = num;
      }
      if ((double) Ua >= 0.0 && (double) Ua <= 1.0)
        return true;
      return false;
    }
  }
}
