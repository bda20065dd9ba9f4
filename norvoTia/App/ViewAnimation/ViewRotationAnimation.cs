/*
 * Animates the active viewport from its current orientation to the orientation it holds after
 * `ProjViewing`, spread over `TotalStep` frames, and also records start and end matrices around a
 * zoom window. `Initial` snapshots the current 16-element matrix, lets the view project itself,
 * reads that result as the target, then restores the start matrix. It derives one rotation axis
 * and one per-frame angle for each view axis. Each `AdvanceStep` call rebuilds the view from the
 * start axes turned by `ScaleFactor` steps, then pans so the renderer's sphere point stays at its
 * starting window position. `CaptureViewState` and `BuildTransformMatrix` prepare and interpolate
 * scale and translation between two captured matrices.
 */
using norvoTia;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Professional.Misc;
using norvoTia.sdGeometry;
using norvoTia.View;
using Licensing3;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.ViewAnimation;

/// <summary>
/// The static constructor validates this type against the license provider before the first
/// instance can be used.
/// </summary>
[LicenseProvider(typeof(LicenseKeyProvider))]
internal class ViewRotationAnimation : AnimateBase
{
	/// <summary>
	/// Axis vectors read by `GetUCSAxis` from the start matrix; `Initial` compares each one with
	/// the matching end axis.
	/// </summary>
	private Point3D startAxisX;

	private Point3D startAxisY;

	private Point3D startAxisZ;

	private Point3D endAxisX;

	private Point3D endAxisY;

	private Point3D endAxisZ;

	/// <summary>
	/// Rotation axis per view axis: the normalized cross product of the start and end axis, or
	/// another start axis when that product is zero or not finite.
	/// </summary>
	private Point3D rotationAxisX;

	private Point3D rotationAxisY;

	private Point3D rotationAxisZ;

	/// <summary>
	/// Per-frame angle: the whole angle between the start and end axis divided by `TotalStep`;
	/// `ApplyRotationStep` multiplies it by `ScaleFactor`.
	/// </summary>
	private double angleStepX;

	private double angleStepY;

	private double angleStepZ;

	/// <summary>
	/// Length of the start X axis; the rebuilt axes are rescaled to it so the view's scale stays
	/// fixed while it turns.
	/// </summary>
	private double startAxisLength;

	private double endAxisLength;

	/// <summary>
	/// Window position of the renderer's sphere point before the animation; every step pans back to
	/// it.
	/// </summary>
	private Point3D anchorWindowPoint;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ViewRotationAnimation()
	{
		rotationAxisX = default(Point3D);
		rotationAxisY = default(Point3D);
		rotationAxisZ = default(Point3D);
		anchorWindowPoint = new Point3D(0.0, 0.0, 0.0);
	}

