/*
 * Animates a crank, connecting rod and piston loaded from a model file, drawing them through
 * custom render callbacks instead of the document's own entity list. Loading finds the parts by
 * label, adjusts them, empties the document, and links three animators in a chain: crank to rod to
 * piston. On each frame the crank rotates and pushes its transform to the rod, the rod computes
 * where its upper end must be and hands that point to the piston, and the draw callback renders
 * every animator and then the cylinder. The three buttons switch the same solids between Gouraud,
 * wireframe and shaded display.
 */
using norvoTia.Utility;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Animation
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {

        }

        private void norvoTiaCtrl1_Load(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.OnDrawAfter += Document_OnDrawAfter;
            norvoTiaCtrl1.MouseMove += norvoTiaCtrl1_MouseMove;
            norvoTiaCtrl1.Document.UpdateFrame += Document_UpdateFrame;
            norvoTiaCtrl1.Document.ShowViewCube = true;
            norvoTiaCtrl1.Document.AnimateOrient.On = true;
            norvoTiaCtrl1.Document.OnGetMaxMin += Document_OnGetMaxMin;
            norvoTiaCtrl1.Document.OpenFile(@"piston\piston5.sd");
            norvoTiaCtrl1.Document.AutoInput = false;
            // If two entities share a label, the later one wins. The crankshaft, connecting rod
            // and piston fields are dereferenced below without checks, so those labels must be
            // present; only the cylinder is null-checked when drawing.
            for (int i = 0; i < norvoTiaCtrl1.Document.Entities.Count; i++)
            {
                if (norvoTiaCtrl1.Document.Entities[i].Label == "connectingrod")
                {
                    this.ConnectingRod = norvoTiaCtrl1.Document.Entities[i];
                }
                else if (norvoTiaCtrl1.Document.Entities[i].Label == "crankshaft")
                {
                    this.crankShaft = norvoTiaCtrl1.Document.Entities[i];
                }
                else if (norvoTiaCtrl1.Document.Entities[i].Label == "piston")
                {
                    this.piston = norvoTiaCtrl1.Document.Entities[i];
                }
                else if (norvoTiaCtrl1.Document.Entities[i].Label == "cylinder")
                {
                    this.cylinder = norvoTiaCtrl1.Document.Entities[i];
                    cylinder.Transparency = 150;
                }
                if (norvoTiaCtrl1.Document.Entities[i] is norvoTia.Objects.Solid.sd3dSolid)
                    allObject.Add(norvoTiaCtrl1.Document.Entities[i] as norvoTia.Objects.Solid.sd3dSolid);
            }

            for (int i = 0; i < allObject.Count; i++)
            {
                allObject[i].Move(new norvoTia.sdGeometry.Point3D(0, 0, 200));
                allObject[i].GouraudOn = true;
                allObject[i].ShowReflection = true;
            }
          
            // The parts stay reachable through the fields and allObject after the document is
            // emptied, and from here on they are drawn by Document_OnDrawAfter.
            norvoTiaCtrl1.Document.RemoveAll();

            norvoTiaCtrl1.Document.BackgroundColor.TopColor = Color.FromArgb(197, 234, 243);
            norvoTiaCtrl1.Document.BackgroundColor.BottomColor = Color.FromArgb(44,177,211);

            AnimateBase crankAni = new AnimateBase(crankShaft, new norvoTia.sdGeometry.Point3D(-5, -275, 0));
            aniMat.Add(crankAni);


            ConnectingRod.Move(new norvoTia.sdGeometry.Point3D(5, 200, 0));
            var rodBound = ConnectingRod.GetBoundingBox();
            // The rod pivots at (-5,-200,0); its upper end is held on the vertical line x = -4 at
            // a distance of 235 from the pivot.
            AnimateRod rodAni = new AnimateRod(ConnectingRod, new norvoTia.sdGeometry.Point3D(-5, -200, 0), new norvoTia.sdGeometry.Line2D(-4, 0, -4, 10),235);
            // Making the rod a child of the crank lets the crank's rotation move the rod's pivot
            // on every update.
            crankAni.subs.Add(rodAni);
            aniMat.Add(rodAni);

     

            AnimatePiston pistonAni = new AnimatePiston(piston, new norvoTia.sdGeometry.Point3D(-5, 35, 0));
            (piston as norvoTia.Objects.Solid.sd3dSolid).EdgeAngle = 45.5;
            aniMat.Add(pistonAni);
            // The piston follows the rod's upper end, because AnimateRod.Update writes into
            // subs[0].
            rodAni.subs.Add(pistonAni);
            norvoTiaCtrl1.Refresh();
        }

        /// <summary>
        /// Feeds the untransformed geometry of every animated part into the point list used for the
        /// view extents.
        /// </summary>
        bool Document_OnGetMaxMin(object sender, Point3DList pList)
        {
            for (int i = 0; i < aniMat.Count; i++)
            {
                aniMat[i].GetAllPoints(pList);
            }
            return true;
        }

        /// <summary>
        /// The order of aniMat matters: the crank must update before the rod, because the rod reads
        /// the center the crank has just written, and the rod must update before the piston is
        /// drawn.
        /// </summary>
        private void Document_UpdateFrame(object source, EventArgs e)
        {
            frame += 5;
            for (int i = 0; i < aniMat.Count; i++)
            {
                aniMat[i].Update(frame);
            }
        }

        private void norvoTiaCtrl1_MouseMove(object sender, MouseEventArgs e)
        {
            
        }

        private void Document_OnDrawAfter(object sender, norvoTia.External.Rendering.sdRenderMisc render)
        {
            for (int i = 0; i < aniMat.Count; i++)
            {
                aniMat[i].Draw(render);
            }
            // The cylinder is drawn after the moving parts; it was given a transparency of 150 on
            // load.
            if (cylinder != null)
            {
                cylinder.Draw(true);
            }
        }

        /// <summary>
        /// Each display button sets exactly one of the three mode flags and clears the other two
        /// before redrawing.
        /// </summary>
        private void buttonGouround_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < allObject.Count; i++)
            {
                allObject[i].ShadedOn = false;
                allObject[i].WireFrameOn = false;
                allObject[i].GouraudOn = true;
            }
            norvoTiaCtrl1.Refresh();
        }

        private void buttonWire_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < allObject.Count; i++)
            {
                allObject[i].ShadedOn = false;
                allObject[i].WireFrameOn = true;
                allObject[i].GouraudOn = false;
            }
            norvoTiaCtrl1.Refresh();
        }

        private void butShaded_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < allObject.Count; i++)
            {
                allObject[i].ShadedOn = true;
                allObject[i].WireFrameOn = false;
                allObject[i].GouraudOn = false;
            }
            norvoTiaCtrl1.Refresh();
        }

    }
    /// <summary>
    /// Wraps one model part with a pivot, an OpenGL-style matrix and child animators that get this
    /// part's transform.
    /// </summary>
    public class AnimateBase
    {
        public norvoTia.Objects.sdBase pObj;

        /// <summary>
        /// Kept as the rest position so that ApplyMatrix recomputes center from it each time and
        /// transforms do not build up over frames.
        /// </summary>
        public norvoTia.sdGeometry.Point3D original = new norvoTia.sdGeometry.Point3D();
        public norvoTia.sdGeometry.Point3D center = new norvoTia.sdGeometry.Point3D();

        public List<AnimateBase> subs = new List<AnimateBase>();
        /// <summary>
        /// Column-major 16-element form of the sdMatrix, passed directly to render.MultMatrix16.
        /// </summary>
        public double[] m = new double[16];    // rotation matrix

        public AnimateBase(norvoTia.Objects.sdBase p, norvoTia.sdGeometry.Point3D pt)
        {
            pObj = p;
            center = pt;
            original = center;
            norvoTia.sdGeometry.sdMatrix mat = new norvoTia.sdGeometry.sdMatrix();
            mat.SetIdentity();
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(mat.mat, m);
        }

        /// <summary>
        /// Builds a rotation by frame about an axis through center parallel to Z, stores it in m
        /// for drawing, and applies it to each child's pivot.
        /// </summary>
        public virtual void Update(int frame)
        {
            norvoTia.sdGeometry.sdMatrix mat = new norvoTia.sdGeometry.sdMatrix();
            mat.SetIdentity();
            mat.Rotate(center, center + new norvoTia.sdGeometry.Point3D(0, 0, 5), frame);
            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(mat.mat, m);
            for (int i = 0; i < subs.Count; i++)
            {
                subs[i].ApplyMatrix(mat);
            }
        }
        public virtual void GetAllPoints(norvoTia.sdGeometry.Point3DList pList)
        {
            Point3DList _pList = new Point3DList();
            pObj.GetAllPoint(_pList);
            pList.AddRange(_pList);
        }

        public virtual void ApplyMatrix(norvoTia.sdGeometry.sdMatrix mat)
        {
            center = original;
            mat.TransFormPts(ref center);
        }

        public virtual void Draw(norvoTia.External.Rendering.sdRenderMisc render)
        {
            render.PushMatrix();
            // For a root animator such as the crank, center never changes, so delta is zero and
            // only the rotation applies; for the piston, m stays the identity, so only the
            // translation applies.
            norvoTia.sdGeometry.Point3D delta = center - original;
            render.Translate(delta.x, delta.y, delta.z);
            render.MultMatrix16(m);
            pObj.Draw(true);
            render.PopMatrix();
        }
    }

    /// <summary>
    /// Keeps one end of the part on the parent's moving pivot and slides the other end along a
    /// fixed line, like a connecting rod.
    /// </summary>
    public class AnimateRod : AnimateBase
    {
        private norvoTia.sdGeometry.Line2D ln;
        private double length = 0;
        norvoTia.sdGeometry.Point3D UpperPt = new norvoTia.sdGeometry.Point3D(0, 0, 0);
        public AnimateRod(norvoTia.Objects.sdBase p, norvoTia.sdGeometry.Point3D pt, norvoTia.sdGeometry.Line2D l, double len) : base(p, pt)
        {
            ln = l;
            length = len;

        }
        public override void Update(int frame)
        {
            // Distance from the rod's current pivot to the guide line, measured in 2D.
            double dis = ln.PerpendicularDist(center.To2D);

            // With the pivot on the line, the rod points straight up and the upper end sits a full
            // length above the pivot.
            if (dis == 0)
            {
                UpperPt = new norvoTia.sdGeometry.Point3D(ln.p0.x, center.y + length, 0);
            }
            else
            {
                // Pythagoras gives the vertical offset along the line. For example, with length
                // 235 and dis 141, sqrt(55225 - 19881) = 188. Math.Pow of a negative value with
                // exponent 0.5 returns NaN, so dis must not exceed length.
                double x = System.Math.Pow(System.Math.Pow(length, 2) - System.Math.Pow(dis, 2), 0.5);
                UpperPt = new norvoTia.sdGeometry.Point3D(ln.p0.x, center.y + x, 0);
            }
            // Requires at least one child; the first child is moved to the upper end.
            subs[0].center = this.UpperPt;
        }

        public override void Draw(norvoTia.External.Rendering.sdRenderMisc render)
        {
            norvoTia.sdGeometry.sdMatrix mat = new norvoTia.sdGeometry.sdMatrix();
            mat.SetIdentity();
            // Orients the part along the direction from the pivot to the upper end, then moves it
            // to the pivot, replacing the rotation inherited from Update.
            norvoTia.sdGeometry.sdMath.GetMatrixAy(new norvoTia.sdGeometry.Point3D(0, 0, 1), this.UpperPt - center, mat);
            mat.Translate(center.x, center.y, center.z);

            norvoTia.sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(mat.mat, m);
            render.PushMatrix();
            render.MultMatrix16(m);
            pObj.Draw(true);
            render.PopMatrix();
        }
    }

    /// <summary>
    /// Ignores frames and is only placed by the rod through its center, so its matrix stays the
    /// identity set in the constructor.
    /// </summary>
    public class AnimatePiston : AnimateBase
    {
        public AnimatePiston(norvoTia.Objects.sdBase p, norvoTia.sdGeometry.Point3D pt) : base(p, pt)
        {

        }
        public override void Update(int frame)
        {
        }

        public override void Draw(norvoTia.External.Rendering.sdRenderMisc render)
        {
            base.Draw(render);
        }
    }
}
