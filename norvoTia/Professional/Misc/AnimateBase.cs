/*
 * Animates a zoom as a sequence of interpolated view matrices. AnimateBase captures the matrices
 * before and after a zoom and stores per-step scale and translation increments. SetMatrix then
 * builds the matrix for a given step from those increments. AnimateOrientation runs a list of
 * AnimateBase animations one after another: Start builds the list from the mode and initialises
 * only the first, and each Advance call either steps the current animation or moves to and
 * initialises the next.
 */
using System.Linq;
using System;
using System.ComponentModel;
using norvoTia.View;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.Constants;

namespace norvoTia.Professional.Misc
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class AnimateBase
	{
		internal norvoTia.Main.sdDrawArea DrawArea;
		internal Point3D TranslationDelta;
		internal Point3D ScaleDelta;
		/// <summary>
		/// Per-step increments, computed by InitialZoomWindow as the total delta divided by
		/// TotalStep.
		/// </summary>
		internal Point3D TranslationStep;
		internal Point3D ScaleStep;
		internal double[] OrthoMatrix;
		internal Point3D BaseScale;
		internal Point3D BaseTranslation;
		/// <summary>
		/// StartMatrix and EndMatrix are 4x4 matrices holding the view before and after the zoom;
		/// SetMatrix interpolates from StartMatrix.
		/// </summary>
		internal double[,] StartMatrix;
		internal double[,] EndMatrix;
		internal CRectD OriginalRect;
		internal CRectD ZoomedRect;
		public double[] perspectiveMatrix;
		/// <summary>
		/// Read by AnimateOrientation.Advance to decide whether to keep stepping this animation or
		/// move on to the next one.
		/// </summary>
		internal bool Active;
		/// <summary>
		/// Multiplies ScaleStep in SetMatrix, so it works as the step index for scale;
		/// InitialZoomWindow resets it to 1 from the constructor's 10.
		/// </summary>
		internal int ScaleFactor;
		internal int StepCount;
		internal bool Enabled;
		public abstract void Initial(sdDrawArea d);
		abstract internal void AdvanceStep();
		public bool On
		{
			get
			{
				return Enabled;
			}
			set
			{
				Enabled = value;
			}
		}
		public int TotalStep
		{
			get
			{
				return StepCount;
			}
			set
			{
				StepCount = value;
			}
		}
		static AnimateBase()
		{
			LicenseManager.Validate(typeof(AnimateBase));
		}
		public AnimateBase()
		{
			TranslationDelta = new Point3D(0, 0, 0);
			ScaleDelta = new Point3D(0, 0, 0);
			TranslationStep = new Point3D(0, 0, 0);
			ScaleStep = new Point3D(0, 0, 0);
			BaseScale = new Point3D(0, 0, 0);
			StartMatrix = new double[4, 4];
			EndMatrix = new double[4, 4];
			OriginalRect = new CRectD();
			ZoomedRect = new CRectD();
			perspectiveMatrix = new double[16];
			ScaleFactor = 10;
			StepCount = 5;
		}
		/// <summary>
		/// Writes the upper 3x4 of temp and leaves row 3 untouched. Each of the first three columns
		/// of StartMatrix is multiplied by the ratio of the interpolated scale to that column's
		/// entry as picked by GetViewModeScale, so that entry lands exactly on the interpolated
		/// value.
		/// </summary>
		public void SetMatrix(double[,] temp, ViewMode mode, int Xstep)
		{
			Point3D scale = new Point3D(ScaleStep.x * ScaleFactor + BaseScale.x, ScaleStep.y * ScaleFactor + BaseScale.y, ScaleStep.z * ScaleFactor + BaseScale.z);
			double x = 1.0;
			double y = 1.0;
			double z = 1.0;
			Point3D point = GetViewModeScale(mode, StartMatrix);
			// For example, with TOP, StartMatrix[0,0] = 2, BaseScale.x = 2, ScaleStep.x = 0.8 and
			// ScaleFactor = 1, scale.x is 2.8 and x is 1.4, so temp[0,0] becomes 2.8. A zero entry
			// in StartMatrix gives an infinite or NaN factor.
			if (mode == ViewMode.TOP || mode == ViewMode.BOTTOM)
			{
				x = scale.x / point.x;
				y = scale.y / point.y;
				z = scale.z / point.z;
			}
			else if (mode == ViewMode.LEFT || mode == ViewMode.RIGHT)
			{
				x = scale.z / point.z;
				y = scale.x / point.x;
				z = scale.y / point.y;
			}
			else if (mode == ViewMode.FRONT || mode == ViewMode.BACK)
			{
				x = scale.x / point.x;
				y = scale.z / point.z;
				z = scale.y / point.y;
			}
			// For view modes outside the three pairs, x, y and z stay 1 and the rotation part is
			// copied unchanged.
			temp[0, 0] = StartMatrix[0, 0] * x;
			temp[1, 0] = StartMatrix[1, 0] * x;
			temp[2, 0] = StartMatrix[2, 0] * x;
			temp[0, 1] = StartMatrix[0, 1] * y;
			temp[1, 1] = StartMatrix[1, 1] * y;
			temp[2, 1] = StartMatrix[2, 1] * y;
			temp[0, 2] = StartMatrix[0, 2] * z;
			temp[1, 2] = StartMatrix[1, 2] * z;
			temp[2, 2] = StartMatrix[2, 2] * z;
			// Translation is interpolated with the caller's Xstep, independently of ScaleFactor.
			temp[0, 3] = TranslationStep.x * Xstep + BaseTranslation.x;
			temp[1, 3] = TranslationStep.y * Xstep + BaseTranslation.y;
			temp[2, 3] = TranslationStep.z * Xstep + BaseTranslation.z;
		}
		/// <summary>
		/// Picks one entry from each of the three columns: the diagonal for TOP/BOTTOM, and [0,1],
		/// [1,2], [2,0] for LEFT/RIGHT. For any other mode it returns the zero point.
		/// </summary>
		public norvoTia.sdGeometry.Point3D GetViewModeScale(ViewMode mode, double[,] tempMat)
		{
			Point3D point = new Point3D(0, 0, 0);
			if (mode == ViewMode.TOP || mode == ViewMode.BOTTOM)
			{
				point.x = tempMat[0, 0];
				point.y = tempMat[1, 1];
				point.z = tempMat[2, 2];
			}
			else if (mode == ViewMode.LEFT || mode == ViewMode.RIGHT)
			{
				point.x = tempMat[0, 1];
				point.y = tempMat[1, 2];
				point.z = tempMat[2, 0];
			}
			else if (mode == ViewMode.FRONT || mode == ViewMode.BACK)
			{
				point.x = tempMat[0, 0];
				point.y = tempMat[1, 2];
				point.z = tempMat[2, 1];
			}
			return point;
		}
		/// <summary>
		/// Returns the end-minus-start scale, using the same per-mode entries on both matrices.
		/// </summary>
		public norvoTia.sdGeometry.Point3D SetScale(ViewMode mode)
		{
			Point3D endScale = GetViewModeScale(mode, EndMatrix);
			Point3D startScale = GetViewModeScale(mode, StartMatrix);
			Point3D result = endScale - startScale;
			return result;
		}
		/// <summary>
		/// Performs the zoom on the viewport to capture the target matrix, then derives the start
		/// values and per-step increments. TotalStep must be nonzero, or the divisions give
		/// infinite or NaN steps.
		/// </summary>
		public void InitialZoomWindow(norvoTia.Main.sdDrawArea d)
		{
			Active = true;
			DrawArea = d;
			ScaleFactor = 1;
			if (DrawArea.ActiveView.Projection == norvoTia.External.Rendering.ProjType.Orthographic)
			{
				// The matrix is cloned before ZoomWindow runs, so StartMatrix reflects the
				// pre-zoom view.
				OrthoMatrix = (double[])d.GetActiveViewport().Object16form.Clone();
				sdMatrix.PastOpenGL16to4x4Matrix(OrthoMatrix, StartMatrix);
				norvoTia.View.sdViewport sdViewport = DrawArea.GetActiveViewport();
				sdViewport.ZoomWindow(DrawArea.DocInter.c_down2d, DrawArea.DocInter.c_last2d);
				double[] viewMatrix = (double[])d.GetActiveViewport().Object16form.Clone();
				DrawArea.ActiveView.MultiMatrixView(StartMatrix);
				sdMatrix.PastOpenGL16to4x4Matrix(viewMatrix, EndMatrix);
				BaseScale = GetViewModeScale(DrawArea.ActiveView.View, StartMatrix);
				ScaleDelta = SetScale(DrawArea.ActiveView.View);
				Point3D endTranslation = sdMatrix.GetTranslationVec(EndMatrix);
				BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
				TranslationDelta = endTranslation - BaseTranslation;
				// For example, a translation delta of 10 with TotalStep 5 gives a step of 2 per
				// Xstep.
				TranslationStep = new Point3D((TranslationDelta.x / TotalStep), (TranslationDelta.y / TotalStep), (TranslationDelta.z / TotalStep));
				ScaleStep = new Point3D((ScaleDelta.x / TotalStep), (ScaleDelta.y / TotalStep), (ScaleDelta.z / TotalStep));
			}
			else
			{
				// In the non-orthographic case the matrices are built from the view rectangle, and
				// scale is taken from the plain diagonal regardless of view mode.
				double[] viewMatrix = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
				perspectiveMatrix = (double[])viewMatrix.Clone();
				sdMatrix.PastOpenGL16to4x4Matrix(viewMatrix, StartMatrix);
				OriginalRect = DrawArea.ActiveView.m_rcCurrent;
				norvoTia.View.sdViewport sdViewport = DrawArea.GetActiveViewport();
				sdViewport.ZoomWindow(DrawArea.DocInter.c_down2d, DrawArea.DocInter.c_last2d);
				viewMatrix = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
				sdMatrix.PastOpenGL16to4x4Matrix(viewMatrix, EndMatrix);
				ZoomedRect = DrawArea.ActiveView.m_rcCurrent;
				// Puts the pre-zoom rectangle back after the target matrix has been captured.
				DrawArea.ActiveView.m_rcCurrent = OriginalRect;
				BaseScale = new Point3D(StartMatrix[0, 0], StartMatrix[1, 1], StartMatrix[2, 2]);
				ScaleDelta.x = EndMatrix[0, 0] - StartMatrix[0, 0];
				ScaleDelta.y = EndMatrix[1, 1] - StartMatrix[1, 1];
				ScaleDelta.z = EndMatrix[2, 2] - StartMatrix[2, 2];
				Point3D endTranslation = sdMatrix.GetTranslationVec(EndMatrix);
				BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
				TranslationDelta = endTranslation - BaseTranslation;
				TranslationStep = new Point3D((TranslationDelta.x / TotalStep), (TranslationDelta.y / TotalStep), (TranslationDelta.z / TotalStep));
				ScaleStep = new Point3D((ScaleDelta.x / TotalStep), (ScaleDelta.y / TotalStep), (ScaleDelta.z / TotalStep));
			}
		}
	}
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AnimateOrientation
	{
		private norvoTia.Main.sdDrawArea drawArea;
		private bool animating;
		internal int CurrentIndex;
		internal int StepCount;
		internal bool Enabled;
		/// <summary>
		/// Chooses which animations Start queues.
		/// </summary>
		internal AnimateMode AnimationMode;
		internal System.Collections.Generic.List<norvoTia.Professional.Misc.AnimateBase> Animations;
		public bool AnimateOn
		{
			get
			{
				return this.animating;
			}
		}
		public bool On
		{
			get
			{
				return this.Enabled;
			}
			set
			{
				this.Enabled = value;
			}
		}
		public int TotalStep
		{
			get
			{
				return this.StepCount;
			}
			set
			{
				this.StepCount = value;
			}
		}
		public AnimateMode mode
		{
			get
			{
				return this.AnimationMode;
			}
			set
			{
				this.AnimationMode = value;
			}
		}
		/// <summary>
		/// Returns null once CurrentIndex has run past the list, including after the final
		/// animation finishes.
		/// </summary>
		public AnimateBase GetCurrent()
		{
			if (this.CurrentIndex < this.Animations.Count)
			{
				return this.Animations[this.CurrentIndex];
			}
			return null;
		}
		static AnimateOrientation()
		{
			LicenseManager.Validate(typeof(AnimateOrientation));
		}
		public AnimateOrientation()
		{
			this.CurrentIndex = 10;
			this.StepCount = 5;
			this.Animations = new System.Collections.Generic.List<AnimateBase>();
		}
		/// <summary>
		/// Resets to an empty, idle state; a later Start can then begin again.
		/// </summary>
		public void End()
		{
			this.animating = false;
			this.Animations.Clear();
			this.CurrentIndex = 0;
		}
		/// <summary>
		/// A call while already animating is ignored. Every mode queues at least one animation, so
		/// Animations[0] exists.
		/// </summary>
		internal void Start(norvoTia.Main.sdDrawArea a)
		{
			if (this.animating)
			{
				return;
			}
			this.animating = true;
			this.drawArea = a;
			this.CurrentIndex = 0;
			this.Animations.Clear();
			if (this.AnimationMode == AnimateMode.View)
			{
				this.Animations.Add(new App.ViewAnimation.ViewRotationAnimation());
				this.Animations.Add(new AnimateZoom());
			}
			else if (this.AnimationMode == AnimateMode.ZoomWindow)
			{
				this.Animations.Add(new Animation.LicensedAnimateZoom());
			}
			else
			{
				this.Animations.Add(new AnimateZoom());
			}
			// Steps are pushed to each animation before initialisation, because InitialZoomWindow
			// divides by TotalStep.
			for (int i = 0; i < this.Animations.Count; i++)
			{
				this.Animations[i].TotalStep = this.TotalStep;
			}
			this.Animations[0].Initial(a);
		}
		/// <summary>
		/// Meant to be called repeatedly. When the last animation becomes inactive, one call moves
		/// the index past the end and the following call clears the animating flag.
		/// </summary>
		internal void Advance()
		{
			if (this.CurrentIndex < this.Animations.Count)
			{
				if (this.Animations[this.CurrentIndex].Active)
				{
					this.Animations[this.CurrentIndex].AdvanceStep();
					return;
				}
				// The next animation is initialised only here, when its predecessor stops being
				// active, so it starts from the view left by the previous one.
				this.CurrentIndex++;
				if (this.CurrentIndex < this.Animations.Count)
				{
					this.Animations[this.CurrentIndex].Initial(this.drawArea);
					return;
				}
			}
			else
			{
				this.animating = false;
			}
		}
	}
}
