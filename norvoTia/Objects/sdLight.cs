/*
 * Represents one scene light held as a single vertex, with its ambient, diffuse and specular
 * colours, spot direction, exponent and cutoff, and three attenuation terms, and sends these
 * values to the document's renderer. Most property setters store the value and then call
 * Renderer.SetLight(this), so the renderer gets each change right away; enabling always goes
 * through SetLight before EableLight. The constructor stores the document, places the light at the
 * given point and maps the caller's index to a renderer light id. It then resets the colour, spot
 * and attenuation values through LoadDefault. The drawing paths share DrawLight, which re-sends
 * the light on each draw and can draw a guide line and a marker sphere; serialization writes a
 * tag, a version number and the base data.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.Main;
using norvoTia.sdGeometry;
using DrawState;

namespace norvoTia.Objects
{
    /// <summary>
    /// The license provider attribute works with the static constructor, which validates the type
    /// once before its first use; ExpandableObjectConverter lets property grids expand the light's
    /// nested values.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class sdLight : sdBase, ILight
    {
        //设置灯光属性
        private float[] ambient = {4, 4, 4, 1};
        /// <summary>
        /// These initial values, and the ambient one above, are replaced by LoadDefault in the
        /// constructor, so the live defaults are ambient 0,0,0,1, spot exponent 0 and cutoff 180.
        /// </summary>
        private float[] diffuse = {0.2f, 0.2f, 0.2f, 1.0f};
        private float[] specular = {1.0f, 1.0f, 1.0f, 1.0f};
        private float[] spotDirection = {0, 0, -1};
        private float spotExponent = 3.0f;
        private float spotCutoff = 10.0f;
        private float constantAttenuation = 1f;
        private float linearAttenuation;
        private float quadraticAttenuation;

        /// <summary>
        /// Holds the renderer light name returned by GetLightName, not the index passed to the
        /// constructor; it stays 0 when the light is built without a document.
        /// </summary>
        private int lightId; //灯光编号

        private bool spotLight; //开启聚光灯模式
        /// <summary>
        /// Float copy of spotLight for the renderer. The SpotLight setter writes 1 or 0 here, while
        /// LoadDefault sets it to 0 without changing spotLight.
        /// </summary>
        private float isSpot = 0f; //是否聚光灯模式，0为否1为是
        /// <summary>
        /// Records only what the Enable setter, EableLight or DisableLight last asked for.
        /// </summary>
        private bool enabled;
        private bool showObject = false;
        private bool showLine = true; //显示引导线
        private bool castLightFromCenter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdLight()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license is granted.
            // The exception comes from the type initializer, so the type cannot be used at all
            // without a license.
            LicenseManager.Validate(typeof(sdLight));
        }

        public int LightID
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return lightId; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { lightId = value; }
        }


        public float IsSpot
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return isSpot; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { isSpot = value; }
        }

        public bool ShowLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return showLine; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { showLine = value; }
        }

        public bool ShowObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return showObject; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { showObject = value; }
        }

        public bool SpotLight
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return spotLight; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                spotLight = value;
                if (value)
                    IsSpot = 1;
                else
                    IsSpot = 0;
                // Sends the whole light, including the new IsSpot value, so the renderer receives
                // the mode change at once.
                document.Renderer.SetLight(this);
            }
        }

        public float[] PAmbient
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return ambient; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The array is stored by reference. Later edits to the caller's array change this
                // light, but they reach the renderer only at the next SetLight.
                ambient = value;
                document.Renderer.SetLight(this);
            }
        }

        public float[] PDiffuse
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return diffuse; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                diffuse = value;
                document.Renderer.SetLight(this);
            }
        }

        public float[] PSpecular
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return specular; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                specular = value;
                document.Renderer.SetLight(this);
            }
        }

        public Point3D PPosition
        {
            // Reads and writes the backing array slot directly, bypassing the list indexer that
            // Position uses.
            [MethodImpl(MethodImplOptions.NoInlining)] get { return VertexList._array[0]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                VertexList._array[0] = value;
                document.Renderer.SetLight(this);
            }
        }

        public Point3D Position
        {
            // Read-only view of the same vertex that PPosition edits.
            [MethodImpl(MethodImplOptions.NoInlining)] get { return VertexList[0]; }
        }

        public bool CastLightFromCenter
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return castLightFromCenter; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                castLightFromCenter = value;
                document.Renderer.SetLight(this);
            }
        }

        public double PositionX
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return VertexList[0].x; }
            // Unlike PPosition, the coordinate setters do not call SetLight. The renderer sees the
            // moved light at the next SetLight, for example in DrawLight.
            [MethodImpl(MethodImplOptions.NoInlining)] set { VertexList._array[0].x = value; }
        }

        public double PositionY
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return VertexList[0].y; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { VertexList._array[0].y = value; }
        }

        public double PositionZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return VertexList[0].z; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { VertexList._array[0].z = value; }
        }

        public float[] PSpotDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return spotDirection; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                spotDirection = value;
                document.Renderer.SetLight(this);
            }
        }

        public float PSpotExponent
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return spotExponent; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                spotExponent = value;
                document.Renderer.SetLight(this);
            }
        }

        public float PSpotCutoff
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return spotCutoff; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                spotCutoff = value;
                document.Renderer.SetLight(this);
            }
        }

        public float PConstant_Attenuation
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return constantAttenuation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                constantAttenuation = value;
                document.Renderer.SetLight(this);
            }
        }

        public float PLinear_Attenuation
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return linearAttenuation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                linearAttenuation = value;
                document.Renderer.SetLight(this);
            }
        }

        public float PQuadratic_Attenuation
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return quadraticAttenuation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                quadraticAttenuation = value;
                document.Renderer.SetLight(this);
            }
        }

        public bool Enable
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return enabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                enabled = value;
                // SetLight runs before EableLight so the renderer has the current values when the
                // light is switched on; disabling sends only the off call.
                if (enabled)
                {
                    document.Renderer.SetLight(this);
                    document.Renderer.EableLight(LightID);
                }
                else
                {
                    document.Renderer.DisableLight(LightID);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetLightPos()
        {
            // In this mode the position follows the view rather than the stored vertex.
            if (CastLightFromCenter)
            {
                // The screen centre is unprojected into world space at two depth values, 0.01 and
                // 0.99, through the active view, which gives a line through the middle of the
                // view. For an 800 by 600 view, both points use screen coordinates 400, 300.
                Point2D point2D = new Point2D(Document.Width / 2, Document.Height / 2);
                var array = new Point3D[2];
                array[0] = new Point3D(point2D.X, point2D.Y, 0.01);
                array[0] = Document.RenderGraphic.GetWorldPointEx(array[0], Document.ActiveView);
                array[1] = new Point3D(point2D.X, point2D.Y, 0.99);
                array[1] = Document.RenderGraphic.GetWorldPointEx(array[1], Document.ActiveView);
                // The line runs from the 0.99 point to the 0.01 point, and GetPoint(10) on it
                // supplies the returned position.
                Line3D line3D = new Line3D(array[1], array[0]);
                return line3D.GetPoint(10);
            }

            // Otherwise the light sits at its stored vertex.
            return Position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLight(Point3D point, int ID, sdDrawArea draw)
        {
            document = draw;
            // The list holds exactly one point, and every position accessor reads index 0.
            VertexList = new Point3DList(1);
            VertexList.Add(point);
            // Without a document the id is not mapped. Setters and methods that reach
            // document.Renderer need a non-null document.
            if (document != null)
                LightID = document.Renderer.GetLightName(ID);
            // Runs after the id is set and overrides the field initializers.
            LoadDefault();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddSnapPointList(sdSelectBase pObj, Point3DList pList)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawLight(IRenderer render)
        {
            // Re-sends the light on every draw. This also picks up position changes made through
            // PositionX/Y/Z or UpdateCopyMotion, which do not send it themselves.
            document.Renderer.SetLight(this);
            var point3DList = new Point3DList(2);
            // When ShowLine is false the list stays empty, yet it is still passed to DrawLine
            // below if ShowObject is set.
            if (ShowLine)
            {
                double spotLength = 100.0;
                // Spot mode draws 100 units along the spot direction from the light: at 10, 0, 5
                // with direction 0, 0, -1, the end point is 10, 0, -95. Otherwise the line runs
                // from the world origin to the light.
                if (SpotLight)
                {
                    point3DList.Add(VertexList[0]);
                    point3DList.Add(new Point3D(VertexList[0].x + PSpotDirection[0]*spotLength,
                        VertexList[0].y + PSpotDirection[1]*spotLength, VertexList[0].z + PSpotDirection[2]*spotLength));
                }
                else
                {
                    point3DList.Add(new Point3D(0, 0, 0));
                    point3DList.Add(VertexList[0]);
                }
            }

            // Nothing is drawn unless ShowObject is true, and it is false by default.
            if (ShowObject)
            {
                render.Set2DColor(LineColor._colorOgl);
                // Lighting is off while the line is drawn and back on before the sphere, so the
                // line takes the set colour without lighting.
                render.DisableLight();
                render.DrawLine(point3DList, false);
                render.EnableLight();
                render.DrawSphere(2, VertexList[0], true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            // A frozen light draws nothing; the same check guards Draw, RenderGeometry,
            // RenderShaded and DrawWireframe.
            if (Frozen) return;
            render.DrawSphere(2, VertexList[0], false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen) return;
            DrawLight(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen) return;
            DrawLight(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            // Unlike the other draw paths, this one does not check Frozen and ignores its color
            // argument.
            IRenderer renderer = document.Renderer;
            DrawLight(renderer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (Frozen) return;
            DrawLight(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen) return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            if (Frozen) return;
            IRenderer renderer = document.Renderer;
            renderer.DrawSphere(2, VertexList[0], false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool IsSphereInFrustum(sdFrustumClass frus)
        {
            // Uses the base frustum test, since the light has no bounds of its own to compute.
            return IsInFrustum(frus);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal override void UpdateBounds()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // Lights are exported with the wire objects.
            p.WireObjects.Add(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // The leading tag comes from the string table. Deserialize starts by reading the
            // version integer, not this string.
            writer.Write(Resources.StringTable.GetString2(20022));
            var version = 1;
            writer.Write(version);
            base.Serialize(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Version 1 reads the base data first, in the same order Serialize writes it; any
            // other value throws.
            var version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadLightData(reader);
                    break;
                default:
                    throw new System.Exception("案例16616：不应有的枚举值。");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadLightData(BinaryReader reader)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadDefault()
        {
            // Resets the colours, spot settings and attenuation. It leaves spotLight, enabled, the
            // display flags and the position unchanged, and it does not call SetLight.
            ambient = new float[]
            {
                0,
                0,
                0,
                1
            };
            diffuse = new[]
            {
                0.2f,
                0.2f,
                0.2f,
                1.0f
            };
            specular = new float[]
            {
                1,
                1,
                1,
                1
            };
            spotDirection = new float[]
            {
                0f,
                0f,
                -1f
            };
            IsSpot = 0f;
            spotExponent = 0f;
            spotCutoff = 180f;
            constantAttenuation = 1f;
            linearAttenuation = 0f;
            quadraticAttenuation = 0f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EableLight()
        {
            // Same effect as setting Enable to true: the values are sent first, then the light is
            // switched on.
            enabled = true;
            document.Renderer.SetLight(this);
            document.Renderer.EableLight(LightID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableLight()
        {
            // Same effect as setting Enable to false; no values are sent.
            enabled = false;
            document.Renderer.DisableLight(LightID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            // Allpts is replaced by a new array sized to Count, not appended to. If the backing
            // array is null, the caller's array is left as it was.
            if (VertexList._array != null)
            {
                Allpts = new Point3D[VertexList.Count];
                Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnBeforeSave()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnAfterLoad()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            // The XOR colour means drawing the same overlay again restores the pixels underneath.
            // Unlike DrawLight, this path ignores ShowLine and ShowObject and always draws the
            // guide line and sphere.
            render.SetXorColor(LineColor._colorOgl);
            // Uses the same 100-unit spot line, and the same origin-to-light line otherwise, as
            // DrawLight.
            var spotLength = 100.0;
            var point3DList = new Point3DList(2);
            if (SpotLight)
            {
                point3DList.Add(VertexList[0]);
                point3DList.Add(new Point3D(VertexList[0].x + PSpotDirection[0]*spotLength,
                    VertexList[0].y + PSpotDirection[1]*spotLength, VertexList[0].z + PSpotDirection[2]*spotLength));
            }
            else
            {
                point3DList.Add(new Point3D(0, 0, 0));
                point3DList.Add(VertexList[0]);
            }

            render.DrawLine(point3DList, false);
            render.DrawSphere(2, VertexList[0], true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BeginCopyMotion(int vertexNum)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateCopyMotion(Point2D pt0)
        {
            // Maps the screen point to a document point and moves the single vertex there. The
            // renderer gets the new position at the next SetLight.
            VertexList[0] = document.GetMapPoint(pt0);
        }
    }
}
