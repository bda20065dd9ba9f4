/*
 * Turns a flat outline (polyline, circle, ellipse or arc) into a solid by extruding it Height
 * units, optionally twisted. ToSolid picks the plain or twisted static builder by Twist; both
 * sample the outline, move the points into the profile's own coordinate system, build the prism
 * there and map the result back with the profile's OCS matrix. Either builder returns null for an
 * unsupported type, fewer than three points or a self-intersecting outline, so ToSolid can return
 * null.
 */
namespace ExtrudedSolids
{
	using System;
	using System.ComponentModel;
	using System.IO;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	using SolidModels;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

	internal class ExtrudedSolid : SolidBase
	{
		#region Variable Declaration

		internal sdBase Profile;
		internal double Height;
		internal double Twist;

		#endregion

		#region Methods

		internal override sd3dSolid ToSolid()
		{
			// Exact comparison: any nonzero Twist, however small, goes through the twisted
			// builder.
			if (Twist == 0.0)
				return ExtrudeProfile(Profile, Height);
			else
				return TwistExtrudeProfile(Profile, Height, Twist);
		}
		internal override SolidBase Clone()
		{
			// Passes the same Profile reference, so clone and original share one profile object;
			// only Height and Twist are separate values.
			ExtrudedSolid clone = new ExtrudedSolid(Profile, Height, Twist);
			return clone;
		}

