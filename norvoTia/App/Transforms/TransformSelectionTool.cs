/*
 * Applies an interactive transform to the current selection. The public Mode picks the kind: 1
 * rotates about the view axis, 2 scales uniformly, 3 reflects, and 4 moves. Stage tracks progress,
 * with 0 waiting for a base point and 1 transforming. The first pick fixes the base point, starts
 * a rubber guide line and begins selection motion. Each mouse move then applies an incremental
 * change in UpdateTransform, and a second pick or typed input ends the operation through
 * FinishTransform.
 */
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Tools;
using norvoTia.Utility;
using norvoTia.View;
using norvoTia.Visual;
using static norvoTia.Visual.RubberXor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Transforms;
using sdGeometry = norvoTia.sdGeometry;

namespace App.Transforms
{
	[global::System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
	internal class TransformSelectionTool : sdTool
	{
		private sdLine guideLine;

		private int firstIndex;

		private int secondIndex;

		/// <summary>
		/// Running sum of the incremental angles applied during a rotate or reflect drag.
		/// </summary>
		private double totalAngle;

		private bool isActive;

		public int Mode;

		public int Stage;

		/// <summary>
		/// Window position of the base point; drag angles are measured around it in screen space.
		/// </summary>
		private sdGeometry.Point2D startWindowPoint;

		/// <summary>
		/// Cursor window position at the previous move; each move rotates only by the angle since
		/// this point.
		/// </summary>
		private sdGeometry.Point2D previousWindowPoint;

		private sdGeometry.Point2D currentWindowPoint;

		/// <summary>
		/// Active viewport Z axis captured at the first pick; with basePoint it defines the
		/// rotation and reflection axis.
		/// </summary>
		private sdGeometry.Point3D axisDirection;

		private sdGeometry.Point3D basePoint;

		private sdGeometry.Point3D currentWorldPoint;

		private sdGeometry.Point3D[] points;

		private double currentDistance;

		/// <summary>
		/// Half the selection's bounding-box diagonal; a cursor this far from the base point gives
		/// scale 1.
		/// </summary>
		private double referenceDistance;

		private sdLine previewLine;

		private bool isMouseActive;

		private sdSelection mirrorSelection;

		/// <summary>
		/// Reflection matrix for Mode 3, into which drag rotations are composed.
		/// </summary>
		private sdGeometry.sdMatrix transformMatrix;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TransformSelectionTool()
		{
			isActive = true;
			startWindowPoint = default(sdGeometry.Point2D);
			previousWindowPoint = default(sdGeometry.Point2D);
			currentWindowPoint = default(sdGeometry.Point2D);
			axisDirection = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			basePoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			currentWorldPoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			points = new sdGeometry.Point3D[3];
			transformMatrix = new sdGeometry.sdMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TransformSelectionTool()
		{
			LicenseManager.Validate(typeof(TransformSelectionTool));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetInitialize(sdDrawArea drawArea)
		{
			// Stage 0 makes the next pick set a new base point.
			isMouseActive = true;
			Stage = 0;
			End = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseDown(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			isMouseActive = true;
			// Refreshes only when the pick changed state; a pick with no mode or an empty
			// selection returns false.
			if (HandlePick(drawArea, e))
			{
				drawArea.Refresh();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseMove(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			UpdateTransform(drawArea, e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseUp(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			base.OnMouseUp(drawArea, e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void KeyDown(sdDrawArea drawArea, sdKeyEventArgs e)
		{
			if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				// Escape drops the guide line and the rubber handler after the base Initialize
				// runs.
				isMouseActive = false;
				Initialize(drawArea);
				if (guideLine != null)
				{
					drawArea.DeleteObj(guideLine);
				}
				previewLine = null;
				drawArea.GetRubberXorTool().mouseMove -= OnRubberMouseMove;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InputText(string text, sdInterpreter inter)
		{
			sdGeometry.Point3D inputPoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
			bool hasPoint = GetPoint(ref inputPoint, text);
			sdDrawArea doc = inter.doc;
			if (hasPoint)
			{
				sdGeometry.Point3D mapPoint = inter.doc.GetMapPoint(inter.doc.CursorPosition);
				// The selection moves by cursor point minus typed point. For example, cursor
				// (10,5,0) and typed 4,1,0 move it by (6,4,0). The cursor point is then picked as
				// if clicked, which sets the base point in Stage 0 or finishes in Stage 1.
				sdGeometry.Point3D tranlationPoint = mapPoint - inputPoint;
				doc.Selections.StartMotion();
				inter.doc.Selections.TranslationMotion(tranlationPoint);
				doc.Selections.EndMotion();
				PickPoint(inter.doc, mapPoint);
				if (guideLine != null)
				{
					guideLine.SetWorldVertex(0, inputPoint);
				}
				// Replaying the last mouse event redraws the preview against the new state.
				UpdateTransform(doc, inter.doc.lastMouseArgs);
				doc.SendLastMouseMove();
				return;
			}
			// With no base point yet, text that is not a point only re-shows a prompt.
			if (Stage == 0 && guideLine == null)
			{
				inter.UpdateCommandText(global::Resources.StringTable.GetString2(42266), true);
				return;
			}
			if (Mode == 1)
			{
				// A number typed after the base point sets the whole rotation: currMatrix is reset
				// to identity and rotated once by that amount about the axis through basePoint
				// along axisDirection.
				if (Stage == 1 && double.TryParse(text, out double result))
				{
					sdGeometry.Point3D axisStart = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					sdGeometry.Point3D axisEnd = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					axisStart.X = basePoint.X;
					axisEnd.X = basePoint.X + axisDirection.X;
					axisStart.Y = basePoint.Y;
					axisEnd.Y = basePoint.Y + axisDirection.Y;
					axisStart.Z = basePoint.Z;
					axisEnd.Z = basePoint.Z + axisDirection.Z;
					doc.Selections.currMatrix.SetIdentity();
					doc.Selections.currMatrix.Rotate(axisStart, axisEnd, result);
					guideLine.Frozen = true;
					// Clearing Mode first makes FinishTransform do its full cleanup.
					Mode = 0;
					FinishTransform(doc);
					InitializeDrawing(doc);
					doc.Refresh();
					InitialAction(inter);
					return;
				}
			}
			else
			{
				// Modes 2 and 4 ignore text that is not a point; Mode 3 treats it as the answer to
				// the prompt posted by FinishTransform.
				if (Mode != 3)
				{
					return;
				}
				List<sdBase> selectedObjects = doc.Selections.m_sObject;
				// When the text matches the resource string, each selected object is cloned and
				// regenerated, and the clones are added to Objects2.
				if (text.ToLower() == global::Resources.StringTable.GetString2(37650))
				{
					List<sdBase> list = new List<sdBase>();
					for (int i = 0; i < selectedObjects.Count; i++)
					{
						list.Add(selectedObjects[i].Clone());
						list[i].Regen();
					}
					doc.Objects2.AddRange(list);
				}
				// Each selected sdInsert has the sign of its ScaleY flipped, whatever the answer
				// was.
				for (int j = 0; j < selectedObjects.Count; j++)
				{
					sdBase item = selectedObjects[j];
					if (typeof(sdInsert).IsInstanceOfType(item))
					{
						(item as sdInsert).ScaleY = -(item as sdInsert).ScaleY;
					}
				}
				// Mode 0 stops FinishTransform from taking its Mode 3 early return, so it runs the
				// cleanup.
				Mode = 0;
				FinishTransform(doc);
				InitializeDrawing(doc);
				doc.Refresh();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HandlePick(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			sdGeometry.Point3D mapPoint = drawArea.GetMapPoint(new sdGeometry.Point2D(e.X, e.Y));
			// A snap point takes priority over the raw cursor point.
			if (drawArea.Osnap.SnapType != 0)
			{
				mapPoint = drawArea.Osnap.WorldPoint;
			}
			return PickPoint(drawArea, mapPoint);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FinishTransform(sdDrawArea drawArea)
		{
			// In reflect mode a finishing pick does not end the motion. It posts a prompt and sets
			// Stage to 0 while Mode stays 3, so the answer arrives through InputText.
			if (this.Mode == 3)
			{
				drawArea.Inter.UpdateCommandText(global::Resources.StringTable.GetString2(42342), false);
				this.Stage = 0;
				return;
			}
			List<sdBase> m_sObject = drawArea.Selections.m_sObject;
			// Faces and shaded meshes get their normals recomputed for the transformed geometry
			// before the motion ends.
			for (int i = 0; i < m_sObject.Count; i++)
			{
				sdBase item = m_sObject[i];
				if (typeof(sd3DFace).IsInstanceOfType(item))
				{
					(item as sd3DFace).ReComputeFaceAndVertexNormal();
				}
				else if (typeof(Normals.IShadedMesh).IsInstanceOfType(item))
				{
					(item as Normals.IShadedMesh).ReComputeFaceAndVertexNormal();
				}
			}
			drawArea.Selections.EndMotion();
			this.Mode = 0;
			this.Stage = 0;
			// Clearing the selection, deleting the guide line and unsubscribing the rubber handler
			// return the tool to idle; End = true marks it done.
			drawArea.Selections.Initialize();
			drawArea.Disable(DrawingState.DrawSelectObjectOnly);
			drawArea.DeleteObj(this.guideLine);
			this.guideLine = null;
			End = true;
			drawArea.GetRubberXorTool().End();
			drawArea.GetRubberXorTool().mouseMove -= new RubberXorMouseMove(this.OnRubberMouseMove);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool PickPoint(sdDrawArea drawArea, sdGeometry.Point3D point)
		{
			// A second pick ends the transform. In move mode with an object snap active, the selection
			// is first moved by the gap between the last tracked point and the snapped point.
			if (Stage == 1)
			{
				guideLine.Frozen = true;
				if (Mode == 4 && drawArea.Osnap.SnapType != 0)
				{
					sdGeometry.Point3D tranlationPoint = new sdGeometry.Point3D(point - lastPoint);
					drawArea.Selections.TranslationMotion(tranlationPoint);
				}
				FinishTransform(drawArea);
				return true;
			}
			if (Mode > 0)
			{
				List<sdBase> m_sObject = drawArea.Selections.m_sObject;
				// An empty selection clears Mode and returns false, and no motion starts.
				if (m_sObject.Count == 0)
				{
					Mode = 0;
					return false;
				}
				Stage = 1;
				firstIndex = 0;
				secondIndex = 0;
				totalAngle = 0.0;
				basePoint = point;
				guideLine = drawArea.CreateLine(basePoint, basePoint);
				List<sdBase> list = new List<sdBase>();
				list.Add(guideLine);
				drawArea.GetRubberXorTool().Start(list);
				drawArea.GetRubberXorTool().mouseMove += OnRubberMouseMove;
				drawArea.Selections.LineType = EnumLineType.DASHED;
				// The base point's window position becomes both the start and the previous
				// reference for drag angles.
				sdGeometry.Point3D windowPoint = drawArea.GetWindowPoint(point);
				sdGeometry.Point2D startPoint = new sdGeometry.Point2D(windowPoint.x, windowPoint.y);
				startWindowPoint = startPoint;
				previousWindowPoint = startPoint;
				sdViewport viewport = drawArea.GetActiveViewport();
				// The axis runs from the base point along the view Z; for example, base (2,3,0)
				// with AxisZ (0,0,1) gives (2,3,0) to (2,3,1).
				axisDirection = viewport.AxisZ;
				sdGeometry.Point3D axisStart = new sdGeometry.Point3D(0.0, 0.0, 0.0);
				sdGeometry.Point3D axisEnd = new sdGeometry.Point3D(0.0, 0.0, 0.0);
				axisStart.X = basePoint.X;
				axisEnd.X = basePoint.X + axisDirection.X;
				axisStart.Y = basePoint.Y;
				axisEnd.Y = basePoint.Y + axisDirection.Y;
				axisStart.Z = basePoint.Z;
				axisEnd.Z = basePoint.Z + axisDirection.Z;
				drawArea.Selections.StartMotion();
				if (Mode == 1)
				{
					drawArea.Inter.UpdateCommandText(global::Resources.StringTable.GetString2(42416), true);
				}
				if (Mode == 2)
				{
					sdGeometry.Point3D maxPoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					sdGeometry.Point3D minPoint = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					// The selection's bounds set the scale reference; for example, corners (0,0,0)
					// and (6,8,0) give a diagonal of 10 and a reference of 5.
					drawArea.ExpandBounds(ref minPoint, ref maxPoint, m_sObject);
					referenceDistance = minPoint.Distance(maxPoint);
					referenceDistance /= 2.0;
				}
				if (Mode == 3)
				{
					transformMatrix.SetIdentity();
					transformMatrix.reflection3(axisStart, axisEnd, 1);
				}
				sdGeometry.Point3D pickedPoint = point;
				// lastPoint becomes the origin of Mode 4's step-by-step moves.
				lastPoint = pickedPoint;
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRubberMouseMove(object sender, sdGeometry.Point2D point)
		{
			// Vertex 0 stays at the base point while vertex 1 follows the cursor.
			guideLine.SetWindowVertex(1, point);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void DrawAfter(sdDrawArea drawArea)
		{
			// In Mode 3 the mirror selection, when set, is drawn dashed and without grips.
			if (Mode == 3 && mirrorSelection != null)
			{
				mirrorSelection.HighLight = HighLightConst.DASHED;
				mirrorSelection.ShowGrips = false;
				mirrorSelection.DrawSelectedObjectExt();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool UpdateTransform(sdDrawArea drawArea, sdMouseEventArgs e)
		{
			sdGeometry.Point2D windowPoint = new sdGeometry.Point2D(e.X, e.Y);
			// Returns true only while a transform is in progress.
			if (Stage == 1)
			{
				sdGeometry.Point3D axisStart = new sdGeometry.Point3D(0.0, 0.0, 0.0);
				sdGeometry.Point3D axisEnd = new sdGeometry.Point3D(0.0, 0.0, 0.0);
				axisStart.X = basePoint.X;
				axisEnd.X = basePoint.X + axisDirection.X;
				axisStart.Y = basePoint.Y;
				axisEnd.Y = basePoint.Y + axisDirection.Y;
				axisStart.Z = basePoint.Z;
				axisEnd.Z = basePoint.Z + axisDirection.Z;
				if (Mode == 1 || Mode == 3)
				{
					sdGeometry.Point3D currentVector = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					sdGeometry.Point3D previousVector = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					sdGeometry.Point3D current = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					sdGeometry.Point3D previous = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					sdGeometry.Point3D start = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					currentWindowPoint = windowPoint;
					currentWorldPoint = drawArea.GetMapPoint(windowPoint);
					current.X = currentWindowPoint.X;
					current.Y = currentWindowPoint.Y;
					current.Z = 0.0;
					previous.X = previousWindowPoint.X;
					previous.Y = previousWindowPoint.Y;
					previous.Z = 0.0;
					start.X = startWindowPoint.X;
					start.Y = startWindowPoint.Y;
					start.Z = 0.0;
					// Both vectors start at the base point's window position, so their angle is
					// the turn since the last move.
					currentVector = current - start;
					previousVector = previous - start;
					double angle = sdGeometry.sdMath.GetAngle(currentVector, previousVector);
					// A NaN angle applies nothing, but previousWindowPoint still advances at the
					// end.
					if (!double.IsNaN(angle))
					{
						totalAngle += angle;
						if (Mode == 1)
						{
							drawArea.Selections.RotationMotion(axisStart, axisEnd, angle);
						}
						else if (Mode == 3)
						{
							// The turn is composed into transformMatrix, so the reflection rotates
							// with the cursor.
							transformMatrix.Rotate(axisStart, axisEnd, angle);
							drawArea.Selections.MultiMatrixMotion(transformMatrix);
						}
						drawArea.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(e.X, e.Y));
					}
				}
				else if (Mode == 2)
				{
					axisStart = new sdGeometry.Point3D(0.0, 0.0, 0.0);
					currentWindowPoint = windowPoint;
					currentWorldPoint = drawArea.GetMapPoint(windowPoint);
					// The scale matrix is rebuilt from identity on every move rather than
					// accumulated. For example, reference 5 and a cursor 10 from the base point
					// give a factor of 2, scaled about basePoint.
					sdGeometry.sdMatrix matrix = new sdGeometry.sdMatrix();
					matrix.SetIdentity();
					currentDistance = basePoint.Distance(currentWorldPoint);
					double scaleFactor = currentDistance / referenceDistance;
					matrix.Scale(scaleFactor, scaleFactor, scaleFactor, basePoint);
					drawArea.Selections.MultiMatrixMotion(matrix);
					drawArea.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(e.X, e.Y));
				}
				else if (Mode == 4)
				{
					sdGeometry.Point3D mapPoint = drawArea.GetMapPoint(windowPoint);
					// The selection moves by the step since the last point, then lastPoint
					// advances.
					sdGeometry.Point3D tranlationPoint = new sdGeometry.Point3D(mapPoint - lastPoint);
					drawArea.Selections.TranslationMotion(tranlationPoint);
					drawArea.GetRubberXorTool().MouseMove(new sdGeometry.Point2D(e.X, e.Y));
					lastPoint = mapPoint;
				}
				// Sets the reference for the next move's angle.
				previousWindowPoint = currentWindowPoint;
				return true;
			}
			return false;
		}
	}
}
