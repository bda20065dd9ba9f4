/*
 * Contract for a control that exposes its width, height and a read-only native handle, and tracks
 * a cursor position and cursor shape. It also converts points to screen coordinates, refreshes,
 * and sets its parent's text.
 */
using System;
using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    /// <summary>
    /// W,H and Cursor
    /// </summary>
    public interface IUserControl
    {
        /// <summary>
        /// The cursor position
        /// </summary>
        Point2D CursorPosition { get; set; }
        void ShowCursor();
        IntPtr HandleOwn { get; }
        int Width { get; set; }
        int Height { get; set; }
        void SetParentText(string str);
        Point2D PointToScreen(Point2D pt);
        void Refresh();
        void LoadHandCursor();
        void SetCursor(CursorType c);
        CursorType GetCursor();
    }
}
