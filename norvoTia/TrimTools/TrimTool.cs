/*
 * Trims a clicked object back to where the objects in TrimObjects cross it. A mouse press picks
 * the topmost object near the cursor, and TrimObject collects its intersection points with every
 * other object in the list, splitting polylines into straight segments first. Those points and the
 * click position go to the object's ITrim.Trim. Any returned pieces replace the original in the
 * drawing and in TrimObjects, and the replacement is registered for undo. Escape unlocks the
 * list's objects and ends the tool.
 */
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.Constants;
using norvoTia.External.External;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;

namespace TrimTools
{
	/// <summary>
	/// Summary description for TrimTool.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class TrimTool : sdTool
	{
		/// <summary>
		/// Cutting objects; a trimmed object is replaced here by its pieces, so later trims cut
		/// against the current geometry.
		/// </summary>
		public List<sdBase> TrimObjects;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TrimTool()
		{
			TrimObjects = new List<sdBase>();
		}

		/// <summary>
		/// Runs once before the type is first used, so a failed license check stops the tool before
		/// any instance exists.
		/// </summary>
		static TrimTool()
		{
			LicenseManager.Validate(typeof(TrimTool));
		}

		/// <summary>
		/// Delete trimming objects.
		/// </summary>
		public void ClearObjects()
		{
			TrimObjects.Clear();
		}

		/// <summary>
		/// Initialize the drawing.
		/// </summary>
		public override void Initialize(sdDrawArea v)
		{
			// Clears the cutters before the base reset, so none carry over into a new session.
			TrimObjects.Clear();
			base.Initialize(v);
		}


		/// <summary>
		/// Mouse Down event handler.
		/// </summary>
		public override void OnMouseDown(sdDrawArea v, sdMouseEventArgs e)
		{
			// The pick radius is twice the pick tolerance, in screen coordinates.
			sdBase target = v.SelectTopObject(new Point2D(e.X, e.Y), v.GlobalVisualProperty.GetPickTolerance() * 2);
			if (target != null)
			{
				TrimObject(target, v, new Point2D(e.X, e.Y));
			}
		}
		/// <summary>
		/// Gathers intersection points between the target and every other cutter, then asks the
		/// target to split itself at those points, keeping the side chosen by the click.
		/// </summary>
		public void TrimObject(sdBase boundary, sdDrawArea v, Point2D point)
		{
			var trimToContents = new List<SnapPoint>();
			var boundaryObj = boundary;
			if (boundary is sdPolyline)
			{
				var boundaryLines = new List<sdBase>();
				// Only consecutive vertex pairs become segments, so 4 vertices give 3 lines.
				for (var i = 0; i < boundary.VertexList.Count - 1; i++)
				{
					var line = new sdLine(boundary.VertexList[i], boundary.VertexList[i + 1]);
					boundaryLines.Add(line);
				}
				var trimFromObjects = new List<sdBase>();
				for (var i = 0; i < TrimObjects.Count; i++)
				{
					// The target is skipped so it is not intersected with itself.
					if (TrimObjects[i] != boundary)
					{
						if (TrimObjects[i] is sdPolyline)
						{
							for (var j = 0; j < TrimObjects[i].VertexList.Count - 1; j++)
							{
								var line = new sdLine(TrimObjects[i].VertexList[j], TrimObjects[i].VertexList[j + 1]);
								trimFromObjects.Add(line);
							}
						}
						else
						{
							trimFromObjects.Add(TrimObjects[i]);
						}
					}
				}
				for (var i = 0; i < boundaryLines.Count; i++)
				{
					for (var j = 0; j < trimFromObjects.Count; j++)
					{
						var cutter = trimFromObjects[j] as sdSelectBase;
						// Every segment adds its hits to the same shared list.
						boundaryLines[i].AddSnapPoints(cutter, trimToContents);
					}
				}
			}
			else
			{
				var trimFromObjects = new List<sdBase>();
				for (var i = 0; i < TrimObjects.Count; i++)
				{
					if (TrimObjects[i] != boundary && TrimObjects[i].VertexList != null)
					{
						if (TrimObjects[i] is sdPolyline)
						{
							for (var j = 0; j < TrimObjects[i].VertexList.Count - 1; j++)
							{
								var line = new sdLine(TrimObjects[i].VertexList[j], TrimObjects[i].VertexList[j + 1]);
								trimFromObjects.Add(line);
							}
						}
						else
						{
							trimFromObjects.Add(TrimObjects[i]);
						}
					}
				}
				for (var i = 0; i < trimFromObjects.Count; i++)
				{
					var cutter = trimFromObjects[i] as sdSelectBase;
					boundaryObj.AddSnapPoints(cutter, trimToContents);
				}
			}
			var points = new Point3DList();
			for (var i = 0; i < trimToContents.Count; i++)
			{
				points.Add(trimToContents[i].point);
			}
			// Objects without ITrim are left unchanged and the collected points are dropped.
			if (!(boundaryObj is ITrim)) return;
			// The screen click becomes a world point at depth 0, which Trim uses to choose the
			// piece.
			var worldPoint = v.GetWorldPoint(new Point3D(point.x, point.y, 0));
			var newAdded = (boundaryObj as ITrim).Trim(points, worldPoint);
			// A null or empty result leaves the drawing unchanged and registers no undo.
			if (newAdded != null && newAdded.Count > 0)
			{
				v.RemoveObj(boundary);
				TrimObjects.Remove(boundary);
				var pieces = new List<sdBase>();
				for (var i = 0; i < newAdded.Count; i++)
				{
					v.AddObject(newAdded[i] as sdBase);
					(newAdded[i] as sdBase).Regen();
					pieces.Add(newAdded[i] as sdBase);
				}
				TrimObjects.AddRange(pieces);
				// One undo step replaces the whole original with all its pieces.
				var com = new ObjectEdit.ObjectReplaceUndo(boundary, pieces, v);
				com.Register();
				v.Refresh();
			}
		}

		/// <summary>
		/// Mouse Move event handler.
		/// </summary>
		public override void OnMouseMove(sdDrawArea v, sdMouseEventArgs e)
		{
			var point = v.GetMapPoint(new Point2D(e.X, e.Y));
			lastPoint = point;
		}


		/// <summary>
		/// Mouse Up event handler.
		/// </summary>
		public override void OnMouseUp(sdDrawArea v, sdMouseEventArgs e)
		{
		}

		/// <summary>
		/// Key Down event handler.
		/// </summary>
		public override void KeyDown(sdDrawArea v, sdKeyEventArgs e)
		{
			// Escape unlocks every cutter before the reset, clears the selection and sets the
			// active tool to none.
			if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				for(int i = 0; i < TrimObjects.Count; i++)
				{
					TrimObjects[i].Locked = false;
				}
				InitializeDrawing(v);
				v.Selections.Initialize();
				v.ActiveToolType = DrawToolType.none;
				v.Refresh();
			}
		}
	}
}
