/*
 * Keeps a viewport's 16-element view matrix, GlMatrix, and changes it through the renderer's
 * matrix stack. SetViewPoint, TranslateView, RotateView and ScaleView each load the stored matrix
 * onto the stack, compose a translation, rotation or scale, read the result back into GlMatrix and
 * pop, so the renderer's own current matrix is left as it was. ProjViewing and ProjViewingSpare
 * replace GlMatrix with a fixed orientation for a named view, then zoom, reset Anchors and apply
 * the view transform for the principal views. GetPlane, GetMatrix and GetPlaneAxes derive a plane
 * from Anchors, choosing different corners for LEFT and RIGHT views. The magnifier methods store
 * lens centre, radius and size so RefreshMagnifier can replay the last ShowMagnifier call.
 */
#region Using Directives

using System;
using norvoTia.sdGeometry;
using norvoTia.Main;
using norvoTia.Constants;
using OpenGl;

#endregion


namespace norvoTia.View
{
	public partial class sdViewport : norvoTia.External.Rendering.IViewPort
	{
		#region Object methods

		/// <summary>
		/// Recentres the view on the model point (x,y,z) so that point maps to the view-space
		/// origin. The outer push at the start and the pop at the end leave the renderer's current
		/// matrix as the caller had it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetViewPoint(double x, double y, double z)
		{
			External.Rendering.IRenderer renderer = DrawArea.Renderer;
			renderer.PushMatrix();

			renderer.LoadIdentity();
			double[] temp = new double[16];
			// The nested push lets GlMatrix·T(x,y,z) be built and read without disturbing the
			// identity below it. Its translation column, elements 12 to 14 in OpenGL column-major
			// order, is where GlMatrix sends (x,y,z).
			renderer.PushMatrix();
			renderer.MultMatrix16(GlMatrix);
			renderer.Translate(x, y, z);
			temp = renderer.GetCurrentMatrix();
			renderer.PopMatrix();


			// Pre-multiplying by the negated image gives T(-p)·GlMatrix, so (x,y,z) now maps to
			// the origin. For example, if GlMatrix is a pure shift by (1,2,3) and the point is
			// (4,0,0), p is (5,2,3) and the new matrix is a shift by (-4,0,0), which sends (4,0,0)
			// to (0,0,0).
			renderer.Translate(-temp[12], -temp[13], -temp[14]);
			renderer.MultMatrix16(GlMatrix);
            GlMatrix = renderer.GetCurrentMatrix();
            renderer.PopMatrix();
		}

		/// <summary>
		/// Sets GlMatrix to identity. There is no push/pop here, so the renderer's current matrix
		/// is also left as identity after the call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LoadIdentityMatrix()
		{
			var renderer = DrawArea.Renderer;
            renderer.LoadIdentity();
			GlMatrix = renderer.GetCurrentMatrix();
		}

	    /// <summary>
	    /// Post-multiplies the stored matrix as GlMatrix·T(x,y,z), so the shift is in model
	    /// coordinates before the view transform, unlike SetViewPoint, which pre-multiplies in view
	    /// space. The push/pop keeps the renderer's current matrix unchanged.
	    /// </summary>
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    public void TranslateView(double x, double y, double z)
		{
			External.Rendering.IRenderer renderer = DrawArea.Renderer;
			renderer.PushMatrix();

			renderer.LoadIdentity();
			renderer.MultMatrix16(GlMatrix);
			renderer.Translate(x, y, z);
			GlMatrix = renderer.GetCurrentMatrix();

			renderer.PopMatrix();
		}
		#region Transformation methods

		/// <summary>
		/// Delegates panning to the renderer, passing this viewport along with the offsets; nothing
		/// in this method touches GlMatrix directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PanTransform(double x, double y)
		{
			this.DrawArea.Renderer.PanTransform(this, x, y);
		}

