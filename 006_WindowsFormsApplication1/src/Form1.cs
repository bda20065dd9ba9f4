/*
 * Most button clicks build one kind of entity through norvoTiaCtrl1.Document, place it with Move,
 * then call ZoomAll and Refresh so the view fits the drawing and repaints. The control's document
 * is the only shared state: entities pile up across clicks until Clear calls NewDocument.
 * Form1_Load sets display defaults and hooks mouse movement, and draw_MouseMove maps each pointer
 * position to world coordinates for the status strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using norvoTia;
using norvoTia.Professional;
using norvoTia.sdGeometry;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.Constants;
using sdGeometry = norvoTia.sdGeometry;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            // InitializeComponent creates norvoTiaCtrl1 and wires every Click and Load handler, so
            // none of the handlers below can run before it.
            InitializeComponent();
        }

        /// <summary>
        /// Adds a construction line through the origin and (10, 10, 0), then refits and repaints
        /// like the other entity buttons.
        /// </summary>
        private void buttonContsLine_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.AddConstructionLine(new Point3D(0.0, 0.0, 0.0), new Point3D(10.0, 10.0, 0.0));

            // ZoomAll comes before Refresh in every handler, so the repaint already uses the
            // refitted view.
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonArc_Click(object sender, EventArgs e)
        {

            // The arc is built at the origin with 45.0, 270.0 and 10.0 as passed, and Move then
            // shifts the returned entity so it does not overlap shapes from other buttons.
            ArcEntity arcTemp = norvoTiaCtrl1.Document.AddArc(new Point3D(0.0, 0.0, 0.0), 45.0, 270.0, 10.0);
            arcTemp.Move(new Point3D(-54.0, -15.0, 0.0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
            
        }

        private void buttonCircle_Click(object sender, EventArgs e)
        {
            // A radius-10 circle is created at the origin and moved afterwards, the same
            // create-then-move pattern most handlers use.
            sdCircle cirTemp = norvoTiaCtrl1.Document.AddCircle(new Point3D(0.0, 0.0, 0.0), 10.0);
            cirTemp.Move(new Point3D(-62.0, 6.0, 0.0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonEllipse_Click(object sender, EventArgs e)
        {
            sdEllipse ellTemp = norvoTiaCtrl1.Document.AddEllipse(new Point3D(0.0, 0.0, 0.0), 10, 20, 270);
            ellTemp.Move(new Point3D(-29,1,0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonText_Click(object sender, EventArgs e)
        {
            // The text is given a position of (-77, -42) and then moved by (-6, 15), so its final
            // placement depends on both values.
            sdText txtTemp = norvoTiaCtrl1.Document.AddText("SeeDraw", new Point3D(-77.0, -42.0), 5.0);
            txtTemp.Move(new Point3D(-6.0, 15.0, 0.0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
            
        }

        private void buttonMText_Click(object sender, EventArgs e)
        {
            Point3D pos = new Point3D(0.0, 0.0, 0.0);
            // The string begins with an MText formatting code, which AddMText receives unchanged
            // as part of the content.
            sdMText txtTemp = norvoTiaCtrl1.Document.AddMText("\\A1;75MM KICKER", new Point3D(-42.0, -77.0, 0.0), 5.0);
            txtTemp.Move(new Point3D(-3.0, 20.0, 0.0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonLine_Click(object sender, EventArgs e)
        {
            // This overload takes Point2D ends, giving a horizontal segment 100 units long at y =
            // -10; there is no Move, so it stays where it is created.
            norvoTiaCtrl1.Document.AddLine(new Point2D(0.0, -10), new Point2D(100.0, -10));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonPolyline_Click(object sender, EventArgs e)
        {
            // Four corners of a 10 by 10 square, in order; the result is a polyline through them,
            // then moved to (20, -30, 0).
            Point3DList points = new Point3DList();
            points.Add(new Point3D(0, 0, 0));
            points.Add(new Point3D(10, 0, 0));
            points.Add(new Point3D(10, 10, 0));
            points.Add(new Point3D(0, 10, 0));

            sdPolyline plTemp = norvoTiaCtrl1.Document.AddPolyline(points);
            plTemp.Move(new Point3D(20, -30, 0));

            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonLwPolyline_Click(object sender, EventArgs e)
        {
            Point3DList points = new Point3DList();
            points.Add(new Point3D(0,0,0));
            points.Add(new Point3D(10, 10, 0));
            points.Add(new Point3D(20,0,0));
            points.Add(new Point3D(30, 10, 0));
            points.Add(new Point3D(40, 10, 0));

            // The false argument is passed straight to AddLwPolyline alongside the five vertices.
            sdLwPolyline PolyTemp = norvoTiaCtrl1.Document.AddLwPolyline(points, false);
            // LineSections is indexed directly, so index 2 below requires at least three sections;
            // removing vertices from the list above can make it out of range.
            PolyTemp.LineSections[0].StartWidth = 2;
            PolyTemp.LineSections[0].EndWidth = 2;
            PolyTemp.LineSections[2].Bulge = 1;
            PolyTemp.Move(new Point3D(0.4, 31.0, 0.0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();

        }

        private void buttonRay_Click(object sender, EventArgs e)
        {
            norvoTiaCtrl1.Document.AddRay(new Point3D(0.0, -20.0, 0.0), new Point3D(-40.0, -40.0, 0.0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonPoint_Click(object sender, EventArgs e)
        {
            // Point size and style are set on the document before AddPoint, and they stay set
            // there for any points added later.
            norvoTiaCtrl1.Document.ActivePointSize = 10.0;
            norvoTiaCtrl1.Document.ActivePointStyle = 2;
            sdPoint pointTemp = norvoTiaCtrl1.Document.AddPoint(new Point3D(3, -15, 0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonMLine_Click(object sender, EventArgs e)
        {
            // The mline is created empty and its four vertices are added afterwards with
            // AddVertex.
            sdMline mlineTemp=norvoTiaCtrl1.Document.AddMline();
            // The loop changes the document's ActiveMLineStyle, not mlineTemp alone, so every
            // element of that shared style is recolored black.
            for(int i=0;i<norvoTiaCtrl1.Document.ActiveMLineStyle.MelemProp.Count;i++)
            {
                norvoTiaCtrl1.Document.ActiveMLineStyle.MelemProp[i].ElemColor.FromSystemColor(Color.Black);
            }
            mlineTemp.AddVertex(new Point3D(0.0, 0.0, 0.0));
            mlineTemp.AddVertex(new Point3D(10.0, 0.0, 0.0));
            mlineTemp.AddVertex(new Point3D(10.0, 10.0, 0.0));
            mlineTemp.AddVertex(new Point3D(20.0, 10.0, 0.0));

            mlineTemp.Move(new Point3D(-19, 25, 0));

            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void button3DFace_Click(object sender, EventArgs e)
        {
            // Four corners of a 10 by 10 square centred on the origin form the face, which is then
            // moved to (-49, 18, 0).
            sd3DFace sdface = norvoTiaCtrl1.Document.Add3DFace(new Point3D(-5,-5,0), new Point3D(5, -5, 0), new Point3D(5, 5, 0), new Point3D(-5, 5, 0));
            sdface.Move(new Point3D(-49, 18, 0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonImage_Click(object sender, EventArgs e)
        {
            // The texture is registered with the document's texture manager first, and the
            // returned item is what AddImage places at the origin with 10 as its last argument.
            sdTextureItem texture= norvoTiaCtrl1.Document.TextureMng.Add("hardwood.jpg");
            sdImage sdimg = norvoTiaCtrl1.Document.AddImage(texture, Point3D.Zero, 10);
            sdimg.Move(new Point3D(-21, 15, 0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonPolyHatch_Click(object sender, EventArgs e)
        {
            // The hatch is created empty; its pattern and boundary paths are filled in by the
            // steps below.
            norvoTia.Objects.sdPolyhatch sdhatch = norvoTiaCtrl1.Document.AddPolyhatch();

            // Indexing HatchPatterns at 5 requires the document to hold at least six patterns.
            sdhatch.HatchPattern = norvoTiaCtrl1.Document.HatchPatterns[5];
            Point3DList pointListBoundary = new Point3DList();
            pointListBoundary.Add(new Point3D(0, 0, 0));
            pointListBoundary.Add(new Point3D(10, 0, 0));
            pointListBoundary.Add(new Point3D(10, 10, 0));
            pointListBoundary.Add(new Point3D(0, 10, 0));


            // The first path is the 10 by 10 square, copied into a BoundaryPathPoly through its
            // pList.
            norvoTia.Hatch.BoundaryPathPoly boundarypoly = new norvoTia.Hatch.BoundaryPathPoly();
            boundarypoly.pList.AddRange(pointListBoundary);
            sdhatch.AddPolyPath(boundarypoly);



            //circle
            Point3DList pointListcirle = norvoTia.Objects.sdCircle.GetCirclePoint(20, new Point3D(0, 0, 0), 10.0);
            // GetCirclePoint supplies a point list for a circle about the origin, added as a
            // second path in the same hatch as the square.
            sdhatch.AddPolyPath(pointListcirle);

            // The hatch is moved, regenerated, and moved again by the same x and y, once with a
            // 2D-style point and once with z = 0.
            sdhatch.Move(new Point3D(-40, -20));
            sdhatch.RegenAll();
            sdhatch.Move(new Point3D(-40, -20, 0));

            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonPolyface_Click(object sender, EventArgs e)
        {
            // Eight cube corners: entries 1 to 4 are the bottom square at z = 0 and 5 to 8 the top
            // at z = 10.
            Point3DList pointlist = new Point3DList();
            pointlist.Add(new Point3D(0, 0, 0));
            pointlist.Add(new Point3D(10, 0, 0));
            pointlist.Add(new Point3D(10, 10, 0));
            pointlist.Add(new Point3D(0, 10, 0));
            pointlist.Add(new Point3D(0, 0, 10));
            pointlist.Add(new Point3D(10, 0, 10));
            pointlist.Add(new Point3D(10, 10, 10));
            pointlist.Add(new Point3D(0, 10, 10));

            sdPolyface sdPolyface = norvoTiaCtrl1.Document.AddPolyface(pointlist);

            // Face indices run from 1 to 8 for this eight-point list, so they count from one: (1,
            // 2, 3, 4) is the bottom square, (5, 6, 7, 8) the top, and the other four are the
            // sides.
            sdPolyface.AddFace(new norvoTia.MeshIndex.Face3d(1, 2, 3, 4));
            sdPolyface.AddFace(new norvoTia.MeshIndex.Face3d(5, 6, 7, 8));
            sdPolyface.AddFace(new norvoTia.MeshIndex.Face3d(1, 5, 8, 4));
            sdPolyface.AddFace(new norvoTia.MeshIndex.Face3d(2, 6, 5, 1));
            sdPolyface.AddFace(new norvoTia.MeshIndex.Face3d(3, 7,6, 2));
            sdPolyface.AddFace(new norvoTia.MeshIndex.Face3d(4, 8, 7, 3));
            sdPolyface.Move(new Point3D(10, 10,0));

            // Wireframe is switched off and shading on, so the cube is drawn as a shaded solid.
            sdPolyface.WireFrameOn = false;
            sdPolyface.ShadedOn = true;

            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonInsert_Click(object sender, EventArgs e)
        {
            //add text
            sdText text= norvoTiaCtrl1.Document.AddText("text", new Point3D(0, 0, 0), 10);

            //add circle
            sdCircle cir = norvoTiaCtrl1.Document.AddCircle(new Point3D(10, 0, 0), 10);

            sdLine line = norvoTiaCtrl1.Document.AddLine(new Point3D(10, 10, 0), new Point3D(20, 10, 0));
            sdLine line2 = norvoTiaCtrl1.Document.AddLine(new Point3D(15, 5, 0), new Point3D(15, 20, 0));

            sdDimRotated dimRotated= norvoTiaCtrl1.Document.AddDimensionRotated(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(5, 0, 0), 0.0);
            sdLine line3 = norvoTiaCtrl1.Document.AddLine(new Point3D(15, 0, 0), new Point3D(15, 20, 0));

            sdEllipse ell = norvoTiaCtrl1.Document.AddEllipse(new Point3D(0.0,0.0,0.0),30,45,30);

            string txt = "\\P{\\fTimes New Roman|b0|i0|c0|p18;XYZ\\P\\PPARTNERS}";
            sdMText mtext= norvoTiaCtrl1.Document.AddMText(txt, new Point3D(0, 50, 0), 5);

            

            // Only the entities added to this list go into the block; all of them were first added
            // to the document above.
            List<norvoTia.Objects.sdBase> objList = new List<sdBase>();

            objList.Add(line3);
            objList.Add(dimRotated);
            objList.Add(line);
            objList.Add(line2);
            objList.Add(text);
            objList.Add(cir);
            objList.Add(mtext);
            objList.Add(ell);

            // The block is named "testing", with the origin as base point and ToBeBlock as its add
            // type.
            sdBlock block = norvoTiaCtrl1.Document.AddBlock(objList, "testing", new Point3D(0, 0,0), norvoTia.Constants.AddBlockType.ToBeBlock);

            // AddBlock can return null, in which case no insert is made and the method still
            // refits and repaints.
            if (block != null)
            {
                sdInsert ins= norvoTiaCtrl1.Document.AddInsert(block);
                ins.Move(new Point3D(13, -84, 0));

                ins.RegenAll();
            }
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonLeader_Click(object sender, EventArgs e)
        {
            // Three points give the leader's path; ArrowSize is set after Move, and RegenAll
            // follows so the change is applied.
            sdLeader leader = norvoTiaCtrl1.Document.AddLeader(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0));
            leader.Move(new Point3D(2, -2, 0));
            leader.ArrowSize = 2.0;
            leader.RegenAll();
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonAngularDim_Click(object sender, EventArgs e)
        {
            // The four points passed are corners of a 10 by 10 square, and RegenAll runs after
            // Move as for the leader.
            sdDimAngular angular= norvoTiaCtrl1.Document.AddDimensionAngular(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(10, 10, 0), new Point3D(0, 10, 0));
            angular.Move(new Point3D(36, -3));

            angular.RegenAll();
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();

        }

        private void buttonRotatedDim_Click(object sender, EventArgs e)
        {
        }

        private void buttonZoomAll_Click(object sender, EventArgs e)
        {
            // Refits the view to everything in the document without adding anything.
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // NewDocument empties the drawing; Refresh is needed so the control repaints the empty
            // document.
            norvoTiaCtrl1.Document.NewDocument();
            norvoTiaCtrl1.Refresh();
        }

        private void buttonSolid_Click(object sender, EventArgs e)
        {
            Point3DList pointlist = new Point3DList();
            pointlist.Add(new Point3D(0, 0, 0));
            pointlist.Add(new Point3D(10, 0, 0));
            pointlist.Add(new Point3D(10, 10, 0));
            pointlist.Add(new Point3D(0, 10, 0));

            // AddSolid receives the four square corners; its line colour is then set to blue
            // before the move.
            sdSolid solid =norvoTiaCtrl1.Document.AddSolid(pointlist);
            
            solid.LineColor.FromSystemColor(Color.Blue);
            solid.Move(new Point3D(-40, 10, 0));
            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void button3DSolid_Click(object sender, EventArgs e)
        {
            // A sphere and a torus are built, and AddSolidOpSubtract combines them with the two
            // flags as passed.
            norvoTia.Objects.Solid.sd3dSolid sphSolid = norvoTiaCtrl1.Document.AddSolidSphere(new Point3D(0, 0, 0), 10, 20, 20);
            norvoTia.Objects.Solid.sd3dSolid torSolid = norvoTiaCtrl1.Document.AddSolidTorus(new Point3D(5, 0, 0), 20, 10, 20, 20);
            norvoTiaCtrl1.Document.AddSolidOpSubtract(sphSolid, torSolid, false, false);

            norvoTiaCtrl1.Document.ZoomAll();
            norvoTiaCtrl1.Refresh();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Pointer tracking starts only once the form has loaded, so coordinates show only
            // after that.
            norvoTiaCtrl1.MouseMove += draw_MouseMove;
            norvoTiaCtrl1.Document.ShowViewCube = true;
            norvoTiaCtrl1.Document.AnimateOrient.On = true;
            // ActiveLineColor is set on the document here, before any button is clicked, so later
            // entities are created while black is active.
            norvoTiaCtrl1.Document.BackgroundColor.SynColor = System.Drawing.Color.Gainsboro;
            norvoTiaCtrl1.Document.ActiveLineColor.FromSystemColor(System.Drawing.Color.Black);
            

        }
        private void draw_MouseMove(object sender, MouseEventArgs e)
        {
            // p is only a placeholder: GetMapPoint below replaces it with the world point for the
            // pixel in p2.
            sdGeometry.Point3D p = new Point3D(e.X, e.Y, 0);
            sdGeometry.Point2D p2 = new Point2D(e.X, e.Y);

            p = norvoTiaCtrl1.Document.GetMapPoint(p2);
            // The label shows the pixel position and then world X, Y and Z with 16 decimals; for
            // pixel (120, 45) it starts "120  45 world ", with two spaces between the pixel
            // values.
            toolStripStatusCoor.Text = e.X + "  " + e.Y + " world " + p.X.ToString("0.0000000000000000") + " " + p.Y.ToString("0.0000000000000000") + " " + p.Z.ToString("0.0000000000000000");
        }

        private void norvoTiaCtrl1_Load(object sender, EventArgs e)
        {
            // Runs on the control's own Load event, which the designer wires separately from
            // Form1_Load.
            norvoTiaCtrl1.Document.RealtimeUpdate = true;
        }
    }
}
