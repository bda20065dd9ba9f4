using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using GearAnimation;
using norvoTia.Main;
using norvoTia.Objects.Solid;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	// Needs a ProjectReference from the test project to 007_GearAnimation/GearAnimation.csproj.
	public class GearAnimationTests
	{
		// Point at radius r and the given angle around the gear's axis (through its box centre).
		static bool Inside(sd3dSolid s, double r, double degrees, double z)
		{
			double a = degrees * Math.PI / 180;
			Point3D c = s.GetBoundingBox().MidPoint();
			return SolidTests.Inside(s, c.x + r * Math.Cos(a), c.y + r * Math.Sin(a), z);
		}

		// Angle, in degrees, by which an Anime's matrix turns a point 100 to the right of its
		// centre.
		static double TurnOf(object anime)
		{
			Point3D centre = Member<Point3D>(anime, "center");
			sdMatrix mat = Member<sdMatrix>(anime, "mat");
			Point3D p = new Point3D(centre.x + 100, centre.y, centre.z);
			mat.TransFormPts(ref p);
			return Math.Atan2(p.y - centre.y, p.x - centre.x) * 180 / Math.PI;
		}

		// Form1's own Load handler runs CreateGear: 25 teeth united with the r=120 disc, the r=95
		// bore subtracted, lifted by 30 and cloned 265 to the right. Then frames and PageUp
		// through the form's own handlers. The handler is called directly: under Mono's X11
		// driver, showing a form now and then waits forever for the window's map notice.
		[Fact]
		public void FormBuildsTheGearAndItsCloneAndFramesAndPageUpTurnThem()
		{
			using (Form1 form = new Form1())
			{
				norvoTiaCtrl control = Member<norvoTiaCtrl>(form, "norvoTiaCtrl1");
				sdDrawArea doc = control.Document;
				typeof(Form1).GetMethod("norvoTiaCtrl1_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { control, EventArgs.Empty });
				sd3dSolid gear = Member<sd3dSolid>(form, "CirSolid3");
				sd3dSolid clone = Member<sd3dSolid>(form, "clone1");

				// 25 teeth reaching to radius 145 around the disc, 50 thick, lifted by 30.
				sdBox box = gear.GetBoundingBox();
				Assert.Equal(-145, box.min.x, 3);
				Assert.InRange(box.max.x, 140, 145.1);
				Assert.InRange(box.min.y, -145.1, -140);
				Assert.InRange(box.max.y, 140, 145.1);
				Assert.Equal(30, box.min.z, 6);
				Assert.Equal(80, box.max.z, 6);
				Assert.Equal(box.min.x + 265, clone.GetBoundingBox().min.x, 6);

				// The bore (r < 95) is empty, the ring between 95 and 120 solid, and beyond 120
				// only the teeth: the first along -x, the next every 14.4 degrees.
				Assert.False(Inside(gear, 50, 33, 55.3));
				Assert.False(Inside(gear, 90, 33, 55.3));
				Assert.True(Inside(gear, 110, 33, 55.3));
				Assert.True(Inside(gear, 130, 180.3, 55.3));
				Assert.True(Inside(gear, 130, 180.3 + 14.4 * 7, 55.3));
				Assert.False(Inside(gear, 130, 180 + 7.2, 55.3));
				Assert.False(Inside(gear, 110, 33, 85.3));

				// Each frame turns the gear and its clone by one degree, in opposite senses.
				IList anim = Member<IList>(form, "anim");
				MethodInfo frame = typeof(Form1).GetMethod("Document_UpdateFrame", BindingFlags.Instance | BindingFlags.NonPublic);
				double start = TurnOf(anim[0]);
				for (int i = 0; i < 3; i++)
				{
					frame.Invoke(form, new object[] { doc, EventArgs.Empty });
				}
				double first = TurnOf(anim[0]) - start;
				Assert.Equal(3, Math.Abs(first), 6);
				Assert.Equal(-first, TurnOf(anim[1]) + start, 6);

				// PageUp turns the clone's own geometry by 1 degree about its box centre.
				Point3D centre = clone.GetBoundingBox().MidPoint();
				Point3D before = clone.EVertices[0].Point;
				MethodInfo key = typeof(Form1).GetMethod("norvoTiaCtrl1_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
				key.Invoke(form, new object[] { control, new KeyEventArgs(Keys.PageUp) });
				Point3D after = clone.EVertices[0].Point;
				double turned = Math.Atan2(after.y - centre.y, after.x - centre.x) - Math.Atan2(before.y - centre.y, before.x - centre.x);
				Assert.Equal(1, Math.Abs(turned * 180 / Math.PI), 3);
				Assert.Equal(before.z, after.z, 6);
			}
		}
	}
}
