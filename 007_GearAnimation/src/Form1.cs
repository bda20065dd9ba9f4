/*
 * Builds gear-shaped solids by extruding a tooth outline and two circles, fusing revolved teeth
 * onto the outer cylinder and subtracting the inner one, then spins them. CreateGear runs once
 * from the control's Load handler and wraps each finished solid in an Anime that holds that
 * solid's own rotation matrix. On each UpdateFrame the form advances every Anime's matrix. The
 * draw-after handler renders each solid under its matrix, and the extents handler feeds in the
 * rotated vertices. The anim list is the state these three handlers share, so any Anime added to
 * it joins all of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Utility;
using norvoTia.sdGeometry;

using norvoTia.Objects.Solid;
using norvoTia.External.Rendering;

namespace GearAnimation
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set by CreateGear or CreateGear1 to the finished gear. clone1 is set only by CreateGear
        /// and must be non-null before the PageUp handler runs.
        /// </summary>
        norvoTia.Objects.Solid.sd3dSolid CirSolid3 = null;
        norvoTia.Objects.Solid.sd3dSolid clone1 = null;
        List<Anime> anim = new List<Anime>();

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wires the document callbacks and input handlers, then builds the gears. The callbacks
        /// read the anim list, which CreateGear fills.
        /// </summary>
        private void norvoTiaCtrl1_Load(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.AutoInput = false;

            norvoTiaCtrl1.Document.BackgroundColor.TopColor = Color.FromArgb(197, 234, 243);
            norvoTiaCtrl1.Document.BackgroundColor.BottomColor = Color.FromArgb(44, 177, 211);
            norvoTiaCtrl1.Document.UseAxis3D = true;
            norvoTiaCtrl1.Document.OnGetMaxMin += new norvoTia.Main.sdDrawArea.GetMaxMinWinHandler(Document_OnGetMaxMin);
            norvoTiaCtrl1.Document.OnDrawAfter += new sdDrawArea.DrawAfterEventHandler(Document_OnDrawAfter);
            this.norvoTiaCtrl1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.norvoTiaCtrl1_KeyDown);
            this.norvoTiaCtrl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.norvoTiaCtrl1_MouseMove);
            this.norvoTiaCtrl1.Document.UpdateFrame += Document_UpdateFrame;

            CreateGear(); 
            
            norvoTiaCtrl1.Document.SetShade(false,false,false,true);
            norvoTiaCtrl1.Document.renderer.SetLightTwoSide(false);

        }
        /// <summary>
        /// Adds the rotated vertex positions of every animated solid to pList, so extent
        /// calculations cover where the solids are actually drawn rather than their unrotated
        /// geometry.
        /// </summary>
        bool Document_OnGetMaxMin(object sender, Point3DList pList)
        {
            for (int i = 0; i < anim.Count; i++)
            {
                anim[i].GetPointList(pList);
            }
            return true;
        }
        /// <summary>
        /// Draws each animated solid under its own rotation matrix after the document's normal
        /// drawing.
        /// </summary>
        void Document_OnDrawAfter(object sender, sdRenderMisc render)
        {
            for (int i = 0; i < anim.Count; i++)
            {
                anim[i].Draw(render);
            }
        }
        /// <summary>
        /// PageUp turns clone1 by 1 about the vertical axis through its bounding-box centre. This
        /// rotates the solid itself, on top of the matrix spin its Anime applies.
        /// </summary>
        private void norvoTiaCtrl1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode==Keys.Prior)
            {
                sdBox b = clone1.GetBoundingBox();
                clone1.Rotate(b.MidPoint(), b.MidPoint()+Point3D.UnitZ, 1);
                this.norvoTiaCtrl1.Refresh();
            }

        }
        private void norvoTiaCtrl1_MouseMove(object sender, MouseEventArgs e)
        {
            // Maps the pixel to a world point and shows both, with the world coordinates to
            // sixteen decimals.
            Point3D p = norvoTiaCtrl1.Document.GetMapPoint(new Point2D(e.X, e.Y));
            toolStripStatusLabel1.Text = e.X + "  " + e.Y + " world " + p.X.ToString("0.0000000000000000") + " " + p.Y.ToString("0.0000000000000000") + " " + p.Z.ToString("0.0000000000000000");
        }

        /// <summary>
        /// Larger variant of CreateGear. The tooth moved -100 in X spans radius 215 to 245 against
        /// a ring from 195 to 220. Here the ring is cut first and the teeth are fused afterwards,
        /// and no clone is made.
        /// </summary>
        public void CreateGear1()
        {
            norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(Color.White);

            sdLwPolyline lw = norvoTiaCtrl1.Document.CreateLwPolyline();
            lw.AddVertex(new Point3D(-145, -50 / 10, 0));
            lw.AddVertex(new Point3D(-145, 50 / 10, 0));
            lw.AddVertex(new Point3D(-115, 100 / 10, 0));
            lw.AddVertex(new Point3D(-115, -100 / 10, 0));
            lw.Move(new Point3D(-100, 0, 0));

            DateTime s1 = DateTime.Now;

            sd3dSolid s = norvoTiaCtrl1.Document.AddSolidExtruded(lw,50);
            List<sd3dSolid> s2 = norvoTiaCtrl1.Document.AddMultipleRevolveSolid(s, 40, 360, new Point3D(0, 0, 0), new Point3D(0, 0, 1));
            s2.Add(s);

            sdCircle o1 = norvoTiaCtrl1.Document.CreateCircle(new Point3D(0, 0, 0), 195);
            sdCircle o2 = norvoTiaCtrl1.Document.CreateCircle(new Point3D(0, 0, 0), 220);

            sd3dSolid cylinder1 = norvoTiaCtrl1.Document.AddSolidExtruded(o1, 50);
            sd3dSolid cylinder2 = norvoTiaCtrl1.Document.AddSolidExtruded(o2, 50);

            CirSolid3 = norvoTiaCtrl1.Document.AddSolidOpSubtract(cylinder2, cylinder1, false, false);

            for (int i = 0; i < s2.Count; i++)
            {
                CirSolid3 = norvoTiaCtrl1.Document.CreateSolidOpUnion(CirSolid3, s2[i], false, false);
            }

            DateTime s2x = DateTime.Now;
            string del = ((s2x - s1).TotalMilliseconds / 1000.0).ToString();

            System.Console.WriteLine("Gear Solid " + del);
            CirSolid3.GouraudOn = true;

            anim.Add(new Anime(CirSolid3, true));

            norvoTiaCtrl1.Document.ZoomAll();
            this.norvoTiaCtrl1.Refresh();
        }

        public void TestReflection()
        {
            sd3dSolid cone2 = norvoTiaCtrl1.Document.CreateSolidSphere(new Point3D(0, 0, 20), 10, 28, 28);
            anim.Add(new Anime(cone2, true));
            cone2.GouraudOn = true;
            cone2.ShowReflection = true;
        }
        public void CreateGear()
        {
            norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(Color.White);
            
            sdLwPolyline lw = norvoTiaCtrl1.Document.CreateLwPolyline();
            // Integer division gives y = -5, 5, 10, -10: a tooth 10 wide at x = -145 and 20 wide
            // at x = -115. Its inner edge at radius 115 lies 5 inside the outer cylinder's radius
            // of 120, so the union fuses them.
            lw.AddVertex(new Point3D(-145, -50 / 10, 0));
            lw.AddVertex(new Point3D(-145, 50 / 10, 0));
            lw.AddVertex(new Point3D(-115, 100 / 10, 0));
            lw.AddVertex(new Point3D(-115, -100 / 10, 0));

            DateTime s1 = DateTime.Now;

            sd3dSolid s = norvoTiaCtrl1.Document.AddSolidExtruded(lw,50);
            // s is appended because the union loop walks only s2; without it the starting tooth
            // would be missing from the gear.
            List<sd3dSolid> s2 = norvoTiaCtrl1.Document.AddMultipleRevolveSolid(s,25, 360, new Point3D(0, 0, 0), new Point3D(0, 0, 1));
            s2.Add(s);

            sdCircle o1 = norvoTiaCtrl1.Document.CreateCircle(new Point3D(0, 0, 0), 95);
            sdCircle o2 = norvoTiaCtrl1.Document.CreateCircle(new Point3D(0, 0, 0), 120);

            sd3dSolid cylinder1 =  norvoTiaCtrl1.Document.AddSolidExtruded(o1,50);
            sd3dSolid cylinder2 = norvoTiaCtrl1.Document.AddSolidExtruded(o2, 50);

            // Teeth are fused onto the outer cylinder first and the radius-95 bore is subtracted
            // last, so the hole cuts through the united result.
            for (int i = 0; i < s2.Count; i++)
            {
                cylinder2 = norvoTiaCtrl1.Document.CreateSolidOpUnion(cylinder2, s2[i], false, false);
            }

            CirSolid3 = norvoTiaCtrl1.Document.CreateSolidOpSubtract(cylinder2, cylinder1, false, false);

            
            DateTime s2x = DateTime.Now;
            // Elapsed build time in seconds, e.g. 1500 ms gives "1.5".
            string del = ((s2x - s1).TotalMilliseconds / 1000.0).ToString();
            
            System.Console.WriteLine("Gear Solid "+  del);

            // The clone's 265 offset in X equals the tooth tip radius 145 plus the ring radius
            // 120, so one gear's tips reach the other's rim.
            CirSolid3.Move(new Point3D(00, 0, 30));
            clone1 = CirSolid3.Clone() as sd3dSolid;
            clone1.Move(new Point3D(265, 00, 0));

            CirSolid3.GouraudOn = true;
            CirSolid3.ShowReflection = true;
            clone1.GouraudOn = true;
            clone1.ShowReflection = true;

            // true and false give opposite spin directions, so the two gears turn against each
            // other.
            anim.Add(new Anime(CirSolid3, true));
            anim.Add(new Anime(clone1, false));

            norvoTiaCtrl1.Document.ZoomAll();
            this.norvoTiaCtrl1.Refresh();
        }
        void Document_UpdateFrame(object source, EventArgs e)
        {
            for (int i = 0; i < anim.Count; i++)
            {
                anim[i].Update(0);
            }
        }
    }
    /// <summary>
    /// Holds a rotation matrix for one solid about the vertical axis through its bounding-box
    /// centre. Anime itself does not move the solid; the matrix is applied only when drawing and
    /// when reporting points.
    /// </summary>
    public class Anime
    {
        Point3D center;
        sd3dSolid t = null;
        sdMatrix mat = new sdMatrix();
        bool clockWise = false;
        int angle = 1;
        public Anime(sd3dSolid so, bool cw)
        {
            t = so;
            sdBox b = so.GetBoundingBox();
            // The pivot is fixed here, so a later Move or Rotate of the solid, such as the PageUp
            // key, does not shift it.
            center = b.MidPoint();
            mat.SetIdentity();
            clockWise = cw;
        }
        /// <summary>
        /// Each call composes one more rotation of angle onto mat, so the rotation accumulates:
        /// after n calls the solid has turned n × angle, with the sign chosen by clockWise.
        /// </summary>
        public void Update(int frame)
        {
            if (clockWise)
                mat.Rotate(center, center + Point3D.UnitZ, angle);
            else
                mat.Rotate(center, center + Point3D.UnitZ, -angle);
        }
        public void GetPointList(norvoTia.sdGeometry.Point3DList pList)
        {
            Point3DList ptList = new Point3DList();
            for (int i = 0; i < t.EVertices.Count; i++)
            {
                ptList.Add(t.EVertices[i].Point);
            }
            // Applies the accumulated rotation so the reported points match the drawn position.
            mat.TransFormPts(ptList);
            pList.AddRange(ptList);
        }
        public void Draw(sdRenderMisc d)
        {
            // Push and Pop limit mat to this solid, so its rotation does not carry over to later
            // drawing.
            d.PushMatrix();
            d.MultMatrix44(mat.mat);
            t.Draw(true);
            d.PopMatrix(); 

        }
    }
}
