/*
 * Sets up a 3D view holding two square floor areas, lets a left click pick one, and then animates
 * a billboard falling onto the picked area. Form1_Load builds the scene and the DialogDrawer. A
 * click goes first to SelectLogo, which tests the billboard wrappers, and otherwise picks an area
 * through SelectObj and SelectDir. SelectDir extrudes a highlight from the area outline and gives
 * SimulateTag a two-point path. Each timer tick advances that tag and repaints, and
 * Document_OnDrawAfter draws the billboard at the tag's current point. The step field switches the
 * overlay instructions once an area has been chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using DirectorySearch;
using norvoTia.Utility;
using norvoTia.Main;
using norvoTia.Objects;
namespace BillBoard
{
    public partial class Form1 : Form
    {
     
        /// <summary>
        /// Built once in Form1_Load and reused for every selection; both the pick wrappers and the
        /// visible board go through this one instance.
        /// </summary>
        DialogDrawer ddrawer;
        /// <summary>
        /// Colour to restore on the previously selected area when another is picked; it holds the
        /// selected area's own colour.
        /// </summary>
        Color LastColor;
        /// <summary>
        /// Null until the first area is picked; Document_OnDrawAfter draws the billboard only once
        /// this is set, and SelectDir gives simTag its path in the same call.
        /// </summary>
        public DirBase selected = null;
        norvoTia.Professional.norvoTiaCtrl norvoTiaCtrl1;
        System.Windows.Forms.Timer timer1;
        SimulateTag simTag = new SimulateTag();
        /// <summary>
        /// Extruded highlight for the current area; it is disposed and replaced on each new
        /// selection.
        /// </summary>
        norvoTia.Objects.sdPolyface selectedMesh = null;
        /// <summary>
        /// 0 before any area is picked and 1 after; only Document_OnDrawOverlay reads it, to choose
        /// the instruction text.
        /// </summary>
        int step = 0;
        /// <summary>
        /// Areas that clicks are matched against in SelectObj.
        /// </summary>
        List<DirBase> allDirectory = new List<DirBase>();
        public Form1()
        {
            InitializeComponent();       
        }
     
        private void Form1_Load(object sender, EventArgs e)
        {
            string style = "style1";
            // Registers the text style under the key in style and makes it active, so later
            // CreateText calls, such as the area name in SelectDir, use it.
            norvoTiaCtrl1.Document.TextStyles.Add(new norvoTia.External.Rendering.sdFont("Time New Roman", 10), style, 1, 10);
            norvoTiaCtrl1.Document.ActiveTextStyleStr = style;
            norvoTiaCtrl1.Document.AutoInput = false;
            norvoTiaCtrl1.Document.BackgroundColor.TopColor = Color.FromArgb(197, 234, 243);
            norvoTiaCtrl1.Document.BackgroundColor.BottomColor = Color.FromArgb(44, 177, 211);
            norvoTiaCtrl1.MouseDown += norvoTiaCtrl1_MouseDown;
            norvoTiaCtrl1.Document.OnDrawOverlay += Document_OnDrawOverlay;
            norvoTiaCtrl1.Document.UseAxis3D = true;
            norvoTiaCtrl1.Document.ActiveView.Projection = ProjType.Orthographic;
            // Order matters: GenerateObject creates the frames that AssignValue fills, and both
            // must run before any pick or draw reaches the drawer.
            ddrawer = new DialogDrawer(norvoTiaCtrl1.Document);
            ddrawer.GenerateObject();
            ddrawer.AssignValue();
            ddrawer.Clear();
            // Each area pairs a 10 by 10 outline with a matching 3D face; the face in objs is what
            // a click hits, and the outline is what SelectDir extrudes.
            DirBase dir = new DirBase();
            dir.Name = Utils.Make2Digits(1);
            dir.poly.Add(new Point2D(0, 0));
            dir.poly.Add(new Point2D(10, 0));
            dir.poly.Add(new Point2D(10, 10));
            dir.poly.Add(new Point2D(0,10));
            dir.objs.Add(norvoTiaCtrl1.Document.Create3DFace(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0)));
            allDirectory.Add(dir);
            dir = new DirBase();
            dir.Name = Utils.Make2Digits(2);
            dir.poly.Add(new Point2D(0, 0));
            dir.poly.Add(new Point2D(10, 0));
            dir.poly.Add(new Point2D(10, 10));
            dir.poly.Add(new Point2D(0, 10));
            dir.objs.Add(norvoTiaCtrl1.Document.Create3DFace(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0)));
            // Move shifts the area's floor face and its outline together.
            dir.Move(new Point3D(20,0,0));
            allDirectory.Add(dir);
            // Adds each area's non-text objects to the document's entities so they render and can
            // be picked.
            for (int i = 0; i < allDirectory.Count; i++)
            {
                allDirectory[i].Draw(norvoTiaCtrl1.Document, 0);
            }
            // The orbit centre is set once, to the centre of the two areas as they stand after
            // loading, instead of being recalculated.
            norvoTiaCtrl1.Document.AutoCalCenterOfOrbit = false;
            norvoTiaCtrl1.Document.OrbitCtr = norvoTiaCtrl1.Document.GetCtrOfObjects();
            // Hooked after the areas are drawn; until an area is picked, the handler finds
            // selectedMesh and selected null and draws nothing extra.
            norvoTiaCtrl1.Document.OnDrawAfter += Document_OnDrawAfter;
            norvoTiaCtrl1.Document.SetShade(false, false, true, false);
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void Document_OnDrawOverlay(object sender, norvoTia.External.Rendering.sdRenderMisc render, norvoTia.Utility.sdBox box)
        {
            double gap = 0.5;
          
            // Text starts half a unit below the upper-left of the overlay box; in step 1 the
            // second line sits a further gap lower.
            norvoTia.sdGeometry.Point3D p = box.GetUppperLeft();
            p.y = p.y - gap;

            render.SelectPen(Color.Black, 0);
            if (step == 0)
            {
                render.DrawText(p, "Left mouse click to select any rectangular mesh to bring out the billboard",gap,0);
            }
            else if (step == 1)
            {
                render.DrawText(p, "Left mouse click on the billboard to select either Lift or", gap,0);
                render.DrawText(p - new Point3D(0, gap, 0), "Escalator image at the upper right of billboard ",gap,0);
            }
        }
        /// <summary>
        /// Linear scan that returns the first area whose objs holds the picked object, or null when
        /// the object belongs to no area, such as the highlight mesh.
        /// </summary>
        public DirBase SelectObj(norvoTia.Objects.sdBase b)
        {
            for (int i = 0; i < allDirectory.Count; i++)
            {
                if (allDirectory[i].objs.Contains(b) == true)
                    return allDirectory[i];
            }
            return null;
        }
        /// <summary>
        /// Result of a billboard pick: a fixed label and the ExitType of the wrapper that was hit.
        /// </summary>
        public class ExitTypeName
        {
            public string name;
            public ExitType et;
            public ExitTypeName(string na, ExitType e)
            {
                name = na;
                et = e;
            }
        }
        /// <summary>
        /// Rebuilds the highlight and billboard for dir: the outline is cleaned, shrunk by 0.3 and
        /// extruded 8 units into a magenta-edged mesh, and the billboard path is set to fall from
        /// above that mesh.
        /// </summary>
        void SelectDir(DirBase dir)
        {
            if (selectedMesh != null)
            {
                selectedMesh.Dispose();
            }
           
            double RB_width = 8;
            var poly = dir.poly;
            // RemoveStraightRedundantPts is called on dir.poly itself, so the stored outline
            // changes; the shrunk result is kept only in the local.
            poly.RemoveStraightRedundantPts();
            poly = poly.Shrink(0.3,true);
            this.selectedMesh = this.norvoTiaCtrl1.Document.CreateExtrudeSurface(poly, RB_width);
             this.selectedMesh.LineColor.FromSystemColor(Color.Magenta);
            selectedMesh.WireFrameOn = false;
            // Restores the old area's colour before the new one is recorded; on the first pick
            // selected is null and this is skipped.
            if (this.selected != null) this.selected.ApplyColor(this.LastColor);
            this.LastColor = dir.color;
            this.selected = dir;
            // LastColor now holds dir.color, so this sets the new area's lines to its own colour.
            if (this.selected != null) this.selected.ApplyColor(this.LastColor);
            if (this.selected != null)
            {

                // The frames are reshaped afresh for each selection; the name text is appended to
                // ddrawer.objs, so that list grows by one per pick beyond its 24 frames.
                ddrawer.AssignValue();
                ddrawer.Clear();

                sdText text = norvoTiaCtrl1.Document.CreateText(selected.Name, new Point3D(0, 0));
                ddrawer.objs.Add(text);


                Point3DList pl = new Point3DList();
                var box = selectedMesh.GetBoundingBox();
                double z = RB_width;
                norvoTia.sdGeometry.Point3D p = box.MidPoint();
                // The path has two points over the box centre: the start is the box z width / 1.5
                // + 8 above it, and the end is z width / 1.5 above it. For a box spanning z 0 to
                // 8, the centre is at 4, so the board falls from about 17.33 to 9.33.
                pl.Add(p + new Point3D(0, 0, box.GetZWidth() / 1.5 + z));
                pl.Add(p + new Point3D(0, 0, box.GetZWidth() / 1.5));
                simTag.Initiate(pl);
            }
        }
        void norvoTiaCtrl1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Billboard hits win over area hits; a click falls through to area picking only
                // when no wrapper is hit.
                ExitTypeName et = SelectLogo(e);
                if (et != null)
                {
                    // Any type other than Lift, which here can only be Stair, reports Escalator.
                    if (et.et == ExitType.Lift)
                        MessageBox.Show("You have selected Lift", "Selection", MessageBoxButtons.OK);
                    else
                        MessageBox.Show("You have selected Escalator", "Selection", MessageBoxButtons.OK);
                }
                else
                {
                    norvoTia.Objects.sdBase w = this.norvoTiaCtrl1.Document.SelectTopObject(new norvoTia.sdGeometry.Point2D(e.X, e.Y), 10);
                    if (w != null)
                    {
                        DirBase dir = SelectObj(w);
                        if (dir != null)
                        {
                            // Setting step before SelectDir switches the overlay text on the next
                            // repaint.
                            step = 1;
                            SelectDir(dir);
                        }
                    }
                }
            }
        }
        ExitTypeName SelectLogo(MouseEventArgs e)
        {
            List<ISelect> all = new List<ISelect>();
            List<WrapDialogdrawer> allle = new List<WrapDialogdrawer>();
            
            
            // Both wrappers share ddrawer and differ only in the ExitType they report.
            allle.Add(new WrapDialogdrawer(ddrawer, ExitType.Lift));
            allle.Add(new WrapDialogdrawer(ddrawer, ExitType.Stair));
          

           
            all.Add(allle[0]);
            all.Add(allle[1]);
         


            // The pick is limited to the two wrappers in all, so a non-null result is one of them
            // and the cast below yields its selectType.
            ISelect w = this.norvoTiaCtrl1.Document.SelectTopObject(new norvoTia.sdGeometry.Point2D(e.X, e.Y), 10, all);

            if (w != null)
            {
                var s = w as WrapDialogdrawer;
                ExitTypeName e_ret = new ExitTypeName("A", s.selectType);
                return e_ret;
            }
            return null;
        }
        /// <summary>
        /// Runs after the scene is drawn; lighting and depth testing are turned off so the board
        /// draws flat and over the scene, then turned back on for later drawing.
        /// </summary>
        void Document_OnDrawAfter(object sender, norvoTia.External.Rendering.sdRenderMisc render)
        {
            if (selectedMesh != null)
            {
                selectedMesh.Draw(true);
            }
            if (selected != null)
            {
                this.norvoTiaCtrl1.Document.RenderGraphic.DisableLight();
                this.norvoTiaCtrl1.Document.RenderGraphic.DisableDepthTest();
                var pt = simTag.GetCurrent();
                ddrawer.Draw(render, pt, true, ExitType.Lift);
                this.norvoTiaCtrl1.Document.RenderGraphic.EnableDepthTest();
                this.norvoTiaCtrl1.Document.RenderGraphic.EnableLight();
            }
        }  
       
        /// <summary>
        /// Each tick advances simTag by one point and repaints only if it moved, so a tick before
        /// any selection or after the path is used up triggers no redraw.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            bool bNeedUpdate = false;
            if (simTag.Run())
            {
                bNeedUpdate = true;
            }
       
            if (bNeedUpdate)
            {
                norvoTiaCtrl1.Refresh();
            }
        }
    }
    /// <summary>
    /// Steps a point along a path: GeneratePath divides originalPath by a pattern of length 2,
    /// count indexes the result, Run advances count and GetCurrent reads the point at it.
    /// </summary>
    public class SimulateTag
    {
        public norvoTia.sdGeometry.Point3DList path = new norvoTia.sdGeometry.Point3DList();
        public norvoTia.sdGeometry.Point3DList originalPath = new norvoTia.sdGeometry.Point3DList();
        /// <summary>
        /// Pattern length passed to GenerateStraightPatternLine.
        /// </summary>
        double length = 2;
               int count = 0;
        bool finish = false;
        public void GeneratePath()
        {
            double[] rb = { length };
                norvoTia.sdGeometry.Point3DList part1 = new norvoTia.sdGeometry.Point3DList();
            norvoTia.sdGeometry.Point3DList part2 = new norvoTia.sdGeometry.Point3DList();
            // Only part1 is kept as the animation points; part2 is discarded.
            norvoTia.sdGeometry.sdMath.GenerateStraightPatternLine(rb, originalPath, false, part1, part2);
            path.Clear();
            path.AddRange(part1);
        }
        public  void Initiate(norvoTia.sdGeometry.Point3DList o)
        {
            // Resetting count restarts the walk from the first point of the new path.
            count = 0;
            finish = false;
          
            this.originalPath = o;
            GeneratePath();
        }
        /// <summary>
        /// Once count passes the second-to-last index, the end point originalPath[1] is returned
        /// instead of a path point. With 5 path points, reads give path[0] to path[3] and then the
        /// end point, and path[4] is never returned.
        /// </summary>
        public norvoTia.sdGeometry.Point3D GetCurrent()
        {
            if (count > path.Count - 2)
            {
              
                return originalPath[1];
            }
            if (path.Count == 0)
                return originalPath[1];
            return path[count];
        }
        /// <summary>
        /// Advances count by one while it is at most Count - 2, and reports whether it moved. With
        /// 5 points, count goes from 0 to 4 in four calls and later calls return false; with an
        /// empty path, as before Initiate, the first test already returns false.
        /// </summary>
        public bool Run()
        {
            if (count > path.Count - 2)
            {
                
                return false;
            }
            if (path.Count == 0)
                return false;
            count++;
            return true;
        }
    }
}