		internal override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19658));
			int version = 1;
			
			writer.Write(version);
			
			// ReadVersion1 expects a type name string ahead of the profile's data at this point in
			// the stream.
			Profile.Serialize(writer);
			writer.Write(Height);
			writer.Write(Twist);
		}

		internal override void Deserialize(BinaryReader reader)
		{
			int value = reader.ReadInt32();
			int version = value;
			if (version == 1)
			{
				ReadVersion1(reader);
				return;
			};
			throw new Exception(Resources.StringTable.GetString2(16));
		}
		private void ReadVersion1(BinaryReader reader)
		{
			// The type name picks the profile class in CreateShape; an unknown name leaves Profile
			// null, which ExtrudeProfile then rejects because null matches none of its type tests.
			Profile = CreateShape(reader.ReadString(), reader);
			Height = reader.ReadDouble();
			Twist = reader.ReadDouble();
		}

		#endregion

		#region Construction / Destruction

		static ExtrudedSolid()
		{
			LicenseManager.Validate(typeof(ExtrudedSolid));
		}

		internal ExtrudedSolid(sdBase profile, double height, double twist)
		{
			Profile = profile;
			Height = height;
			Twist = twist;
		}
		#endregion

		#region Static Methods

		internal static sd3dSolid ExtrudeProfile(sdBase profile, double height)
		{
			// Only these four profile types can be extruded; anything else, null included, gives
			// no solid.
			if (!(profile is sdLwPolyline) && !(profile is sdCircle) && !(profile is sdEllipse) && !(profile is ArcEntity))
				return null;
			
			Point3DList profilePoints = new Point3DList();
			if (profile is sdLwPolyline)
			{
				sdLwPolyline polyline = profile as sdLwPolyline;
				// Polylines supply their own sampled points, replacing the empty list; the other
				// types append their points into it.
				profilePoints = polyline.GetSamplePoints();
			}
			else
				profile.GetAllPoint(profilePoints);
			
			if (profilePoints.Count < 3)
				return null;
			
			sd3dSolid solid = new sd3dSolid();
			sdMatrix ocsmatrix = profile.GetOCSMatrix();
			// Points are mapped into the profile's own coordinate system so that their x and y can
			// serve as a flat outline; ApplyMatrix at the end maps the finished solid back.
			sdMatrix inverseOcs = ocsmatrix.Inverse();
			inverseOcs.TransFormPts(profilePoints, profilePoints.Count);
			
			Polygon polygon = new Polygon();
			int i;
			for (i = 0; i < profilePoints.Count; i++)
				polygon.profile.Add(profilePoints[i].To2D);
			
			// A closed outline may repeat its first point at the end; that copy is dropped so the
			// vertex is not listed twice.
			if (polygon.profile[0].Equal(polygon.profile[polygon.profile.Count - 1]))
				polygon.profile.Remove(polygon.profile[polygon.profile.Count - 1]);
			
			if (!sd3dSolid.IgnoreSolidExtrudedSelfIntersectCheck && polygon.IsSelfIntersected())
				return null;
			
			polygon = polygon.GetClockWise();
			solid.BuildExtrusion(new Point2DList(polygon.profile.ToArray()), height);
			
			// Two extra vertices are added at the middle of the bounding box, one at z = 0 and one
			// at z = height.
			Point3D center = solid.maxBoundPoint.midPoint(solid.minBoundPoint);
			solid.VertexList.Add(new Point3D(center.x, center.y, 0.0));
			solid.VertexList.Add(new Point3D(center.x, center.y, height));
			
			// For circle and ellipse, the n edges from index 2n to 3n - 1 (n = outline points) are
			// cleared and four at quarter steps set again; for n = 32 that flags edges 64, 72, 80
			// and 88.
			if (profile is sdEllipse || profile is sdCircle)
			{
				for (i = 0; i < polygon.profile.Count; i++)
				{
					int edgeIndex = i + polygon.profile.Count * 2;
					solid.Edges[edgeIndex].Flagged = false;
				}
				
				solid.Edges[polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count / 4 + polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count / 2 + polygon.profile.Count * 2].Flagged = true;
				solid.Edges[(int)(polygon.profile.Count * 0.75) + polygon.profile.Count * 2].Flagged = true;
			}
			else if (profile is ArcEntity)
			{
				// For an arc the same block is cleared and its first, middle and last edges are
				// set, e.g. n = 20 gives 40, 50 and 59.
				for (i = 0; i < polygon.profile.Count; i++)
				{
					int edgeIndex = i + polygon.profile.Count * 2;
					solid.Edges[edgeIndex].Flagged = false;
				}
				
				solid.Edges[polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count / 2 + polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count * 3 - 1].Flagged = true;
			}
			
			// The solid is raised by the z of the first transformed point, then ApplyMatrix
			// returns it from the profile's coordinate system to the profile's placement.
			solid.Move(new Point3D(0.0, 0.0, profilePoints[0].z));
			solid.ApplyMatrix(ocsmatrix);
			return solid;
		}
		
		/// <summary>
		/// Same steps as ExtrudeProfile but built with a twist.
		/// </summary>
		internal static sd3dSolid TwistExtrudeProfile(sdBase profile, double height, double twist)
		{
			if (!(profile is sdLwPolyline) && !(profile is sdCircle) && !(profile is sdEllipse) && !(profile is ArcEntity))
				return null;
			
			Point3DList profilePoints = new Point3DList();
			if (profile is sdLwPolyline)
			{
				sdLwPolyline polyline = profile as sdLwPolyline;
				profilePoints = polyline.GetSamplePoints();
			}
			else
				profile.GetAllPoint(profilePoints);
			
			if (profilePoints.Count < 3)
				return null;
			
			sd3dSolid solid = new sd3dSolid();
			sdMatrix ocsmatrix = profile.GetOCSMatrix();
			sdMatrix inverseOcs = ocsmatrix.Inverse();
			inverseOcs.TransFormPts(profilePoints, profilePoints.Count);
			
			Polygon polygon = new Polygon();
			int i;
			for (i = 0; i < profilePoints.Count; i++)
				polygon.profile.Add(new Point2D(profilePoints[i]));
			
			if (polygon.profile[0].Equal(polygon.profile[polygon.profile.Count - 1]))
				polygon.profile.Remove(polygon.profile[polygon.profile.Count - 1]);
			
			if (!sd3dSolid.IgnoreSolidExtrudedSelfIntersectCheck && polygon.IsSelfIntersected())
				return null;
			
			polygon = polygon.GetClockWise();
			solid.BuildTaperedPrism(new Point2DList(polygon.profile.ToArray()), height, twist);
			
			Point3D center = solid.maxBoundPoint.midPoint(solid.minBoundPoint);
			solid.VertexList.Add(new Point3D(center.x, center.y, 0.0));
			solid.VertexList.Add(new Point3D(center.x, center.y, height));
			
			if (profile is sdEllipse || profile is sdCircle)
			{
				for (i = 0; i < polygon.profile.Count; i++)
				{
					int edgeIndex = i + polygon.profile.Count * 2;
					solid.Edges[edgeIndex].Flagged = false;
				}
				
				solid.Edges[polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count / 4 + polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count / 2 + polygon.profile.Count * 2].Flagged = true;
				solid.Edges[(int)(polygon.profile.Count * 0.75) + polygon.profile.Count * 2].Flagged = true;
			}
			else if (profile is ArcEntity)
			{
				for (i = 0; i < polygon.profile.Count; i++)
				{
					int edgeIndex = i + polygon.profile.Count * 2;
					solid.Edges[edgeIndex].Flagged = false;
				}
				
				solid.Edges[polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count / 2 + polygon.profile.Count * 2].Flagged = true;
				solid.Edges[polygon.profile.Count * 3 - 1].Flagged = true;
			}
			
			solid.Move(new Point3D(0.0, 0.0, profilePoints[0].z));
			solid.ApplyMatrix(ocsmatrix);
			return solid;
		}

		#endregion
	}
}
