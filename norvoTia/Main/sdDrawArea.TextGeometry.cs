using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.SymbolTable;
using norvoTia.Diagnostics;

namespace norvoTia.Main
{
    public partial class sdDrawArea:norvoTia.External.Rendering.IDrawArea 
    {
        #region Text
        /// <summary>
        /// Add Text to the drawarea
        /// </summary>
        /// <param name="text">String to be added
        /// </param>
        /// <param name="point">Position of the text</param>
        
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText AddText(string text, Point2D point)
        {
            // A size of 0 means the active text height is used. The 2D point gets the Z value
            // chosen by the Point3D constructor.
            sdText rvalue = CreateText(text, new Point3D(point), 0, 1);
            AddObject(rvalue);
            // RegenAll runs after AddObject, so the text is regenerated once it belongs to the
            // drawing.
            rvalue.RegenAll();
            return rvalue;
        }

        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
                                    double textSize,
                                TextHoriJustification jusHori, TextVertJustification jusVert)
        {
            // This passes widthFactor 1, angle 0 and no top-to-bottom stacking. RegenAll then
            // makes the text ready to show even though it is not added to the drawing.
            sdText rvalue = CreateText(text, point, textSize, 1, jusHori, jusVert, 0,false);
            rvalue.RegenAll();
            return rvalue;
        }

        #region Creation



