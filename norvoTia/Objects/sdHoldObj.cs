/*
 * Wraps one object (pObj) that sits inside a block, together with the block (parentObj), the
 * outermost parent (topParent) and a local transform. UpdateDisplayMatrix combines an incoming
 * matrix with the local transform into displayMat. It also fills middlePoint and screenSize
 * through the held object's GetTransformedBounds, and the culling, size tests, point collection
 * and drawing all read these values. Most draw paths push the renderer matrix, multiply by
 * displayMat, hand off to the held object and pop again. Colour and frozen state are resolved
 * through the held object, its block or a layer. sdlitPolyface specialises this for held
 * sdPolyface meshes, adding frustum, size and level-of-detail tests, and wraps the mesh's Gouraud
 * passes in the same matrix handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Constants;
using norvoTia.Diagnostics;
using norvoTia.sdGeometry;
using norvoTia.Frustum;

namespace norvoTia.Objects
{
    /// <summary>
    /// An object held inside a block with its own transform.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdHoldObj : sdBase
	{
		/// <summary>
		/// Incremented by every sdHoldObj constructor call; sdlitPolyface declares its own Counter
		/// that hides this one, and because its constructor chains to this one, both counters rise
		/// for each sdlitPolyface.
		/// </summary>
		public static int Counter;

        internal bool needsRegen2;

        /// <summary>
        /// Top-level parent of the held object
        /// </summary>
        internal sdBase topParent;

        /// <summary>
        /// Block that contains the held object
        /// </summary>
        internal sdBase parentObj;

        /// <summary>
        /// The held object
        /// </summary>
        public sdBase pObj;

        /// <summary>
        /// Local transform
        /// </summary>
        internal sdMatrix transform = null;

        /// <summary>
        /// Flattened 16-value form of the display matrix that MultMatrix16 consumes;
        /// UpdateDisplayMatrix reallocates and writes it, and it stays null until that first call.
        /// </summary>
        public double[] displayMat;

        /// <summary>
        /// Display size
        /// </summary>
        internal double screenSize;

        /// <summary>
        /// Pattern start points
        /// </summary>
        internal Point3D[] patternStartPoints = null;

        /// <summary>
        /// Pattern end points
        /// </summary>
        internal Point3D[] patternEndPoints = null;

        /// <summary>
        /// Display matrix as a 4x4 matrix
        /// </summary>
		internal sdMatrix GetDisplayMatrix()
        {

            // A new 4x4 matrix is rebuilt from displayMat on every call, so each caller that
            // transforms points pays this conversion again.
            sdMatrix m = new sdMatrix();

            sdMatrix.PastOpenGL16to4x4Matrix(displayMat, m.mat);

            return m;

        }

		public sdHoldObj(
			sdBase pa,
            sdBase topPa
			)

		{
            // Only the block and top parent are stored here; pObj and transform start out null,
            // and FillBuffers and UpdateDisplayMatrix dereference transform, so it has to be
            // assigned before either runs.
            Counter++;
			 parentObj = pa;
             topParent = topPa;
		}

        static sdHoldObj()
        {
            // Runs once per type before first use; LicenseManager.Validate throws a
            // LicenseException when no valid licence is granted, so the type becomes unusable.
            LicenseManager.Validate(typeof(sdHoldObj));
        }


        #region Hold drawing
		/// <summary>
		/// 
		/// </summary>
		/// <param name="wireLine"></param>
		/// <param name="colorLine"></param>
        internal void FillBuffers(
            float[] wireLine,
            float[] colorLine,
            float[] n,
            ref int count,
            ref int numVert,
            sdMatrix mat)
		{
            // Only an sd3DFace is written; for any other held type the buffers, count and numVert
            // stay unchanged.
            sd3DFace thisObj = pObj as sd3DFace;

            if (thisObj != null)
            {
                Point3D fn = thisObj.Normal;
                Point3D[] ptls = null;

                // The vertices are copied out and then transformed in place, so the held face
                // keeps its own coordinates; only the local transform is applied here, not the
                // display matrix.
                thisObj.CopyVerticesTo(ref ptls);
                
                this.transform.TransFormPts(ptls, ptls.Length);
                this.transform.TransFormPts(ref fn);

                // Each vertex takes three floats at the same offset in the position, normal and
                // colour arrays, and the one face normal is repeated for every vertex. Example:
                // count 6 and a 4-vertex face fill indices 6 to 17, leaving count at 18 and
                // numVert raised by 4; the arrays must already have room for this.
                for (int i = 0; i < ptls.Length; i++)
                {
                    int n0 = count;
                    wireLine[n0] = (float)ptls[i].X;
                    wireLine[n0 + 1] = (float)ptls[i].Y;
                    wireLine[n0 + 2] = (float)ptls[i].Z;

                    n[n0] = (float)fn.X;
                    n[n0 + 1] = (float)fn.Y;
                    n[n0 + 2] = (float)fn.Z;

                    colorLine[n0] = thisObj.LineColor._colorOgl[0];
                    colorLine[n0 + 1] = thisObj.LineColor._colorOgl[1];
                    colorLine[n0 + 2] = thisObj.LineColor._colorOgl[2];

                    numVert++;
                    count += 3;
                }
            }
		}
    
        internal void DrawAttribute(IRenderer d,
			bool drawColor)
		{
		    // The cast assumes the held object is an sdAttribute; unlike DrawText, no frustum test
		    // is made before drawing.
		    sdAttribute thisObj =  pObj as sdAttribute;
            
			if (drawColor) 
			{
				d.Set2DColor(thisObj.LineColor._colorOgl);
			
			}

			// The push, multiply and pop keep the renderer matrix stack balanced, so displayMat
			// affects only this text.
			d.PushMatrix();
		    d.MultMatrix16(displayMat);

            thisObj.RenderText(d);
			
			d.PopMatrix();

		}

        internal void DrawText(IRenderer d)
        {
		    sdText thisObj =  pObj as sdText;
           
            // The frustum test also records pass or fail in DispStatus, which
            // DrawForSelectionPoint reads later.
            if (!CheckFrustumStatus(d)) return;

            d.PushMatrix();
		    d.MultMatrix16(displayMat);

            thisObj.DrawPointOrPolygon(d, screenSize);

            d.PopMatrix();
        }

        internal void DrawPlaceholder(IRenderer d)
        {
           
		}

        internal void DrawFace(IRenderer d,
			bool draxColor, bool multifaceColor)
        {

		    // Drawn without pushing displayMat, so the face appears under whatever matrix the
		    // caller has already set.
		    sd3DFace thisObj = pObj as sd3DFace;
		
			if (draxColor) 
			{
				d.Set2DColor(thisObj.LineColor._colorOgl);

			}

            thisObj.DrawPolygonOrLine(d, new Point3D(0, 0, 0), multifaceColor);

		}

		#endregion

        #region Render Calculate

        /// <summary>
        /// 
        /// </summary>
        /// <param name="d"></param>
        internal void DrawPolyhatch(IRenderer d)
        {
           
            sdPolyhatch thisObj = pObj as sdPolyhatch;

            // Culling happens first; a hatch whose projected size falls below the renderer's
            // TooSmallLimit is reduced to its centre point, which is cheaper than tracing its
            // boundary paths.
            if (!CheckFrustumStatus(d)) return;
            
            if (screenSize < d.TooSmallLimit )
            {
                d.DrawSinglePoint(middlePoint);
        		return;
            }
        
            d.PushMatrix();
		    d.MultMatrix16(displayMat);

            thisObj.DrawBoundaryPathsPlain(d);
        
            d.PopMatrix();
        
        }
        #endregion 

        #region Virtual drawing
        /// <summary>
        /// Empty in this class. RenderShaded, DrawOverlay, DrawWireframe and DrawColored all route
        /// here, so a plain sdHoldObj draws nothing through them.
        /// </summary>
        internal virtual void DrawBody(IRenderer render, bool drawColor)
        {
           

        }

        /// <summary>
        /// Empty in this class; RenderGeometry and DrawForSelectionPoint route here.
        /// </summary>
        internal virtual void DrawBody(IRenderer render)
        {
           

        }

        internal virtual void DrawLeader(IRenderer render, bool drawColor)
        {
            // Only an sdLeader is drawn, shaded, under the display matrix; any other held type
            // produces no output.
            if (pObj is sdLeader)
            {
        		render.PushMatrix();
        	    render.MultMatrix16(displayMat);

                pObj.RenderShaded(render);

                render.PopMatrix();
            } 
            
        
        }

        internal virtual void DrawReflection(IRenderer render, bool drawColor)
        {
           

        }

        internal virtual void DrawShadow(IRenderer render, bool drawColor, List<int> ParentGroundShaReflIdx)
        {
           

        }

        /// <summary>
        /// Draws with level-of-detail culling
        /// </summary>
        /// <param name="render"></param>
        /// <param name="drawColor"></param>
        internal virtual void DrawWithLod(IRenderer render, bool drawColor)
        {
           

        }
        #endregion
        #region Virtual helpers

        /// <summary>
        /// Drops the held object, transform and pattern arrays but keeps parentObj and topParent.
        /// Afterwards CollectPoints, FindExtremeVertices, CullFrustum and CollectPointArray return
        /// early, while other methods still dereference pObj.
        /// </summary>
        internal void ClearReferences()
        {
            transform = null;
            pObj = null;
            patternStartPoints = null;
            patternEndPoints = null;

        }

        internal void SetTransform(sdMatrix a)
        {
        }

        internal Point3D GetTransformedFirstPoint()
        {
            // The display matrix is used rather than the local transform alone, so the point lands
            // in the same space the object is drawn in.
            Point3D firstPt = pObj.GetFirstPoint();
            this.GetDisplayMatrix().TransFormPts(ref firstPt);
            return firstPt;
        }

        /// <summary>
        /// Regenerates the held attribute or text
        /// </summary>
        internal virtual void RegenerateContent()
        {
            // Only attributes and text are regenerated; any other held type is left as it is.
            if (pObj is sdAttribute)
            {
                sdAttribute thisObj = pObj as sdAttribute;
                thisObj.RegenAll();

            }
            else if (pObj is sdText)
            {
                sdText thisObj = pObj as sdText;
                thisObj.RegenAll();
            }
        }

        /// <summary>
        /// Updates the display matrix, centre and display size
        /// </summary>
        /// <param name="mat"></param>
        internal virtual void UpdateDisplayMatrix(sdMatrix mat)
        {

            sdMatrix localMat = new sdMatrix();
            
            // An identity local transform lets the incoming matrix be copied directly, which skips
            // a multiplication; cloning in both branches keeps mat and transform from being
            // overwritten by the product.
            if (this.transform.IsIdentity())
            {
                localMat.mat = (double[,])mat.mat.Clone();
            }
            else
            {
                localMat.mat = (double[,])this.transform.mat.Clone();

                mat.matrix4x4PreMultiply(mat.mat, localMat.mat);

            }

            double rSize = 0;

            // Sets middlePoint and screenSize, which later serve as the culling sphere and the
            // too-small test; rSize is filled but not kept.
            pObj.GetTransformedBounds(
                ref middlePoint,
                ref screenSize,
                ref rSize,
                localMat);

            // A new array is allocated on every update, so any reference to the old displayMat
            // keeps the previous values.
            displayMat = new double[16];

            sdMatrix.Past4x4to16MatrixOpenGL(localMat.mat, displayMat);

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        internal bool CheckFrustumStatus(IRenderer a)
        {

            // The sphere is centred on middlePoint, and screenSize is used as its radius.
            if (!a.Frustum.SphereInFrustum((float)middlePoint.x, (float)middlePoint.y,
                (float)middlePoint.z, (float)screenSize))
            {
                // The status stays set until the next check, and a fail makes
                // DrawForSelectionPoint skip this object.
                InteractionAttributes.DispStatus = DisplayStatus.fail;
                return false;
            }

            InteractionAttributes.DispStatus = DisplayStatus.pass;

            return true;

        }

        internal override Boolean IsSphereInFrustum(sdFrustumClass frus)
        {
            // The same sphere test as CheckFrustumStatus, but in double precision, against a
            // supplied frustum, and without changing DispStatus.
            if (!frus.SphereInFrustum(middlePoint.x,
                middlePoint.y,
                middlePoint.z,
                screenSize))
            {
                return false;
            }

            return true;

        }

        internal void ApplyLinePattern()
        {
            // A pattern is computed only when the held object's line type is ByBlock and the
            // block's line type has a pattern; it uses the block's line-type scale. In every other
            // case the pattern arrays keep their previous contents, and their being non-null is
            // what HasComplexLineStyle tests in its ByBlock branch.
            if(pObj.LineTypePtr != null)
            {
                if(pObj.LineTypePtr.ByLineType == ByType.ByBlock)
                {
                    if(parentObj.LineTypePtr.linePattern !=null)
                    {
                        pObj.ComputePattern(ref patternStartPoints, ref patternEndPoints, parentObj.LineTypePtr.linePattern,
                        this.parentObj.LineTypeScale);
                    }
                }
            }
		}

		internal override void DrawForSelectionPoint(IRenderer rend, List<sdSelectBase> ColorSelectionList)
		{

            // Objects culled by the last frustum check take no part in colour picking.
            if(InteractionAttributes.DispStatus == DisplayStatus.fail)return;

            AssignSelectionColor();
            // The selection id bytes are scaled into the 0 to 1 range, so 255 maps to 1.0 and 128
            // to about 0.502.
            rend.Set2DColor(new float[] { selectionColorId[0] / 255f, selectionColorId[1] / 255f, selectionColorId[2] / 255f });

            // A point status draws only the centre point; every other status draws the full body
            // through DrawBody.
            if (InteractionAttributes.DispStatus == DisplayStatus.point)
            {
                rend.DrawSinglePoint(middlePoint);

            }
			else
			{
                DrawBody(rend);

            }

            //Add to color Selection List
            ColorSelectionList.Add(this);
           
        }

        /// <summary>
        /// Collects the transformed points of the held object
        /// </summary>
        /// <param name="pList"></param>
        internal virtual void CollectPoints(Point3DList pList)
        {
            if(pObj == null)
            {//current the object is empty as temporary collection
                return;
            }

            // The one-element array is only a placeholder passed by ref to CollectPointArray; the
            // points are then mapped through the display matrix before being appended.
            Point3D[] pptr = new Point3D[1];

            pObj.CollectPointArray(ref pptr); 

            GetDisplayMatrix().TransFormPts(pptr);

            pList.AddRange(pptr);


        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mostLeft"></param>
        /// <param name="mostRight"></param>
        /// <param name="mostTop"></param>
        /// <param name="mostBottom"></param>
        /// <param name="frus"></param>
        internal virtual void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft, 
            OffsetTools.BoundsProbe mostRight,
            OffsetTools.BoundsProbe mostTop, 
            OffsetTools.BoundsProbe mostBottom, 
            sdFrustum frus)
        {
            // Null, frozen and point objects add nothing to the extremes.
            if (pObj == null) return;
            if (pObj.Frozen) return;
            if (pObj is sdPoint)
            {
                return;
            }

            Point3D[] pptr = new Point3D[1];

            pObj.CollectPointArray(ref pptr); 

            GetDisplayMatrix().TransFormPts(pptr);

            double ax = 0, ay = 0;

            // The probes carry running extremes across calls, so the caller has to seed their
            // Distance values beforehand. Example: with all probes seeded at 0 and points whose ax
            // values are -2 and 3, mostLeft takes the -2 point and mostRight the 3 point. Top
            // keeps the smallest ay and bottom the largest.
            for (int i = 0, n = pptr.Length; i < n; i++)
            {
                Point3D fp = pptr[i];
                frus.GetFrustumZoomValue(ref fp, ref ax, ref ay);
                

                if (ax < mostLeft.Distance)
                {//min
                    mostLeft.Position = fp;
                    mostLeft.Distance = ax;
                }

                if (ax > mostRight.Distance)
                {//max
                    mostRight.Position = fp;
                    mostRight.Distance = ax;
                }

                //calculate top
                if (ay < mostTop.Distance)
                {//min
                    mostTop.Position = fp;
                    mostTop.Distance = ay;
                }

                //calculate bottom
                if (ay > mostBottom.Distance)
                {//max
                    mostBottom.Position = fp;
                    mostBottom.Distance = ay;
                }
            }
            
            
        }

		internal virtual Boolean CullFrustum(sdFrustumClass frus)
		{
            // An empty holder reports false without building any cull shape.
            if( pObj == null) return false;
            
            // The cull shape is built in the held object's own space and tested through the
            // display matrix, so the test matches where the object is drawn.
            FrustumCulling.FrustumCullShape ext = pObj.CreateCullInfo();

            return ext.TestTransformedFrustum(frus, GetDisplayMatrix());
           
        }

		internal override void DrawOverlay(IRenderer render)
		{
			// Always draws with colour enabled.
			DrawBody(render, true);

		}

		/// <summary>
		/// WideLine,Dash Line,Pattern Line
		/// </summary>
		internal virtual Boolean HasComplexLineStyle()
        {
            sdBase thisObj = pObj;

            // A pen wider than 1.0 counts as complex before the line type is even looked at; a
            // width of exactly 1.0 does not.
            if (thisObj.PenWidth > 1.0)
            {
                return true;
            }
            else if (thisObj.LineTypePtr.ByLineType == ByType.ByBlock)
            {
                if (patternStartPoints != null || patternEndPoints != null)
                {
                    return true;
                }
            }
            else if (thisObj.LineTypePtr.ByLineType == ByType.ByLayer)
            {
                // An exception while reading the layer's line type is logged, and the method falls
                // through to return false.
                try
                {
                    if (thisObj.LayerPtr.LineType != null)
                    {
                        if (thisObj.LayerPtr.LineType.linePattern != null)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    BugLogger catchE = new BugLogger(ex);

                }
            }
            else
            {
                // Covers every mode other than ByBlock and ByLayer, which depend on the object's
                // own computed dash points.
                if (thisObj.lineStartPoints != null || thisObj.lineEndPoints != null)
                {
                    //it is a dash Line or pattern Line
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Colour the held object is drawn with
        /// </summary>
        internal virtual float[] GetEffectiveColor()
        {
            // With a default appearance, the block's colour components are refreshed and the
            // block's own array is returned, not a copy, so a caller that writes into it changes
            // the block's stored colour.
            if (pObj.HasDefaultAppearance())
            {
                parentObj.LineColor.WriteComponents(ref parentObj.LineColor._colorOgl);
                return parentObj.LineColor._colorOgl;
            }

            // A ByLayer colour on the layer named by string table entry 3172 follows the layer of
            // the enclosing block: the top parent's layer when the block is the top parent,
            // otherwise the block's own layer.
            if ((pObj.LineColor.ByColor == ByType.ByLayer) &&
                (pObj.LayerName == Resources.StringTable.GetString2(3172)))
            {//if layer is "0"
                if (parentObj == topParent)
                {
                    return topParent.LayerPtr.LineColor._colorOgl;
                }

                return parentObj.LayerPtr.LineColor._colorOgl;
            }

            return pObj.LineColor._colorOgl;
        }

		/// <summary>
		/// Virtual Function for SetColor's subclasses method
		/// </summary>
        internal virtual void SetColor(IRenderer render)
		{
            // The global XOR flag decides whether the colour becomes an XOR background colour or a
            // plain colour.
            float[] colorOgl = GetEffectiveColor();
			if (norvoTia.Main.sdDrawArea.XORMode)
            {//reverse the block color
				render.SetXORBackgroundColor(colorOgl);
            }
            else
			{
				render.Set2DColor(colorOgl);
			}

        }

        /// <summary>
        /// Whether the held object is frozen through itself, its block or its layer
        /// </summary>
        internal virtual Boolean IsEffectivelyFrozen()
        {
            // Follows the same three-way resolution as GetEffectiveColor, here for frozen state;
            // the two methods need to stay in step so an object does not take its colour from one
            // source and its visibility from another.
            if (this.pObj.HasDefaultAppearance())
            {
                return this.parentObj.Frozen;
            }

            if (this.pObj.LineColor.ByColor == ByType.ByLayer &&
                this.pObj.LayerName == Resources.StringTable.GetString2(3172))
            {//if layer is "0"
                if (this.parentObj == this.topParent)
                {
                    return this.topParent.LayerPtr.Frozen;
                }

                return this.parentObj.LayerPtr.Frozen;

            }

            return this.pObj.Frozen;
        }


        internal virtual void BuildWireLines(
            float[] wireLine,
            float[] colorLine,
            ref int count,
            ref int NumVert,
            sdMatrix mat)
        {

        }

        internal virtual void CountPatternVertices(ref int vertNum)
        {
            // Each segment of an unpatterned polyline adds two vertices. Example: 5 vertices give
            // 4 segments and add 8. An empty list or a line pattern adds nothing.
            if (pObj.VertexList.Count == 0)
            {
                return;
            }

            if (pObj.LineTypePtr.linePattern != null)
            {
                return;
            }

            vertNum += (pObj.VertexList.Count - 1) * 2;
        }
        #endregion 

		#region Render Manager
		/// <summary>
        /// 
        /// </summary>
        internal override void AppendVertices(Point3DList pList)
        {
            // Only text contributes, and only its first vertex mapped through the display matrix;
            // the second array slot is not filled or used.
            if (this.pObj is sdText)
            {
                Point3D[] pt = new Point3D[2];   
                pt[0] = this.pObj.VertexList[0];

                GetDisplayMatrix().TransFormPts(pt);
                pList.Add(pt[0]);

            }

            return;
        }
        #endregion

        #region sdBase drawing
        // A held object is drawn through its own DrawBody overloads, which push the display
        // matrix; the renderer is the one of the drawing that owns the containing block.
        internal override void RenderGeometry(IRenderer render)
        {
            DrawBody(render);
        }

        internal override void RenderShaded(IRenderer render)
        {
            DrawBody(render, true);
        }

        internal override void RenderOverlay(IRenderer render)
        {
            // The XOR colour is set here and the body is then drawn with colour off, so the body
            // does not replace that colour.
            render.SetXorColor(GetEffectiveColor());
            DrawBody(render, false);
        }

        internal override void DrawWireframe()
        {
            // Held objects have no renderer of their own, so the block's document renderer is
            // used.
            DrawBody(parentObj.document.Renderer, false);
        }

        internal override void DrawColored(bool color)
        {
            DrawBody(parentObj.document.Renderer, color);
        }

        internal override void ExportTo(DrawState.DrawLists p)
        {
            // Placed in the wire list whatever the held type is.
            p.WireObjects.Add(this);
        }

        /// <summary>
        /// The held object's points, mapped through the display matrix like CollectPoints.
        /// </summary>
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            // With no held object, Allpts is left untouched.
            if (pObj == null)
            {
                return;
            }
            pObj.CollectPointArray(ref Allpts);
            GetDisplayMatrix().TransFormPts(Allpts);
        }
        #endregion
    }
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdlitPolyface : sdHoldObj, 
        Drawing2.GouraudObject
    {

		/// <summary>
		/// Counter to calculate hold instance
		/// </summary>
        public static int Counter;

        #region Implementation of GouraudObject
        /// <summary>
        /// GroundShaReflIdx
        /// </summary>
        private List<int> groundShaReflIdx;

        /// <summary>
        /// The index list handed to DrawShadow by DrawShadow(IRenderer); the constructor starts it
        /// as an empty list, and the setter can replace it with any list, null included.
        /// </summary>
        public List<int> GroundShaReflIdx
        {
           get
           {
               return this.groundShaReflIdx;
           }
           set
           {
               this.groundShaReflIdx = value;
           }
        }
        #endregion
        /// <summary>
        /// 
        /// </summary>
        /// <param name="p"></param>
        public sdlitPolyface(sdBase p,
            sdBase topPa)
            : base(p, topPa)
        {
            // The base constructor has already stored the same parent and top parent; the Counter
            // raised here is this type's own.
            this.groundShaReflIdx = new List<int>();
            Counter++;
            parentObj = p;
            topParent = topPa;
        }

        static sdlitPolyface()
        {
            LicenseManager.Validate(typeof(sdlitPolyface));
        }

		#region Render Manager

        #region DrawBody

        internal override void DrawBody(IRenderer render)
        {
            // Frozen objects are rejected before the frustum test, so they leave DispStatus as it
            // was.
            if (IsEffectivelyFrozen()) return;

            sdPolyface thisObj = pObj as sdPolyface;
            
            if (!CheckFrustumStatus(render))
            {
                return;
            }
            
            if (screenSize < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
        		return;
            }
        
            render.PushMatrix();
        		
            render.MultMatrix16(displayMat);

            // Drawn without colour; the colour variant below passes drawColor through instead.
            thisObj.DrawShadedWithWire(render, false);
        
            render.PopMatrix();
		        
        }

        #endregion 
        
        #region virtual  

        internal override void DrawBody(IRenderer render, bool drawColor)
        {
            // Unlike the one-argument overload, this overload makes no frustum or size test, so it
            // always draws unless the object is frozen.
            if (IsEffectivelyFrozen()) return;

            sdPolyface thisObj = pObj as sdPolyface;
            
            render.PushMatrix();

            render.MultMatrix16(displayMat);

            thisObj.DrawShadedWithWire(render, drawColor);
            
            render.PopMatrix();            
        }


        #region Level of detail

        /// <summary>
        /// 
        /// </summary>
        internal override void DrawWithLod(IRenderer render, bool drawColor)
		{    
            if (IsEffectivelyFrozen()) return;

            sdPolyface thisObj = pObj as sdPolyface;

            if (!CheckFrustumStatus(render))
            {
                return;
            }
           
            
            // The document scales the too-small threshold for this holder. Example: TooSmallLimit
            // 4 and Multby 2.5 mean any screenSize below 10 is skipped.
            Double Multby = thisObj.document.GetLodScale(this);

            if (screenSize < render.TooSmallLimit * Multby)
            {
                // A skipped mesh is still shown as a point only when the document does not ask for
                // it to be simplified; otherwise nothing is drawn at all.
                if (!thisObj.document.ShouldSimplify(this))
                {
                    render.DrawSinglePoint(middlePoint);

                }

                return;
            }

            render.PushMatrix();
            {
                render.MultMatrix16(displayMat);

                thisObj.DrawShadedWithWire(render,drawColor);
            }
            render.PopMatrix();         
		}

        #endregion 
        internal override void DrawReflection(IRenderer render, bool drawColor)
        {
            if (IsEffectivelyFrozen()) return;
            sdPolyface thisObj = pObj as sdPolyface;
            

            // No frustum test is made here, only the size test; the reflection routine receives
            // middlePoint and displayMat and applies the placement itself, while the surrounding
            // push and pop undo any matrix changes it makes.
            if (screenSize < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);

                return;
            }

            render.PushMatrix();

            thisObj.reflexionRender(render, middlePoint, displayMat);

            render.PopMatrix();
        }

        internal override void DrawShadow(IRenderer render, bool drawColor, List<int> ParentGroundShaReflIdx)
        {
            if (IsEffectivelyFrozen()) return;
            sdPolyface thisObj = pObj as sdPolyface;
            // Shadows are culled and size-tested like the body, and the ground index list is
            // passed on to the mesh's shadow routine.
            if (!CheckFrustumStatus(render)) return;


            if (screenSize < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);

                return;
            }

            render.PushMatrix();

            thisObj.shadowRender(render, middlePoint, displayMat, ParentGroundShaReflIdx);

            render.PopMatrix();  
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        internal override Boolean HasComplexLineStyle()
        {
          
            // Every polyface holder reports a complex line style, whatever its pen or line type.
            return true;
        }

        /// <summary>
        /// Polyface holders add no pattern vertices to the count.
        /// </summary>
        internal override void CountPatternVertices(ref int vertNum)
		{}
        
        #endregion
		#region Dynamic
        /// <summary>
        /// /for Polyface and Gouround Polyface
        /// for Render Object
        /// </summary>
        /// <param name="render"></param>
        /// <returns></returns>
        public Boolean DrawPolyfaceFast(IRenderer render)
        {
            // The top parent's material colour is set first, then the mesh is drawn through the
            // level-of-detail path; the result is true on every call.
            topParent.SetMaterialColor(render);
            DrawWithLod(render, true);

            return true;
        }

        // The other passes draw the wrapped sdPolyface under this holder's display matrix;
        // reflection and shadow use the holder's own overloads, which place the mirrored or
        // projected mesh with the display matrix themselves.
        public void DrawGouroundObj(IRenderer render)
        {
            if (IsEffectivelyFrozen()) return;
            // Each Gouraud pass checks frozen state, then runs the held mesh's own pass under the
            // display matrix; the cast assumes the held object implements GouraudObject.
            render.PushMatrix();
            render.MultMatrix16(displayMat);
            ((Drawing2.GouraudObject)pObj).DrawGouroundObj(render);
            render.PopMatrix();
        }

        public void DrawShadedObj(IRenderer render)
        {
            if (IsEffectivelyFrozen()) return;
            render.PushMatrix();
            render.MultMatrix16(displayMat);
            ((Drawing2.GouraudObject)pObj).DrawShadedObj(render);
            render.PopMatrix();
        }

        public void DrawWireEx(IRenderer render)
        {
            if (IsEffectivelyFrozen()) return;
            render.PushMatrix();
            render.MultMatrix16(displayMat);
            ((Drawing2.GouraudObject)pObj).DrawWireEx(render);
            render.PopMatrix();
        }

        public void DrawShadowStencil(IRenderer render)
        {
            if (IsEffectivelyFrozen()) return;
            render.PushMatrix();
            render.MultMatrix16(displayMat);
            ((Drawing2.GouraudObject)pObj).DrawShadowStencil(render);
            render.PopMatrix();
        }

        public void DrawReflection(IRenderer render)
        {
            // Routes to the drawing overload with colour enabled.
            DrawReflection(render, true);
        }

        public void DrawShadow(IRenderer render)
        {
            // Uses this holder's own ground index list.
            DrawShadow(render, true, GroundShaReflIdx);
        }
        #endregion
    }
}
