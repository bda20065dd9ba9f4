/*
 * Builds and draws a billboard: a set of frame polylines used for picking, and a filled, coloured
 * board drawn at a given point. GenerateObject must run first. It fills objs with three named
 * frames and 21 step frames, which AssignValue then reshapes by their position in the list.
 * WrapDialogdrawer lets the pick routine treat the billboard as a selectable item tagged with an
 * ExitType; its DrawSelect goes through Require, which rebuilds the frames and draws them through
 * DrawBuild while refreshing pickBox. Draw is the visible path: it scales the 70 by 89 frame
 * outline to 200 by 400 and fills it in a colour chosen by ExitType.
 */
using System;
using System.Collections.Generic;
using norvoTia.Objects;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using norvoTia.Utility;
namespace DirectorySearch
{
    /// <summary>
    /// Adapter that lets SelectTopObject treat the shared drawer as a pickable item; selectType is
    /// what a hit reports.
    /// </summary>
    public class WrapDialogdrawer : ISelect
    {

        public DialogDrawer d;
        public ExitType selectType;
        public WrapDialogdrawer(DialogDrawer d, ExitType et)
        {
            this.d = d;
            selectType = et;
        }
        public void DrawSelect(sdRenderMisc render)
        {
            norvoTia.sdGeometry.Point3D pos = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            // The renderer has set this wrapper's pick colour; what Require draws is where a click
            // reports it. The box test is only passed on for drawing.
            d.Require(render.IsInBox(pos, d.pickBox), d.draw, render);
        }
    }
    /// <summary>
    /// StairOrLift is used only for colouring, in DialogDrawer.Draw.
    /// </summary>
    public enum ExitType
    {
        Stair,
        Lift,
        StairOrLift
    }
  
