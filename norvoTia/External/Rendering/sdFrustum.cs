/*
 * Builds six clipping planes from a projection matrix and a model-view matrix, then tests points,
 * spheres and segments against them. CalculateFrustum must run first. It fills frustumPlanes in
 * double precision and copies the same values into the float arrays frustumMatrix and
 * frustumValues, which the tests read. The point tests use all six planes, while the sphere,
 * radius and intersection tests use only planes 0 to 3. Each plane is stored as normal x, y, z and
 * distance, normalized so that evaluating it gives a signed distance.
 */
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
#pragma warning disable CS1591

namespace norvoTia.External.Rendering;


[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
public class sdFrustum {

  /// <summary>
  /// Flat float copy of the six planes, with plane i at offsets 4*i to 4*i+3; the sphere tests and
  /// GetFrustumZoomValue read it.
  /// </summary>
  float[] frustumValues;
  float[,] frustumMatrix;
  /// <summary>
  /// One row per plane, with columns normal x, y, z and distance; a positive evaluation means the
  /// inner side of the plane.
  /// </summary>
  double[,] frustumPlanes;
  int[] viewport;

  /// <summary>
  /// Clears only viewport and frustumPlanes. After this, any method that reads frustumPlanes throws
  /// a NullReferenceException, while methods that read only frustumValues keep using the last
  /// values.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void Dispose() {

    viewport = null!;
    frustumPlanes = null!;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public sdFrustum() {
    // The arrays start zeroed, so until CalculateFrustum runs every plane evaluates to 0:
    // PointInFrustum returns false, and SphereInFrustum returns true for any positive radius.
    this.frustumValues = new float[24];
    this.frustumMatrix = new float[6, 4];
    this.frustumPlanes = new double[6, 4];
    this.viewport = new int[4];
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal void NormalizePlane(double[,] planes, int row) {
    // Dividing all four coefficients by the normal's length turns n·p + d into a distance in world
    // units; for example (0, 3, 4, 10) becomes (0, 0.6, 0.8, 2). A zero normal gives NaN or
    // infinities, not an exception.
    double normalLength = Math.Sqrt(planes[row, 0] * planes[row, 0] + planes[row, 1] * planes[row, 1] + planes[row, 2] * planes[row, 2]);
    planes[row, 0] /= normalLength;
    planes[row, 1] /= normalLength;
    planes[row, 2] /= normalLength;
    planes[row, 3] /= normalLength;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void CalculateFrustum(double[] proj, double[] modl) {
    // Both arrays are read as 16 values indexed 4*r + c, and clipMatrix[4*r + c] is row r of modl
    // times column c of proj.
    double[] clipMatrix = new double[16];
    clipMatrix[0] = modl[0] * proj[0] + modl[1] * proj[4] + modl[2] * proj[8] + modl[3] * proj[12];
    clipMatrix[1] = modl[0] * proj[1] + modl[1] * proj[5] + modl[2] * proj[9] + modl[3] * proj[13];
    clipMatrix[2] = modl[0] * proj[2] + modl[1] * proj[6] + modl[2] * proj[10] + modl[3] * proj[14];
    clipMatrix[3] = modl[0] * proj[3] + modl[1] * proj[7] + modl[2] * proj[11] + modl[3] * proj[15];
    clipMatrix[4] = modl[4] * proj[0] + modl[5] * proj[4] + modl[6] * proj[8] + modl[7] * proj[12];
    clipMatrix[5] = modl[4] * proj[1] + modl[5] * proj[5] + modl[6] * proj[9] + modl[7] * proj[13];
    clipMatrix[6] = modl[4] * proj[2] + modl[5] * proj[6] + modl[6] * proj[10] + modl[7] * proj[14];
    clipMatrix[7] = modl[4] * proj[3] + modl[5] * proj[7] + modl[6] * proj[11] + modl[7] * proj[15];
    clipMatrix[8] = modl[8] * proj[0] + modl[9] * proj[4] + modl[10] * proj[8] + modl[11] * proj[12];
    clipMatrix[9] = modl[8] * proj[1] + modl[9] * proj[5] + modl[10] * proj[9] + modl[11] * proj[13];
    clipMatrix[10] = modl[8] * proj[2] + modl[9] * proj[6] + modl[10] * proj[10] + modl[11] * proj[14];
    clipMatrix[11] = modl[8] * proj[3] + modl[9] * proj[7] + modl[10] * proj[11] + modl[11] * proj[15];
    clipMatrix[12] = modl[12] * proj[0] + modl[13] * proj[4] + modl[14] * proj[8] + modl[15] * proj[12];
    clipMatrix[13] = modl[12] * proj[1] + modl[13] * proj[5] + modl[14] * proj[9] + modl[15] * proj[13];
    clipMatrix[14] = modl[12] * proj[2] + modl[13] * proj[6] + modl[14] * proj[10] + modl[15] * proj[14];
    clipMatrix[15] = modl[12] * proj[3] + modl[13] * proj[7] + modl[14] * proj[11] + modl[15] * proj[15];
    // Each plane combines column 3 of the clip matrix (entries 3, 7, 11, 15) with one other
    // column: planes 0 and 1 are column 3 minus and plus column 0, planes 2 and 3 plus and minus
    // column 1, and planes 4 and 5 minus and plus column 2. Each plane is normalized right after
    // it is filled.
    this.frustumPlanes[0, 0] = clipMatrix[3] - clipMatrix[0];
    this.frustumPlanes[0, 1] = clipMatrix[7] - clipMatrix[4];
    this.frustumPlanes[0, 2] = clipMatrix[11] - clipMatrix[8];
    this.frustumPlanes[0, 3] = clipMatrix[15] - clipMatrix[12];
    this.NormalizePlane(this.frustumPlanes, 0);
    this.frustumPlanes[1, 0] = clipMatrix[3] + clipMatrix[0];
    this.frustumPlanes[1, 1] = clipMatrix[7] + clipMatrix[4];
    this.frustumPlanes[1, 2] = clipMatrix[11] + clipMatrix[8];
    this.frustumPlanes[1, 3] = clipMatrix[15] + clipMatrix[12];
    this.NormalizePlane(this.frustumPlanes, 1);
    this.frustumPlanes[2, 0] = clipMatrix[3] + clipMatrix[1];
    this.frustumPlanes[2, 1] = clipMatrix[7] + clipMatrix[5];
    this.frustumPlanes[2, 2] = clipMatrix[11] + clipMatrix[9];
    this.frustumPlanes[2, 3] = clipMatrix[15] + clipMatrix[13];
    this.NormalizePlane(this.frustumPlanes, 2);
    this.frustumPlanes[3, 0] = clipMatrix[3] - clipMatrix[1];
    this.frustumPlanes[3, 1] = clipMatrix[7] - clipMatrix[5];
    this.frustumPlanes[3, 2] = clipMatrix[11] - clipMatrix[9];
    this.frustumPlanes[3, 3] = clipMatrix[15] - clipMatrix[13];
    this.NormalizePlane(this.frustumPlanes, 3);
    this.frustumPlanes[4, 0] = clipMatrix[3] - clipMatrix[2];
    this.frustumPlanes[4, 1] = clipMatrix[7] - clipMatrix[6];
    this.frustumPlanes[4, 2] = clipMatrix[11] - clipMatrix[10];
    this.frustumPlanes[4, 3] = clipMatrix[15] - clipMatrix[14];
    this.NormalizePlane(this.frustumPlanes, 4);
    this.frustumPlanes[5, 0] = clipMatrix[3] + clipMatrix[2];
    this.frustumPlanes[5, 1] = clipMatrix[7] + clipMatrix[6];
    this.frustumPlanes[5, 2] = clipMatrix[11] + clipMatrix[10];
    this.frustumPlanes[5, 3] = clipMatrix[15] + clipMatrix[14];
    this.NormalizePlane(this.frustumPlanes, 5);
    // The copy runs after all six planes are normalized, so both float arrays hold the normalized
    // values converted to float. valueIndex ends at 24.
    int valueIndex = 0;
    for (int i = 0; i < 6; i++) {
      for (int j = 0; j < 4; j++) {
        this.frustumMatrix[i, j] = (float)this.frustumPlanes[i, j];
        this.frustumValues[valueIndex++] = (float)this.frustumPlanes[i, j];
      }
    }
  }

  /// <summary>
  /// Appends six new sdPlane objects to the caller's list in row order without clearing it, so
  /// calling it twice leaves twelve entries.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void GeneratePlane(List<sdPlane> planes) {
    for (int i = 0; i < 6; i++) {
      sdPlane plane = new sdPlane();
      plane.NormalX = this.frustumPlanes[i, 0];
      plane.NormalY = this.frustumPlanes[i, 1];
      plane.NormalZ = this.frustumPlanes[i, 2];
      plane.Distance = this.frustumPlanes[i, 3];
      planes.Add(plane);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void GetFrustumZoomValue(ref Point3D pt, ref double lr, ref double tb) {
    // Returns through lr and tb the signed distances of pt to plane 0 and plane 2, read from the
    // float copy at offsets 0 and 8.
    lr = this.frustumValues[0] * pt.x + this.frustumValues[1] * pt.y + this.frustumValues[2] * pt.z + this.frustumValues[3];
    tb = this.frustumValues[8] * pt.x + this.frustumValues[9] * pt.y + this.frustumValues[10] * pt.z + this.frustumValues[11];
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool PointInFrustum(float x, float y, float z) {
    for (int i = 0; i < 6; i++) {
      // A point exactly on a plane (distance 0) counts as outside, and the loop stops at the first
      // failing plane.
      if (this.frustumPlanes[i, 0] * x + this.frustumPlanes[i, 1] * y + this.frustumPlanes[i, 2] * z + this.frustumPlanes[i, 3] <= 0.0) {
        return false;
      }
    }
    return true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public double PointInFrustumDist(float x, float y, float z) {
    for (int i = 0; i < 6; i++) {
      double signedDist = this.frustumPlanes[i, 0] * x + this.frustumPlanes[i, 1] * y + this.frustumPlanes[i, 2] * z + this.frustumPlanes[i, 3];
      // Returns the first non-positive distance in plane order, not the most negative one. A point
      // lying on a plane and a point inside all six planes both yield 0.0.
      if (signedDist <= 0.0) {
        return signedDist;
      }
    }
    return 0.0;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool PointInFrustumEx(double x, double y, double z, double radius) {
    // Depth is ignored here because only planes 0 to 3 are checked. A sphere is rejected only when
    // its centre lies outside by more than the radius: with radius 2, a distance of -3 returns
    // false and -2 returns true.
    for (int i = 0; i < 4; i++) {
      double signedDist = this.frustumPlanes[i, 0] * x + this.frustumPlanes[i, 1] * y + this.frustumPlanes[i, 2] * z + this.frustumPlanes[i, 3];
      if (signedDist <= 0.0 && Math.Abs(signedDist) > radius) {
        return false;
      }
    }
    return true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal Point3D FindIntersection(Point3D[] segment) {
    Point3D result;
    // Planes are tried in order 0 to 3, and the result is the hit on the first plane the direction
    // runs against, which need not be the nearest hit.
    for (int i = 0; i < 4; i++) {
      Point3D planeNorm = new Point3D(this.frustumPlanes[i, 0], this.frustumPlanes[i, 1], this.frustumPlanes[i, 2]);
      double planeDist = this.frustumPlanes[i, 3];
      Point3D hitPoint = new Point3D(0.0, 0.0, 0.0);
      Point3D direction = new Point3D(0.0, 0.0, 0.0);
      double numerator = 0.0;
      double denominator = 0.0;
      double hitDist = 0.0;
      direction = sdMath.Vector(segment[1], segment[0]);
      // Because the direction is normalized, hitDist is a distance in world units rather than a
      // fraction of the segment, so the hit may fall beyond segment[1].
      direction.Normalize();
      // The numerator is minus the signed distance of segment[0] to the plane, so numerator /
      // denominator is how far to move along the unit direction to reach the plane.
      numerator = -(planeNorm.X * segment[0].X + planeNorm.Y * segment[0].Y + planeNorm.Z * segment[0].Z + planeDist);
      denominator = sdMath.Dot(planeNorm, direction);
      // A non-negative dot product means the direction is parallel to the plane or heads to its
      // inner side, so the plane is skipped; this also keeps the denominator below from being
      // zero.
      if (denominator >= 0.0) {
        continue;
      }
      hitDist = numerator / denominator;
      hitPoint.X = segment[0].X + direction.X * hitDist;
      hitPoint.Y = segment[0].Y + direction.Y * hitDist;
      hitPoint.Z = segment[0].Z + direction.Z * hitDist;
      result = hitPoint;
      return result;
    }
    // When no plane qualifies, the segment's second point is returned unchanged.
    result = segment[1];
    return result;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal bool IsSphereInsideInline(float x, float y, float z, float radius) {
    // A sphere is rejected when its centre's distance is at or below -radius. With radius 2, a
    // distance of exactly -2 returns false here, whereas PointInFrustumEx accepts it.
    if (this.frustumValues[0] * x + this.frustumValues[1] * y + this.frustumValues[2] * z + this.frustumValues[3] <= -radius) {
      return false;
    }
    if (this.frustumValues[4] * x + this.frustumValues[5] * y + this.frustumValues[6] * z + this.frustumValues[7] <= -radius) {
      return false;
    }
    if (this.frustumValues[8] * x + this.frustumValues[9] * y + this.frustumValues[10] * z + this.frustumValues[11] <= -radius) {
      return false;
    }
    if (this.frustumValues[12] * x + this.frustumValues[13] * y + this.frustumValues[14] * z + this.frustumValues[15] <= -radius) {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Applies the same four-plane test as IsSphereInsideInline to any array that holds at least 16
  /// values in the frustumValues layout.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  bool IsSphereInside(float[] values, float x, float y, float z, float radius) {
    if (values[0] * x + values[1] * y + values[2] * z + values[3] <= -radius) {
      return false;
    }
    if (values[4] * x + values[5] * y + values[6] * z + values[7] <= -radius) {
      return false;
    }
    if (values[8] * x + values[9] * y + values[10] * z + values[11] <= -radius) {
      return false;
    }
    if (values[12] * x + values[13] * y + values[14] * z + values[15] <= -radius) {
      return false;
    }
    return true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public bool SphereInFrustum(float x, float y, float z, float radius) {
    return this.IsSphereInside(this.frustumValues, x, y, z, radius);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal bool AlwaysVisible(double x, double y, double z, double radius) {
    // Returns true whatever the arguments.
    return true;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  static sdFrustum() {
    // Runs once before the type is first used. LicenseManager.Validate throws a LicenseException
    // when no license is granted, so no instance can be created without one.
    LicenseManager.Validate(typeof(sdFrustum));
  }
}
