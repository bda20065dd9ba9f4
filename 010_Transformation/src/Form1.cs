/*
 * Hosts a 3D drawing control next to a side panel of buttons and a property grid, and wires the
 * buttons to view, shading, file and print actions on the control's document. At load the form
 * opens a fixed model from the working directory, adjusts its dimensions and polyfaces, and draws
 * a red wireframe box around the scene from closed polylines labelled "bound". The box extents are
 * kept in a field so that the after-draw handler can label its min and max corners on every
 * redraw. Mouse moves update the status bar with the cursor's world coordinates, and a mouse up
 * with exactly one selected object shows that object in the property grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Constants;
using PrintLayout;
using norvoTia.External.Rendering;
using System.IO;
using norvoTia.Professional;

namespace Transformation
{
    public partial class Form1 : Form
    {
        #region
        Transform trans;
        #endregion
        public Form1()
        {
            InitializeComponent();
            // The control's Load handler is subscribed only after InitializeComponent, because the
            // control instance does not exist before that call.
            this.norvoTiaCtrl1.Load += new EventHandler(this.seeDrawCtrl1_Load);
        }
        private float calibarateSize = 50;
        private double magnifierSize = 200;
        /// <summary>
        /// Runs once the control has loaded, so the document is ready to take settings and open a
        /// file. AddBoundingBox is called last, after the model is opened and set up, so the box is
        /// measured around the loaded entities.
        /// </summary>
        private void seeDrawCtrl1_Load(object sender, EventArgs e)
		{
			this.norvoTiaCtrl1.MouseUp += new MouseEventHandler(this.seeDrawCtrl1_MouseUp);
			this.norvoTiaCtrl1.Document.ShowViewCube = true;
			this.norvoTiaCtrl1.Document.AnimateOrient.On = true;
			// The Font folder is added to the support path before the text style switches to
			// simplex.shx.
			string str = System.IO.Path.Combine(Environment.CurrentDirectory,"Font");
			this.norvoTiaCtrl1.Document.SupportPath.Add(str);
			this.norvoTiaCtrl1.Document.ActiveTextStyle.ChangeFont("simplex.shx",1,0);
			this.norvoTiaCtrl1.Document.RealtimeUpdate = true;
            this.norvoTiaCtrl1.Document.Light1.Enable = true;

            // The model file name is fixed and resolved against the current working directory, not
            // the executable's folder.
            string file = "Spaceship N190908.3DS";
            file = System.IO.Path.Combine(Environment.CurrentDirectory,file);

            norvoTiaCtrl1.Document.OpenFile(file);

            norvoTiaCtrl1.Document.ActiveView.CalibarateSize = 50;
            norvoTiaCtrl1.Document.ActiveView.MagnifierSize = 300;

            // The texture is loaded once here and then applied to every polyface found in the loop
            // below.
            norvoTia.SymbolTable.sdTextureItem text = norvoTiaCtrl1.Document.TextureMng.Add("sky.jpg", false, true);


			// Visits every entity once; an entity that is neither a rotated dimension nor a
			// polyface is left unchanged.
			for (int i = 0 ; i < norvoTiaCtrl1.Document.Entities.Count ; i ++)
			{
				sdDimRotated dimr = norvoTiaCtrl1.Document.Entities[i] as sdDimRotated;
				if (dimr != null)
				{
					dimr.OverallScale = 100;
					dimr.RegenAll();
				}
				sdPolyface pf = norvoTiaCtrl1.Document.Entities[i] as sdPolyface;
				if (pf != null)
				{
					// установка текстуры для граней полигонального объекта
					pf.GenerateTextureWrapping(text);
					pf.EdgeAngle = 100;
					// установка опции попирального отражения
					pf.CubeMapReflection = true;
				}
			}

            norvoTiaCtrl1.Document.ActiveView.Projection = ProjType.Perspective;
			this.norvoTiaCtrl1.Document.ZoomAll();

			this.norvoTiaCtrl1.MouseMove += new MouseEventHandler(this.seeDrawCtrl1_MouseMove);

			this.norvoTiaCtrl1.BackgroundColor.BottomColor = Color.FromArgb(255,255,255);
			this.norvoTiaCtrl1.BackgroundColor.TopColor = Color.FromArgb(121,153,164);

			this.norvoTiaCtrl1.Document.UseAxis3D = true;
			this.norvoTiaCtrl1.Document.ActiveView.Fly = true;
			this.norvoTiaCtrl1.Document.OnDrawAfter += new norvoTia.Main.sdDrawArea.DrawAfterEventHandler(Document_OnDrawAfter);
			// The same flag pattern as the Gouraud Shaded button, so the model first appears in
			// that mode.
			this.norvoTiaCtrl1.Document.SetShade(false,false,false,true);
            
            AddBoundingBox();
		}

		/// <summary>
		/// Reads the box field as AddBoundingBox last stored it, so the labels mark the box from
		/// the most recent recalculation even if the geometry has changed since.
		/// </summary>
		void Document_OnDrawAfter(object sender, norvoTia.External.Rendering.sdRenderMisc render)
		{
			render.DrawBitmapText("Bound min", box.min);
			render.DrawBitmapText("Bound max", box.max);
		}


		norvoTia.Utility.sdBox box;

		/// <summary>
		/// Removal comes first, so each call leaves exactly one set of "bound" polylines rather
		/// than piling up copies. The line color is switched to red while the box lines are added
		/// and set back to blue afterwards. Four closed polylines are drawn: the z-min face, the
		/// z-max face, the x-min face and the x-max face. Their 16 segments cover all 12 box edges,
		/// with the four x-edges at z-min and z-max drawn twice.
		/// </summary>
		private void AddBoundingBox()
		{
			//хотим перегенерировать bounding box, нужно удалить из сцены старые
			List<norvoTia.Objects.sdBase> l = new List<sdBase>();
			l = norvoTiaCtrl1.Document.Entities.Where(c => c.Label == "bound").ToList();
			this.norvoTiaCtrl1.Document.RemoveObjectsFast(l);

			box = norvoTiaCtrl1.Document.GetBoundingBox();
			norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(Color.Red);
			sdPolyline plGreen = null;
            norvoTia.sdGeometry.Point3DList pnts = new norvoTia.sdGeometry.Point3DList();
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.max.y, box.min.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.max.y, box.min.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.min.y, box.min.z));
			plGreen = norvoTiaCtrl1.Document.AddPolyline(pnts);
			plGreen.Closed = true;
			plGreen.Label = "bound";

			pnts.Clear();
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.min.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.max.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.max.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.min.y, box.max.z));
			plGreen = norvoTiaCtrl1.Document.AddPolyline(pnts);
			plGreen.Closed = true;
			plGreen.Label = "bound";

			pnts.Clear();
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.min.y, box.min.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.min.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.max.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.min.x, box.max.y, box.min.z));
			plGreen = norvoTiaCtrl1.Document.AddPolyline(pnts);
			plGreen.Closed = true;
			plGreen.Label = "bound";

			pnts.Clear();
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.min.y, box.min.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.min.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.max.y, box.max.z));
			pnts.Add(new norvoTia.sdGeometry.Point3D(box.max.x, box.max.y, box.min.z));
			plGreen = norvoTiaCtrl1.Document.AddPolyline(pnts);
			plGreen.Closed = true;
			plGreen.Label = "bound";

			pnts.Clear();
			// The reused point list is emptied once the last face has been added.
			norvoTiaCtrl1.Document.ActiveBitmapFont.ChangeBitmapSize(10);
			norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(Color.Blue);
		}


        /// <summary>
        /// The grid changes only when exactly one object is selected; with no selection or several
        /// selected, it keeps showing the previous object.
        /// </summary>
        private void seeDrawCtrl1_MouseUp(object sender, MouseEventArgs e)
		{
			List<sdBase> etts = this.norvoTiaCtrl1.Document.Selections.SelectedObjs;
			if (etts.Count == 1) //only one object selected
			{
				sdBase etty = etts[0];
				this.propertyGrid1.SelectedObject = etty;
			}
		}

        /// <summary>
        /// For a cursor at pixel (120, 45) that maps to world (3.5, -2, 0), the status shows "120
        /// 45 world 3.50 -2.00 0.00".
        /// </summary>
        private void seeDrawCtrl1_MouseMove(object sender, MouseEventArgs e)
        {
            norvoTia.sdGeometry.Point3D pw = new norvoTia.sdGeometry.Point3D(e.X, e.Y, 0);
            norvoTia.sdGeometry.Point2D p = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
            pw = norvoTiaCtrl1.Document.GetMapPoint(p);
            this.toolStripStatusLabel1.Text = e.X + "  " + e.Y + " world " + pw.X.ToString("0.00") + " " + pw.Y.ToString("0.00") + " " + pw.Z.ToString("0.00");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.SetCommandDrawEx("ZoomWindow");
        }

        private void button2_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.SetCommandDrawEx("ZoomPrevious");
        }

        /// <summary>
        /// The orbit centre is reset to the world origin on each click before the orbit command
        /// starts, so orbiting does not follow the selection.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.OrbitCtr = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            norvoTiaCtrl1.Document.SetCommandDrawEx("3dorbit");
        }

        private void button4_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.SetCommandDrawEx("pan");
        }

        /// <summary>
        /// Refresh repaints the control straight after the zoom.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Each view button sets one fixed view direction and then refreshes; the Bottom button's
        /// handler is buBottom_Click.
        /// </summary>
        private void butTop_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.View = ViewMode.TOP;
            norvoTiaCtrl1.Refresh();
        }

        private void buBottom_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.View = ViewMode.BOTTOM;
            norvoTiaCtrl1.Refresh();
        }

        private void butLeft_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.View = ViewMode.LEFT;
            norvoTiaCtrl1.Refresh();
        }

        private void butRight_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.View = ViewMode.RIGHT;
            norvoTiaCtrl1.Refresh();
        }

        private void butFront_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.View = ViewMode.FRONT;
            norvoTiaCtrl1.Refresh();
         
        }

        private void butBack_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.View = ViewMode.BACK;
            norvoTiaCtrl1.Refresh();
       
        }

        private void butImage_Click(object sender, EventArgs e)
        {
            // The 1200 by 1200 image is rendered before the dialog opens, so it is produced even
            // when the user cancels.
            System.Drawing.Image img = norvoTiaCtrl1.SaveImage(null, 1200, 1200);
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Bitmap|*.bmp";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                img.Save(dlg.FileName);
            }
        }

        private void butPrint_Click(object sender, EventArgs e)
        {
            // When no tool is active, a ToolNone instance is passed so that the print form never
            // gets a null tool. The preview bitmap uses the control's current pixel size.
            PrintLayoutForm print = new PrintLayoutForm(norvoTiaCtrl1.Document.Inter.activeTool ?? new norvoTia.Tools.ToolNone(), norvoTiaCtrl1.Document, norvoTiaCtrl1);
            print.SetPreviewBitmap((Bitmap)norvoTiaCtrl1.SaveImage(null, norvoTiaCtrl1.Width, norvoTiaCtrl1.Height));
            print.ShowDialog();
        }

        /// <summary>
        /// The three shading buttons each pass true in exactly one of the four SetShade positions:
        /// the fourth for Gouraud, the third for flat and the second for wire.
        /// </summary>
        private void butGouraud_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.SetShade(false, false, false, true);
            norvoTiaCtrl1.Refresh();
        }

        private void butShade_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.SetShade(false, false, true, false);
            norvoTiaCtrl1.Refresh();
        }

        private void butWire_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.SetShade(false, true, false, false);
            norvoTiaCtrl1.Refresh();
        }

        private void chkMagnifier_CheckedChanged(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.EnableMagnifierView = chkMagnifier.Checked;
            norvoTiaCtrl1.Refresh();
        }

        /// <summary>
        /// Wired to the Orthographic button despite its name.
        /// </summary>
        private void button2_Click_1(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.Projection = ProjType.Orthographic;
            norvoTiaCtrl1.Refresh();
        }

        /// <summary>
        /// Wired to the Perspective button despite its name.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.ActiveView.Projection = ProjType.Perspective;
            norvoTiaCtrl1.Refresh();
        }

        /// <summary>
        /// The filter only narrows the list of files; OpenFile receives just the chosen path.
        /// NewDocument clears the current drawing first, and the background, axis and fly settings
        /// from the load handler are applied again. The "bound" lines are not rebuilt here; the
        /// Bounding Box Recalculation button does that.
        /// </summary>
        private void btOpen_Click(object sender, EventArgs e)
        {
			using(OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.ShowHelp = false;
				dialog.Filter = "DXF version 2000|*.dxf|norvoTia|*.sd|3D studion max|*.3ds|WaveFront|*.obj";
				dialog.AddExtension = true;

				if (DialogResult.OK == dialog.ShowDialog(this))
				{
					norvoTiaCtrl1.Document.NewDocument();

					DateTime t1 = DateTime.Now;
					norvoTiaCtrl1.Document.OpenFile(dialog.FileName);

					this.norvoTiaCtrl1.BackgroundColor.BottomColor = Color.FromArgb(255, 255, 255);
					this.norvoTiaCtrl1.BackgroundColor.TopColor = Color.FromArgb(121, 153, 164);

					this.norvoTiaCtrl1.Document.UseAxis3D = true;
					this.norvoTiaCtrl1.Document.ActiveView.Fly = true;
					this.norvoTiaCtrl1.Document.ZoomAll();
					this.norvoTiaCtrl1.Refresh();
				}
			}
        }

        private void btSave_Click(object sender, EventArgs e)
        {
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.ShowHelp = false;
				dialog.Filter = "DXF version 2000|*.dxf|Simple Draw|*.sd";
				dialog.AddExtension = true;

				if (DialogResult.OK == dialog.ShowDialog(this))
				{
					// FilterIndex counts from 1: index 1 writes DXF 2000, index 2 writes the .sd
					// format, and any other index writes nothing.
					switch (dialog.FilterIndex)
					{
						case 1:
							norvoTiaCtrl1.Document.WriteDxf(dialog.FileName, norvoTia.DXF.DXFVersion.ver2000);
							break;
						case 2:
							norvoTiaCtrl1.Document.WriteFile(dialog.FileName);
							break;
					}
				}
			}
        }

        /// <summary>
        /// Wired to the Bounding Box Recalculation button: it rebuilds the "bound" polylines around
        /// the current entities and then repaints so that the new box and its corner labels show.
        /// </summary>
        private void button2_Click_2(object sender, EventArgs e)
        {
            AddBoundingBox();
            norvoTiaCtrl1.Refresh();
        }
    }
}
