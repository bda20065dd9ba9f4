/*
 * Lets the user pick two chamferable entities and chamfers the first against the second,
 * optionally after typing two numbers. Each accepted click adds one entry to the entity list and
 * one to a parallel list of click points. The second distinct pick calls Chamfer with both lists,
 * then resets through Initialize and leaves the tool. Typed numbers go through InputText into a
 * separate list that writes into the document's zoomFactor and viewCenterX. Escape runs the same
 * reset without chamfering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.External.Rendering;
using norvoTia.Objects;
namespace App.Chamfer
{
    [global::System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    /// <summary>
    /// άߣʹջƿƫֵ
    /// </summary>
    class ChamferTool : norvoTia.Tools.sdTool
    {
        #region ˽
        /// <summary>
        /// Entities picked so far, in click order. It holds at most two, because the second
        /// distinct pick triggers the chamfer and Initialize then clears the list.
        /// </summary>
        private List<norvoTia.Interface.IChamfer> chamferEntitySet;//ֱʵ
        /// <summary>
        /// Map-space click points, one per accepted pick and in the same order as chamferEntitySet.
        /// The whole list is passed to Chamfer.
        /// </summary>
        private Point3DList chamferPts;//ѡp
        /// <summary>
        /// Holds up to two typed numbers. InputText ignores further input once it holds two, until
        /// Initialize clears it.
        /// </summary>
        private List<double> chamferLocalDists;
        private sdBase dragLine = null;
        private bool chamferDist = false;
        private bool RecordChamferLocalDist = false;
        #endregion

        #region 캯
        /// <summary>
        /// Ĭϳʼ
        /// </summary>
         [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public ChamferTool()
        {
            chamferEntitySet = new List<norvoTia.Interface.IChamfer>();
            chamferPts = new Point3DList();
            chamferLocalDists = new List<double>();
        }
        #endregion

        #region overrides
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void Initialize(sdDrawArea m_ActiveView)
        {
            RecordChamferLocalDist = false;//رΪѯΪֱԽ صˢ
            chamferLocalDists.Clear();

            // The pick lists and the view's selections are cleared together so the entity list,
            // the point list and the dashed highlight stay in step. base.Initialize runs only
            // after the tool's own state is reset.
            chamferPts.Clear();
            chamferEntitySet.Clear();
            m_ActiveView.Selections.Initialize();
            chamferDist = false;
            dragLine = null;
            base.Initialize(m_ActiveView);
        }

        /// <summary>
        /// ߼ص
        /// </summary>
        /// <param name="in_interpreter">ͼӦڵļ</param>
[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void InitialAction(sdInterpreter in_interpreter)
        {
            // The prompt shows the current zoomFactor and viewCenterX between two string-table
            // texts, so the user sees the values that typed numbers will overwrite.
            in_interpreter.RaiseUpdateInputWithoutCommand(Resources.StringTable.GetString2(41134)
                + in_interpreter.doc.zoomFactor.ToString()
                + Resources.StringTable.GetString2(41184)
                + in_interpreter.doc.viewCenterX.ToString());
            in_interpreter.UpdateCommandText(Resources.StringTable.GetString2(41206));
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void InputText(string str, sdInterpreter in_interpreter)
        {
            // Text matching this string-table entry only switches to the number prompt and
            // pre-fills the input box with the current zoomFactor. No number is stored yet.
            if (str == Resources.StringTable.GetString2(36296))
            {
                RecordChamferLocalDist = true;
                in_interpreter.UpdateCommandText(Resources.StringTable.GetString2(41266));
                in_interpreter.FillInputBox(in_interpreter.doc.zoomFactor.ToString());
            }
            else 
            {
                if (chamferLocalDists.Count == 2)//ֹ
                {
                    return;
                }

                double d1 = 0;

                // Text that does not parse leaves the list unchanged, so the prompt below repeats
                // for the same step; with an empty list no prompt is shown. Example: "5" gives [5]
                // and sets zoomFactor to 5; then "3" gives [5, 3], sets zoomFactor to 5 again and
                // sets viewCenterX to 3.
                if (double.TryParse(str, out d1))
                {
                    chamferLocalDists.Add(d1);
                    if (chamferLocalDists.Count == 1)
                    {
                       in_interpreter.doc.zoomFactor = chamferLocalDists[0];
                    }
                    else if (chamferLocalDists.Count == 2)
                    {
                        in_interpreter.doc.zoomFactor = chamferLocalDists[0];
                        in_interpreter.doc.viewCenterX = chamferLocalDists[1];
                    }
                }
                
                // After the first number, the input box is pre-filled with the current viewCenterX
                // for the second. After the second number, a closing prompt is shown.
                if (chamferLocalDists.Count == 1)
                {
                    in_interpreter.UpdateCommandText(Resources.StringTable.GetString2(41334));
                    in_interpreter.FillInputBox(in_interpreter.doc.viewCenterX.ToString());
                }
                else if(chamferLocalDists.Count == 2)
                {
                    in_interpreter.UpdateCommandText(Resources.StringTable.GetString2(41404));
                }
               
            }
            
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseDown(sdDrawArea a, sdMouseEventArgs b)
        {
            // Hit-tests the top object within twice the pick tolerance. Clicks on empty space, or
            // on entities that do not implement IChamfer, are ignored.
            sdBase m_Entity = a.SelectTopObject(new Point2D(b.X, b.Y), a.GlobalVisualProperty.GetPickTolerance() * 2);
            if ((m_Entity == null) || !(m_Entity is norvoTia.Interface.IChamfer))
            {
                return;
            }

            // Picking the same entity again is ignored. This keeps the two entities passed to
            // Chamfer distinct and keeps the point list aligned with the entity list.
            if (chamferEntitySet.Contains(m_Entity as norvoTia.Interface.IChamfer))
            {
                return;
            }

            // The click position is kept along with the entity, because Chamfer receives every
            // recorded point.
            Point3D mappoint = a.GetMapPoint(new Point2D(b.X, b.Y));

            chamferEntitySet.Add(m_Entity as norvoTia.Interface.IChamfer);
            chamferPts.Add(mappoint);

            // The pick is added to the view's selection and drawn dashed, so the first entity
            // stays marked while the second is awaited.
            a.Selections.Add(m_Entity, true);
            a.Selections.HighLight = HighLightConst.DASHED;
            a.Refresh();

            if (chamferEntitySet.Count == 1)
            {
                a.Inter.UpdateCommandText(Resources.StringTable.GetString2(41472));
            }

            // The first entity is chamfered against the second using both click points. Any
            // exception from Chamfer is caught here, and the reset below runs either way.
            if (chamferEntitySet.Count == 2)
            {
                norvoTia.Interface.IChamfer chamfer1 = chamferEntitySet[0];
                norvoTia.Interface.IChamfer chamfer2 = chamferEntitySet[1];
                try
                {
                    chamfer1.Chamfer(chamfer2, chamferPts);
                }
                catch (Exception)
                {
                }

                // Initialize clears the lists and selection, InitializeDrawing resets drawing
                // state, and setting ActiveToolType to none leaves this tool.
                Initialize(a);
                InitializeDrawing(a);
                a.ActiveToolType = DrawToolType.none;
                a.Refresh();
            }
            
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseMove(sdDrawArea a, sdMouseEventArgs b)
        {
            Point3D mappoint = a.GetMapPoint(new Point2D(b.X, b.Y));
            // Only records the cursor in map coordinates in the inherited lastPoint; no preview is
            // drawn.
            this.lastPoint = mappoint;
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void OnMouseUp(sdDrawArea a, sdMouseEventArgs b)
        {
        }

[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void KeyDown(sdDrawArea a, sdKeyEventArgs b)
        {
            // Escape runs the same reset as a finished chamfer, dropping any half-made pick and
            // any typed numbers.
            if (b.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                Initialize(a);
                InitializeDrawing(a);
                a.ActiveToolType = DrawToolType.none;
                a.Refresh();
            }
        }
        #endregion
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static ChamferTool()
        {
            // LicenseManager.Validate throws a LicenseException when no valid license is granted
            // for the type. The static constructor then fails, and any use of the class raises a
            // TypeInitializationException.
            global::System.ComponentModel.LicenseManager.Validate(typeof(ChamferTool));
        }
    }
}
