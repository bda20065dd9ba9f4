/*
 * Links line segments end to end into a closed loop and returns the loop's corner points in walk
 * order. ChainPoints starts at the first segment's Start point. It steps to that segment's other
 * end with GetNextPoint, then asks FindUnvisitedNeighbor for an unvisited segment touching that
 * end, and stops once the walk comes back to the starting point. The Visited flag on each segment
 * is the state these calls share, and flags set during a walk stay set afterwards. SharesEndpoint
 * is a separate endpoint test that the walk does not call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Outlines
{
  [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
  internal class EdgeSegment
  {
    internal norvoTia.sdGeometry.Line3D Line;
    internal bool Visited;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EdgeSegment(norvoTia.sdGeometry.Line3D line)
    {
      this.Line = line;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static norvoTia.sdGeometry.Point3DList ChainPoints(List<EdgeSegment> segments)
    {
      // An empty list yields null, not an empty point list.
      if (segments.Count == 0)
        return null;
      norvoTia.sdGeometry.Point3DList walkPoints = new norvoTia.sdGeometry.Point3DList();
      norvoTia.sdGeometry.Point3DList result = new norvoTia.sdGeometry.Point3DList();
      EdgeSegment segment = segments[0];
      // Marking the first segment keeps FindUnvisitedNeighbor from choosing it again while the
      // loop is still open.
      segment.Visited = true;
      walkPoints.Add(segment.Line.Start);
      norvoTia.sdGeometry.Point3D point = segment.Line.Start;
      while (true)
      {
        // A null segment means no unvisited segment touched the last point, as with an open chain
        // or a gap. The whole walk is then dropped and null is returned.
        if (segment == null)
          return null;
        // Passing the point we arrived at makes GetNextPoint return the far end, so the walk keeps
        // moving forward. For a square A (0,0)-(1,0), B (1,0)-(1,1), C (1,1)-(0,1), D (0,1)-(0,0),
        // the walk goes from (0,0) to (1,0), (1,1) and (0,1). It then reaches (0,0) again and
        // stops, giving those four points.
        point = segment.GetNextPoint(point);
        if (point.Equal(walkPoints[0]))
          break;
        walkPoints.Add(point);
        EdgeSegment nextSegment = FindUnvisitedNeighbor(segment, segments, point);
        segment = nextSegment;
      }
      // The starting point appears only once, because the closing point breaks the loop before it
      // is added.
      for (int index = 0; index < walkPoints.Count; ++index)
        result.Add(walkPoints[index]);
      return result;
    }

    /// <summary>
    /// Returns the opposite endpoint to point; if point matches neither end, Start is returned.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public norvoTia.sdGeometry.Point3D GetNextPoint(norvoTia.sdGeometry.Point3D point)
    {
      if (this.Line.Start.Equal(point))
        return this.Line.End;
      else
        return this.Line.Start;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool SharesEndpoint(EdgeSegment other)
    {
      // True when any of the four start/end pairings match under Point3D.Equal.
      if (this.Line.Start.Equal(other.Line.Start) || this.Line.Start.Equal(other.Line.End) || (this.Line.End.Equal(other.Line.Start) || this.Line.End.Equal(other.Line.End)))
        return true;
      else
        return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static EdgeSegment FindUnvisitedNeighbor(EdgeSegment current, List<EdgeSegment> otherLines, norvoTia.sdGeometry.Point3D point)
    {
      for (int index = 0; index < otherLines.Count; ++index)
      {
        // The first unvisited match in list order wins and is claimed at once. Where three or more
        // segments meet at one point, the walk follows the match with the lowest index.
        if (!otherLines[index].Visited && (point.Equal(otherLines[index].Line.Start) || point.Equal(otherLines[index].Line.End)))
        {
          otherLines[index].Visited = true;
          return otherLines[index];
        }
      }
      return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static EdgeSegment()
    {
      LicenseManager.Validate(typeof (EdgeSegment));
    }
  }
}
