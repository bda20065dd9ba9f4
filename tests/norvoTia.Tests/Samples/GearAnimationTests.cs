using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GearAnimation;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Xunit;
using Xunit.Abstractions;

namespace norvoTia.Tests
{
	// Needs a ProjectReference from the test project to 007_GearAnimation/GearAnimation.csproj.
	public class GearAnimationTests
	{
		readonly ITestOutputHelper output;

		public GearAnimationTests(ITestOutputHelper output)
		{
			this.output = output;
		}

		static object Member(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		}

		static void SetMember(object owner, string name, object value)
		{
			owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
		}

		// Point at radius r and the given angle around the gear's axis (through its box centre).
		static bool Inside(sd3dSolid s, double r, double degrees, double z)
		{
			double a = degrees * Math.PI / 180;
			Point3D c = s.GetBoundingBox().MidPoint();
			return SolidTests.Inside(s, c.x + r * Math.Cos(a), c.y + r * Math.Sin(a), z);
		}

		// The calls of Form1.CreateGear, in its order, on a control's document. Showing Form1
		// itself runs the same code from the control's Load, where a failed boolean (null) ends
		// in an exception inside Load.
		[Fact]
		public void GearBuiltAsCreateGearDoesHasTeethOnTheDiscAndTheBore()
		{
			using (Form form = new Form())
			using (norvoTiaCtrl control = new norvoTiaCtrl())
			{
				control.Size = new Size(400, 300);
				form.Controls.Add(control);
				form.Show();
				sdDrawArea doc = control.Document;
				Stopwatch watch = Stopwatch.StartNew();

				sdLwPolyline lw = doc.CreateLwPolyline();
				lw.AddVertex(new Point3D(-145, -50 / 10, 0));
				lw.AddVertex(new Point3D(-145, 50 / 10, 0));
				lw.AddVertex(new Point3D(-115, 100 / 10, 0));
				lw.AddVertex(new Point3D(-115, -100 / 10, 0));
				sd3dSolid s = doc.AddSolidExtruded(lw, 50);
				List<sd3dSolid> s2 = doc.AddMultipleRevolveSolid(s, 25, 360, new Point3D(0, 0, 0), new Point3D(0, 0, 1));
				s2.Add(s);
				Assert.Equal(25, s2.Count);
				sd3dSolid cylinder1 = doc.AddSolidExtruded(doc.CreateCircle(new Point3D(0, 0, 0), 95), 50);
				sd3dSolid cylinder2 = doc.AddSolidExtruded(doc.CreateCircle(new Point3D(0, 0, 0), 120), 50);
				for (int i = 0; i < s2.Count; i++)
				{
					cylinder2 = doc.CreateSolidOpUnion(cylinder2, s2[i], false, false);
					Assert.True(cylinder2 != null, "union with tooth " + i + " failed");
				}
				sd3dSolid gear = doc.CreateSolidOpSubtract(cylinder2, cylinder1, false, false);
				Assert.NotNull(gear);
				output.WriteLine("25 unions and the bore: " + watch.ElapsedMilliseconds + " ms");
				gear.Move(new Point3D(0, 0, 30));

				// 25 teeth reaching to radius 145 around the r=120 disc, 50 thick, lifted by 30.
				sdBox box = gear.GetBoundingBox();
				Assert.Equal(-145, box.min.x, 3);
				Assert.InRange(box.max.x, 140, 145.1);
				Assert.InRange(box.min.y, -145.1, -140);
				Assert.InRange(box.max.y, 140, 145.1);
				Assert.Equal(30, box.min.z, 6);
				Assert.Equal(80, box.max.z, 6);

				// The bore (r < 95) is empty, the ring between 95 and 120 solid, and beyond 120
				// only the teeth: the first along -x, the next every 14.4 degrees.
				Assert.False(Inside(gear, 50, 33, 55.3));
				Assert.False(Inside(gear, 90, 33, 55.3));
				Assert.True(Inside(gear, 110, 33, 55.3));
				Assert.True(Inside(gear, 130, 180.3, 55.3));
				Assert.True(Inside(gear, 130, 180.3 + 14.4 * 7, 55.3));
				Assert.False(Inside(gear, 130, 180 + 7.2, 55.3));
				Assert.False(Inside(gear, 110, 33, 85.3));
			}
		}

		// Angle, in degrees, by which an Anime's matrix turns a point 100 to the right of its
		// centre.
		static double TurnOf(object anime)
		{
			Point3D centre = (Point3D)Member(anime, "center");
			sdMatrix mat = (sdMatrix)Member(anime, "mat");
			Point3D p = new Point3D(centre.x + 100, centre.y, centre.z);
			mat.TransFormPts(ref p);
			return Math.Atan2(p.y - centre.y, p.x - centre.x) * 180 / Math.PI;
		}

		// Frames and PageUp through Form1's own handlers, on two solids standing in for the gear
		// and its clone (the form is not shown, so its Load, and CreateGear, do not run).
		[Fact]
		public void FramesTurnTheGearsInOppositeSensesAndPageUpTurnsTheClone()
		{
			using (Form1 form = new Form1())
			{
				norvoTiaCtrl control = (norvoTiaCtrl)Member(form, "norvoTiaCtrl1");
				sd3dSolid gear = control.Document.AddSolidBox(new Point3D(0, 0, 55), 60, 40, 50);
				sd3dSolid clone = (sd3dSolid)gear.Clone();
				clone.Move(new Point3D(265, 0, 0));
				SetMember(form, "CirSolid3", gear);
				SetMember(form, "clone1", clone);
				IList anim = (IList)Member(form, "anim");
				anim.Add(new Anime(gear, true));
				anim.Add(new Anime(clone, false));

				MethodInfo frame = typeof(Form1).GetMethod("Document_UpdateFrame", BindingFlags.Instance | BindingFlags.NonPublic);
				for (int i = 0; i < 3; i++)
				{
					frame.Invoke(form, new object[] { control.Document, EventArgs.Empty });
				}
				double first = TurnOf(anim[0]);
				Assert.Equal(3, Math.Abs(first), 6);
				Assert.Equal(-first, TurnOf(anim[1]), 6);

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
