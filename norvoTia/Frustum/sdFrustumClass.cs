/*
 * Builds four side planes from a screen rectangle and tests points, spheres and segments against
 * them. The constructor sets up the renderer's matrices and unprojects rectangle corners at depths
 * 0.499 and 0.5. It then builds each plane from three of those world points and flattens the
 * planes into planeValues, four numbers per plane. No plane bounds depth. The point and sphere
 * tests read planeValues, while LineInFrustum and DrawDebugPlanes use the sdPlane objects.
 */
using norvoTia.sdGeometry;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
#pragma warning disable CS1591

namespace norvoTia.Frustum;

[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
public class sdFrustumClass {
  internal double[] planeValues;
  sdPlane[] planes;
  /// <summary>
  /// center and radius (the rectangle width) are read only by LineIntersectsSphere.
  /// </summary>
  Point2D center;
  double radius;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public sdFrustumClass(Point2D pt, double x, double y, double w, double h, External.Rendering.IRenderer render) {
    this.planeValues = new double[16];
    this.planes = new sdPlane[4];
    // The corner unprojection below follows this matrix setup.
    render.SetMatrixMode();
    render.ActiveViewMultiplyMatrix(false);
    this.radius = w;
    this.center = pt;
    // Each plane passes through two near corners on one rectangle edge and one far corner on that
    // same edge, which is why only two far corners are computed.
    Point3D nearCorner00 = render.GetWorldPointEx(new Point3D(x, y, 0.499));
    Point3D nearCorner10 = render.GetWorldPointEx(new Point3D(x + w, y, 0.499));
    Point3D nearCorner11 = render.GetWorldPointEx(new Point3D(x + w, y + h, 0.499));
    Point3D nearCorner01 = render.GetWorldPointEx(new Point3D(x, y + h, 0.499));
    Point3D farCorner10 = render.GetWorldPointEx(new Point3D(x + w, y, 0.5));
    Point3D farCorner01 = render.GetWorldPointEx(new Point3D(x, y + h, 0.5));
    this.planes[0] = new sdPlane();
    this.planes[0].Set(farCorner01, nearCorner01, nearCorner00);
    this.planes[1] = new sdPlane();
    this.planes[1].Set(farCorner10, nearCorner10, nearCorner11);
    this.planes[2] = new sdPlane();
    this.planes[2].Set(farCorner01, nearCorner11, nearCorner01);
    this.planes[3] = new sdPlane();
    this.planes[3].Set(farCorner10, nearCorner00, nearCorner10);
    int valueIndex = 0;
    for (int i = 0; i < 4; i++) {
      this.planeValues[valueIndex++] = this.planes[i].NormalX;
      this.planeValues[valueIndex++] = this.planes[i].NormalY;
      this.planeValues[valueIndex++] = this.planes[i].NormalZ;
      this.planeValues[valueIndex++] = this.planes[i].Distance;
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool SphereInFrustum(double x, double y, double z, double radius) {
    int planeOffset = 0;
    for (int i = 0; i < 4; i++) {
      double signedDist = this.planeValues[planeOffset] * x + this.planeValues[planeOffset + 1] * y + this.planeValues[planeOffset + 2] * z + this.planeValues[planeOffset + 3];
      // With radius 1, a distance of -1 is accepted and -1.5 rejected.
      if (signedDist <= 0.0 && Math.Abs(signedDist) > radius) {
        return false;
      }
      planeOffset += 4;
    }
    return true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool LineInFrustum(Point3D ptB, Point3D ptE) {
    // A segment shorter than 1E-05 is treated as a single point. Otherwise either endpoint being
    // inside suffices, and failing that, a crossing with one of the planes must lie inside.
    if (ptB.Distance(ptE) < 1E-05) {
      return this.PointInFrustum(ptB.x, ptB.y, ptB.z);
    }
    if (this.PointInFrustum(ptB.x, ptB.y, ptB.z)) {
      return true;
    }
    if (this.PointInFrustum(ptE.x, ptE.y, ptE.z)) {
      return true;
    }
    double minIpos = 1E-05;
    Line3D line3D = new Line3D(ptB, ptE);
    for (int i = 0; i < this.planes.Length; i++) {
      Point3D crossPoint = this.planes[i].intersectPoint(ptB, ptE);
      double ipos = line3D.GetIpos(crossPoint);
      // A crossing counts only when its GetIpos value lies in [1E-05, 1.0) and the crossing point
      // passes the tolerant point test.
      if (ipos >= minIpos && ipos < 1.0 && this.PointInFrustum(crossPoint.x, crossPoint.y, crossPoint.z)) {
        return true;
      }
    }
    return false;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool PointInFrustum(double x, double y, double z) {
    // The tolerance lets points slightly outside pass: a distance of -0.00005 is accepted and
    // -0.0002 rejected. Points exactly on a plane count as inside.
    double minDist = -0.0001;
    int planeOffset = 0;
    for (int i = 0; i < 4; i++) {
      if (this.planeValues[planeOffset] * x + this.planeValues[planeOffset + 1] * y + this.planeValues[planeOffset + 2] * z + this.planeValues[planeOffset + 3] < minDist) {
        return false;
      }
      planeOffset += 4;
    }
    return true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal void DrawDebugPlanes(External.Rendering.IRenderer renderer) {
    // One list is reused and cleared for each plane, and each plane is drawn from its first three
    // enclose points with the colour array {1, 0, 0}.
    Point3DList trianglePoints = new Point3DList();
    for (int i = 0; i < 4; i++) {
      Point3D[] enclosePoints = this.planes[i].GetEnclosePoints();
      trianglePoints.Clear();
      trianglePoints.Add(enclosePoints[0]);
      trianglePoints.Add(enclosePoints[1]);
      trianglePoints.Add(enclosePoints[2]);
      renderer.DrawTriangle(trianglePoints, new float[] { 1f, 0f, 0f });
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal bool LineIntersectsSphere(Point3D start, Point3D end) {
    double mu1 = 0.0;
    double mu2 = 0.0;
    // The sphere is centred at (center.x, center.y, 0), and the segment counts as hitting only
    // when either returned parameter lies in [0, 1].
    bool hit = sdMath.RaySphere(start, end, new Point3D(this.center.x, this.center.y, 0.0), this.radius, ref mu1, ref mu2);
    if (!hit) {
      return false;
    }
    if (mu1 >= 0.0 && mu1 <= 1.0 || mu2 >= 0.0 && mu2 <= 1.0) {
      return true;
    }
    return false;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  static sdFrustumClass() {
    // Same license check as sdFrustum, run once before the type is first used.
    LicenseManager.Validate(typeof(sdFrustumClass));
  }
}
