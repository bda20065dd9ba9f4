/*
 * Builds a 3D demonstration scene when the form loads: a box about the origin, with a circle and a
 * text label on each of its six faces. The top and bottom circles are created directly at z =
 * ±plane_length. The four side faces are created flat at the origin and then moved into place by
 * one reused sdMatrix, which is reset, rotated 90 degrees and translated for each face. A
 * middle-button double-click fits the whole scene back into the view.
 */
using System;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.Objects;

namespace Transformation
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Scene setup happens here rather than in the constructor, because this handler is
            // wired to the form's Load event in InitializeComponent.
            this.norvoTiaCtrl1.Document.BackgroundColor.SynColor = System.Drawing.Color.White;
            this.norvoTiaCtrl1.Document.UseAxis3D = true;

            this.norvoTiaCtrl1.MouseDoubleClick += new MouseEventHandler(norvoTiaCtrl1_MouseDoubleClick); 

            this.norvoTiaCtrl1.Document.AutoCalCenterOfOrbit = false;
            this.norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(System.Drawing.Color.Black);
            this.norvoTiaCtrl1.Document.ActiveTextStyle.ChangeFont(new norvoTia.External.Rendering.sdFont("Time New Roman", 10), 1.0, 1.0);

            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();

            // With circle_R = 3 and plane_length = 10, each face circle fits well inside its
            // 20-unit face.
            double circle_R = 3;
            double plane_length = 10;

            //在顶视图上添加一个矩形
            Polygon plane = new Polygon();
            plane.Add(new Point2D(-plane_length, -plane_length));
            plane.Add(new Point2D(plane_length, -plane_length));
            plane.Add(new Point2D(plane_length, plane_length));
            plane.Add(new Point2D(-plane_length, plane_length));
            //添加拉伸平面
            sdPolyface plane_top = this.norvoTiaCtrl1.Document.AddExtrudeSurface(plane, plane_length * 2.0);
            plane_top.Move(new Point3D(0, 0, -plane_length));

            //在顶视图上添加顶视图圆
            this.norvoTiaCtrl1.Document.AddCircle(new Point3D(0, 0, plane_length), circle_R);
            //添加字符
            sdText text = this.norvoTiaCtrl1.Document.AddText("Top", new Point3D(0, 0, plane_length));
            text.ToolTips = text.Text;

            //在底视图上添加一个圆
            this.norvoTiaCtrl1.Document.AddCircle(new Point3D(0, 0, -plane_length), circle_R);
            text = this.norvoTiaCtrl1.Document.AddText("Bottom", new Point3D(0, 0, -plane_length));
            text.ToolTips = text.Text;

            // The active line color is changed before each side group is added, so each face's
            // entities get their own color (blue, pink, magenta, green).
            this.norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(System.Drawing.Color.Blue);
            sdCircle back = this.norvoTiaCtrl1.Document.AddCircle(new Point3D(0, 0, 0), circle_R);
            text = this.norvoTiaCtrl1.Document.AddText("back", new Point3D(0, 0));
            text.ToolTips = text.Text;
            // Rotating 90 degrees about the X axis stands the circle upright, and translating by
            // plane_length along Y carries it to the y = +10 face. The same matrix is applied to
            // the label so that the two stay together.
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 90);
            matrix.Translate(0, plane_length, 0);
            back.ApplyMatrix(matrix);
            text.ApplyMatrix(matrix);

            this.norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(System.Drawing.Color.Pink);
            sdCircle front = this.norvoTiaCtrl1.Document.AddCircle(new Point3D(0, 0, 0), circle_R);
            text = this.norvoTiaCtrl1.Document.AddText("Front", new Point3D(0, 0));
            text.ToolTips = text.Text;
            // The matrix is reset for each face; without this, the previous face's rotation and
            // translation would accumulate into the next one.
            matrix.SetIdentity();
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(-1.0, 0, 0), 90);
            matrix.Translate(0, -plane_length, 0);
            front.ApplyMatrix(matrix);
            text.ApplyMatrix(matrix);

            this.norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(System.Drawing.Color.Magenta);

            //Left
            text = this.norvoTiaCtrl1.Document.AddText("Left", new Point3D(0, 0));
            text.ToolTips = text.Text;
            sdCircle left = this.norvoTiaCtrl1.Document.AddCircle(new Point3D(0, 0, 0), circle_R);
            // The arc and the ellipse are offset from the circle, with circle_R - 1 = 2 in y and
            // circle_R * 2 = 6 in x. They receive the same matrix as the circle, so they keep
            // those offsets on the x = -10 face.
            ArcEntity left_arc = this.norvoTiaCtrl1.Document.AddArc(new Point3D(0, circle_R-1.0, 0), 0d, 135, circle_R);
            sdEllipse left_ellipse = this.norvoTiaCtrl1.Document.AddEllipse(new Point3D(circle_R*2, circle_R - 1.0, 0), circle_R, circle_R-1.0, 360);
            left_ellipse.Regen();

            matrix.SetIdentity();
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1.0, 0), 90);
            matrix.Translate(-plane_length, 0, 0);
            left.ApplyMatrix(matrix);
            text.ApplyMatrix(matrix);
            left_arc.ApplyMatrix(matrix);
            left_ellipse.ApplyMatrix(matrix);

            this.norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(System.Drawing.Color.Green);
            //Right
            sdCircle right = this.norvoTiaCtrl1.Document.AddCircle(new Point3D(0, 0, 0), circle_R);
            text = this.norvoTiaCtrl1.Document.AddText("Right", new Point3D(0, 0));
            text.ToolTips = text.Text;
            matrix.SetIdentity();
            // The rotation axis is negated relative to the left face, and the translation is
            // +plane_length along X, which places these entities on the opposite x = +10 face.
            matrix.Rotate(new Point3D(0, 0, 0), new Point3D(0.0, -1.0, 0), 90);
            matrix.Translate(plane_length, 0, 0);
            right.ApplyMatrix(matrix);
            text.ApplyMatrix(matrix);

            // The view is fitted to the finished scene, and Refresh then redraws the control.
            this.norvoTiaCtrl1.Document.ZoomAll();

            this.norvoTiaCtrl1.Refresh();
        }
        private void norvoTiaCtrl1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a middle-button double-click re-fits the view; double-clicks with the other
            // buttons do nothing here.
            if(e.Button == MouseButtons.Middle)
            {
                this.norvoTiaCtrl1.Document.ZoomAll();
                this.norvoTiaCtrl1.Refresh();
            }
        }
    }
}