    public sealed class DialogDrawer
    {
        /// <summary>
        /// Index 0 is drawerFrame, 1 is drawerLift, 2 is drawerStair and 3 to 23 are the step
        /// frames; AssignValue and DrawBuild rely on these positions. Callers may append more, as
        /// SelectDir does with text, and DrawBuild gives those the draw area but does not draw
        /// them.
        /// </summary>
        public List<norvoTia.Objects.sdBase> objs = new List<norvoTia.Objects.sdBase>();
        /// <summary>
        /// Draw area last given to Require; the constructor sets the first one.
        /// </summary>
        internal norvoTia.Main.sdDrawArea draw;
        public DialogDrawer(norvoTia.Main.sdDrawArea draw)
        {
            this.draw = draw;
        }
        /// <summary>
        /// Rebuilds the frame geometry with AssignValue before each draw, so the frames always
        /// start from their fixed coordinates; the result is always true, and bInFrustum only
        /// passes through to DrawBuild.
        /// </summary>
        public bool Require(bool bInFrustum, norvoTia.Main.sdDrawArea draw, sdRenderMisc render)
        {
            AssignValue();
            this.draw = draw;
            this.DrawBuild(draw, bInFrustum, render);
            return true;
        }
        /// <summary>
        /// Must run before AssignValue or DrawBuild, which dereference the three named frames;
        /// calling it again replaces every frame with a new one.
        /// </summary>
        public void GenerateObject()
        {
            this.objs.Clear();
            this.objs.Add(drawerFrame = new PolyFrame());
            this.objs.Add(drawerLift = new PolyFrame());
            this.objs.Add(drawerStair = new PolyFrame());
            for (int i = 0; i < 21; i++)
            {
                this.objs.Add(new PolyFrame());
            }

            // The pick box starts as the single origin point; DrawBuild replaces it with the
            // frame's bounding box on each build.
            pickBox = new norvoTia.External.Rendering.sdPickBox();
            pickBox.Clear();
            pickBox.Initiate();
            Point3D p = new Point3D(0, 0);
            this.pickBox.Reset();
            this.pickBox.AddPoint(p);
        }
        /// <summary>
        /// Sets the frames to fixed coordinates in the x-z plane, where y is 0; the three named
        /// frames are the same 70 by 89 rectangle.
        /// </summary>
        public void AssignValue()
        {
            {
                this.offsetPt = new norvoTia.sdGeometry.Point3D(0, 0);
                this.drawerFrame.PenWidth = 1;
                this.drawerFrame.VertexList.Clear();
                this.drawerFrame.VertexList.Add(new norvoTia.sdGeometry.Point3D(0, 0, 89));
                this.drawerFrame.VertexList.Add(new norvoTia.sdGeometry.Point3D(70, 0, 89));
                this.drawerFrame.VertexList.Add(new norvoTia.sdGeometry.Point3D(70, 0, 0));
                this.drawerFrame.VertexList.Add(new norvoTia.sdGeometry.Point3D(0, 0, 0));
                this.drawerFrame.LineColor.FromSystemColor(System.Drawing.Color.Black);
                // CreateParent labels the objs group Exit Type; CreateChild gives the three named
                // frames C4 to C6, and the loop below gives the first three step frames C1 to C3.
                new norvoTia.Utility.ObjectConstruction<norvoTia.Objects.sdBase>(this.objs).CreateParent("Exit Type");
                this.drawerFrame.CreateChild("C4");
                this.drawerLift.PenWidth = 1;
                this.drawerLift.VertexList.Clear();
                this.drawerLift.VertexList.Add(new norvoTia.sdGeometry.Point3D(0, 0, 89));
                this.drawerLift.VertexList.Add(new norvoTia.sdGeometry.Point3D(70, 0, 89));
                this.drawerLift.VertexList.Add(new norvoTia.sdGeometry.Point3D(70, 0, 0));
                this.drawerLift.VertexList.Add(new norvoTia.sdGeometry.Point3D(0, 0, 0));
                this.drawerLift.LineColor.FromSystemColor(System.Drawing.Color.Black);
                this.drawerLift.CreateChild("C5");
                this.drawerStair.PenWidth = 1;
                this.drawerStair.VertexList.Clear();
                this.drawerStair.VertexList.Add(new norvoTia.sdGeometry.Point3D(0, 0, 89));
                this.drawerStair.VertexList.Add(new norvoTia.sdGeometry.Point3D(70, 0, 89));
                this.drawerStair.VertexList.Add(new norvoTia.sdGeometry.Point3D(70, 0, 0));
                this.drawerStair.VertexList.Add(new norvoTia.sdGeometry.Point3D(0, 0, 0));
                this.drawerStair.LineColor.FromSystemColor(System.Drawing.Color.Black);
                this.drawerStair.CreateChild("C6");
            }
            // Each step frame is a five-point polyline 10 wide: for i = 0 the points are
            // (10,0,10), (10,0,20), (0,0,10), (0,0,0) and (10,0,0), and i = 20 spans x 200 to 210.
            for (int i = 0; i < 21; i++)
            {
                // The as cast relies on GenerateObject having put PolyFrames at these indices.
                var pf = this.objs[3 + i] as norvoTia.Objects.PolyFrame;
                pf.PenWidth = 1;
                pf.VertexList.Clear();
                pf.VertexList.Add(new norvoTia.sdGeometry.Point3D(10 * (i + 1), 0, 10));
                pf.VertexList.Add(new norvoTia.sdGeometry.Point3D(10 * (i + 1), 0, 20));
                pf.VertexList.Add(new norvoTia.sdGeometry.Point3D(10 * i, 0, 10));
                pf.VertexList.Add(new norvoTia.sdGeometry.Point3D(10 * i, 0, 0));
                pf.VertexList.Add(new norvoTia.sdGeometry.Point3D(10 * (i + 1), 0, 0));
                pf.LineColor.FromSystemColor(System.Drawing.Color.Black);
                if (i == 0)
                {
                    pf.CreateChild("C1");
                }
                if (i == 1)
                {
                    pf.CreateChild("C2");
                }
                if (i == 2)
                {
                    pf.CreateChild("C3");
                }
            }
        }
        public norvoTia.Objects.PolyFrame drawerFrame;
        public norvoTia.Objects.PolyFrame drawerLift;
        public norvoTia.Objects.PolyFrame drawerStair;
        public norvoTia.sdGeometry.Point3D offsetPt = new norvoTia.sdGeometry.Point3D(0, 0);
        /// <summary>
        /// Area a click must fall in for the wrapper pick; DrawBuild refreshes it from the frame's
        /// bounds, and WrapDialogdrawer.DrawSelect tests it.
        /// </summary>
        public norvoTia.External.Rendering.sdPickBox pickBox;


     


