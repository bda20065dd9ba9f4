using norvoTia.sdGeometry;

namespace norvoTia.Utility {
    /// <summary>
    /// Callbacks through which the command interpreter asks its host for input and dialogs, or
    /// tells it what to show. The interpreter passes itself as sender.
    /// </summary>
    public partial class sdInterpreter {
        /// <summary>
        /// Asks the host to show its purge form.
        /// </summary>
        public delegate void sdPurgeForm(object sender);

        /// <summary>
        /// Asks the host for the current mouse cursor position in screen coordinates.
        /// </summary>
        public delegate Point2D GetMouseCursorDel(object sender);

        /// <summary>
        /// Asks the host to move the mouse cursor to point.
        /// </summary>
        public delegate void SetMouseCursorDel(object sender, Point2D point);

        /// <summary>
        /// Asks the host for the insert-block dialog; returns false when it was cancelled.
        /// </summary>
        public delegate bool sdInsertBlockDialog(object sender, out double angle, out Point3D insertPt, out Point3D scale);

        /// <summary>
        /// Asks the host for the text-input dialog; returns the text entered and its height.
        /// </summary>
        public delegate string sdInputTextDialog(object sender, out double textHeight);

        /// <summary>
        /// Puts text into the host's input box.
        /// </summary>
        public delegate void sdFillInputBox(object sender, string text);

        /// <summary>
        /// Updates the host's input line without running a command.
        /// </summary>
        public delegate void sdUpdateInputWithoutCommand(object sender, string text);

        /// <summary>
        /// Shows a message in the host's large display box.
        /// </summary>
        public delegate void sdUpdateBigDisplayBox(object sender, string message);

        /// <summary>
        /// Shows text on the host's command line.
        /// </summary>
        public delegate void sdUpdateCommandText(object sender, string text);

        /// <summary>
        /// Shows text on the host's command line, clearing the previous message first when
        /// clearPreviousMessage is true.
        /// </summary>
        public delegate void sdUpdateCommandTextEx(object sender, string text, bool clearPreviousMessage);
    }
}