		/// <summary>
		/// Rotates the view by angle about the line through p1 with direction p2 − p1. If p1 equals
		/// p2, the axis vector is zero.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RotateView(double angle, sdGeometry.Point3D p1, sdGeometry.Point3D p2)
		{
			External.Rendering.IRenderer renderer = DrawArea.Renderer;

			// The pivot p1 is mapped through GlMatrix, but the axis direction is used as given, so
			// the direction is read in view-space coordinates.
			sdGeometry.Point3D vector = p2 - p1;
			double[] temp = new double[16];
			renderer.PushMatrix();
			renderer.LoadIdentity();

			renderer.PushMatrix();
			renderer.MultMatrix16(GlMatrix);
			renderer.Translate(p1.X, p1.Y, p1.Z);
			// temp holds GlMatrix·T(p1); its elements 12 to 14 are p1', the view-space image of
			// p1.
			temp = renderer.GetCurrentMatrix();
			renderer.PopMatrix();

			// The sandwich T(p1')·R·T(−p1'), then times GlMatrix, rotates view space about p1', so
			// p1 stays fixed on screen while everything else turns around it.
			renderer.Translate(temp[12], temp[13], temp[14]);
			renderer.Rotate(angle, vector.X, vector.Y, vector.Z);
			renderer.Translate(-temp[12], -temp[13], -temp[14]);
			renderer.MultMatrix16(GlMatrix);
			GlMatrix = renderer.GetCurrentMatrix();
			renderer.PopMatrix();
		}
        
		//Scale the viewport around the ctr by (x,y,z)
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ScaleView(double x, double y, double z, sdGeometry.Point3D ctr)
		{
			External.Rendering.IRenderer renderer = DrawArea.Renderer;
			renderer.PushMatrix();
			renderer.LoadIdentity();

			double[] temp = new double[16];

			renderer.PushMatrix();
			renderer.MultMatrix16(GlMatrix);
			renderer.Translate(ctr.X, ctr.Y, ctr.Z);
			// temp's elements 12 to 14 are ctr's image under GlMatrix, the fixed point of the
			// scale.
			temp = renderer.GetCurrentMatrix();
			renderer.PopMatrix();
            
			// T(c')·S·T(−c')·GlMatrix scales view space about c'. For example, with x=y=z=2 and c'
			// at (5,0,0), a point seen at (6,0,0) moves to (7,0,0) while c' stays at (5,0,0). A
			// zero factor collapses that axis.
			renderer.Translate(temp[12], temp[13], temp[14]);
			renderer.Scale(x, y, z);
			renderer.Translate(-temp[12], -temp[13], -temp[14]);
			renderer.MultMatrix16(GlMatrix);
			GlMatrix = renderer.GetCurrentMatrix();
            
			renderer.PopMatrix();
		}
        
		/// <summary>
		/// Only stores the size on Magnifier; nothing is redrawn here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetMagnifierSize(int width, int height)
		{
			Magnifier.ViewWidth2 = width;
			Magnifier.ViewHeight2 = height;
		}

		/// <summary>
		/// Flips y against ClientHeight, so a y measured from the top becomes one measured from the
		/// bottom. For example, with ClientHeight 600 the point (40,100) gives origin (40,500). The
		/// int casts truncate both coordinates toward zero.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetMagnifierPosition(Point2D point)
		{
			Magnifier.ViewOriginX = (int)point.x;
			Magnifier.ViewOriginY = DrawArea.ClientHeight - (int)point.y;
		}

		/// <summary>
		/// Zooms Magnifier onto a square of half-width aperture around center. It records centre,
		/// radius and size so RefreshMagnifier can repeat the call, and DrawPass doubles as the
		/// stored size.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ShowMagnifier(sdGeometry.Point2D center, float aperture, int sz)
		{
			// Corners are built with y growing upward, so center (100,100) and aperture 10 give
			// top-left (90,110) and bottom-right (110,90).
			Point2D topleft = new Point2D(center.X - aperture, center.Y + aperture);
			Point2D btmright = new Point2D(center.X + aperture, center.Y - aperture);
			DragStartPoint = center;
			Magnifier.LensRadius = aperture;
			Magnifier.ViewWidth2 = sz;
			Magnifier.ViewHeight2 = sz;
			Magnifier.DrawPass = sz;

			// Orthographic projections use ZoomWindow and every other projection uses
			// ZoomWindowInto, both with Magnifier as the target.
			if (Projection == External.Rendering.ProjType.Orthographic)
				this.ZoomWindow(topleft, btmright, Magnifier);
			else
				this.ZoomWindowInto(topleft, btmright, Magnifier);
		}
        
