using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;

namespace norvoTia.Main
{
	/// <summary>
	/// Orientation of new dimensions. A dimension keeps its frame in ocsPoints: 0, 1 and 2 are the
	/// tips of its x, y and z axes and 3 is its origin, all in world coordinates. The Create
	/// members set the frame here and then move it rigidly onto the text position.
	/// </summary>
	public partial class sdDrawArea : IDrawArea
	{
		/// <summary>
		/// Lays the frame in the active view's plane (screen right, screen up, view normal) and
		/// turns it by angle degrees counter-clockwise about the view normal, keeping the current
		/// origin.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetupRotatedDimension(sdBase dim, double angle)
		{
			Point3D[] axes = ActiveView.GetViewAxes();
			SetDimensionFrame(dim, dim.ocsPoints[3], axes[0], axes[1], axes[2], angle);
		}

		/// <summary>
		/// As SetupRotatedDimension, in the plane of the three points of triangle: x runs from the
		/// first point to the second, z is the plane's normal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetupRotatedDimensionInPlane(sdBase dim, double angle, Point3D[] triangle)
		{
			Point3D xAxis = triangle[1] - triangle[0];
			xAxis.Normalize();
			Point3D zAxis = new Point3D();
			zAxis.crossProd(xAxis, triangle[2] - triangle[0]);
			Point3D yAxis = new Point3D();
			yAxis.crossProd(zAxis, xAxis);
			SetDimensionFrame(dim, dim.ocsPoints[3], xAxis, yAxis, zAxis, angle);
		}

		/// <summary>
		/// Frame of an aligned dimension: origin at p0, x towards p1, y towards p2 (a point to the
		/// side of the measured line in the view plane), z their normal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetupAlignedDimension(sdBase dim, Point3D p0, Point3D p1, Point3D p2)
		{
			Point3D xAxis = p1 - p0;
			xAxis.Normalize();
			Point3D zAxis = new Point3D();
			zAxis.crossProd(xAxis, p2 - p0);
			Point3D yAxis = new Point3D();
			yAxis.crossProd(zAxis, xAxis);
			SetDimensionFrame(dim, p0, xAxis, yAxis, zAxis, 0);
		}

		private void SetDimensionFrame(sdBase dim, Point3D origin, Point3D xAxis, Point3D yAxis, Point3D zAxis, double angle)
		{
			dim.ocsPoints[0] = origin + xAxis;
			dim.ocsPoints[1] = origin + yAxis;
			dim.ocsPoints[2] = origin + zAxis;
			dim.ocsPoints[3] = origin;
			if (angle != 0)
			{
				// sdMatrix.Rotate turns clockwise for a positive angle, so the angle is negated.
				sdMatrix mat = new sdMatrix();
				mat.SetIdentity();
				mat.Rotate(dim.ocsPoints[3], dim.ocsPoints[2], -angle);
				mat.TransFormPts(dim.ocsPoints, 4);
			}
		}
	}
}
