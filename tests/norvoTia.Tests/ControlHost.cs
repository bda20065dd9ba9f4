using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using norvoTia.Main;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using Xunit;

namespace norvoTia.Tests
{
	/// <summary>The set-up the tests share: a control shown on a form, as a program hosts it; and their point check.</summary>
	internal static class ControlHost
	{
		/// <summary>Runs the body on a 400 x 300 control shown on a plain form.</summary>
		internal static void WithControl(Action<norvoTiaCtrl> body)
		{
			using (Form form = new Form())
			using (norvoTiaCtrl control = new norvoTiaCtrl())
			{
				control.Size = new Size(400, 300);
				form.Controls.Add(control);
				form.Show();
				body(control);
			}
		}

		internal static void WithDocument(Action<sdDrawArea> body)
		{
			WithControl(control => body(control.Document));
		}

		/// <summary>Shows a sample's form (its Load runs) and runs the body on the control it holds.</summary>
		internal static void WithForm<TForm>(Action<TForm, norvoTiaCtrl, sdDrawArea> body) where TForm : Form, new()
		{
			using (TForm form = new TForm())
			{
				form.Show();
				norvoTiaCtrl control = form.Controls.OfType<norvoTiaCtrl>().Single();
				body(form, control, control.Document);
			}
		}

		/// <summary>
		/// WinForms hands an exception thrown while painting or in a timer to
		/// Application.ThreadException instead of to the caller; the body is given the list they
		/// are collected in.
		/// </summary>
		internal static void CatchingThreadExceptions(Action<List<Exception>> body)
		{
			List<Exception> errors = new List<Exception>();
			ThreadExceptionEventHandler onError = (s, e) => errors.Add(e.Exception);
			Application.ThreadException += onError;
			try
			{
				body(errors);
			}
			finally
			{
				Application.ThreadException -= onError;
			}
		}

		/// <summary>The point has the expected coordinates to six decimals.</summary>
		internal static void AssertPoint(Point3D expected, Point3D actual)
		{
			Assert.Equal(expected.x, actual.x, 6);
			Assert.Equal(expected.y, actual.y, 6);
			Assert.Equal(expected.z, actual.z, 6);
		}

		internal static void AssertPoint(double x, double y, double z, Point3D actual)
		{
			AssertPoint(new Point3D(x, y, z), actual);
		}

		/// <summary>
		/// The lines, trimmed, of the entity written on its own as a DXF entity (the whole-file
		/// writer cannot set up its number format in the test run), and the writer's group code
		/// prefix.
		/// </summary>
		internal static string[] DxfBodyLines(norvoTia.Objects.sdBase entity, out string groupPrefix)
		{
			var stream = new System.IO.MemoryStream();
			var sw = new System.IO.StreamWriter(stream);
			var dw = new Export.DxfWriter(sw, DxfImport.DxfEntityReader.DxfVersion2000);
			entity.WriteDxfBody(sw, dw);
			sw.Flush();
			groupPrefix = dw.GroupCodePrefix;
			return System.Text.Encoding.UTF8.GetString(stream.ToArray()).Split('\n').Select(l => l.Trim()).ToArray();
		}

		/// <summary>A field of a sample's form or of the control, public or not.</summary>
		internal static T Member<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		}
	}
}
