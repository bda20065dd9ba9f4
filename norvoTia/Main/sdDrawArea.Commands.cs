/*
 * Turns typed command words into actions on the drawing area, and turns cursor positions into
 * world points. HandleCommandInput lowercases the word and passes it to ExecuteCommand.
 * ExecuteCommand either acts at once (mirror, the undo manager form, redo, the 26 view
 * projections) or sets ActiveTool, and in a few branches it also prepares the tool in that slot.
 * HandleCommandInput then activates the chosen tool, resets the selection for most tools and
 * stores the command. The solid-modeling words all share the MainEx tool slot and differ only in
 * the action attached to it. GetMapPoint casts a ray through the cursor onto the active viewport's
 * plane, then applies grid and object snapping.
 */
using System;
using System.Runtime.CompilerServices;

using norvoTia.sdGeometry;
using norvoTia.Constants;
using norvoTia.View;
using norvoTia.External.Rendering;
using norvoTia.CustomTools.SlotDrawing;

namespace norvoTia.Main
{
    public partial class sdDrawArea : IDrawArea
    {
        /// <summary>
        /// Compares the command with lowercase literals using ordinal string equality, so "Circle"
        /// or "back  left" (two spaces) matches nothing; HandleCommandInput lowers the case before
        /// calling here. Only "mirror" and "undomanger" return true. Every other branch, recognized
        /// or not, returns false, and the caller then reads ActiveTool to decide whether a tool
        /// should start. An unrecognized word changes nothing and leaves ActiveTool as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool ExecuteCommand(string draw)
        {
            // Tool branches like this one only store the tool type. The tool is started later by
            // ActivateTool in HandleCommandInput, after the selection step there.
            if (draw == "circle")
            {
                this.ActiveTool = DrawToolType.Circle;
            }
            else if (draw == "pline")
            {
                // "pline" and "polyline" select different tool types: lwPolyline here and Polyline
                // further down.
                this.ActiveTool = DrawToolType.lwPolyline;
            }
            else if (draw == "mirror")
            {
                // Mirror acts on the document at once, and returning true makes HandleCommandInput
                // stop before any selection reset, activation or LastCommand update.
                this.Document.Mirror();
                return true;
            }
            else if (draw == "top")
            {
                // Each view branch changes the projection of the active viewport, shows a numbered
                // view list in the command line and repaints. It returns false, so
                // HandleCommandInput goes on: if ActiveTool is not none, that earlier tool is
                // activated again and the view word is stored as LastCommand.
                sdViewport vp = this.GetActiveViewport();
                // ProjViewing runs before Refresh, so the repaint at the end of the line already
                // uses the new projection. The same command text is shown whichever view was
                // chosen.
                vp.ProjViewing(ViewMode.TOP); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "bottom")
            {
                // Same three steps as "top", with the BOTTOM view mode.
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BOTTOM); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.LEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "right")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.RIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "front")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BACK); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back bottom")
            {
                // Multi-word view names are matched as whole strings, so the words must be
                // separated by exactly one space and be lowercase.
                sdViewport vp = this.GetActiveViewport();
                vp.ProjViewing(ViewMode.BACKBOTTOM); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back bottom left")
            {
                sdViewport vp = this.GetActiveViewport();
                vp.ProjViewing(ViewMode.BACKBOTTOMLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back bottom right")
            {
                sdViewport vp = this.GetActiveViewport();
                vp.ProjViewing(ViewMode.BACKBOTTOMRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back left")
            {
                sdViewport vp = this.GetActiveViewport();
                vp.ProjViewing(ViewMode.BACKLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back right")
            {
                // Same steps as the other view branches, with the repaint on its own line below.
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BACKRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)" );
                this.Refresh();
            }
            else if (draw == "back top")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BACKTOP); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back top left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BACKTOPLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "back top right")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BACKTOPRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "front bottom")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTBOTTOM); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "front bottom left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTBOTTOMLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                    "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                    "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); this.Refresh();
            }
            else if (draw == "front bottom right")
            {
                // The front views from here on follow the same order: set the projection, update
                // the command text, then Refresh.
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTBOTTOMRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "front left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "front right")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "front top")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTTOP); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "front top left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTTOPLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "front top right")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.FRONTTOPRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "top right")
            {
                // The four corner views top right, bottom right, top left and bottom left use the
                // same steps with their own ViewMode values.
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.TOPRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "bottom right")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BOTTOMRIGHT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "top left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.TOPLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "bottom left")
            {
                sdViewport vp = this.GetActiveViewport(); vp.ProjViewing(ViewMode.BOTTOMLEFT); Inter.UpdateCommandText("1 (top), 2(bottom), 3(left), 4(right), 5(front), 6(back), 7(back bottom), 8(back bottom left), 9(back bottom right), 10(back left), " +
                   "11(back right), 12(back top), 13(back top left), 14(back top right), 15(front bottom), 16(front bottom left), 17(front bottom right), 18(front left), 19(front right), " +
                   "20(front top), 21(front top left), 22(front top right), 23(top left), 24(right top), 25(top right), 26(bottom left)"); ;
                this.Refresh();
            }
            else if (draw == "curve")
            {
                // From here most branches only store a tool type. Nothing is drawn or refreshed
                // until the caller activates the tool.
                this.ActiveTool = DrawToolType.Curve;
            }
            else if (draw == "pan")
            {
                this.ActiveTool = DrawToolType.Pan;
            }
            else if (draw == "zoom")
            {
                this.ActiveTool = DrawToolType.Zoom;
            }
            else if (draw == "3dzoom")
            {
                // "3dzoom" selects zoomRealtime. "3zoom" further down is a different command: it
                // saves the view and selects ZoomWindow.
                this.ActiveTool = DrawToolType.zoomRealtime;
            }
            else if (draw == "ray")
            {
                this.ActiveTool = DrawToolType.Ray;
            }
            else if (draw == "mline")
            {
                this.ActiveTool = DrawToolType.Multiline;
            }
            else if (draw == "fillet")
            {
                this.ActiveTool = DrawToolType.Fillet;
            }
            else if (draw == "offset")
            {
                this.ActiveTool = DrawToolType.Offset;
            }
            else if (draw == "chamfer")
            {
                this.ActiveTool = DrawToolType.Chamfer;

            }
            else if (draw == "xline")
            {
                this.ActiveTool = DrawToolType.ConstructionLine;
            }
            else if (draw == "extend")
            {
                this.ActiveTool = DrawToolType.Extend;
            }
            else if (draw == "3dwalk")
            {
                // "3dwalk" and "3dorbit" are plain tool selections like the 2D tools; no viewport
                // is touched here.
                this.ActiveTool = DrawToolType.Walk3D;
            }
            else if (draw == "3dorbit")
            {
                this.ActiveTool = DrawToolType.Orbit3D;
            }
            else if (draw == "arc")
            {
                this.ActiveTool = DrawToolType.Arc;
            }
            else if (draw == "polyline")
            {
                this.ActiveTool = DrawToolType.Polyline;
            }
            else if (draw == "ellipse")
            {
                this.ActiveTool = DrawToolType.Ellipse;
            }
            else if (draw == "point")
            {
                this.ActiveTool = DrawToolType.Point2D;
            }
            else if (draw == "image")
            {
                this.ActiveTool = DrawToolType.Image;
            }
            else if (draw == "text")
            {
                this.ActiveTool = DrawToolType.Text;
            }
            else if (draw == "cloud")
            {
                this.ActiveTool = DrawToolType.Cloud;
            }
            else if (draw == "donut")
            {
                // ActiveTool is set first, so the property already names Donut while the
                // interpreter and the slot tool are set up below.
                this.ActiveTool = DrawToolType.Donut;

                // The donut takes its input automatically, and the interpreter's active tool is
                // pointed straight at the Donut slot.
                AutoInput = true;
                // The "as" cast yields null if the Donut slot is not a SlotTool, and the ResetPreview
                // call on the next line would then throw a NullReferenceException.
                this.Inter.activeTool = this.Tools[(int)DrawToolType.Donut] as SlotTool;
                (this.Tools[(int)DrawToolType.Donut] as SlotTool).ResetPreview(this);
                // The branch ends with ActiveTool on Donut. HandleCommandInput then activates it,
                // and because Donut is neither Paste nor MainEx, it resets the selection first.
                this.ActiveTool = DrawToolType.Donut;
            }
            else if (draw == "rectangle")
            {
                this.ActiveTool = DrawToolType.Rectangle;
            }
            else if (draw == "dim")
            {
                // "dim" selects the general Dim tool. Each dim* word after it selects one specific
                // dimension tool type.
                this.ActiveTool = DrawToolType.Dim;
            }
            else if (draw == "dimlinear")
            {
                this.ActiveTool = DrawToolType.DimLinear;
            }
            else if (draw == "dimaligned")
            {
                this.ActiveTool = DrawToolType.DimAlign;
            }
            else if (draw == "rotate")
            {
                ActiveTool = DrawToolType.Rotate;
            }
            else if (draw == "dimradius")
            {
                this.ActiveTool = DrawToolType.DimRadius;
            }
            else if (draw == "dimordinatex")
            {
                this.ActiveTool = DrawToolType.DimX;
            }
            else if (draw == "dimordinatey")
            {
                this.ActiveTool = DrawToolType.DimY;
            }
            else if (draw == "dimangular")
            {
                this.ActiveTool = DrawToolType.DimensionAngular;
            }
            else if (draw == "dimdiameter")
            {
                this.ActiveTool = DrawToolType.DimDiameter;
            }
            else if (draw == "3zoom")
            {
                // The current matrix is handed to the document before the ZoomWindow tool becomes
                // active, so SaveView receives the view as it was before the window zoom.
                this.Document.SaveView(this.GetCurrentMatrix());
                this.ActiveTool = DrawToolType.ZoomWindow;
            }
            else if (draw == "revolve")
            {
                this.ActiveTool = DrawToolType.Revolve;
            }
            else if (draw == "ucs")
            {
                ActiveTool = DrawToolType.UCS;
            }
            else if (draw == "extrude")
            {
                // All solid-modeling commands share the tool in the MainEx slot. The ExAction
                // passed to Attach picks the operation, so ActiveTool alone cannot tell them
                // apart.
                ActiveTool = DrawToolType.MainEx;
                // Tools is indexed by the DrawToolType value cast to int, so the array needs an
                // entry at the MainEx position. The Donut branch above relies on the same rule.
                this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.Extrude, this);
            }
            else if (draw == "surface")
            {
                // Each MainEx word except "plate2" sets ActiveTool and then calls Attach with its
                // own ExAction. All of them return false, so the caller runs its remaining steps
                // from the MainEx state.
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.Surface, this);
            }
            else if (draw == "chamorad")
            {
                // "chamorad" and "chamorad2" differ only in the ExAction attached (ChamferRadius
                // and ChamferRadius2).
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.ChamferRadius, this);
            }
            else if (draw == "chamorad2")
            {
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.ChamferRadius2, this);
            }
            else if (draw == "round")
            {
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.Round, this);
            }
            else if (draw == "paste")
            {
                // Paste, like MainEx, keeps the current selection when HandleCommandInput
                // activates it.
                ActiveTool = DrawToolType.Paste;
            }
            else if (draw == "plate")
            {
                // Attach is called on the slot object directly, not through ActiveTool, so the
                // action is set whether or not that slot was active before.
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.Plate, this);
            }
            else if (draw == "plate2")
            {
                // "plate2" does not attach a new action. It calls SetEnter on the edit tool in
                // the MainEx slot, which needs that slot to hold an ObjectEditTool.
                this.ActiveTool = DrawToolType.MainEx; (this.Tools[(int)DrawToolType.MainEx] as ObjectEditTools.ObjectEditTool).SetEnter(this);
            }
            else if (draw == "stairs")
            {
                this.ActiveTool = DrawToolType.MainEx;
                // Same two steps as the one-line MainEx branches, split over two lines.
                this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.Stairs, this);
            }
            else if (draw == "stairsarc")
            {
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.StairsArc, this);
            }
            else if (draw == "holerect")
            {
                // Once this branch returns false, HandleCommandInput sees ActiveTool as MainEx. It
                // keeps the selection and activates the slot with HoleRect attached.
                this.ActiveTool = DrawToolType.MainEx; this.Tools[(int)DrawToolType.MainEx].Attach(ExAction.HoleRect, this);
            }
            else if (draw == "block")
            {
                ActiveTool = DrawToolType.InsertBlock;
            }
            else if (draw == "redo")
            {
                // Redo runs at once, but the branch still returns false. If a tool is set, the
                // caller then activates it again and stores "redo" as LastCommand.
                this.Redo();
            }
            else if (draw == "undomanger")
            {
                // Opens the purge form through the interpreter. Returning true means no tool is
                // activated and LastCommand stays unchanged.
                Inter.RaisePurgeForm();
                return true;
            }
            else if (draw == "line")
            {
                ActiveTool = DrawToolType.Line;
            }
            else
            {
                // Only "none" clears ActiveTool. Any other unknown word returns false with
                // ActiveTool unchanged. Because the if has no braces, the return belongs to the
                // else block, so both paths return false.
                if (draw == "none") ActiveTool = DrawToolType.none; return false;
            }
            // Reached by every branch that did not return earlier, which includes all tool
            // branches, view branches and redo.
            return false;
        } 

        /// <summary>
        /// Clears the interpreter's activeTool before anything else, so ProcessString starts
        /// without a slot tool such as the Donut tool set by ExecuteCommand. FillInputBox receives
        /// the string before ProcessString does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCommandDrawEx(string str)
        {
            Inter.activeTool = null;
            Inter.FillInputBox(str);
            Inter.ProcessString(str);
        }



        /// <summary>
        /// Returns true when the command was handled, either fully inside ExecuteCommand or by
        /// starting a tool. Returns false when no tool is set afterwards. A null command throws at
        /// ToLower. ToLower uses the current culture, and its result is both what ExecuteCommand
        /// compares and what LastCommand stores.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HandleCommandInput(string command)
        {
            command = command.ToLower();

            // True here means the command finished inside ExecuteCommand (mirror or the undo
            // manager), so nothing below runs.
            if (ExecuteCommand(command)) return true;
            // ActiveTool is read after ExecuteCommand has run. It can name the tool just chosen,
            // or a tool kept from before when the word was a view command, redo or unrecognized.
            // After "none" this check fails and the method returns false.
            if (ActiveTool != DrawToolType.none)
            {
                // ExecuteCommand has already attached the Extrude action to the MainEx slot. Returning
                // here skips selection reset, activation and the LastCommand update for extrude
                // only. The other MainEx commands still go through the steps below.
                if (command == "extrude") return true;

                // Paste and MainEx tools start with the selection as it is; every other tool
                // starts after Selections.Initialize. For example, after "round" ActiveTool is
                // MainEx, so the selection is kept; after "line" it is reset.
                if (ActiveTool != DrawToolType.Paste && ActiveTool != DrawToolType.MainEx)
                    Selections.Initialize();

                // Runs after the selection step, so whatever ActivateTool does sees the selection
                // already reset or kept.
                this.ActivateTool(true);

                // LastCommand holds the lowercased word, so typing "LINE" stores "line".
                this.LastCommand = command;

                // Set on every path that reaches activation, after the tool has been activated.
                DrawOSnapObject = true;
                return true;
            }

            // Reached when ExecuteCommand returned false and ActiveTool is none, for example after
            // "none", or after an unknown word when no tool was set.
            return false;
        }

        /// <summary>
        /// Maps the cursor position in e to a world point on the active viewport's plane, then
        /// applies grid snap and, when a target is found, object snap. Afterwards, whenever
        /// Osnap.Type is none, Osnap.WorldPoint equals the returned point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetMapPoint(sdMouseEventArgs e)
        {
            // Only X and Y of the event are used. Depth comes from the two fixed values below.
            Point2D curpos = new Point2D(e.X, e.Y);

            // ActiveViewIndex must be a valid index into Viewports. The same viewport is used for
            // both unprojections and for the plane.
            sdViewport viewport = this.Viewports[this.ActiveViewIndex];
            Point3D[] rayPoints = new Point3D[2];
            // Both points share the cursor's X and Y and differ only in depth (0.01 and 0.99).
            // Once GetWorldPointEx maps them to world space, they give two points on the line
            // through the cursor, which is then intersected with the plane.
            rayPoints[0] = new Point3D(curpos.X, curpos.Y, 0.01);
            rayPoints[0] = this.Renderer.GetWorldPointEx(rayPoints[0], viewport);
            rayPoints[1] = new Point3D(curpos.X, curpos.Y, 0.99);
            rayPoints[1] = this.Renderer.GetWorldPointEx(rayPoints[1], viewport);

            Point3D intersection = new Point3D(0, 0, 0);
            double t = 0.0;

            Point3D[] plane = new Point3D[3];
            // GetPlane gives the viewport's plane as three points, which the intersection test
            // below takes as its plane.
            plane = viewport.GetPlane();

            // Fills intersection and t by reference for the point on the next line. If the call
            // leaves them unchanged, intersection stays at the origin and t stays at zero.
            sdMath.AreEndpointsOnOppositeSidesWithNormal(plane, rayPoints, ref intersection, ref t);

            // Uses the intersection and t filled in by the call above together with the ray
            // points, so it must run after that call.
            Point3D result = sdMath.LinePlaneIntersectionPoint(intersection, rayPoints, t);
            // The grid snap changes result in place before object snapping. An object snap hit
            // therefore replaces the grid-snapped point and is not itself snapped to the grid.
            SnapToGrid(ref result);

            // SnapToObjects receives the cursor's screen position, the snap size from
            // visualProperty and a new List built from Objects2, so it works on its own list
            // instead of Objects2 itself. When it returns true, Osnap.WorldPoint becomes the
            // result.
            if (SnapToObjects(curpos, this.visualProperty.OsnapSize, new System.Collections.Generic.List<norvoTia.Objects.sdSelectBase>(Objects2))) result = this.Osnap.WorldPoint;
            // With no snap type set, Osnap.WorldPoint is made to match the returned point, so code
            // that reads Osnap later gets the current mapped point.
            if (Osnap.Type == OSnapType.none) Osnap.WorldPoint = result;

            return result;
        }
    }
}
