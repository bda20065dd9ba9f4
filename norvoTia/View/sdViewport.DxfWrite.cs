/*
 * Exports a viewport and its page setup as DXF group/value pairs, and builds the rectangles drawn
 * around the page. WriteBlockBegin, WriteBlockDefinition, WriteViewport and WriteSettingsSection
 * each emit a record through Export.DxfWriter. WriteBlockBegin stores the writer's entity counter
 * in DrawOrder, which the other three write back under code 330, so calling it first makes those
 * references carry that counter value. AssignNextId sets CurrentId, which is written under codes
 * 340 and 5. The Get...Points methods build four-corner rectangles from PageWidth, PageHeight and
 * the margins, then pass them through TransformPoints, which applies Orientation and StartCorner.
 */
namespace norvoTia.View
{
    using System.Windows.Forms;



    using norvoTia;
    using norvoTia.Main;
    using norvoTia.Utility;
    using norvoTia.sdGeometry;

    using norvoTia.External.Rendering;
    using System.Drawing.Drawing2D;




    using System.Drawing.Design;
    
    using System.IO;




    using norvoTia.Objects;


   
    public partial class sdViewport : IViewPort
    {
        /// <summary>
        /// Writes the viewport entity record: its center and size come from BoxOutline, and its
        /// view fields come from BoxOrigin, Origin, the snap and grid spacing, the axes, BaseScale,
        /// Anchors and NearPlaneOffset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteViewport(StreamWriter stream, Export.DxfWriter writer)
        {
            // The center and size below are read from BoxOutline's vertices, so the outline is
            // built on demand when it is null.
            if (BoxOutline == null)
            {
                GetBoxOutline();
            }
            writer.WriteStringValue(0, Resources.StringTable.GetString2(12658));
            // Here the entity counter advances on every call, whereas the block methods advance it
            // only for supported versions.
            writer.NextEntityId();
            // The three version checks gate the owner reference, the code 67 flag and the subclass
            // marker lines; unsupported versions get only the entity name and the code 8 value.
            if (writer.IsSupportedVersion())
            {
                writer.WriteIntegerCode(330, this.DrawOrder);

            }
            if (writer.IsSupportedVersion())
            {
                writer.WriteStringValue(100, Resources.StringTable.GetString2(12990));

            }
            if (writer.IsSupportedVersion())
            {
                writer.WriteIntValue(67, 1);
            }
            writer.WriteStringValue(8, StatusText);
            if (writer.IsSupportedVersion())
            {
                writer.WriteStringValue(100, Resources.StringTable.GetString2(39778));
            }
            // divisor stays 1, so each division below leaves its value unchanged; a center x of
            // 105.5 is written as 105.5.
            double divisor = 1;
            sdBox sdBox = new sdBox();
            // Only four outline vertices feed the box, and BoxCenter, BoxWidth and BoxHeight are
            // overwritten as a side effect, so these fields hold the values from the last export.
            sdBox.SetBoundingBox(BoxOutline.VertexList, 4);
            BoxCenter = sdBox.MidPoint();
            writer.WriteDoubleValue(10, BoxCenter.x / divisor);
            writer.WriteDoubleValue(20, ((double)(BoxCenter.Y)) / divisor);
            writer.WriteDoubleValue(30, ((double)(BoxCenter.Z)) / divisor);
            BoxHeight = sdBox.GetHeight();
            BoxWidth = sdBox.GetWidth();
            writer.WriteDoubleValue(40, BoxWidth / divisor);
            writer.WriteDoubleValue(41, BoxHeight / divisor);


            writer.WriteIntValue(68, 2);

            writer.WriteIntValue(69, 2);
            // BoxOrigin is the draw area's midpoint when ScaleToFit has run, so calling ScaleToFit
            // first changes what codes 12 and 22 carry.
            writer.WriteDoubleValue(12, BoxOrigin.x);
            writer.WriteDoubleValue(22, BoxOrigin.y);
            writer.WriteDoubleValue(13, Origin.x);
            writer.WriteDoubleValue(23, Origin.y);
            writer.WriteDoubleValue(14, SnapXSpace);
            writer.WriteDoubleValue(24, SnapYSpace);
            writer.WriteDoubleValue(15, GridXSpace);
            writer.WriteDoubleValue(25, GridYSpace);
            // AxisZ goes out as x, y, z under 16, 26 and 36; the same local is reused later for
            // AxisX and AxisY.
            Point3D point3D = AxisZ;
            writer.WriteDoubleValue(16, point3D.x);
            writer.WriteDoubleValue(26, point3D.Y);
            writer.WriteDoubleValue(36, point3D.Z);
            // Codes 17, 27 and 37 are always written as the zero point.
            writer.WriteDoubleValue(17, 0.0);
            writer.WriteDoubleValue(27, 0.0);
            writer.WriteDoubleValue(37, 0.0);


            writer.WriteDoubleValue(42, 50);
            writer.WriteDoubleValue(43, 0);
            writer.WriteDoubleValue(44, 0);
            // BaseScale is the draw area's height when ScaleToFit has run.
            writer.WriteDoubleValue(45, BaseScale);

            writer.WriteDoubleValue(50, 0.0);
            writer.WriteDoubleValue(51, 0.0);
            writer.WriteIntValue(72, 100);

            writer.WriteIntValue(90, 32800);

            writer.WriteStringValue(1, "");

            writer.WriteIntValue(281, 0);
            writer.WriteIntValue(71, 0);
            writer.WriteIntValue(74, 0);
            // Anchors must hold at least one point; only the first is written, as x, y, z under
            // 110, 120 and 130.
            writer.WriteDoubleValue(110, Anchors[0].x);
            writer.WriteDoubleValue(120, Anchors[0].y);
            writer.WriteDoubleValue(130, Anchors[0].z);
            point3D = AxisX;
            writer.WriteDoubleValue(111, point3D.x);
            writer.WriteDoubleValue(121, point3D.y);
            writer.WriteDoubleValue(131, point3D.z);
            point3D = AxisY;
            writer.WriteDoubleValue(112, point3D.x);
            writer.WriteDoubleValue(122, point3D.y);
            writer.WriteDoubleValue(132, point3D.z);
            writer.WriteIntValue(79, 0);
            // NearPlaneOffset is written under the same code 146 at the end of
            // WriteSettingsSection.
            writer.WriteDoubleValue(146, NearPlaneOffset);
        }

