using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Animation;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Xunit;
using static norvoTia.Tests.ControlHost;

namespace norvoTia.Tests
{
	// Needs a ProjectReference from the test project to 001_Animation/Animation.csproj, which
	// copies piston/piston5.sd beside the tests. Form1 opens it as piston\piston5.sd from the
	// working folder (MONO_IOMAP=all for the backslash).
	public class AnimationTests
	{
		static void Invoke(object owner, string name)
		{
			owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner, EventArgs.Empty });
		}

		[Fact]
		public void ShippedPistonFileOpensWithTheFourLabelledSolids()
		{
			WithDocument(doc =>
			{
				Assert.True(doc.OpenFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "piston", "piston5.sd")));

				Dictionary<string, sd3dSolid> parts = doc.Entities.OfType<sd3dSolid>().ToDictionary(s => s.Label);
				Assert.Equal(new[] { "connectingrod", "crankshaft", "cylinder", "piston" }, parts.Keys.OrderBy(k => k));

				// The crank covers its pivot and the rod's pivot, the rod runs the 235 between its
				// pivot and the piston's, and the cylinder holds the piston.
				sdBox crank = parts["crankshaft"].GetBoundingBox();
				Assert.True(crank.min.y < -275 && crank.max.y > -200);
				sdBox rod = parts["connectingrod"].GetBoundingBox();
				Assert.True(rod.min.y < -200 && rod.max.y > 35);
				Assert.Equal(-5, (rod.min.x + rod.max.x) / 2, 6);
				sdBox piston = parts["piston"].GetBoundingBox();
				Assert.True(piston.min.y < 35 && piston.max.y > 35);
				sdBox cylinder = parts["cylinder"].GetBoundingBox();
				Assert.True(cylinder.min.x < piston.min.x && cylinder.max.x > piston.max.x);
				Assert.True(cylinder.max.y > piston.max.y);
			});
		}

		[Fact]
		public void FormAnimatesThePistonAndItsButtonsSwitchTheDisplayMode()
		{
			CatchingThreadExceptions(errors => WithForm<Form1>((form, control, doc) =>
			{
				// Load opens the file, lifts the solids, empties the document and builds the chain.
				Assert.Empty(errors);
				Assert.Empty(doc.Entities);
				List<AnimateBase> chain = Member<List<AnimateBase>>(form, "aniMat");
				Assert.Equal(3, chain.Count);
				List<sd3dSolid> solids = Member<List<sd3dSolid>>(form, "allObject");
				Assert.Equal(4, solids.Count);
				Assert.All(solids, s => Assert.True(s.GouraudOn));
				Assert.Equal(170, solids.Single(s => s.Label == "crankshaft").GetBoundingBox().min.z, 6);
				Assert.Equal(150, Member<sdBase>(form, "cylinder").Transparency);

				// Each tick of the control's frame timer raises UpdateFrame, which turns the crank
				// 5 degrees further, once the zoom to the opened file has played its few steps:
				// a quarter turn swings the rod's pivot round the crank pivot, off the piston's
				// line, and the rod pulls the piston down its line.
				int frame = Member<int>(form, "frame");
				Point3D top = chain[2].center;
				for (int i = 0; i < 40 && Member<int>(form, "frame") < frame + 90; i++)
				{
					Invoke(control, "OnFrameTimerTick");
				}
				// A paint draws the parts from the form's OnDrawAfter handler, which runs before this one.
				bool drawnAfter = false;
				control.Document.OnDrawAfter += (sender, render) => drawnAfter = true;
				control.Refresh();
				Assert.Empty(errors);
				Assert.True(drawnAfter);
				Assert.Equal(frame + 90, Member<int>(form, "frame"));
				Point3D pin = chain[1].center;
				Assert.Equal(75, pin.Distance(new Point3D(-5, -275, 0)), 6);
				Assert.True(Math.Abs(pin.x + 5) > 10);
				Point3D upper = chain[2].center;
				Assert.Equal(-4, upper.x, 6);
				Assert.Equal(pin.y + Math.Sqrt(235 * 235 - (pin.x + 4) * (pin.x + 4)), upper.y, 6);
				Assert.True(upper.y < top.y - 10);

				// The three buttons switch every solid to wireframe, flat and Gouraud shading.
				Member<Button>(form, "buttonWire").PerformClick();
				Assert.All(solids, s => Assert.True(s.WireFrameOn && !s.ShadedOn && !s.GouraudOn));
				Member<Button>(form, "butShaded").PerformClick();
				Assert.All(solids, s => Assert.True(s.ShadedOn && !s.WireFrameOn && !s.GouraudOn));
				Member<Button>(form, "buttonGouround").PerformClick();
				Assert.All(solids, s => Assert.True(s.GouraudOn && !s.WireFrameOn && !s.ShadedOn));
				Assert.Empty(errors);
				form.Close();
			}));
		}
	}
}