        public void Clear()
        {
        }
        /// <summary>
        /// Refreshes pickBox, points every object at area and draws the 24 frames; any exception is
        /// caught and ignored, so Require still returns true.
        /// </summary>
        public void DrawBuild(norvoTia.Main.sdDrawArea area, bool bInFrustum, sdRenderMisc render)
        {
            try
            {
                // Before GenerateObject there are no frames, so nothing is built and pickBox is
                // left as it was.
                if (this.drawerFrame == null)
                {
                    return;
                }
                this.pickBox.Reset();
                this.pickBox.AddBox(this.drawerFrame.GetBoundingBox());
                // A frozen frame still updates pickBox but draws nothing.
                if (this.drawerFrame.Frozen)
                    return;
                foreach (var o in this.objs) o.Document = area;
                // Draw(false) keeps the pick colour the renderer set for the wrapper; Draw(true)
                // would put back the frames' own black, which the pick reads as nothing.
                this.drawerFrame.Draw(false);
                this.drawerLift.Draw(false);
                this.drawerStair.Draw(false);
                for (int i = 0; i < 21; i++)
                {
                    this.objs[3 + i].Draw(false);
                }
            }
            catch (Exception ex)
            {
            }
        }
        public double GetDrawerPW()
        {
            return 10;
        }
        /// <summary>
        /// Draws the visible board at po, coloured by et: Lift is blue, Stair red, StairOrLift
        /// cyan, and any other value green.
        /// </summary>
        public void Draw(norvoTia.External.Rendering.sdRenderMisc d, norvoTia.sdGeometry.Point3D po, bool bSelect, ExitType et)
        {
            norvoTia.External.Rendering.ColorValue cv = new ColorValue(System.Drawing.Color.Green);
            if (et == ExitType.Lift)
                cv = new ColorValue(System.Drawing.Color.Blue);
            else if (et == ExitType.Stair)
                cv = new ColorValue(System.Drawing.Color.Red);
            else if (et == ExitType.StairOrLift)
                cv = new ColorValue(System.Drawing.Color.Cyan);

            // Unreachable for cv, which always holds a colour here; po is a value, so a position
            // is always given.
            if (cv == null)
                return;
            // The 70 by 89 frame outline, taken in 2D.
            norvoTia.sdGeometry.Point2DList l = new norvoTia.sdGeometry.Point2DList();

            l.Add(new Point2D(0, 0));
            l.Add(new Point2D(70, 0));
            l.Add(new Point2D(70, 89));
            l.Add(new Point2D(0, 89));

            // The four corner pairs map the 70 by 89 outline onto a 200 by 400 board, a scale of
            // 200/70 (about 2.86) in x and 400/89 (about 4.49) in y; the steps below use the same
            // transform.
            Transform2D tToFrame = new Transform2D();


            tToFrame.Add(new Point2D(0, 0), new Point2D(0, 0));
            tToFrame.Add(new Point2D(70, 0), new Point2D(200, 0));
            tToFrame.Add(new Point2D(70, 89), new Point2D(200, 400));
            tToFrame.Add(new Point2D(0, 89), new Point2D(0, 400));
            var nl = tToFrame.Transform(l);
            nl.MoveToRange(new Point2D(0, 0), new Point2D(200, 400), Angle.HALF_PI);

            // Fills the quad from points 1, 0, 3 and 2, offset by po; the lines below outline
            // three of its sides, from nl[1] through nl[0] and nl[3] to nl[2].
            d.FillPolygon(cv.ToSystemColor(), new Point3DList(new[] { new Point3D(nl[1]) + po, new Point3D(nl[0]) + po, new Point3D(nl[3]) + po, new Point3D(nl[2]) + po }));
            d.SelectPen(System.Drawing.Color.Black, 0);
            d.DrawLine(new Point3D(nl[1]) + po, new Point3D(nl[0]) + po);
            d.DrawLine(new Point3D(nl[0]) + po, new Point3D(nl[3]) + po);
            d.DrawLine(new Point3D(nl[3]) + po, new Point3D(nl[2]) + po);

            // Each step fills and outlines its first four points the same way: for i = 0 the quad
            // is (10,20), (10,10), (0,0), (0,10) before the transform.
            for (int i = 0; i < 21; i++)
            {
                 l = new norvoTia.sdGeometry.Point2DList();
                l.Add(new Point2D(10 * (i + 1), 10));
                l.Add(new Point2D(10 * (i + 1), 20));
                l.Add(new Point2D(10 * i, 10));
                l.Add(new Point2D(10 * i, 0));
                l.Add(new Point2D(10 * (i + 1), 0));

                nl = tToFrame.Transform(l);
                nl.MoveToRange(new Point2D(0, 0), new Point2D(200, 400), Angle.HALF_PI);

                d.FillPolygon(cv.ToSystemColor(), new Point3DList(new[] { new Point3D(nl[1]) + po, new Point3D(nl[0]) + po, new Point3D(nl[3]) + po, new Point3D(nl[2]) + po }));
                d.SelectPen(System.Drawing.Color.Black, 0);

                d.DrawLine(new Point3D(nl[1]) + po, new Point3D(nl[0]) + po);
                d.DrawLine(new Point3D(nl[0]) + po, new Point3D(nl[3]) + po);
                d.DrawLine(new Point3D(nl[3]) + po, new Point3D(nl[2]) + po);
            }

            // Lighting is turned back on here; Document_OnDrawAfter also re-enables it after
            // restoring depth testing.
            d.EnableLight();
        }

    }
}
