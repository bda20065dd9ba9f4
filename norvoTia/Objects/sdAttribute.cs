/*
 * Represents a text attribute: a text entity carrying a tag, a prompt and a value, where the value
 * also becomes the displayed text. Most drawing calls pass straight to the base text class, while
 * RenderGeometry picks a point, a box or full text by size, and the wireframe overrides add
 * nothing. Its culling checks always return true. Serialize and ImpDeserialize must keep the same
 * field order, and ImpDeserialize briefly swaps the document's active text style. Clone copies the
 * text settings and rebuilds bounds, and WriteDxfEntity writes the attribute as a DXF TEXT entity
 * with attribute data.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using norvoTia.sdGeometry;
using norvoTia.Frustum;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Utility;
using Export;
using DrawState;


namespace norvoTia.Objects
{
    [Serializable]
    public class sdAttribute : sdText
    {
        /// <summary>
        /// Static count of constructed attributes: each constructor call, Clone included, adds one,
        /// and nothing here lowers it.
        /// </summary>
        public static int Counter = 0;
        /// <summary>
        /// Not copied by Clone, so a clone starts with no parent, and cleared by Dispose.
        /// </summary>
        public sdBase ParentEntity;
        string _tag;
        string _prompt;
        /// <summary>
        /// Backing store for Value; the Value setter also copies the same string into Text.
        /// </summary>
        internal string textValue;
        /// <summary>
        /// Compared in RenderGeometry against the renderer's SmallLimitText to choose between a box
        /// and the full text.
        /// </summary>
        internal double screenSize;
        internal double screenScale;

        public sdAttribute()
        {
            // Tag and Prompt start as empty strings rather than null, so reading them before any
            // assignment gives "".
            _tag = "";
            _prompt = "";
            // Created with a capacity of one, yet AppendMidPoints reads indexes 0 and 1, so a
            // second vertex must be added before that call.
            this.VertexList = new Point3DList(1);
            Counter++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AttachToDocument(sdDrawArea d)
        {
            base.AttachToDocument(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendMidPoints(Point3DList pList)
        {
            // Adds the midpoint of the first two vertices as this attribute's one midpoint.
            Point3D p = VertexList[0].midPoint(VertexList[1]);
            pList.Add(p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            base.RenderOverlay(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            base.DrawBody(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            base.Draw(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            // A frozen attribute draws nothing at all, not even the XOR background color set
            // below.
            if (Frozen)
                return;

            render.SetXORBackgroundColor(LineColor._colorOgl);

            // Size checks run smallest first: if the bounding sphere radius is under
            // TooSmallLimit, only VertexList[0] is drawn as a point, whatever screenSize is.
            // Otherwise, with say screenSize 3 against SmallLimitText 5, the four Corners are
            // drawn as a polygon; at 5 or more the full text is drawn.
            if (this.BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
                return;
            }

            if (this.screenSize < render.SmallLimitText)
            {
                render.Draw2DPolygon(Corners, 4);
                return;
            }
            else
            {
                DrawTextBody(render);
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {   _ = document.Renderer;

            base.DrawColored(color);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            base.RenderShaded(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyOrientation(sdMatrix a)
        {
            // Without vertices there is nothing to orient, so a is left as it came in.
            if (VertexList.Count == 0)
                return;

            // 4 pt rectangle to 4 geometry pts
            Point3D[] pIn = new Point3D[4];
            pIn[0] = new Point3D(1, 0, 0);
            pIn[1] = new Point3D(0, 1, 0);
            pIn[2] = new Point3D(0, 0, 1);
            pIn[3] = new Point3D(0, 0, 0);

            sdMatrix sMat = new sdMatrix();
            sMat.SetIdentity();
            sdMatrix.TransFormPts(pIn, sMat.mat, 4);

            sMat.SetIdentity();

            // The normal runs from ocsPoints[3] to ocsPoints[2]; WriteDxfEntity writes the same
            // unit vector as the extrusion direction.
            Point3D nmal = new Point3D();
            nmal = (ocsPoints[2] - ocsPoints[3]);
            nmal.Normalize();

            // GetMatrixDxf fills sMat from that normal; the axis points are then mapped by sMat
            // and turned into a matrix in a.
            sdMath.GetMatrixDxf(nmal, sMat);

            sMat.TransFormPts(pIn);

            sdMath.BuildMatrixFromQuad(pIn, a);

            sdMatrix inverseMat = sMat.Inverse();
            Point3D[] pts1Tran = new Point3D[2];

            pts1Tran[0] = ocsPoints[0];       // left pt
            pts1Tran[1] = ocsPoints[3];   // baseline pt 


            inverseMat.TransFormPts(pts1Tran);
            Point3D vtdir = pts1Tran[0] - pts1Tran[1];
            double ang1 = sdMath.FindAngle(vtdir);

            Point3D sca = new Point3D(1, 1, 1);
            sca.X = (ocsPoints[0].Distance(ocsPoints[3]) / (1));
            sca.Y = (ocsPoints[1].Distance(ocsPoints[3]) / (1));
            sca.Z = (ocsPoints[2].Distance(ocsPoints[3]) / (1));

            sMat.SetIdentity();

            // a is then rebuilt from ocsPoints themselves and combined with a translation to
            // ocsPoints[3], the baseline point.
            sdMath.BuildMatrixFromQuad(ocsPoints, a);
            sMat.Translate(ocsPoints[3].X, ocsPoints[3].Y, ocsPoints[3].Z);	// translate

            sMat.matrix4x4PreMultiply(sMat.mat, a.mat);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderText(IRenderer a)
        {   DrawTextBody(a);    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {   base.DrawHighlight(render);   }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {   base.DrawWireframe();  }

        /// <summary>
        /// Both BuildWireLines overloads, and WriteWireVertex below, leave the arrays, count and
        /// NumVert untouched, so attributes add nothing to wireframe buffers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref Int32 count, ref Int32 NumVert, sdMatrix mat)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref Int32 count, ref Int32 NumVert)
        {   }

        /// <summary>
        /// Returns true without looking at the frustum, so frustum culling never drops an
        /// attribute; IsVisibleIn does the same for renderer checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsSphereInFrustum(sdFrustumClass frus)
        {   return true;    }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsVisibleIn(IRenderer render)
        {   return true;    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref Int32 count, ref Int32 NumVert)
        {   }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // Exported as a flat object, beside other entities placed in FlatObjects.
            p.FlatObjects.Add(this);
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The record opens with a string from the resource table, then the version number,
            // then the base entity data.
            writer.Write(Resources.StringTable.GetString2(20954));
            // Version 2 is always written; Deserialize also accepts 1.
            int version = 2;
            writer.Write(version);

            base.Serialize(writer);

            writer.Write(Height);
            writer.Write(Value);
            // Order here must match ImpDeserialize: base data, height, value, style, tag, prompt.
            writer.Write(Style);
            writer.Write(Tag);
            writer.Write(Prompt);
        }

        public override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // The version is read before everything else, and both known versions go through
            // ImpDeserialize, which branches on the number.
            switch (version)
            {
                case 1:
                case 2:
                    ImpDeserialize(reader, version);
                    break;
                default:
                    // Only versions 1 and 2 are read; any other number throws.
                    throw new Exception("Version mismatch Deserializing");
            }
        }

        void ImpDeserialize(BinaryReader reader, int version)
        {
            string type = reader.ReadString();
            base.Deserialize(reader);

            // Version 1 stored the height cast to int, without its fraction.
            double height = version >= 2 ? reader.ReadDouble() : reader.ReadInt32();
            Value = reader.ReadString();
            string style = reader.ReadString();
            // The document's active style is set to the stored style only while Style is assigned
            // and then restored, so loading an attribute leaves the document's current style as it
            // was.
            string tmpstyle = document.ActiveTextStyleStr; 
            document.ActiveTextStyleStr =style;
            this.Style = style;
            document.ActiveTextStyleStr = tmpstyle;
            Tag = reader.ReadString();
            // Version 1 stored no prompt.
            if (version >= 2)
                Prompt = reader.ReadString();
            this.Text = Value;
            // Height is applied last, after Style and Text, from the value read earlier.
            this.Height = height;
         }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            WriteDxfEntity(sw, dw, EntityId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteDxfEntity(StreamWriter a, DxfWriter b, int c)
        {
            // Group 0 names the entity type and the handle follows; the AcDbEntity subclass marker
            // is written only when IsSupportedVersion returns true.
            b.WriteStringValue(0, "TEXT");
            b.WriteHandle(c);
            if (b.IsSupportedVersion())
            {
                b.WriteStringValue(100, "AcDbEntity");
            }
            b.WriteStringValue(8, LayerName);
            WriteDxfCommon(a, b);
            b.WriteStringValue(100, "AcDbText");
            // Groups 10, 20 and 30 carry the insertion point from VertexList[0], 40 the height and
            // 50 the rotation.
            b.WriteDoubleValue(10, VertexList[0].X);
            b.WriteDoubleValue(20, VertexList[0].y);
            b.WriteDoubleValue(30, VertexList[0].Z);
            b.WriteDoubleValue(40, Height);
            b.WriteDoubleValue(50, Rotation);
            // The extrusion direction is the unit vector from ocsPoints[3] to ocsPoints[2],
            // written as groups 210 to 230.
            Point3D mvo = ocsPoints[2] - ocsPoints[3];
            mvo.Normalize();
            b.WriteStringValue(1, Value);
            b.WriteStringValue(7, Style);
            b.WriteDoubleValue(210, mvo.x);
            b.WriteDoubleValue(220, mvo.y);
            b.WriteDoubleValue(230, mvo.z);
            // Attribute data follows: the prompt as group 3, the tag as group 2, and the flags in
            // group 70 set to 0.
            b.WriteStringValue(100, "AcDbAttribute");
            b.WriteStringValue(3, _prompt);
            b.WriteStringValue(2, _tag);
            b.WriteIntValue(70, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            sdAttribute a = new sdAttribute();

            // CloneInto copies the base entity data first; the text settings are then copied one
            // by one.
            CloneInto(a);

            a.document = this.document;
            a.HasWideChars = this.HasWideChars;
            a.RawText = this.RawText;
            a.HorizJustification = this.HorizJustification;
            a.VertJustification = this.VertJustification;
            a.document = this.document;
            a.Style = Style;
            a.TextHeight = TextHeight;
            a._backward = _backward;      //bool
            a._upsideDown = _upsideDown;    //bool
            a.WidthFactor = WidthScale; //     double

            // The Value setter also sets Text, so the clone's text is in place before UpdateBounds
            // runs on it.
            a.Tag = Tag;
            a.Prompt = Prompt;
            a.Value = Value;
            a.UpdateBounds();
            return a;
        }

        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // After the base cleanup, the parent and string references are dropped, so Tag and
            // Prompt return null from here on.
            ParentEntity=null;
            RawText=null;

            _tag=null;
            _prompt=null;
        }

        /// <summary>
        /// Browsable(false) keeps this fixed type name out of property grids.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string ObjectType
        {
            get { return "Attribute"; }
        }

        public string Prompt
        {
            get
            {
                return _prompt;
            }
            set
            {
                _prompt = value;
            }
        }

        public string Value
        {
            get
            {
                return textValue;
            }
            set
            {
                textValue = value;
                this.Text = value;
            }
        }

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        public double TextSize
        {
            // Another name for Height; reads and writes go straight through to it.
            get { return this.Height; }
            set { this.Height=value; }
        }
    }
}