		/// <summary>
		/// Replays ShowMagnifier with the stored DragStartPoint, LensRadius and DrawPass. It only
		/// reproduces the last lens if ShowMagnifier ran before and nothing has changed those
		/// fields since.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RefreshMagnifier()
		{
			this.ShowMagnifier(new Point2D(DragStartPoint.x, DragStartPoint.y), Magnifier.LensRadius, Magnifier.DrawPass);
		}

		/// <summary>
		/// Places the magnifier with the pick point at its centre. For MagnifierSize2 = 100 and
		/// point (300,200), the position is (250,250), and SetMagnifierPosition turns its y into
		/// ClientHeight − 250, the lower edge of a 100-pixel box centred on the point when y is
		/// measured from the top. The lens then zooms a PickRadius square around the point.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ShowPickAt(Point2D point)
		{
			this.SetMagnifierPosition(new Point2D(point.X - MagnifierSize2 / 2, point.Y + MagnifierSize2 / 2));
			ShowMagnifier(point, PickRadius, MagnifierSize2);
		}

        
		/// <summary>
		/// Passes GlMatrix through sdMatrix.GetUniUCSMatrix and copies the 16 values into a new 4×4
		/// sdMatrix with Past16to4x4Matrix, so each call returns a new object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual sdMatrix GetUniUCSMatrix()
		{
			double[] d = sdMatrix.GetUniUCSMatrix(GlMatrix);
			sdMatrix mat = new sdMatrix();
			sdMatrix.Past16to4x4Matrix(d, mat.mat);
			return mat;
		}
       
		// multi-tile - open new view in viewport
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SplitViewport(bool split_h)
		{
			// A horizontal split halves the width, giving left and right panes: for xr=0 and wr=1
			// the panes span x 0 to 0.5 and 0.5 to 1. Otherwise the height is halved the same way
			// along yr. Only the rectangle fields are copied from this viewport here.
			if (split_h)
			{
				//split view horizontally
				sdViewport v1 = new sdViewport(DrawArea, true);
				v1.xr = this.xr;
				v1.yr = this.yr;
				v1.wr = this.wr / 2;
				v1.hr = this.hr;
				sdViewport v2 = new sdViewport(DrawArea, true);
				v2.xr = this.xr + this.wr / 2;
				v2.yr = this.yr;
				v2.wr = this.wr / 2;
				v2.hr = this.hr;
				// This viewport is removed from DrawArea.Viewports and the two halves are added in
				// its place, so it no longer belongs to the draw area after the split.
				DrawArea.Viewports.Remove(this);
				DrawArea.Viewports.Add(v1);
				DrawArea.Viewports.Add(v2);
			}
			else
			{
				sdViewport v1 = new sdViewport(DrawArea, true);
				v1.xr = this.xr;
				v1.yr = this.yr;
				v1.wr = this.wr;
				v1.hr = this.hr / 2;
				sdViewport v2 = new sdViewport(DrawArea, true);
				v2.xr = this.xr;
				v2.yr = this.yr + this.hr / 2;
				v2.wr = this.wr;
				v2.hr = this.hr / 2;
				DrawArea.Viewports.Remove(this);
				DrawArea.Viewports.Add(v1);
				DrawArea.Viewports.Add(v2);
			}
            
			// Set once the viewport list has changed, as ProjViewing and ProjViewingSpare do after
			// changing the view.
			DrawArea.IsLayoutActive = true;
		}

		// Get current viewports plane to restricted any influence based selection
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public sdGeometry.Point3D[] GetPlane()
		{
			sdGeometry.Point3D[] p = new sdGeometry.Point3D[3];
			// Anchors[3] is the shared corner. LEFT and RIGHT views take Anchors[2] as the third
			// point and all other views take Anchors[1], the same choice GetMatrix makes. Each
			// point is a new Point3D built from its anchor.
			if (CurrentView == ViewMode.LEFT || CurrentView == ViewMode.RIGHT)
			{
				p[0] = new sdGeometry.Point3D(Anchors[0]);
				p[1] = new sdGeometry.Point3D(Anchors[3]);
				p[2] = new sdGeometry.Point3D(Anchors[2]);
			}
			else
			{
				p[0] = new sdGeometry.Point3D(Anchors[0]);
				p[1] = new sdGeometry.Point3D(Anchors[3]);
				p[2] = new sdGeometry.Point3D(Anchors[1]);
			}
			return p;
		}
        
