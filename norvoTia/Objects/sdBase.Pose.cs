using norvoTia.sdGeometry;

namespace norvoTia.Objects
{
	public abstract partial class sdBase
	{
		/// <summary>
		/// Poses the entity: turns it about the x, y and z axes through its OCS origin by the
		/// angles of rotation (counter-clockwise looking down each axis, in that order), then moves
		/// it so that the OCS origin lands on position. The position is absolute: posing twice at
		/// the same place leaves the entity there.
		/// </summary>
		public virtual void SetPosition(Angle3D rotation, Point3D position)
		{
			Point3D origin = ocsPoints[3];
			sdMatrix mat = new sdMatrix();
			mat.SetIdentity();
			// sdMatrix.Rotate turns clockwise for a positive angle, so the angles are negated.
			mat.Rotate(origin, origin + Point3D.UnitX, -rotation.X);
			mat.Rotate(origin, origin + Point3D.UnitY, -rotation.Y);
			mat.Rotate(origin, origin + Point3D.UnitZ, -rotation.Z);
			mat.Translate(position - origin);
			ApplyMatrix(mat);
			UpdateBounds();
		}
	}
}
