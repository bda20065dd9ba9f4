/*
 * Four interactive drawing tools for extending a line to a boundary, filleting two objects,
 * selecting and then editing objects, and offsetting an object toward a picked point. Each tool
 * keeps its progress in fields between mouse and key events from the draw area and the command
 * interpreter. Each class checks its license in its static constructor, before it is first used.
 * Escape resets a tool through Initialize or InitializeDrawing. The edit tool also passes events
 * on to the RubberBand tool and to a sub-tool held in the draw area's Tools array.
 */
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using norvoTia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MoveObjectUndo;
using TrimTools;
using App.Transforms;
namespace ExtendLineTools
{
    /// <summary>
    /// Works in two phases: clicks choose a boundary, Enter confirms it, and later clicks extend
    /// each picked line up to that boundary.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class ExtendLineTool : sdTool
    {
    	/// <summary>
    	/// The object from the last click before Enter; every click in the first phase replaces it.
    	/// </summary>
    	private sdBase boundaryObject;
    	/// <summary>
    	/// False while the boundary is being picked; only Enter sets it to true, and only when a
    	/// boundary object exists.
    	/// </summary>
    	private bool boundarySelected;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ExtendLineTool()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license can be
            // granted, so the first use of the type fails before any instance exists.
            LicenseManager.Validate(typeof(ExtendLineTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExtendLineTool()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize(sdDrawArea a)
	    {
	        // Returns the tool to the boundary-picking phase with nothing selected.
	        a.Selections.Initialize();
			boundarySelected = false;
			boundaryObject = null;
	        base.Initialize(a);
	    }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitialAction(sdInterpreter a)
        {
            a.UpdateCommandText(Resources.StringTable.GetString2(41540));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
			// The pick tolerance is doubled for this hit test; a click that hits nothing changes
			// no state.
			sdBase obj = a.SelectTopObject(new Point2D(b.X, b.Y), a.GlobalVisualProperty.GetPickTolerance() * 2);
			if(obj == null)
				return;

			// In the first phase, the selection is cleared before the new object is added, so only
			// the latest boundary is shown dashed.
			if(boundarySelected == false)
			{
				a.Selections.Initialize();
				boundaryObject = obj;
				a.Selections.Add(obj, true);
				a.Selections.LineType = EnumLineType.DASHED;
				a.Refresh();
			}
			else
			{
				// Only objects that implement IExtendableLine can be extended; other hits are
				// ignored.
				if(obj is IExtendableLine == false)
					return;

				Point3DList trimmedPts = new Point3DList();
				// The boundary adds the points where it meets the picked object to trimmedPts;
				// only the first point is used below.
				boundaryObject.AppendSnapPointsFor(obj, trimmedPts);

				if(trimmedPts.Count > 0)
				{
					Point3D selPt = new Point3D(0, 0, 0);
					// UpdateExtendLine returns the index of the edge it moved and writes the
					// matching point into selPt; a negative index stops here, before any regen or
					// undo entry.
					int nSelEdge = ((obj as IExtendableLine).UpdateExtendLine(trimmedPts[0], ref selPt));
					if(nSelEdge < 0)
						return;

					obj.Regen();

					// The undo action records the object, the point and the edge index, and is
					// registered only after the geometry has changed.
					MoveObjectAction cmd = new MoveObjectAction(obj, a, selPt, nSelEdge);
					cmd.Register();
					a.Regen();
					a.Refresh();
				}
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            // lastPoint is the inherited cursor position in map coordinates.
            Point3D pt = a.GetMapPoint(new Point2D(b.X, b.Y));
            lastPoint = pt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            // Escape clears the boundary state and the drawing state, then deactivates the tool.
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                Initialize(a);
                InitializeDrawing(a);
                a.ActiveToolType = DrawToolType.none;
                a.Refresh();
            }
			else
			if (b.KeyValue == (int)System.Windows.Forms.Keys.Enter)
            {
				// Enter with no boundary does nothing; pressing Enter again later keeps the same
				// boundary.
				if(boundaryObject != null)
				{					
					boundarySelected = true;
					a.Inter.UpdateCommandText(Resources.StringTable.GetString2(41616));
				}
            }
        }
    }
}

namespace FilletTools
{
		/// <summary>
		/// Collects two different IFillet objects by clicks, then fillets the first with the second
		/// and starts over.
		/// </summary>
		[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
		class FilletTool : sdTool
		{
    		/// <summary>
    		/// filletObjects and pickPoints are filled together, so pickPoints[i] is the map point
    		/// where filletObjects[i] was clicked.
    		/// </summary>
    		private List<IFillet> filletObjects;
    		private Point3DList pickPoints;
    		private sdBase currentObject;
    		private Boolean isActive;
    		
    		[MethodImpl(MethodImplOptions.NoInlining)]
			static FilletTool()
			{
				LicenseManager.Validate(typeof(FilletTool));
			}

    		[MethodImpl(MethodImplOptions.NoInlining)]
			public FilletTool()
			{
				filletObjects = new List<IFillet>();
				pickPoints = new Point3DList();
			}
			
    		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void Initialize(sdDrawArea a)
			{
				pickPoints.Clear();
				filletObjects.Clear();
				a.Selections.Initialize();
	            isActive = false;
	            currentObject = null;
				base.Initialize(a);
			}
			
    		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void InitialAction(sdInterpreter a)
			{                
				a.UpdateCommandText(Resources.StringTable.GetString2(41676));
                // Puts the document's current fillet radius in the input box as a default.
                a.FillInputBox(a.doc.FilletRadius.ToString());
			}
		
	        [MethodImpl(MethodImplOptions.NoInlining)]
	        public override void InputText(string input, sdInterpreter a)
			{
	            Double r = 0.0;
	            // Text that does not parse as a number is ignored and leaves the radius unchanged;
	            // any number that parses, including zero or a negative value, is stored.
	            if (Double.TryParse(input, out r))
	            {
	                a.UpdateCommandText(Resources.StringTable.GetString2(40968));
	                a.doc.FilletRadius = r;
	            }
			}

    		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
			{
				sdBase obj = a.SelectTopObject(new Point2D(b.X, b.Y), a.GlobalVisualProperty.GetPickTolerance() * 2);
				if(obj == null || obj is IFillet == false)
					return;
					
				// Clicking an object that is already picked is ignored, so the pair always holds
				// two different objects.
				if(filletObjects.Contains(obj as IFillet))
					return;
					
				Point3D pt = a.GetMapPoint(new Point2D(b.X, b.Y));
				filletObjects.Add(obj as IFillet);
				pickPoints.Add(pt);
				a.Selections.Add(obj, true);
				a.Selections.HighLight = HighLightConst.DASHED;
				a.Refresh();
				
				// When the second object is added, the selection is cleared and the fillet is
				// attempted. Any exception is swallowed, and Initialize runs either way, so the
				// tool is ready for a new pair.
				if(filletObjects.Count == 2)
				{	
					try{
						a.Selections.Initialize();
						// The radius is read from the draw area's FilletRadius.
						filletObjects[0].Fillet(filletObjects[1],a.FilletRadius);
					}catch(Exception){}
					Initialize(a);		
				}
			}

    		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
			{				
	            Point3D pt = a.GetMapPoint(new Point2D(b.X, b.Y));
	            lastPoint = pt;	            
			}

    		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
			{
			}

    		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
			{
				if(b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
				{
					Initialize(a);
					InitializeDrawing(a);
					a.ActiveToolType = DrawToolType.none;
					a.Refresh();
				}
			}
		}
}

namespace ObjectEditTools
{
    /// <summary>
    /// The user selects objects by clicking or by a window. Enter then runs the action given by
    /// OwnerTool, either at once or by switching on a sub-tool that receives later mouse events.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class ObjectEditTool : sdTool
    {
    	private Point2D windowStart;
    	private Point2D windowEnd;
    	/// <summary>
    	/// With windowState this drives window selection. A press on empty space sets pending 1 and
    	/// state 0. The next press sets state 1 and pending 0. The release after it selects the
    	/// rectangle from windowStart to windowEnd.
    	/// </summary>
    	private Int32 windowPending;
    	private Int32 windowState;
    	private Boolean isDragging;
    	/// <summary>
    	/// While true, mouse events go to a.Tools[subToolType] instead of being handled as
    	/// selection.
    	/// </summary>
    	private Boolean subToolActive;
    	private DrawToolType subToolType; 
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ObjectEditTool()
        {
            LicenseManager.Validate(typeof(ObjectEditTool));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectEditTool()
        {
        	windowStart = new Point2D();
        	windowEnd = new Point2D();
   		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetInitialize(sdDrawArea a)
        {
            // Resets the window flags. With OwnerTool Explode and a non-empty selection, the
            // blocks are exploded here and the tool is reset.
            windowState = 1; windowPending = 0;
            subToolActive = false;
            if(OwnerTool == ExAction.Explode && a.Selections.m_sObject.Count > 0)
            {
                    a.ExplodeBlocks(a.Selections.m_sObject);
                    subToolActive = false;
                    InitializeDrawing(a);
                    OwnerTool = ExAction.None;
                    pDragHandleNum = -1;
                    a.Refresh();
            }  
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HandleSelectionMouseDown(sdDrawArea a , sdMouseEventArgs b)
        {
            // lastWindPt always holds the screen position of the latest press.
            lastWindPt.X = b.X;
            lastWindPt.Y = b.Y;
            // The second press of a window only arms the release; it selects nothing itself.
            if(windowPending == 1)
			{
                DragMode = DrawStateHolder.DragModeType.Window;
                windowState = 1; windowPending = 0;
                return false;
			}            
            DragMode = DrawStateHolder.DragModeType.None;
            Point2D pt = new Point2D(b.X, b.Y);

            Point3D pt3d = a.GetMapPoint(pt);
            lastPoint = pt3d;

            if( DragMode == DrawStateHolder.DragModeType.None )
			{
				// An object that is hit becomes the selection, shown dashed, and DragMode becomes
				// Object, which stops a window from starting.
				sdBase obj = a.SelectTopObject(pt, a.GlobalVisualProperty.GetPickTolerance() * 2);
				if(obj != null)
				{
					DragMode = DrawStateHolder.DragModeType.Object;
                    a.SelectObject(obj);
					a.Selections.LineType = EnumLineType.DASHED;
					a.Refresh();
				}
			}			

			// A window selection starts only when no object was hit and no drag handle is active.
			// The press is passed on to the RubberBand tool so it can draw the rubber band.
			if( DragMode == DrawStateHolder.DragModeType.None && pDragHandleNum == -1 )
            {
                windowPending = 1; windowState = 0;
				DragMode = DrawStateHolder.DragModeType.Window;
                a.Tools[(int)DrawToolType.RubberBand].OnMouseDown(a, b);
				// Both corners start at the press point, so a window released without moving the
				// mouse is a zero-size rectangle.
				windowStart = pt;
				windowEnd = pt;
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
    	public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
    	{
    		
    			// The return value of HandleSelectionMouseDown is not used here.
    			if(subToolActive)
    			{
    				a.Tools[(int)subToolType].OnMouseDown(a, b);
    			}
    			else
    			{
    				HandleSelectionMouseDown(a, b);
    			}
    	}
        [MethodImpl(MethodImplOptions.NoInlining)]
    	public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
    	{
    		Point2D pt = new Point2D(b.X, b.Y);
    		Point3D pt3d = a.GetMapPoint(pt);
    		// Moves are routed in this order: to the active sub-tool, then to the window drag,
    		// which tracks its end corner; otherwise only lastWindPt is updated.
    		if(subToolActive)
			{
                a.Tools[(int)subToolType].OnMouseMove(a, b);
    		}
    		else
    		if(DragMode == DrawStateHolder.DragModeType.Window)
			{
                a.Tools[(int)DrawToolType.RubberBand].OnMouseMove(a, b);
                
				lastPoint = pt3d;
				windowEnd = pt;
			}
    		else
			{
                lastWindPt = pt;
    		}
    	}
        [MethodImpl(MethodImplOptions.NoInlining)]
    	public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
    	{
    		if(subToolActive)
			{
                a.Tools[(int)subToolType].OnMouseUp(a, b);
				return;
			}
			// A window completes only on the release that follows the second press, when
			// windowState is 1.
			if(windowState == 1)
            {
				if( DragMode == DrawStateHolder.DragModeType.Window )
				{
                    a.Tools[(int)DrawToolType.RubberBand].OnMouseUp(a, b);
					sdRect pRect = new sdRect(windowStart.X, windowStart.Y, windowEnd.X, windowEnd.Y);
					DragMode =  DrawStateHolder.DragModeType.None;
					windowState = 0;
					a.Refresh();
					
					a.SelectRect(pRect);
					
					a.Selections.LineType = EnumLineType.DASHED;
					a.Refresh();
				}	
			}
    	 }
        [MethodImpl(MethodImplOptions.NoInlining)]
    	public override void InitialAction(sdInterpreter a)
    	{
    		a.UpdateCommandText(Resources.StringTable.GetString2(41718));
    	}

        [MethodImpl(MethodImplOptions.NoInlining)]
    	public override void InputText(String a, sdInterpreter b)
    	{
    		// Empty input acts like Enter.
    		if (a == "")
    			SetEnter(b.doc);

    		// Other input is passed on only while a sub-tool is active and its slot holds a
    		// TransformSelectionTool.
    		if(  b.doc.Tools[(int)subToolType] is TransformSelectionTool && subToolActive)
    		{
                b.doc.Tools[(int)subToolType].InputText(a, b);
    		}
    	}

        [MethodImpl(MethodImplOptions.NoInlining)]
    	public override void SetEnter(sdDrawArea a)
    	{
    		// With nothing selected, Enter does nothing.
    		if(a.Selections.m_sObject.Count > 0)
    		{
    			// subToolType is set to Rotate for every action except Trim, which replaces it
    			// below. Input is therefore forwarded to that slot, while the Mode is set on
    			// that tool.
    			subToolType = DrawToolType.Rotate;
    			if(OwnerTool == ExAction.Move)
    			{
                    // The Move, Rotate, Scale and Mirror branches each give the tool in the Rotate
                    // slot a different Mode number.
                    TransformSelectionTool c = a.Tools[(int)DrawToolType.Rotate] as TransformSelectionTool;
    				c.Mode = 4;
    			}
    			else if(OwnerTool == ExAction.Rotate)
    			{
                    TransformSelectionTool b = a.Tools[(int)DrawToolType.Rotate] as TransformSelectionTool;
    				b.Mode = 1;
    			}
    			else if(OwnerTool == ExAction.Scale)
    			{
                    TransformSelectionTool e = a.Tools[(int)DrawToolType.Rotate] as TransformSelectionTool;
    				e.Mode = 2;
    			}
                else if(OwnerTool == ExAction.Mirror)
    			{
                    TransformSelectionTool d = a.Tools[(int)DrawToolType.Rotate] as TransformSelectionTool;
    				d.Mode = 3;
    			}
    			else if(OwnerTool == ExAction.Delete)
    			{

    				// Delete acts at once and resets the tool without switching on a sub-tool.
    				a.DeleteSelectedObjects(true);
    				subToolActive = false;
					InitializeDrawing(a);
					OwnerTool = ExAction.None;
					pDragHandleNum = -1;

					a.Refresh();
					return;
    			}
    			else if(OwnerTool == ExAction.Cut)
    			{
    				// Cut keeps regenerated clones of the selection in deletedEntities and then
    				// deletes the originals; a clone that is null is skipped.
    				a.deletedEntities.Clear();
    				List<sdBase> ls = a.Selections.SelectedObjs;					
					for(var index = 0; index < ls.Count; index ++)
					{
                        sdBase obj = ls[index].Clone();
						if(obj != null)
						{
							obj.Regen();
	                        a.deletedEntities.Add(obj);
						}
					}

	                a.DeleteSelectedObjects(true);
    				subToolActive = false;
					InitializeDrawing(a);
					OwnerTool = ExAction.None;
					pDragHandleNum = -1;

					a.Refresh();
					return;
				}
    			else if(OwnerTool == ExAction.Copy)
    			{
    				// Copy fills deletedEntities the same way but keeps the originals, and uses
    				// RegenAll on a clone when it supports it.
    				a.deletedEntities.Clear();
    				List<sdBase> ls = a.Selections.SelectedObjs;
					for(var index = 0; index < ls.Count; index ++)
					{
						sdBase obj = ls[index].Clone();
						if(obj != null)
						{
							if(obj is IRegenAll)
							{
								(obj as IRegenAll).RegenAll();
							}
							else
							{
								obj.Regen();
							}
	                        a.deletedEntities.Add(obj);
						}
					}

					subToolActive = false;
					InitializeDrawing(a);
					OwnerTool = ExAction.None;
					pDragHandleNum = -1;
					// Copy also clears the selection, since the originals remain in the drawing.
					a.Selections.Initialize();
					a.Refresh();
					return;
				}
                else if (OwnerTool == ExAction.Trim)
    			{
                    // Trim loads the selection into the TrimTool, locks every object in Objects2
                    // and then unlocks only the objects to trim. Escape unlocks everything again.
                    TrimTool Move = a.Tools[(int)DrawToolType.Trim] as TrimTool;
					subToolType = DrawToolType.Trim;
					Move.ClearObjects();
					Move.TrimObjects.AddRange(a.Selections.m_sObject);
					for(int index = 0; index < a.Objects2.Count; index++)
					{
						a.Objects2[index].Locked = true;
					}
					for(int index = 0; index < Move.TrimObjects.Count; index++)
					{
						Move.TrimObjects[index].Locked = false;
					}
					a.Selections.Initialize();
				}
                else if(OwnerTool == ExAction.Explode)
				{
                    a.ExplodeBlocks(a.Selections.m_sObject);
                    subToolActive = false;
                    InitializeDrawing(a);
                    OwnerTool = ExAction.None;
                    pDragHandleNum = -1;
                    a.Refresh();
                    return;
				}

                // Copy, Delete, Cut and Explode reset the tool and return early, so they skip
                // this step.
                a.Tools[(int)DrawToolType.Rotate].SetInitialize(a);
                // From here on, mouse events and forwarded input go to a.Tools[subToolType].
                subToolActive = true;
            }            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
    		if(b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				// Escape unlocks every object, which undoes the locks that Trim sets. It resets
				// the sub-tool state but, unlike the other tools, does not change ActiveToolType.
				for(var index = 0; index < a.Objects2.Count; index++)
				{
					a.Objects2[index].Locked = false;
				}
				
				subToolActive = false;
				InitializeDrawing(a);
				OwnerTool = ExAction.None;
				pDragHandleNum = -1;
				return;
			}
			if(b.KeyValue == (int)System.Windows.Forms.Keys.Enter)
			{
				SetEnter(a);
			}
        }
		}
}

namespace OffsetTools2
{
    /// <summary>
    /// The first click picks a source object and the second click gives a side point; the offset
    /// copies are then added to the drawing.
    /// </summary>
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class OffsetTool : sdTool
    {
    	private List<sdBase> offsetObjects;
    	private Point3DList offsetPoints;
    	/// <summary>
    	/// Null means the tool is waiting for a source object.
    	/// </summary>
    	private sdBase sourceObject;
    	private Boolean isActive;
    	
    	[MethodImpl(MethodImplOptions.NoInlining)]
		static OffsetTool()
		{
			LicenseManager.Validate(typeof(OffsetTool));
		}

    	[MethodImpl(MethodImplOptions.NoInlining)]
		public OffsetTool()
		{
			offsetObjects = new List<sdBase>();
			offsetPoints = new Point3DList();
		}
    	[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Initialize(sdDrawArea a)
		{
			offsetPoints.Clear();
			offsetObjects.Clear();
			a.Selections.Initialize();
            isActive = false;
            sourceObject = null;
			base.Initialize(a);
		}
    	[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitialAction(sdInterpreter a)
		{
			a.UpdateCommandText(Resources.StringTable.GetString2(41750));
            // Puts the document's current offset distance in the input box as a default.
            a.FillInputBox(a.doc.OffsetDist.ToString());
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InputText(String input, sdInterpreter a)
		{
            Double r = 0.0;
            // As with the fillet radius, only text that parses as a number replaces the stored
            // distance.
            if (Double.TryParse(input, out r))
            {
                a.UpdateCommandText(Resources.StringTable.GetString2(40968));
                a.doc.OffsetDist = r;
            }
		}

    	[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
		{
			if(sourceObject == null)
			{
				// The first click picks the source; a miss leaves it null, so the next click tries
				// again.
				sourceObject = a.SelectTopObject(new Point2D(b.X, b.Y), a.GlobalVisualProperty.GetPickTolerance() * 2);
				if(sourceObject == null)
					return;
					
				a.Selections.Add(sourceObject, true);
				a.Selections.HighLight = HighLightConst.DASHED;
				a.Refresh();

				return;
			}
			else
			if(sourceObject is IOffset == false)
				return;
				
			List<sdBase> ls = new List<sdBase>();
			Point3D pt = a.GetMapPoint(new Point2D(b.X, b.Y));
			// Offset receives the distance and the picked point and fills ls with the new objects.
			// When it returns false, nothing is added and the source is kept, so another point can
			// be tried.
			Boolean ret = (sourceObject as IOffset).Offset(a.OffsetDist, pt, ls);
			if(ret)
			{
				// After a successful offset, the source is released, so the next click picks a new
				// one.
				a.AddObjects(ls);
				sourceObject = null;
				a.Selections.Initialize();
				a.Refresh();
			}
		}

    	[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
		{
            Point3D pt = a.GetMapPoint(new Point2D(b.X, b.Y));
            lastPoint = pt;			
		}

    	[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
		{
		}

    	[MethodImpl(MethodImplOptions.NoInlining)]
		public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
		{
			// Escape clears the source and selection, resets the drawing state and deactivates the
			// tool.
			if(b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				Initialize(a);
				InitializeDrawing(a);
				a.ActiveToolType = DrawToolType.none;
				a.Refresh();
			}
		}
	}
}