	/// <summary>
	/// Returns false for NaN or either infinity, so a rotation axis built from a zero cross product
	/// can be rejected.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsFinite(double value)
	{
		if (double.IsNaN(value))
		{
			return false;
		}
		if (double.IsInfinity(value))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when all three coordinates pass `IsFinite`; checking stops at the first failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private bool IsFinitePoint(Point3D point)
	{
		if (!IsFinite(point.x))
		{
			return false;
		}
		if (!IsFinite(point.y))
		{
			return false;
		}
		if (!IsFinite(point.z))
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Initial(sdDrawArea drawArea)
	{
		Active = true;
		DrawArea = drawArea;
		// `ScaleFactor` doubles as the frame counter: with `TotalStep` 10, calls 1 to 10 draw
		// frames and the 11th ends the animation.
		ScaleFactor = 1;
		TotalStep = 10;
		// The clone keeps the start snapshot apart from the viewport's own array, which
		// `ProjViewing` replaces below.
		OrthoMatrix = (double[])drawArea.GetActiveViewport().Object16form.Clone();
		DrawArea.OrbitCtr = DrawArea.GetCtrOfObjects();
		anchorWindowPoint = DrawArea.GetWindowPoint(DrawArea.Renderer.SpherePoint);
		sdMatrix.PastOpenGL16to4x4Matrix(OrthoMatrix, StartMatrix);
		// Projects the view to its standard orientation only so the target matrix can be read; the
		// start matrix is put back at the end of this method.
		DrawArea.ActiveView.ProjViewing(DrawArea.ActiveView.View, false);
		double[] endMatrix16 = (double[])drawArea.GetActiveViewport().Object16form.Clone();
		sdMatrix.PastOpenGL16to4x4Matrix(endMatrix16, EndMatrix);
		sdMatrix.GetUCSAxis(OrthoMatrix, out startAxisX, out startAxisY, out startAxisZ, false);
		sdMatrix.GetUCSAxis(endMatrix16, out endAxisX, out endAxisY, out endAxisZ, false);
		startAxisLength = startAxisX.Length();
		endAxisLength = endAxisX.Length();
		// The cross product is perpendicular to both axes, so turning the start axis about it
		// moves it toward the end axis; it is zero when the two are parallel.
		rotationAxisX = sdMath.CrossProduct(startAxisX, endAxisX);
		rotationAxisY = sdMath.CrossProduct(startAxisY, endAxisY);
		rotationAxisZ = sdMath.CrossProduct(startAxisZ, endAxisZ);
		rotationAxisX.Normalize();
		rotationAxisY.Normalize();
		rotationAxisZ.Normalize();
		// Fallback for a degenerate axis; when start and end coincide the angle is 0, so the
		// substituted axis causes no turn.
		if ((rotationAxisX.x == 0.0 && rotationAxisX.y == 0.0 && rotationAxisX.z == 0.0) || !IsFinitePoint(rotationAxisX))
		{
			rotationAxisX = startAxisY;
		}
		if ((rotationAxisY.x == 0.0 && rotationAxisY.y == 0.0 && rotationAxisY.z == 0.0) || !IsFinitePoint(rotationAxisY))
		{
			rotationAxisY = startAxisZ;
		}
		if ((rotationAxisZ.x == 0.0 && rotationAxisZ.y == 0.0 && rotationAxisZ.z == 0.0) || !IsFinitePoint(rotationAxisZ))
		{
			rotationAxisZ = startAxisX;
		}
		// Example: 90 degrees between start and end X with `TotalStep` 10 gives 9 degrees per
		// frame, in whatever unit `AngleBetweenVectors` returns.
		angleStepX = sdMath.AngleBetweenVectors(startAxisX, endAxisX) / TotalStep;
		angleStepY = sdMath.AngleBetweenVectors(startAxisY, endAxisY) / TotalStep;
		angleStepZ = sdMath.AngleBetweenVectors(startAxisZ, endAxisZ) / TotalStep;
		Point3D translationVec = sdMatrix.GetTranslationVec(EndMatrix);
		BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
		TranslationDelta = translationVec - BaseTranslation;
		TranslationStep = new Point3D(TranslationDelta.x / TotalStep, TranslationDelta.y / TotalStep, TranslationDelta.z / TotalStep);
		ScaleStep = new Point3D(ScaleDelta.x / TotalStep, ScaleDelta.y / TotalStep, ScaleDelta.z / TotalStep);
		// Restores the original matrix so the first drawn frame begins at the start orientation.
		drawArea.GetActiveViewport().Object16form = OrthoMatrix;
	}

	/// <summary>
	/// Scales the 3x3 part of `StartMatrix` by the ratio of interpolated to start scale per view,
	/// and interpolates the translation to `step`. Example for TOP: BaseScale.x 2, ScaleStep.x 0.1,
	/// ScaleFactor 5 gives 2.5 / 2, so scaleX is 1.25. For other views every ratio stays 1. The
	/// bottom row is not written.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void BuildTransformMatrix(double[,] matrix, ViewMode view, int step)
	{
		Point3D currentScale = new Point3D(ScaleStep.x * ScaleFactor + BaseScale.x, ScaleStep.y * ScaleFactor + BaseScale.y, ScaleStep.z * ScaleFactor + BaseScale.z);
		double scaleX = 1.0;
		double scaleY = 1.0;
		double scaleZ = 1.0;
		Point3D baseValues = GetViewAxisValues(view, StartMatrix);
		if (view == ViewMode.TOP || view == ViewMode.BOTTOM)
		{
			scaleX = currentScale.x / baseValues.x;
			scaleY = currentScale.y / baseValues.y;
			scaleZ = currentScale.z / baseValues.z;
		}
		else if (view == ViewMode.LEFT || view == ViewMode.RIGHT)
		{
			scaleX = currentScale.z / baseValues.z;
			scaleY = currentScale.x / baseValues.x;
			scaleZ = currentScale.y / baseValues.y;
		}
		else if (view == ViewMode.FRONT || view == ViewMode.BACK)
		{
			scaleX = currentScale.x / baseValues.x;
			scaleY = currentScale.z / baseValues.z;
			scaleZ = currentScale.y / baseValues.y;
		}
		matrix[0, 0] = StartMatrix[0, 0] * scaleX;
		matrix[1, 0] = StartMatrix[1, 0] * scaleX;
		matrix[2, 0] = StartMatrix[2, 0] * scaleX;
		matrix[0, 1] = StartMatrix[0, 1] * scaleY;
		matrix[1, 1] = StartMatrix[1, 1] * scaleY;
		matrix[2, 1] = StartMatrix[2, 1] * scaleY;
		matrix[0, 2] = StartMatrix[0, 2] * scaleZ;
		matrix[1, 2] = StartMatrix[1, 2] * scaleZ;
		matrix[2, 2] = StartMatrix[2, 2] * scaleZ;
		// Translation follows the `step` argument, not `ScaleFactor`.
		matrix[0, 3] = TranslationStep.x * step + BaseTranslation.x;
		matrix[1, 3] = TranslationStep.y * step + BaseTranslation.y;
		matrix[2, 3] = TranslationStep.z * step + BaseTranslation.z;
	}

	/// <summary>
	/// Picks three matrix entries that depend on the view; any view outside the six named ones
	/// yields zeros.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public Point3D GetViewAxisValues(ViewMode view, double[,] matrix)
	{
		Point3D result = new Point3D(0.0, 0.0, 0.0);
		if (view == ViewMode.TOP || view == ViewMode.BOTTOM)
		{
			result.x = matrix[0, 0];
			result.y = matrix[1, 1];
			result.z = matrix[2, 2];
		}
		else if (view == ViewMode.LEFT || view == ViewMode.RIGHT)
		{
			result.x = matrix[0, 1];
			result.y = matrix[1, 2];
			result.z = matrix[2, 0];
		}
		else if (view == ViewMode.FRONT || view == ViewMode.BACK)
		{
			result.x = matrix[0, 0];
			result.y = matrix[1, 2];
			result.z = matrix[2, 1];
		}
		return result;
	}

	/// <summary>
	/// End values minus start values, each read through `GetViewAxisValues` for the same view.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public Point3D GetViewAxisDelta(ViewMode view)
	{
		Point3D result = default(Point3D);
		Point3D endValues = GetViewAxisValues(view, EndMatrix);
		Point3D startValues = GetViewAxisValues(view, StartMatrix);
		result = endValues - startValues;
		return result;
	}

	/// <summary>
	/// Records the matrices before and after zooming to the rectangle between `c_down2d` and
	/// `c_last2d`, then derives base scale, scale delta and per-frame steps from them.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void CaptureViewState(sdDrawArea drawArea)
	{
		Active = true;
		DrawArea = drawArea;
		ScaleFactor = 1;
		// The orthographic path reads scale through the view-dependent entries of
		// `GetViewAxisValues`.
		if (DrawArea.ActiveView.Projection == ProjType.Orthographic)
		{
			OrthoMatrix = (double[])drawArea.GetActiveViewport().Object16form.Clone();
			sdMatrix.PastOpenGL16to4x4Matrix(OrthoMatrix, StartMatrix);
			sdViewport viewport = DrawArea.GetActiveViewport();
			viewport.ZoomWindow(DrawArea.DocInter.c_down2d, DrawArea.DocInter.c_last2d);
			double[] endMatrix16 = (double[])drawArea.GetActiveViewport().Object16form.Clone();
			DrawArea.ActiveView.MultiMatrixView(StartMatrix);
			sdMatrix.PastOpenGL16to4x4Matrix(endMatrix16, EndMatrix);
			BaseScale = GetViewAxisValues(DrawArea.ActiveView.View, StartMatrix);
			ScaleDelta = GetViewAxisDelta(DrawArea.ActiveView.View);
			Point3D translationVec = sdMatrix.GetTranslationVec(EndMatrix);
			BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
			TranslationDelta = translationVec - BaseTranslation;
			TranslationStep = new Point3D(TranslationDelta.x / TotalStep, TranslationDelta.y / TotalStep, TranslationDelta.z / TotalStep);
			ScaleStep = new Point3D(ScaleDelta.x / TotalStep, ScaleDelta.y / TotalStep, ScaleDelta.z / TotalStep);
			return;
		}
		// The perspective path builds matrices from the view rectangle and takes scale from the
		// diagonal instead.
		double[] viewMatrix = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
		perspectiveMatrix = (double[])viewMatrix.Clone();
		sdMatrix.PastOpenGL16to4x4Matrix(viewMatrix, StartMatrix);
		OriginalRect = DrawArea.ActiveView.m_rcCurrent;
		sdViewport activeViewport = DrawArea.GetActiveViewport();
		activeViewport.ZoomWindow(DrawArea.DocInter.c_down2d, DrawArea.DocInter.c_last2d);
		viewMatrix = DrawArea.ActiveView.BuildViewMatrixForRect(DrawArea.ActiveView.m_rcCurrent);
		sdMatrix.PastOpenGL16to4x4Matrix(viewMatrix, EndMatrix);
		ZoomedRect = DrawArea.ActiveView.m_rcCurrent;
		// Puts the original rectangle back so the view is not left zoomed before the animation
		// plays.
		DrawArea.ActiveView.m_rcCurrent = OriginalRect;
		BaseScale = new Point3D(StartMatrix[0, 0], StartMatrix[1, 1], StartMatrix[2, 2]);
		ScaleDelta.x = EndMatrix[0, 0] - StartMatrix[0, 0];
		ScaleDelta.y = EndMatrix[1, 1] - StartMatrix[1, 1];
		ScaleDelta.z = EndMatrix[2, 2] - StartMatrix[2, 2];
		Point3D translationVec2 = sdMatrix.GetTranslationVec(EndMatrix);
		BaseTranslation = sdMatrix.GetTranslationVec(StartMatrix);
		TranslationDelta = translationVec2 - BaseTranslation;
		TranslationStep = new Point3D(TranslationDelta.x / TotalStep, TranslationDelta.y / TotalStep, TranslationDelta.z / TotalStep);
		ScaleStep = new Point3D(ScaleDelta.x / TotalStep, ScaleDelta.y / TotalStep, ScaleDelta.z / TotalStep);
	}

	/// <summary>
	/// Turns each start axis by angleStep times `ScaleFactor` from the start state on every call
	/// rather than from the last frame, so frames do not build on each other. At `ScaleFactor` 10
	/// with `TotalStep` 10 the full angle is applied.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ApplyRotationStep()
	{
		sdMatrix rotation = new sdMatrix();
		rotation.SetIdentity();
		rotation.Rotate(Point3D.Zero, rotationAxisX, (0.0 - angleStepX) * ScaleFactor);
		Point3D axisX = startAxisX;
		rotation.TransFormPts(ref axisX);
		rotation.SetIdentity();
		rotation.Rotate(Point3D.Zero, rotationAxisY, (0.0 - angleStepY) * ScaleFactor);
		Point3D axisY = startAxisY;
		rotation.TransFormPts(ref axisY);
		rotation.SetIdentity();
		rotation.Rotate(Point3D.Zero, rotationAxisZ, (0.0 - angleStepZ) * ScaleFactor);
		Point3D axisZ = startAxisZ;
		rotation.TransFormPts(ref axisZ);
		double axisLength = startAxisLength;
		// Rebuilds an orthogonal frame from X and Y: Z = X × Y, then Y = Z × X; the separately
		// rotated Z is replaced.
		axisZ = sdMath.CrossProduct(axisX, axisY);
		axisY = sdMath.CrossProduct(axisZ, axisX);
		axisX.Normalize();
		axisY.Normalize();
		axisZ.Normalize();
		axisX *= axisLength;
		axisY *= axisLength;
		axisZ *= axisLength;
		Point3D endTranslation = sdMatrix.GetTranslationVec(EndMatrix);
		Point3D startTranslation = sdMatrix.GetTranslationVec(StartMatrix);
		TranslationDelta = (endTranslation - startTranslation) / TotalStep;
		// Starting from a clone of `StartMatrix` keeps its translation and last row; only the 3x3
		// rotation block is overwritten.
		rotation.mat = (double[,])StartMatrix.Clone();
		rotation.mat[0, 0] = axisX.x;
		rotation.mat[0, 1] = axisX.y;
		rotation.mat[0, 2] = axisX.z;
		rotation.mat[1, 0] = axisY.x;
		rotation.mat[1, 1] = axisY.y;
		rotation.mat[1, 2] = axisY.z;
		rotation.mat[2, 0] = axisZ.x;
		rotation.mat[2, 1] = axisZ.y;
		rotation.mat[2, 2] = axisZ.z;
		sdMatrix.Past4x4to16MatrixOpenGL(rotation.mat, DrawArea.ActiveView.Object16form);
		// In perspective the translation entries come from the view's perspective offset and
		// distance instead of the start matrix.
		if (DrawArea.ActiveView.Projection == ProjType.Perspective)
		{
			DrawArea.ActiveView.Object16form[12] = 0.0 - DrawArea.ActiveView.offsetOfPerpective.x;
			DrawArea.ActiveView.Object16form[13] = 0.0 - DrawArea.ActiveView.offsetOfPerpective.y;
			DrawArea.ActiveView.Object16form[14] = 0.0 - DrawArea.ActiveView.temDist;
		}
		DrawArea.Renderer.UpdateCurrentViewMatrix(DrawArea.ActiveView);
		// Measures where the sphere point landed and pans by the difference so it stays under its
		// anchor.
		Point3D windowPoint = DrawArea.GetWindowPoint(DrawArea.Renderer.SpherePoint);
		DrawArea.Renderer.PanTransform(DrawArea.ActiveView, anchorWindowPoint.x - windowPoint.x, anchorWindowPoint.y - windowPoint.y);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal override void AdvanceStep()
	{
		// Frames run while `ScaleFactor` is at most `TotalStep`; each one refreshes the draw area.
		if (ScaleFactor <= TotalStep)
		{
			if (DrawArea.ActiveView.Projection == ProjType.Orthographic)
			{
				ApplyRotationStep();
			}
			else
			{
				ApplyRotationStep();
			}
			DrawArea.Refresh();
		}
		else
		{
			// One call after the last frame deactivates the animation and refreshes once more.
			Active = false;
			DrawArea.Refresh();
		}
		// Advances on every call, including the one that ends the animation.
		ScaleFactor++;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ViewRotationAnimation()
	{
		LicenseManager.Validate(typeof(ViewRotationAnimation));
	}
}