        /// <summary>
        /// Derives the export scale from two boxes: the draw area's box gives BoxOrigin (its
        /// midpoint) and BaseScale (its height), and the viewport's own box sets ViewWidth2 and
        /// ViewHeight2, truncated toward zero by the int cast, so 210.7 by 148.9 becomes 210 by
        /// 148. ZoomAll runs after these fields are set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ScaleToFit()
        {
            sdBox boundingBox = DrawArea.GetBoundingBox();
            BoxOrigin = boundingBox.MidPoint();
            sdBox sdBox = GetBoundingBox();
            ViewWidth2 = (int)sdBox.GetWidth();
            ViewHeight2 = (int)sdBox.GetHeight();
            BaseScale = boundingBox.GetHeight();

            this.ZoomAll();
        }

        /// <summary>
        /// Opens a record named name. For versions the reader supports, it stores the writer's
        /// current entity counter in DrawOrder before advancing it, so the owner value later
        /// written under 330 is the one this record took. The version test uses the reader, not the
        /// writer. CurrentId goes under 340 for every version, so AssignNextId should have run
        /// before this.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteBlockBegin(DxfImport.DxfEntityReader reader, Export.DxfWriter writer, string name)
        {
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13846));
            if (reader.IsSupportedVersion())
            {
                this.DrawOrder = writer.EntityIdCounter;
                writer.NextEntityId();
                writer.WriteStringValue(100, Resources.StringTable.GetString2(10530));
                writer.WriteStringValue(100, Resources.StringTable.GetString2(14876));
            }
            writer.WriteStringValue(2, name);
            writer.WriteIntegerCode(340, CurrentId);
        }
        /// <summary>
        /// Writes two consecutive records, each with the same version-gated header: a fresh entity
        /// id, DrawOrder as owner under 330, the code 67 flag 1, a fixed layer string and a
        /// subclass marker. The first record carries name under both 2 and 3, flag 0 under 70, a
        /// zero base point and an empty code 1 value. The second record has nothing after its
        /// header.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteBlockDefinition(DxfImport.DxfEntityReader reader, Export.DxfWriter writer, string name)
        {
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13780));
            if (reader.IsSupportedVersion())
            {
                writer.NextEntityId();
                writer.WriteIntegerCode(330, this.DrawOrder);
                writer.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                writer.WriteIntValue(67, 1);
                writer.WriteStringValue(8, Resources.StringTable.GetString2(3172));
                writer.WriteStringValue(100, Resources.StringTable.GetString2(14648));
            }
            writer.WriteStringValue(2, name);
            writer.WriteIntValue(70, 0);
            writer.WriteCoordinateTriple(10, 0, 0, 0);
            writer.WriteStringValue(3, name);
            writer.WriteStringValue(1, "");
            writer.WriteStringValue(0, Resources.StringTable.GetString2(12678));
            if (reader.IsSupportedVersion())
            {
                writer.NextEntityId();
                writer.WriteIntegerCode(330, this.DrawOrder);
                writer.WriteStringValue(100, Resources.StringTable.GetString2(12990));
                writer.WriteIntValue(67, 1);
                writer.WriteStringValue(8, Resources.StringTable.GetString2(3172));
                writer.WriteStringValue(100, Resources.StringTable.GetString2(14680));
            }
        }
        /// <summary>
        /// Emits the page settings record, with CurrentId as the code 5 value. Its statements
        /// alternate between raw WriteLine calls of string-table lines on stream and group/value
        /// pairs from writer, so keep their relative order when editing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteSettingsSection(DxfImport.DxfEntityReader reader, Export.DxfWriter writer, int settingsId, StreamWriter stream)
        {
            writer.WriteStringValue(0, Resources.StringTable.GetString2(13980));
            writer.WriteIntegerCode(5, CurrentId);
            stream.WriteLine(Resources.StringTable.GetString2(11056));
            stream.WriteLine(Resources.StringTable.GetString2(39806));
            stream.WriteLine(Resources.StringTable.GetString2(12956));
            stream.WriteLine(Resources.StringTable.GetString2(15840));
            stream.WriteLine(Resources.StringTable.GetString2(11056));
            stream.WriteLine(Resources.StringTable.GetString2(10852));
            stream.WriteLine(Resources.StringTable.GetString2(11056));
            stream.WriteLine(Resources.StringTable.GetString2(10814));
            stream.WriteLine(Resources.StringTable.GetString2(11026));
            stream.WriteLine(Resources.StringTable.GetString2(15076));
            stream.WriteLine(Resources.StringTable.GetString2(11056));
            stream.WriteLine(Resources.StringTable.GetString2(10852));
            stream.WriteLine(Resources.StringTable.GetString2(11026));
            stream.WriteLine(Resources.StringTable.GetString2(15076));
            stream.WriteLine(Resources.StringTable.GetString2(10370));
            stream.WriteLine(Resources.StringTable.GetString2(13046));
            stream.WriteLine(Resources.StringTable.GetString2(4816));
            stream.WriteLine("");
            stream.WriteLine(Resources.StringTable.GetString2(10978));
            stream.WriteLine(Resources.StringTable.GetString2(39844));
            stream.WriteLine(Resources.StringTable.GetString2(10990));
            stream.WriteLine("");
            writer.WriteStringValue(6, "");
            // Margins go under 40 to 43 in left, bottom, right, top order, then the page width and
            // height under 44 and 45. The same fields size the outlines built by the Get...Points
            // methods.
            writer.WriteDoubleValue(40, MarginLeft);
            writer.WriteDoubleValue(41, MarginBottom);
            writer.WriteDoubleValue(42, MarginRight);
            writer.WriteDoubleValue(43, MarginTop);
            writer.WriteDoubleValue(44, PageWidth);
            writer.WriteDoubleValue(45, PageHeight);
            writer.WriteDoubleValue(46, 0.0);
            writer.WriteDoubleValue(47, 0.0);
            writer.WriteDoubleValue(48, 0.0);
            writer.WriteDoubleValue(49, 0.0);
            writer.WriteDoubleValue(140, 0.0);
            writer.WriteDoubleValue(141, 0.0);
            writer.WriteDoubleValue(142, 1.0);
            writer.WriteDoubleValue(143, 1.0);
            stream.WriteLine(Resources.StringTable.GetString2(10414));
            stream.WriteLine(Resources.StringTable.GetString2(39856));
            // The Orientation value written under 73 is the one TransformPoints switches on.
            writer.WriteIntValue(72, ClickCount);
            writer.WriteIntValue(73, Orientation);
            stream.WriteLine(Resources.StringTable.GetString2(11360));
            stream.WriteLine(Resources.StringTable.GetString2(10996));
            stream.WriteLine(Resources.StringTable.GetString2(11008));
            stream.WriteLine("");
            stream.WriteLine(Resources.StringTable.GetString2(11368));
            stream.WriteLine(Resources.StringTable.GetString2(11992));
            stream.WriteLine(Resources.StringTable.GetString2(11526));
            stream.WriteLine(Resources.StringTable.GetString2(19896));
            // StartCorner is the offset TransformPoints subtracts from every outline point.
            writer.WriteDoubleValue(148, StartCorner.x);
            writer.WriteDoubleValue(149, StartCorner.y);
            stream.WriteLine(Resources.StringTable.GetString2(10370));
            stream.WriteLine(Resources.StringTable.GetString2(13092));
            writer.WriteStringValue(1, Name);
            stream.WriteLine(Resources.StringTable.GetString2(10414));
            stream.WriteLine(Resources.StringTable.GetString2(4816));
            stream.WriteLine(Resources.StringTable.GetString2(11284));
            stream.WriteLine(Resources.StringTable.GetString2(4816));
            writer.WriteDoubleValue(10, ScreenOffset.x);
            writer.WriteDoubleValue(20, ScreenOffset.y);
            writer.WriteDoubleValue(11, EndCorner.x);
            writer.WriteDoubleValue(21, EndCorner.y);
            writer.WriteDoubleValue(12, CameraPosition.x);
            writer.WriteDoubleValue(22, CameraPosition.y);
            writer.WriteDoubleValue(32, CameraPosition.y);
            writer.WriteDoubleValue(14, CameraTarget.x);
            writer.WriteDoubleValue(24, CameraTarget.y);
            writer.WriteDoubleValue(34, CameraTarget.y);
            writer.WriteDoubleValue(15, LightPosition.x);
            writer.WriteDoubleValue(25, LightPosition.y);
            writer.WriteDoubleValue(35, LightPosition.y);
            writer.WriteDoubleValue(146, NearPlaneOffset);
            stream.WriteLine(Resources.StringTable.GetString2(11944));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(11952));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(12268));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(11992));
            stream.WriteLine(Resources.StringTable.GetString2(19896));
            stream.WriteLine(Resources.StringTable.GetString2(12000));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(12008));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(12016));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(12024));
            stream.WriteLine(Resources.StringTable.GetString2(19896));
            stream.WriteLine(Resources.StringTable.GetString2(12032));
            stream.WriteLine(Resources.StringTable.GetString2(10652));
            stream.WriteLine(Resources.StringTable.GetString2(11424));
            stream.WriteLine(Resources.StringTable.GetString2(3172));

            // The record closes with DrawOrder as owner reference, so WriteBlockBegin should have
            // set it earlier.
            writer.WriteIntegerCode(330, this.DrawOrder);


        }
        /// <summary>
        /// Builds the printable area as a rectangle that starts at the origin and runs
        /// counterclockwise, with the page size less the margins as its size. With PageWidth 210
        /// and left and right margins of 10, the width is 190. The points are then transformed for
        /// orientation and start corner.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal Point3DList GetBoundaryPoints()
        {


            Point3DList collPolyLine = new Point3DList();


            collPolyLine.Add(new Point3D(0, 0, 0));

            collPolyLine.Add(new Point3D(PageWidth - MarginLeft - MarginRight, 0, 0));
            collPolyLine.Add(new Point3D(PageWidth - MarginLeft - MarginRight, PageHeight - MarginBottom - MarginTop, 0));

            collPolyLine.Add(new Point3D(0, PageHeight - MarginBottom - MarginTop, 0));
            TransformPoints(collPolyLine);
            return collPolyLine;

        }
        /// <summary>
        /// Builds the full page rectangle, placed so the printable area's lower-left corner sits at
        /// the origin. With PageWidth 210, PageHeight 297, MarginLeft 10 and MarginBottom 15, the
        /// corners run from (-10, -15) to (200, 282).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Point3DList GetCenteredFrame()
        {

            Point3DList collPolyLine = new Point3DList();



            collPolyLine.Add(new Point3D(-MarginLeft, -MarginBottom, 0));

            collPolyLine.Add(new Point3D(PageWidth - MarginLeft, -MarginBottom, 0));
            collPolyLine.Add(new Point3D(PageWidth - MarginLeft, PageHeight - MarginBottom, 0));

            collPolyLine.Add(new Point3D(-MarginLeft, PageHeight - MarginBottom, 0));

            TransformPoints(collPolyLine);


            return collPolyLine;

        }
        /// <summary>
        /// Builds a ruler strip 2% of PageHeight deep, shifted right by 2% of PageWidth; a 200 by
        /// 300 page gives a shift of 4 and a depth of 6. Its left end uses MarginLeft and its right
        /// end MarginRight, so its length is PageWidth - MarginRight + MarginLeft.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Point3DList GetRulerPoints()
        {


            double rulerOffset = 0.02 * PageWidth;
            double rulerDepth = 0.02 * PageHeight;


            Point3DList collPolyLine = new Point3DList();



            // The ruler strip lies below the frame, from its bottom edge down by rulerDepth.
            collPolyLine.Add(new Point3D(-MarginLeft + rulerOffset, -MarginBottom, 0));
            collPolyLine.Add(new Point3D(-MarginLeft + rulerOffset, -MarginBottom - rulerDepth, 0));

            collPolyLine.Add(new Point3D(PageWidth - MarginRight + rulerOffset, -MarginBottom - rulerDepth, 0));
            collPolyLine.Add(new Point3D(PageWidth - MarginRight + rulerOffset, -MarginBottom, 0));

            TransformPoints(collPolyLine);


            return collPolyLine;

        }
        /// <summary>
        /// Builds a strip along the centered frame's right edge at x = PageWidth - MarginLeft, 2%
        /// of PageHeight wide; PageHeight 300 gives 6. The strip runs from y = PageHeight down to 6
        /// below the frame's bottom edge.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Point3DList GetShadowPoints()
        {


            double shadowSize = 0.02 * PageHeight;


            Point3DList collPolyLine = new Point3DList();

            collPolyLine.Add(new Point3D(PageWidth - MarginLeft, PageHeight, 0));

            collPolyLine.Add(new Point3D(PageWidth - MarginLeft + shadowSize, PageHeight, 0));
            collPolyLine.Add(new Point3D(PageWidth - MarginLeft + shadowSize, -MarginBottom - shadowSize, 0));

            collPolyLine.Add(new Point3D(PageWidth - MarginLeft, -MarginBottom - shadowSize, 0));

            TransformPoints(collPolyLine);



            return collPolyLine;

        }
        /// <summary>
        /// Returns a new, empty list on each call, with no transform applied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Point3DList CreateEmptyPoints()
        {

            Point3DList collPolyLine = new Point3DList();





            return collPolyLine;

        }
        /// <summary>
        /// Builds one matrix from Orientation and StartCorner and applies it to the given list.
        /// Orientation 1 rotates by -90 degrees about the Z axis through the origin and translates
        /// by PageHeight along x. Orientation 3 rotates by +90 and translates by PageWidth along y.
        /// Orientation 2, and any other value, adds no rotation. The StartCorner offset is added
        /// after the orientation step for every orientation. The callers return the list they
        /// passed in, so what TransFormPts does to that list is what they hand back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void TransformPoints(Point3DList points)
        {
            sdMatrix sdMatrix = new sdMatrix();

            sdMatrix.SetIdentity();
            if (Orientation == 1)
            {
                sdMatrix.Rotate(Point3D.Zero, Point3D.UnitZ, -90);
                sdMatrix.Translate(PageHeight, 0, 0);
            }
            else
            {
                if (Orientation == 2)
                {

                }
                else
                {
                    if (Orientation == 3)
                    {
                        sdMatrix.Rotate(Point3D.Zero, Point3D.UnitZ, 90);
                        sdMatrix.Translate(0, PageWidth, 0);
                    }

                }
            }


            // The offset is negated, so StartCorner of (5, 3) moves every point by (-5, -3).
            Point2D point2D = new Point2D(0, 0) - StartCorner;
            sdMatrix.Translate(point2D.x, point2D.y, 0);
            sdMatrix.TransFormPts(points);
        }
        /// <summary>
        /// Hands out ids from a caller-owned counter: the current value becomes CurrentId and the
        /// counter moves on, so id 7 gives CurrentId 7 and leaves id at 8.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal virtual void AssignNextId(ref int id)
        {
            CurrentId = id;
            ++id;
        }
    }
}