		/// <summary>
		/// Runs the unit x, y and z axes through TransFormPts of the anchor-based matrix from
		/// GetMatrix and returns that same array.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal sdGeometry.Point3D[] GetPlaneAxes()
		{
			sdGeometry.Point3D[] axes = new sdGeometry.Point3D[3];
			axes[0] = new sdGeometry.Point3D(1, 0, 0);
			axes[1] = new sdGeometry.Point3D(0, 1, 0);
			axes[2] = new sdGeometry.Point3D(0, 0, 1);
			sdGeometry.sdMatrix rev = GetMatrix();
			rev.TransFormPts(axes);
			return axes;
		}
        
		/// <summary>
		/// Returns a fixed axis triple for each CurrentView. In every case the third vector is the
		/// cross product of the first two; for example, FRONT gives x × z = −y and LEFT gives (−y)
		/// × z = −x. BOTTOM and any unlisted view get the same triple as TOP.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal sdGeometry.Point3D[] GetViewAxes()
		{
			sdGeometry.Point3D[] axes = new sdGeometry.Point3D[3];
			switch (CurrentView)
			{
				case ViewMode.TOP:
				case ViewMode.BOTTOM:
					axes[0] = new sdGeometry.Point3D(1, 0, 0);
					axes[1] = new sdGeometry.Point3D(0, 1, 0);
					axes[2] = new sdGeometry.Point3D(0, 0, 1);
					break;
				case ViewMode.LEFT:
					axes[0] = new sdGeometry.Point3D(0, -1, 0);
					axes[1] = new sdGeometry.Point3D(0, 0, 1);
					axes[2] = new sdGeometry.Point3D(-1, 0, 0);
					break;
				case ViewMode.RIGHT:
					axes[0] = new sdGeometry.Point3D(0, 1, 0);
					axes[1] = new sdGeometry.Point3D(0, 0, 1);
					axes[2] = new sdGeometry.Point3D(1, 0, 0);
					break;
				case ViewMode.FRONT:
					axes[0] = new sdGeometry.Point3D(1, 0, 0);
					axes[1] = new sdGeometry.Point3D(0, 0, 1);
					axes[2] = new sdGeometry.Point3D(0, -1, 0);
					break;
				case ViewMode.BACK:
					axes[0] = new sdGeometry.Point3D(-1, 0, 0);
					axes[1] = new sdGeometry.Point3D(0, 0, 1);
					axes[2] = new sdGeometry.Point3D(0, 1, 0);
					break;
				default:
					axes[0] = new sdGeometry.Point3D(1, 0, 0);
					axes[1] = new sdGeometry.Point3D(0, 1, 0);
					axes[2] = new sdGeometry.Point3D(0, 0, 1);
					break;
			}
			return axes;
		}

		/// <summary>
		/// Builds a matrix from two anchor edges meeting at Anchors[3] and their cross product.
		/// LEFT and RIGHT use the edge to Anchors[2], all other views the edge to Anchors[1]. If
		/// the three anchors are collinear, the cross product is the zero vector.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public sdGeometry.sdMatrix GetMatrix()
		{
			sdGeometry.Point3D a, b, c;
			if (CurrentView == ViewMode.LEFT || CurrentView == ViewMode.RIGHT)
			{
				a = Anchors[0] - Anchors[3];
				b = Anchors[2] - Anchors[3];
				c = new sdGeometry.Point3D();
				c.crossProd(a, b);
				sdGeometry.sdMatrix rev = new sdGeometry.sdMatrix();
				rev.SetMatrix(a, b, c);
				return rev;
			}
			else
			{
				a = Anchors[0] - Anchors[3];
				b = Anchors[1] - Anchors[3];
				c = new sdGeometry.Point3D();
				c.crossProd(a, b);
				sdGeometry.sdMatrix rev = new sdGeometry.sdMatrix();
				rev.SetMatrix(a, b, c);
				return rev;
			}
		}