        /// <summary>
        /// Create Text.
        /// You can customize the text style with all the 
        /// parameters.
        /// </summary>
        /// <param name="text">Text string to be created
        /// </param>
        /// <param name="p1">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text
        /// </param>
        /// <param name="widthFactor">The width factor of the text. 
        /// </param>
        /// <param name="mat">An sdMatrix object which specified the orientation of the 
        /// created text
        /// </param>
        /// <param name="jusHori">The horizontal justification of the text</param>
        /// <param name="jusVert">The vertical justification of the text</param>
        /// <param name="angle">The rotation of the text. 0 would mean a
        /// vertical text on the same level line that the input text. 
        /// </param>
        /// <returns>The created sdText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
                                                    double textSize,
                                                                double widthFactor,
                                   sdMatrix mat,
            TextHoriJustification jusHori, TextVertJustification jusVert, double angle)
        {
            sdText rvalue = new sdText(text, point);
            this.AttachEntity(rvalue);
            rvalue.SetTextStyle(ActiveTextStyle);
            rvalue.WidthScale = widthFactor;
            // A size of exactly 0 means "use ActiveTextHeight". Any other value, negative ones
            // included, is used as the height as given.
            if (textSize == 0)
            {
                rvalue.TextHeight = ActiveTextHeight;
            }
            else
            {
                rvalue.TextHeight = textSize;
            }
            rvalue.HoriJust = jusHori;
            rvalue.VertJustification = jusVert;
            // ResetAxes must come after the height, width and justification are set, and before
            // the offset below. The offset adds the insertion point to the reset axes, so calling
            // it later would discard the offset.
            rvalue.ResetAxes();
            // The orientation matrix is applied to only the first three ocsPoints, while the shift
            // below moves all four. The fourth point therefore gets the offset without the
            // rotation.
            mat.TransFormPts(rvalue.ocsPoints, 3);
            for (int i = 0; i < 4; i++)
            {
                rvalue.ocsPoints[i].X += point.X;
                rvalue.ocsPoints[i].Y += point.Y;
                rvalue.ocsPoints[i].Z += point.Z;
            }
            // Vertex 0 holds the untransformed insertion point, even though the ocsPoints were
            // moved through the matrix.
            rvalue.VertexList[0] = point;
            // A zero angle leaves Rotation at whatever the entity already has, so 0 can never be
            // used to reset a rotation.
            if (angle != 0)
            {
                rvalue.Rotation = angle;
            }
            return rvalue;
        }
        [System.Runtime.CompilerServices.MethodImpl(
    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
                                                    double textSize,
                                                                double widthFactor,
                                   sdMatrix mat,
            TextHoriJustification jusHori, TextVertJustification jusVert)
        {
            return CreateText(text, point, textSize, widthFactor, mat, jusHori, jusVert, 0);
        }

        /// <summary>
        /// Create Text.
        /// You can customize the text style with all the 
        /// parameters.
        /// </summary>
        /// <param name="text">Text string to be created
        /// </param>
        /// <param name="p1">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text
        /// </param>
        /// <param name="widthFactor">The width factor of the text. 
        /// </param>
        /// <param name="jusHori">The horizontal justification of the text</param>
        /// <param name="jusVert">The vertical justification of the text</param>
        /// <param name="angle">The rotation of the text. 0 would mean a
        /// vertical text on the same level line that the input text. 
        /// </param>
        /// <param name="TopToBottom">
        /// If true, the text string will go from top to bottom, or
        /// the multiple lines will go from the last line to the first
        /// line in the text string.
        /// </param>
        /// <returns>The created sdText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
       System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
                                                    double textSize,
                                                                double widthFactor,
            TextHoriJustification jusHori, TextVertJustification jusVert, 
                            double angle,bool TopToBottom)
        {
            sdText rvalue = new sdText(text, point);
            this.AttachEntity(rvalue);
            // IsStacked is set before the style and height, so it is already in place when
            // ResetAxes builds the axes.
            rvalue.IsStacked = TopToBottom;
            rvalue.SetTextStyle(ActiveTextStyle);
            rvalue.WidthScale = widthFactor;
            if (textSize == 0)
            {
                rvalue.TextHeight = ActiveTextHeight;
            }
            else
            {
                rvalue.TextHeight = textSize;
            }
            rvalue.VertJustification = jusVert;
            rvalue.HorizJustification = jusHori;
            rvalue.ResetAxes();
            // Unlike the overload that takes a matrix, this one applies no orientation. The axes
            // are only shifted to the insertion point.
            for (int i = 0; i < 4; i++)
            {
                rvalue.ocsPoints[i].X += point.X;
                rvalue.ocsPoints[i].Y += point.Y;
                rvalue.ocsPoints[i].Z += point.Z;
            }
            rvalue.VertexList[0] = point;
            if (angle != 0)
            {
                rvalue.Rotation = angle;
            }
            return rvalue;
        }

        /// <summary>
        /// Create Text.
        /// You can customize the text style with all the 
        /// parameters.
        /// </summary>
        /// <param name="text">Text string to be created
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text
        /// </param>
        /// <param name="widthFactor">The width factor of the text. 
        /// </param>
        /// <param name="mat">An sdMatrix object which specified the orientation of the 
        /// created text
        /// </param>
        /// <returns>The created sdText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
            double textSize, double widthFactor, sdMatrix mat)
        {
            return CreateText(text, point, textSize, widthFactor, mat,
                ActiveTextHoriJustification, ActiveTextVertJustification,0);
        }
        /// <summary>
        /// Create Text.
        /// You can customize the text style with all the 
        /// parameters.
        /// </summary>
        /// <param name="text">Text string to be created
        /// </param>
        /// <param name="p1">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text
        /// </param>
        /// <param name="widthFactor">The width factor of the text. 
        /// </param>
        /// <returns>The created sdText object</returns>
        /// <returns>The created sdText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
            double textSize, double widthFactor)
        {
            return CreateText(text, point, textSize, widthFactor,
                ActiveTextHoriJustification, ActiveTextVertJustification,0,false);

        }

        /// <summary>
        /// Create Text.
        /// </summary>
        /// <param name="text">Text string to be created
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text
        /// </param>
        /// <returns>The created sdText object</returns>
        /// <returns>The created sdText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point,
            double textSize)
        {
            return CreateText(text, point, textSize, 1);

        }
        /// <summary>
        /// Create Text Object.
        /// </summary>
        /// <param name="text">A string object to be added
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <returns>The created sdText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdText CreateText(string text, Point3D point)
        {
            return CreateText(text, point, 0, 1);
        }
        /// <summary>
        /// Add an MText object
        /// </summary>
        /// <param name="text">A string object to be added
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text</param>
        /// <returns>The created sdMText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMText AddMText(string text, Point3D point, double textSize)
        {
            sdMText rvalue = CreateMText(text, point, textSize, ActiveTextJustification);
            AddObject(rvalue);
            rvalue.RegenAll();
            return rvalue;
        }
        /// <summary>
        /// Add an MText object
        /// </summary>
        /// <param name="text">A string object to be added
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text</param>
        /// <returns>The created sdMText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMText AddMText(string text, Point3D point,
            double textSize, TextJustification jus)
        {
            sdMText rvalue = CreateMText(text, point, textSize, jus);
            // Unlike the three-argument AddMText, this does not call RegenAll after adding. The
            // object is left as CreateMText regenerated it.
            AddObject(rvalue);
            return rvalue;
        }
        /// <summary>
        /// Add an MText object.
        /// You need to call the sdMText.Regen() function for the resultant sdMText
        /// object before it is shown (because some of its properties is changed after
        /// its creation, e.g. height).
        /// </summary>
        /// <param name="text">A string object to be added
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text</param>
        /// <returns>The created sdMText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMText AddMText(string text, Point3D point,
            double textSize, TextJustification jus, double rectWidth)
        {
            sdMText rvalue = CreateMText(text, point, textSize, jus, rectWidth);
            AddObject(rvalue);
            return rvalue;
        }
        /// <summary>
        /// Create an MText object but it is not added to the drawarea.
        /// You need to call the sdMText.Regen() function for the resultant sdMText
        /// object before it is shown (because some of its properties is changed after
        /// its creation, e.g. height).
        /// </summary>
        /// <param name="text">A string object to be created
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text</param>
        /// <returns>The created sdMText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMText CreateMText(string text, Point3D point,
            double textSize, TextJustification jus)
        {
            sdMText rvalue = new sdMText(text, point,this);
            this.AttachEntity(rvalue);
            rvalue.SetTextStyle(ActiveTextStyle);
            rvalue.Justification = jus;
            // InitDrawing runs before the height is set, and RebuildText then lays out the text
            // with the final height. Setting the height after RebuildText would leave the layout
            // stale.
            InitDrawing(rvalue);
            
            if (textSize == 0)
            {
                rvalue.Height = ActiveTextHeight;
            }
            else
            {
                rvalue.Height = textSize ;
            }
            rvalue.RebuildText();
            rvalue.Regen();
            return rvalue;
        }
        /// <summary>
        /// Create an MText object but it is not added to the drawarea.
        /// You need to call the sdMText.Regen() function for the resultant sdMText
        /// object before it is shown (because some of its properties is changed after
        /// its creation, e.g. height).
        /// </summary>
        /// <param name="text">A string object to be created
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text</param>
        /// <returns>The created sdMText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMText CreateMText(string text, Point3D point,
            double textSize, TextJustification jus, double rectWidth)
        {
            sdMText rvalue = new sdMText(text, point, this);
            this.AttachEntity(rvalue);
            rvalue.SetTextStyle(ActiveTextStyle);
            rvalue.Justification = jus;
            // The rectangle width is set before InitDrawing and RebuildText, so the first layout
            // already wraps to it.
            rvalue.WidthValue = rectWidth;
            InitDrawing(rvalue);

            if (textSize == 0)
            {
                rvalue.Height = ActiveTextHeight;
            }
            else
            {
                rvalue.Height = textSize;
            }
            rvalue.RebuildText();
            rvalue.Regen();
            return rvalue;
        }




        /// <summary>
        /// Add an MTextBit object
        /// </summary>
        /// <param name="text">The string object</param>
        /// <param name="point">Insertion point</param>
        /// <param name="rectWidth">Width of the MTextBit object</param>
        /// <returns>The created sdMTextBit object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMTextBit AddMTextBit(string text, Point3D point,
            double rectWidth)
        {
            sdMTextBit rvalue = CreateMTextBit(text, point, ActiveTextJustification, rectWidth);
            AddObject(rvalue);
            rvalue.RegenAll();
            return rvalue;
        }
        /// <summary>
        /// Create an MTextBit object but it is not added to the drawarea.
        /// You need to call the sdMText.Regen() function for the resultant sdMText
        /// object before it is shown (because some of its properties is changed after
        /// its creation, e.g. height).
        /// </summary>
        /// <param name="text">A string object to be created
        /// </param>
        /// <param name="point">Point indicating the position to insert the text</param>
        /// <param name="textSize">Height of the text</param>
        /// <returns>The created sdMText object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdMTextBit CreateMTextBit(string text, Point3D point,
            TextJustification jus, double rectWidth)
        {
            sdMTextBit rvalue = new sdMTextBit(text, point, this);
            this.AttachEntity(rvalue);
            // Bitmap text takes ActiveBitmapFont directly, not the active text style used by
            // sdText and sdMText. It has no height argument.
            rvalue.SetStyleDirect(ActiveBitmapFont);
            rvalue.Justification = jus;
            rvalue.RectWidthValue = rectWidth;
            InitDrawing(rvalue);
            // RebuildLayout needs the justification and rectangle width set above it.
            rvalue.RebuildLayout();
            rvalue.Regen();
            return rvalue;
        }

        #endregion Creation

        #endregion Text


        #region Geometry

        #region Circle

        /// <summary>
        /// Add a circle to the draw area
        /// </summary>
        /// <param name="ctr">Center of the circle</param>
        /// <param name="radius">Radius of the circle</param>
        /// <returns>The created sdCircle object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle AddCircle(Point3D ctr, double radius)
        {
            sdCircle rvalue = CreateCircle(ctr, radius);
            this.AddObject(rvalue);
            return rvalue;
        }

        #region Circle

        /// <summary>
        /// Add a circle to the draw area
        /// </summary>
        /// <param name="layer">
        /// </param>
        /// <param name="linetype">
        /// </param>
        /// <param name="ctr">Center of the circle</param>
        /// <param name="radius">Radius of the circle</param>
        /// <returns>The created sdCircle object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle AddCircle(Point3D ctr, double radius, string layer, string LineType)
        {
            sdCircle rvalue = CreateCircle(ctr, radius, layer, LineType);
            this.AddObject(rvalue);
            return rvalue;
        }
        /// <summary>
        /// Create a circle oriented by the given matrix.
        /// </summary>
        /// <param name="ctr">Center of the circle</param>
        /// <param name="radius">Radius of the circle</param>
        /// <returns>The created sdCircle object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle AddCircle(Point3D ctr,
            double radius, sdMatrix mat)
        {
            // The radius goes to the constructor here, while the other circle methods set the
            // Radius property after setup.
            sdCircle rvalue = new sdCircle(radius);
            rvalue.VertexList[0] = ctr;

            rvalue.ResetAxes();
            for (int i = 0; i < 4; i++)
            {
                rvalue.ocsPoints[i].X += ctr.X;
                rvalue.ocsPoints[i].Y += ctr.Y;
                rvalue.ocsPoints[i].Z += ctr.Z;
            }
            // The ocsPoints are moved to ctr first and then transformed, so the matrix also acts
            // on the centre's position. The centre itself is transformed separately below to stay
            // consistent with them.
            mat.TransFormPts(rvalue.ocsPoints, 4);
            mat.TransFormPts(ref ctr);
            // This method is named AddCircle but uses InitializeObject and never calls AddObject.
            // Nothing shown here adds the circle to the drawing.
            this.InitializeObject(rvalue);
            // Vertex 0 is set again after the transform, because the value assigned at the start
            // held the untransformed centre.
            rvalue.VertexList[0] = ctr;
            rvalue.Regen();
            return rvalue;
        }

        #endregion Circle
        /// <summary>
        /// Create a Circle to the draw area.
        /// This function does not add the created circle to the drawarea.
        /// </summary>
        /// <param name="ctr">Center of the circle</param>
        /// <param name="radius">Radius of the circle</param>
        /// <returns>The created sdCircle object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle CreateCircle(Point3D ctr, double radius)
        {
            sdCircle rvalue = new sdCircle();
            rvalue.VertexList[0] = ctr;
            InitDrawing(rvalue);
            AttachEntity(rvalue);
            rvalue.Radius = radius;
            rvalue.Regen();
            return rvalue;
        }

        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle CreateCircle(Point3D ctr, double radius, string layer, string LineType)
        {
            sdCircle rvalue = new sdCircle();
            rvalue.VertexList[0] = ctr;
            InitDrawing(rvalue);
            // SetObjectProperties takes the place of AttachEntity here. Whether the circle is
            // attached depends on that method.
            SetObjectProperties(rvalue, layer, LineType);
            rvalue.Radius = radius;
            rvalue.Regen();
            return rvalue;
        }

        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle CreateCircle(Point3D ctr, double radius, sdMatrix mat)
        {
            sdCircle rvalue = new sdCircle();
            rvalue.VertexList[0] = ctr;
            rvalue.ResetAxes();
            for (int i = 0; i < 4; i++)
            {
                rvalue.ocsPoints[i].X += ctr.X;
                rvalue.ocsPoints[i].Y += ctr.Y;
                rvalue.ocsPoints[i].Z += ctr.Z;
            }
            mat.TransFormPts(rvalue.ocsPoints, 4);
            mat.TransFormPts(ref ctr);
            AttachEntity(rvalue);
            rvalue.VertexList[0] = ctr;
            // The radius is set only after the centre has been transformed. Regen then builds the
            // circle around the final centre.
            rvalue.Radius = radius;
            rvalue.Regen();
            return rvalue;
        }

        #endregion Circle

        #region Ellipse
        /// <summary>
        /// Add an Ellipse
        /// </summary>
        /// <param name="ctr">Center of the ellipse
        /// </param>
        /// <param name="majorRadius">The major radius of the ellipse
        /// </param>
        /// <param name="minorRadius">The minor radius of the ellipse
        /// </param>
        /// <param name="angle">The angle of the major radius
        /// </param>
        /// <returns>The created sdEllipse object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdEllipse AddEllipse(Point3D ctr,
                            double majorRadius,
                            double minorRadius, double angle)
        {
            sdEllipse rvalue = CreateEllipse(ctr, majorRadius, minorRadius, angle);
            this.AddObject(rvalue);
            // UpdateBounds runs after AddObject, so the bounds are computed from the entity as it
            // was added.
            rvalue.UpdateBounds();
            return rvalue;
        }
        /// <summary>
        /// Create an Ellipse object but it is not added to the drawarea.
        /// </summary>
        /// <param name="ctr">Center of the ellipse</param>
        /// <param name="majorRadius">The major radius of the ellipse
        /// </param>
        /// <param name="minorRadius">The minor radius of the ellipse
        /// </param>
        /// <param name="angle">The angle of the major radius
        /// </param>
        /// <returns>The created sdEllipse object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdEllipse CreateEllipse(Point3D ctr,
                            double majorRadius,
                            double minorRadius, double angle)
        {
            sdEllipse rvalue = new sdEllipse();
            rvalue.VertexList[0] = ctr;
            InitDrawing(rvalue);
            AttachEntity(rvalue);
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();

            // The rotation is about the axis from ocsPoints[3] to ocsPoints[2]. The angle is
            // negated, so a positive angle turns the major axis the other way to this matrix's
            // positive direction.
            mat.Rotate(rvalue.ocsPoints[3], rvalue.ocsPoints[2], -angle);
            mat.TransFormPts(rvalue.ocsPoints);

            // The radii are applied after the axes are rotated, so the major radius follows the
            // rotated direction.
            rvalue.UpdateEllipsePoints(majorRadius, minorRadius);
            rvalue.OnEnterEdit();
            return rvalue;
        }
        #endregion Ellipse
        #region Arc

        /// <summary>
        /// Create an arc oriented by the given matrix
        /// </summary>
        /// <param name="ctr">The center of the arc. 
        /// If the user wants the arc to be centred at a specific point,
        /// ctr has to be supplied.
        /// </param>
        /// <param name="startAng">The starting angle. This is in degrees
        /// </param>
        /// <param name="endAng">The ending angle. This is in degrees
        /// </param>
        /// <param name="radius">The radius of the arc.
        /// If the user wants the arc to be orientated differently, supply a 
        /// radius of 1 so that the untransformed arc will be a unit arc
        /// </param>
        /// <param name="mat">A sdMatrix object which specified the orientation of the 
        /// created arc
        /// </param>
        /// <returns>The created ArcEntity object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity AddArc(Point3D ctr,
                            double startAng,
                            double endAng,
                            double radius, sdMatrix mat)
        {
            // Any failure while building the arc is logged and the method returns null in place of
            // throwing. Callers must check for null.
            try
            {
                ArcEntity rvalue = new ArcEntity();
                rvalue.ResetVerticesFromAnchors();
                Point3D[] pts = new Point3D[3];
                pts[0] = new Point3D(radius * Math.Cos(sdMath.Toradian(startAng)),
                    radius * Math.Sin(sdMath.Toradian(startAng)), 0);
                // The middle vertex is placed at the mean of the two angles. Together with the two
                // end points it gives the three points the arc is rebuilt from. Example: 0 and 90
                // degrees give 45.
                double mid_angle = (startAng + endAng) / 2;
                Point3D mid2 = new Point3D(radius * Math.Cos(sdMath.Toradian(mid_angle)),
                    radius * Math.Sin(sdMath.Toradian(mid_angle)), 0);
                Point3D cross = new Point3D();
                cross.crossProd(pts[0], mid2);
                // The z part of the cross product tells which side of the start radius the mid
                // point lies on. Only when it is at or below -1 is the mid point moved 180
                // degrees, so the arc passes through the opposite side. This value is an absolute
                // number and is not scaled by the radius, so for a small radius such as 1, z can
                // never reach -1 and the flip never happens.
                if (cross.z <= -1)
                {
                    mid_angle += 180;
                }
                pts[1] = new Point3D(radius * Math.Cos(sdMath.Toradian(mid_angle)),
                    radius * Math.Sin(sdMath.Toradian(mid_angle)), 0);
                pts[2] = new Point3D(radius * Math.Cos(sdMath.Toradian(endAng)),
                    radius * Math.Sin(sdMath.Toradian(endAng)), 0);
                // All four ocsPoints are shifted to the centre, but only the first three indices
                // of pts exist, hence the i < 3 guard.
                for (int i = 0; i < 4; i++)
                {
                    rvalue.ocsPoints[i].X += ctr.X;
                    rvalue.ocsPoints[i].Y += ctr.Y;
                    rvalue.ocsPoints[i].Z += ctr.Z;
                    if (i < 3)
                    {
                        pts[i].X += ctr.X;
                        pts[i].Y += ctr.Y;
                        pts[i].Z += ctr.Z;
                    }
                }
                // The matrix is applied after moving to ctr. The centre itself is therefore
                // transformed too, not only the arc's orientation.
                mat.TransFormPts(rvalue.ocsPoints, 4);
                mat.TransFormPts(pts, 3);
                rvalue.VertexList[0] = pts[0];
                rvalue.VertexList[1] = pts[1];
                rvalue.VertexList[2] = pts[2];
                rvalue.RebuildGeometry();
                // This overload finishes with InitializeObject, unlike CreateArc, which uses
                // AttachEntity and OnEnterEdit. It does not call AddObject.
                this.InitializeObject(rvalue);
                rvalue.Regen();

                return rvalue;
            }
            catch (Exception ex)
            {
                BugLogger bug = new BugLogger(ex);
                return null;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity AddArc(Point3D ctr,
                            double startAng,
                            double endAng,
                            double radius)
        {
            ArcEntity rvalue = CreateArc(ctr, startAng, endAng, radius);
            this.AddObject(rvalue);
            rvalue.Regen();
            return rvalue;
        }

        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity AddArc(Point3D p1, Point3D p2, Point3D p3)
        {
            ArcEntity rvalue = CreateArc(p1, p2, p3);
            AddObject(rvalue);
            rvalue.Regen();

            return rvalue;
        }

        /// <summary>
        /// Create an arc
        /// </summary>
        /// <param name="ctr">The center of the arc. 
        /// If the user wants the arc to be centred at a specific point,
        /// ctr has to be supplied.
        /// </param>
        /// <param name="startAng">The starting angle. This is in degrees
        /// </param>
        /// <param name="endAng">The ending angle. This is in degrees
        /// </param>
        /// <param name="radius">The radius of the arc.
        /// If the user wants the arc to be orientated differently, supply a 
        /// radius of 1 so that the untransformed arc will be a unit arc
        /// </param>
        /// <param name="mat">A sdMatrix object which specified the orientation of the 
        /// created arc
        /// </param>
        /// <returns>The created ArcEntity object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity CreateArc(Point3D ctr,
                            double startAng,
                            double endAng,
                            double radius, sdMatrix mat)
        {
            ArcEntity rvalue = new ArcEntity();
            AttachEntity(rvalue);
            // ResetVerticesFromAnchors runs before the points are computed, so the ocsPoints moved
            // below start from the reset axes.
            rvalue.ResetVerticesFromAnchors();
            Point3D[] pts = new Point3D[3];
            pts[0] = new Point3D(radius * Math.Cos(sdMath.Toradian(startAng)),
                radius * Math.Sin(sdMath.Toradian(startAng)), 0);
            double mid_angle = (startAng + endAng) / 2;
            Point3D mid2 = new Point3D(radius * Math.Cos(sdMath.Toradian(mid_angle)),
                radius * Math.Sin(sdMath.Toradian(mid_angle)), 0);
            Point3D cross = new Point3D();
            cross.crossProd(pts[0], mid2);
            if (cross.z <= -1)
            {
                mid_angle += 180;
            }
            pts[1] = new Point3D(radius * Math.Cos(sdMath.Toradian(mid_angle)),
                radius * Math.Sin(sdMath.Toradian(mid_angle)), 0);
            pts[2] = new Point3D(radius * Math.Cos(sdMath.Toradian(endAng)),
                radius * Math.Sin(sdMath.Toradian(endAng)), 0);
            for (int i = 0; i < 4; i++)
            {
                rvalue.ocsPoints[i].X += ctr.X;
                rvalue.ocsPoints[i].Y += ctr.Y;
                rvalue.ocsPoints[i].Z += ctr.Z;
                if (i < 3)
                {
                    pts[i].X += ctr.X;
                    pts[i].Y += ctr.Y;
                    pts[i].Z += ctr.Z;
                }
            }
            mat.TransFormPts(rvalue.ocsPoints, 4);
            mat.TransFormPts(pts, 3);
            rvalue.VertexList[0] = pts[0];
            rvalue.VertexList[1] = pts[1];
            rvalue.VertexList[2] = pts[2];
            rvalue.RebuildGeometry();
            rvalue.OnEnterEdit();
            return rvalue;
        }
        /// <summary>
        /// Create an arc object. It is not added to the drawarea.
        /// </summary>
        /// <param name="ctr">The center of the arc. 
        /// If the user wants the arc to be centred at a specific point,
        /// ctr has to be supplied.
        /// </param>
        /// <param name="startAng">The starting angle. This is in degrees
        /// </param>
        /// <param name="endAng">The ending angle. This is in degrees
        /// </param>
        /// <param name="radius">The radius of the arc.</param>
        /// <returns>The created ArcEntity object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity CreateArc(Point3D ctr,
                            double startAng,
                            double endAng,
                            double radius)
        {
            ArcEntity rvalue = new ArcEntity();
            rvalue.ResetVerticesFromAnchors();
            InitDrawing(rvalue);
            // The centre-and-angles form is handed to RebuildArc, which builds the geometry, in
            // place of computing three vertices here.
            rvalue.RebuildArc(ctr, startAng, endAng, radius);
            AttachEntity(rvalue);
            rvalue.OnEnterEdit();
            return rvalue;
        }
        /// <summary>
        /// Create an Arc. The arc created can be added to the drawarea later
        /// using AddObject()
        /// </summary>
        /// <param name="p1">Start point of the arc</param>
        /// <param name="p2">End point of the arc</param>
        /// <param name="p3">A mid point of the arc</param>
        /// <returns>The created ArcEntity object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity CreateArc(Point3D p1, Point3D p2, Point3D p3)
        {
            ArcEntity rValue = new ArcEntity();
            // The vertex order is start, end, then the mid point, which is the order the summary
            // of this method gives for p1, p2 and p3.
            rValue.AddVertex2(p1);
            rValue.AddVertex2(p2);
            rValue.AddVertex2(p3);
            InitDrawing(rValue);
            rValue.RebuildGeometry();
            AttachEntity(rValue);
            return rValue;
        }

        /// <summary>
        /// A method attempted to create an arc from a start point to an end point
        /// with a bulge factor.
        /// We can create an arc with this method by specifying two points and a bulge factor.
        /// A negative bulge factor would create an arc from endpoint to start point.
        /// </summary>
        /// <param name="startPt">The start point of the arc</param>
        /// <param name="endPt">The end point of the arc</param>
        /// <param name="bulge">The bulge factor of the arc(read the definition in AutoCAD)</param>
        /// <returns>The created ArcEntity object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity CreateArc(Point3D startPt, Point3D endPt, double bulge)
        {
            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();
            return CreateArc(startPt, endPt, matrix, bulge);
        }


        /// <summary>
        /// A method attempted to create an arc from a start point to an end point
        /// with a bulge factor.
        /// We can create an arc with this method by specifying two points and a bulge factor.
        /// A negative bulge factor would create an arc from endpoint to start point.
        /// </summary>
        /// <param name="startPt">The start point of the arc</param>
        /// <param name="endPt">The end point of the arc</param>
        /// <param name="matrix">A sdMatrix object which specified the orientation of the 
        /// created arc</param>
        /// <param name="bulge">The bulge factor of the arc(read the definition in AutoCAD)</param>
        /// <returns>The created ArcEntity object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ArcEntity CreateArc(Point3D startPt, Point3D endPt,
            sdMatrix matrix, double bulge)
        {
            Line2D line = new Line2D(new Point2D(startPt.x, startPt.y), new Point2D(endPt.x, endPt.y));
            Point3D center = new Point3D();
            double sAng = 0, eAng = 0;
            double r = 0;
            double chordLen = startPt.Distance(endPt);
            // Two equal end points give no chord and no centre, and a bulge of zero gives a
            // straight segment with no centre, so null is returned. Callers must allow for a null arc.
            if (chordLen == 0 || bulge == 0)
            {
                return null;
            }
            Point3D mid = startPt.midPoint(endPt);
            // A bulge of zero has been turned away above, so halfLen is never zero and the next
            // line does not divide by zero.
            double halfLen = bulge * chordLen / 2;
            // Sagitta-to-radius rule: r = ((c/2)^2 + h^2) / (2h), where h = bulge * c / 2 is the
            // arc's height above the chord midpoint. Example: chord 4 and bulge 1 give h = 2 and r
            // = (4 + 4) / 4 = 2, a half circle. With a negative bulge, h and r are negative too,
            // which is why the radius passes through Math.Abs further down.
            r = ((chordLen / 2) * (chordLen / 2) + halfLen * halfLen) / (2 * halfLen);
            // The chord is turned 90 degrees and given length r - h, the distance from the chord
            // midpoint to the centre. When r is negative, the offset flips to the other side of
            // the chord. This is how the sign of the bulge picks the side the centre lies on.
            Line2D line2 = line.Rotate(90, r - halfLen);
            // The turned segment still starts at startPt, so moving it by (mid - startPt) puts its
            // start on the chord midpoint. Its end is then the arc centre.
            line2.Move(new Point2D(mid.x - startPt.x, mid.Y - startPt.Y));
            // The centre is built only from X and Y of the 2D chord. Z is copied from startPt, so
            // any Z difference between the two end points plays no part in finding the centre.
            center = new Point3D(line2.End.x, line2.End.Y, startPt.z);
            Point3D pt1 = startPt - center;
            Point3D pt2 = endPt - center;
            sAng = sdMath.FindAngle(pt1);
            eAng = sdMath.FindAngle(pt2);
            double angTemp = 0;
            // For a negative bulge the start and end angles are swapped. The arc is then traced
            // from the end point back to the start point, as the summary says.
            if (bulge < 0)
            {
                angTemp = sAng;
                sAng = eAng;
                eAng = angTemp;
            }
            // The sign of r has already placed the centre, so only its size is passed on as the
            // radius.
            ArcEntity rValue = CreateArc(center, sAng, eAng, Math.Abs(r), matrix);

            return rValue;
        }



        #endregion Arc


        #region Line

        /// <summary>
        /// Add a Line to the drawarea
        /// </summary>
        /// <param name="p1">Start point of the line</param>
        /// <param name="p2">End point of the line</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine AddLine(Point3D p1, Point3D p2)
        {
            sdLine rvalue = CreateLine(p1, p2);
            this.AddObject(rvalue);
            rvalue.Regen();
            return rvalue;
        }

        /// <summary>
        /// Add a Line to the drawarea
        /// </summary>
        /// <param name="ln">An sdLine object to be specified.</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine AddLine(Line2D ln)
        {
            sdLine rValue = CreateLine(ln.StartPoint, ln.EndPoint);
            this.AddObject(rValue);
            rValue.Regen();
            return rValue;

        }

        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine AddLine(Point3D p1, Point3D p2, string layer, string linetype)
        {
            sdLine rvalue = CreateLine(p1, p2, layer, linetype);
            this.AddObject(rvalue);
            rvalue.Regen();
            return rvalue;
        }


        /// <summary>
        /// Add a Line to the drawarea
        /// </summary>
        /// <param name="p1">Start point of the line</param>
        /// <param name="p2">End point of the line</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine AddLine(Point2D p1, Point2D p2)
        {
            return AddLine(new Point3D(p1), new Point3D(p2));
        }

        /// <summary>
        /// Add a Line to the drawarea
        /// </summary>
        /// <param name="x1">X coordinate of the start point</param>
        /// <param name="y1">Y coordinate of the start point</param>
        /// <param name="x2">X coordinate of the end point</param>
        /// <param name="y2">Y coordinate of the end point</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine AddLine(double x1, double y1, double x2, double y2)
        {
            sdLine rValue = CreateLine(new Point3D(x1, y1, 0), new Point3D(x2, y2, 0));
            this.AddObject(rValue);
            rValue.Regen();
            return rValue;
        }
        /// <summary>
        /// Create an Line to the draw area.
        /// This function does not add the created line to the drawarea.
        /// </summary>
        /// <param name="ln">An sdLine object to be specified.</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine CreateLine(Line2D ln)
        {
            // CreateLine(Point3D, Point3D) has already attached the line and updated its bounds.
            // These two calls repeat that work.
            sdLine rValue = CreateLine(ln.StartPoint, ln.EndPoint);
            this.AttachEntity(rValue);
            rValue.UpdateBounds();
            return rValue;
        }
        /// <summary>
        /// Create an Line to the draw area.
        /// This function does not add the created line to the drawarea.
        /// </summary>
        /// <param name="p1">Start point of the line</param>
        /// <param name="p2">End point of the line</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine CreateLine(Point3D p1, Point3D p2)
        {
            sdLine rValue = new sdLine(p1, p2);
            this.AttachEntity(rValue);
            rValue.UpdateBounds();

            return rValue;
        }
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine CreateLine(Point3D p1, Point3D p2, string layer, string linetype)
        {
            // This line is not passed to AttachEntity. It only gets what SetObjectProperties gives
            // it for the layer and line type.
            sdLine rValue = new sdLine(p1, p2);
            SetObjectProperties(rValue, layer, linetype);
            rValue.UpdateBounds();
            return rValue;
        }

        /// <summary>
        /// Create an Line to the draw area.
        /// This function does not add the created line to the drawarea.
        /// </summary>
        /// <param name="p1">Start point of the line</param>
        /// <param name="p2">End point of the line</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine CreateLine(Point2D p1, Point2D p2)
        {
            sdLine rValue = new sdLine(new Point3D(p1), new Point3D(p2));
            this.AttachEntity(rValue);
            rValue.UpdateBounds();

            return rValue;
        }

        /// <summary>
        /// Create an Line to the draw area.
        /// This function does not add the created line to the drawarea.
        /// </summary>
        /// <param name="x1">X coordinate of the start point</param>
        /// <param name="y1">Y coordinate of the start point</param>
        /// <param name="x2">X coordinate of the end point</param>
        /// <param name="y2">Y coordinate of the end point</param>
        /// <returns>The created sdLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdLine CreateLine(double x1, double y1, double x2, double y2)
        {
            // The end points get Z = 0, so this line always lies in the XY plane.
            sdLine rValue = CreateLine(new Point3D(x1, y1, 0), new Point3D(x2, y2, 0));
            this.AttachEntity(rValue);
            rValue.UpdateBounds();
            return rValue;
        }



        #endregion Line

        #region Ray

        /// <summary>
        /// Add a ray which has its direction
        /// from p1 to p2
        /// </summary>
        /// <param name="p1">Start point/origin for the ray</param>
        /// <param name="p2">A point along the direction vector of
        /// the ray</param>
        /// <returns>The created RayObject object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RayObject AddRay(Point3D p1, Point3D p2)
        {
            // Regen runs after AddObject, as in the other Add methods that call it.
            RayObject rvalue = this.CreateRay(p1, p2);
            this.AddObject(rvalue);
            rvalue.Regen();
            return rvalue;
        }

        /// <summary>
        /// Add a ray which has its direction
        /// from p1 to p2.
        /// Will not add to the drawing.
        /// </summary>
        /// <param name="p1">Start point/origin for the ray</param>
        /// <param name="p2">A point along the direction vector of
        /// the ray</param>
        /// <returns>The created RayObject object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RayObject CreateRay(Point3D p1, Point3D p2)
        {
            // The ray's direction runs from p1 towards p2. Equal points are not checked here.
            RayObject rValue = new RayObject(p1, p2);
            AttachEntity(rValue);
            return rValue;
        }


        #endregion Ray

        #region ConstructionLine
        /// <summary>
        /// Add a construction line
        /// </summary>
        /// <param name="p1">A point on the construction line</param>
        /// <param name="p2">A point along the direction vector of the construction line</param>
        /// <returns>The created sdConstructionLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdConstructionLine AddConstructionLine(Point3D p1, Point3D p2)
        {
            sdConstructionLine rvalue = this.CreateConstructionLine(p1, p2);
            this.AddObject(rvalue);
            rvalue.Regen();
            return rvalue;
        }

        /// <summary>
        /// Create a construction line. It is not added to the drawarea.
        /// </summary>
        /// <param name="p1">A point on the construction line</param>
        /// <param name="p2">A point along the direction vector of the construction line</param>
        /// <returns>The created sdConstructionLine object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdConstructionLine CreateConstructionLine(Point3D p1, Point3D p2)
        {
            // Equal points are not rejected here. The line's direction comes from the two points
            // as given.
            sdConstructionLine rValue = new sdConstructionLine(p1, p2);
            AttachEntity(rValue);
            return rValue;
        }

        #endregion ConstructionLine


        #region Solid

        /// <summary>
        ///  Create an sdSolid object from a list of points
        /// </summary>
        /// <param name="pList">The points to define the sdSolid object</param>
        /// <returns>The created sdSolid object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdSolid AddSolid(Point3DList pList)
        {
            sdSolid rvalue = CreateSolid(pList);
            this.AddObject(rvalue);
            rvalue.Regen();
            return rvalue;
        }

        /// <summary>
        /// Create an sdSolid object from a list of points
        /// </summary>
        /// <param name="pList">The points to define the sdSolid object</param>
        /// <returns>The created sdSolid object</returns>
        [System.Runtime.CompilerServices.MethodImpl(
        System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdSolid CreateSolid(Point3DList pList)
        {
            sdSolid rvalue = new sdSolid();
            // Each point becomes a mesh vertex, in list order, owned by the new solid. The count
            // is not checked, so an empty list gives a solid with no vertices.
            for (int i = 0; i < pList.Count; i++)
            {
                rvalue.AddMeshVertex(new sdVertex(pList[i], rvalue));
            }
            // AttachEntity runs after all the vertices are added. The solid is not regenerated
            // here, and AddSolid calls Regen once it has been added.
            AttachEntity(rvalue);
            return rvalue;
        }

        #endregion Solid

        #endregion Geometry
    }
}
