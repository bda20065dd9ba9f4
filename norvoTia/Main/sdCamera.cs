using System;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace norvoTia.Main
{
	/// <summary>
	/// Walk camera of the drawing area. While On, the renderer looks from Position towards
	/// ViewVector with UpVector up; the walk navigation turns and moves it, and in GameMode the
	/// mouse turns it, the cursor being put back to the view centre after each step.
	/// </summary>
	public class sdCamera
	{
		private IUserControl control;

		/// <summary>Whether the renderer uses this camera instead of the view's own.</summary>
		public bool On;

		/// <summary>Whether the mouse turns the camera freely (the cursor stays centred).</summary>
		public bool GameMode;

		/// <summary>Eye point.</summary>
		public Point3D Position = new Point3D(0, 0, 0);

		/// <summary>Point looked at.</summary>
		public Point3D ViewVector = new Point3D(0, 1, 0);

		/// <summary>Up direction.</summary>
		public Point3D UpVector = new Point3D(0, 0, 1);

		/// <summary>Screen zoom on x and y applied before the look-at.</summary>
		public Point3D ScreenZoom = new Point3D(1, 1, 1);

		/// <summary>Distance of a third-person eye behind Position; 0 for first person.</summary>
		public double ThirdPersonPos;

		/// <summary>Length of one walk step.</summary>
		public double kSpeed = 1.0;

		// Turn, in radians, per pixel of mouse motion.
		private const double MouseSensitivity = 0.002;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sdCamera(IUserControl uc)
		{
			control = uc;
		}

		/// <summary>
		/// GameMode step: turns the camera by the cursor's offset from the view centre
		/// (centerX, centerY, in screen pixels) and puts the cursor back to the centre.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update(int centerX, int centerY)
		{
			if (control == null)
			{
				return;
			}
			Point2D cursor = control.CursorPosition;
			double dx = cursor.X - centerX;
			double dy = cursor.Y - centerY;
			if (dx == 0 && dy == 0)
			{
				return;
			}
			control.CursorPosition = new Point2D(centerX, centerY);
			Turn(dx, dy);
		}

		/// <summary>
		/// Turns the camera by the horizontal and vertical motion from previous to current.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateDirection(Point3D current, Point3D previous)
		{
			Turn(current.x - previous.x, current.y - previous.y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Turn(double dx, double dy)
		{
			// Moving right turns right (negative about the up axis); moving down looks down.
			double yaw = -dx * MouseSensitivity;
			double pitch = -dy * MouseSensitivity;
			Point3D dir = ViewVector - Position;
			Point3D up = UpVector;
			up.Normalize();
			Point3D side = dir * up;
			if (pitch != 0 && side.Length() > 0)
			{
				side.Normalize();
				Point3D pitched = RotateAround(dir, side, pitch);
				// The view is not allowed to tip over the up axis.
				Point3D d1 = pitched;
				d1.Normalize();
				if (Math.Abs(d1 % up) < 0.99)
				{
					dir = pitched;
				}
			}
			if (yaw != 0)
			{
				dir = RotateAround(dir, up, yaw);
			}
			ViewVector = Position + dir;
		}

		/// <summary>
		/// Rodrigues rotation of v by angle radians about the unit axis k.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Point3D RotateAround(Point3D v, Point3D k, double angle)
		{
			double c = Math.Cos(angle);
			double s = Math.Sin(angle);
			return v * c + (k * v) * s + k * ((k % v) * (1 - c));
		}

		/// <summary>
		/// Moves the eye and the view point along the view direction; negative moves back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MoveCamera(double speed)
		{
			Point3D dir = ViewVector - Position;
			if (dir.Length() == 0)
			{
				return;
			}
			dir.Normalize();
			Point3D step = dir * speed;
			Position = Position + step;
			ViewVector = ViewVector + step;
		}

		/// <summary>
		/// Moves the eye and the view point sideways, to the right for a positive speed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StrafeCamera(float speed)
		{
			Point3D side = (ViewVector - Position) * UpVector;
			if (side.Length() == 0)
			{
				return;
			}
			side.Normalize();
			Point3D step = side * speed;
			Position = Position + step;
			ViewVector = ViewVector + step;
		}

		/// <summary>
		/// Moves the eye and the view point along the up direction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MoveCameraVert(double speed)
		{
			Point3D up = UpVector;
			if (up.Length() == 0)
			{
				return;
			}
			up.Normalize();
			Point3D step = up * speed;
			Position = Position + step;
			ViewVector = ViewVector + step;
		}
	}
}