		/// <summary>
		/// Sets CurrentView and rebuilds GlMatrix and TransformMatrix from a fixed orientation for
		/// the given view. It then marks the layout active, optionally zooms to extents and resets
		/// Anchors.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ProjViewing(ViewMode view, bool zoomExtend)
		{
			this.CurrentView = view;
			var drawArea = DrawArea;
			var renderer = drawArea.Renderer;
			var sdMatrix = new sdGeometry.sdMatrix();
			sdMatrix.SetIdentity();
			// This stays true only for the compound and isometric views. ApplyViewTransform at the end runs
			// only for the six principal views.
			var callSdMatrix = true;

		    // Compound views start from the BACK, FRONT or BOTTOM base, or from identity for the
		    // FRONTTOP and TOP families, then rotate by ±45 about x and/or y through the origin, x
		    // first. For example, FRONTBOTTOMLEFT is the FRONT base turned +45 about x, then −45
		    // about y. Views not listed keep the identity.
		    switch (view)
		    {
                case ViewMode.TOP:
					// TOP uses OpenGL directly, loading identity into the current GL matrix and
					// reading the model-view matrix into GlMatrix. sdMatrix stays identity, and
					// GlMatrix is overwritten from it after the switch.
					Gl.glLoadIdentity();
					Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, GlMatrix);
		            callSdMatrix = false;
		            break;
                case ViewMode.BOTTOM:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, -1, 0), new Point3D(0, 0, -1));
		            callSdMatrix = false;
		            break;
                case ViewMode.LEFT:
		            sdMatrix.SetMatrix(new Point3D(0, 0, -1), new Point3D(-1, 0, 0), new Point3D(0, 1, 0));
		            callSdMatrix = false;
		            break;
                case ViewMode.RIGHT:
		            sdMatrix.SetMatrix(new Point3D(0, 0, 1), new Point3D(1, 0, 0), new Point3D(0, 1, 0));
		            callSdMatrix = false;
		            break;
                case ViewMode.FRONT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, 0, -1), new Point3D(0, 1, 0));
		            callSdMatrix = false;
		            break;
                case ViewMode.BACK:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            callSdMatrix = false;
		            break;
                case ViewMode.BACKBOTTOM:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            break;
                case ViewMode.BACKBOTTOMLEFT:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.BACKBOTTOMRIGHT:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.BACKLEFT:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.BACKRIGHT:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.BACKTOP:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -45);
		            break;
                case ViewMode.BACKTOPLEFT:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.BACKTOPRIGHT:
		            sdMatrix.SetMatrix(new Point3D(-1, 0, 0), new Point3D(0, 0, 1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), -45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.FRONTBOTTOM:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, 0, -1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            break;
                case ViewMode.FRONTBOTTOMLEFT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, 0, -1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.FRONTBOTTOMRIGHT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, 0, -1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.FRONTLEFT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, 0, -1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.FRONTRIGHT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, 0, -1), new Point3D(0, 1, 0));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.FRONTTOP:
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            break;
                case ViewMode.FRONTTOPLEFT:
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.FRONTTOPRIGHT:
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(1, 0, 0), 45);
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.TOPRIGHT:
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.BOTTOMRIGHT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, -1, 0), new Point3D(0, 0, -1));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), 45);
		            break;
                case ViewMode.TOPLEFT:
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                case ViewMode.BOTTOMLEFT:
		            sdMatrix.SetMatrix(new Point3D(1, 0, 0), new Point3D(0, -1, 0), new Point3D(0, 0, -1));
		            sdMatrix.Rotate(new Point3D(0, 0, 0), new Point3D(0, 1, 0), -45);
		            break;
                // The isometric views build their matrix on the renderer without push/pop: a 45
                // rotation about −x, then one about z (45, 315, 225 or 135). The result is read
                // into GlMatrix and copied into sdMatrix.mat so the shared code below continues
                // from it, and the renderer's current matrix is left holding this rotation.
                case ViewMode.SWISOMETRIC:
		            renderer.LoadIdentity();
		            renderer.Rotate(45, -1, 0, 0);
		            renderer.Rotate(45, 0, 0, 1);
		            GlMatrix = renderer.GetCurrentMatrix();
		            sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, sdMatrix.mat);
		            break;
                case ViewMode.SEISOMETRIC:
		            renderer.LoadIdentity();
		            renderer.Rotate(45, -1, 0, 0);
		            renderer.Rotate(315, 0, 0, 1);
		            GlMatrix = renderer.GetCurrentMatrix();
		            sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, sdMatrix.mat);
		            break;
                case ViewMode.NEISOMETRIC:
		            renderer.LoadIdentity();
		            renderer.Rotate(45, -1, 0, 0);
		            renderer.Rotate(225, 0, 0, 1);
		            GlMatrix = renderer.GetCurrentMatrix();
		            sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, sdMatrix.mat);
		            break;
                case ViewMode.NWISOMETRIC:
		            renderer.LoadIdentity();
		            renderer.Rotate(45, -1, 0, 0);
		            renderer.Rotate(135, 0, 0, 1);
		            GlMatrix = renderer.GetCurrentMatrix();
		            sdGeometry.sdMatrix.PastOpenGL16to4x4Matrix(GlMatrix, sdMatrix.mat);
		            break;
            }

			// The pivot translation is applied to every case's matrix before it is stored.
			// TransformMatrix gets a cloned array, so it does not share storage with sdMatrix.mat,
			// and GlMatrix is then filled from the same values in OpenGL's 16-element layout.
			sdMatrix.Translate(this.RotationPivot);
			TransformMatrix = (double[,])sdMatrix.mat.Clone();
			sdGeometry.sdMatrix.Past4x4to16MatrixOpenGL(sdMatrix.mat, GlMatrix);

			drawArea.IsLayoutActive = true;

			// ZoomExtend runs only after GlMatrix holds the new orientation, and ResetAnchors runs
			// after the zoom.
			if (zoomExtend) this.ZoomExtend();

			this.ResetAnchors();

			if (!callSdMatrix) this.ApplyViewTransform();
		}

		/// <summary>
		/// With orientation animation on, only CurrentView is set and the animation is started;
		/// GlMatrix is not changed here. Otherwise the view is applied at once with
		/// zoom-to-extents.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ProjViewing(ViewMode view)
		{
			DrawArea.animateOrientation.AnimationMode = Professional.Misc.AnimateMode.View;
			if (DrawArea.animateOrientation.On)
			{
				this.CurrentView = view;
				DrawArea.AnimateOrient.Start(DrawArea);
			}
			else
			{
				this.ProjViewing(view, true);
			}
		}
				
		/// <summary>
		/// Sets CurrentView and, for the principal views, passes GlMatrix to the renderer's
		/// TopView, BottomView, LeftView, RightView or FrontView. BACK is built as a 90 rotation
		/// about −x followed by 180 about z. For any other view GlMatrix is left as it was, yet the
		/// zoom, anchor reset and ApplyViewTransform still run, unconditionally, unlike the
		/// two-argument ProjViewing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ProjViewingSpare(ViewMode view)
		{
			this.CurrentView = view;
			External.Rendering.IRenderer renderer = DrawArea.Renderer;
            switch (view)
            {
                case ViewMode.TOP:
            renderer.TopView(GlMatrix);
                    break;
                case ViewMode.BOTTOM:
            renderer.BottomView(GlMatrix);
                    break;
                case ViewMode.LEFT:
            renderer.LeftView(GlMatrix);
                    break;
                case ViewMode.RIGHT:
            renderer.RightView(GlMatrix);
                    break;
                case ViewMode.FRONT:
            renderer.FrontView(GlMatrix);
                    break;
                case ViewMode.BACK:
                    renderer.LoadIdentity();
                    renderer.Rotate(90, -1, 0, 0);
                    renderer.Rotate(180, 0, 0, 1);
                    GlMatrix = renderer.GetCurrentMatrix();
                    break;
            }
			DrawArea.IsLayoutActive = true;
			this.ZoomExtend();
			this.ResetAnchors();
			this.ApplyViewTransform();
	    }

		#endregion Transformation methods

		#region Zoom

		/// <summary>
		/// ZoomExtend and ZoomAll differ only in the flag passed to ZoomExtents: true here and
		/// false in ZoomAll.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ZoomExtend()
		{
			this.ZoomExtents(true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ZoomAll()
		{
			this.ZoomExtents(false);
		}

		#endregion Zoom
		#endregion Object methodes
	}
}
