/*
 * Turns typed command-line text into actions on a drawing area (doc) and its tools, and reaches
 * the host UI only through events. ProcessString is the entry point: in Select mode, text that
 * parses as coordinates goes to the Select tool. Otherwise, while no tool is collecting input, the
 * text is run as a command by doc and the resulting tool becomes active, and any other text goes
 * to the active tool. Each UI hook is a private delegate field behind an event with explicit
 * add/remove, and every wrapper that raises it checks for null and falls back to a default.
 * activeTool is the shared state; KeyDown and CancelTool clear it and reset the prompt.
 */
using System;
using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Tools;

namespace norvoTia.Utility {
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public partial class sdInterpreter {
        /// <summary>
        /// purge
        /// </summary>
        private sdPurgeForm purgeFormHandler;

        /// <summary>
        /// Delegate.Remove returns null once the last handler is removed, which is why every raise
        /// method below tests the field for null.
        /// </summary>
        public event sdPurgeForm OnPurgeForm {
            add => purgeFormHandler = (sdPurgeForm)Delegate.Combine(purgeFormHandler, value);
            remove => purgeFormHandler = (sdPurgeForm)Delegate.Remove(purgeFormHandler, value);
        }

        /// <summary>
        /// get screen point from mouse
        /// </summary>
        private GetMouseCursorDel getMouseCursorHandler;

        /// <summary>
        /// get screen point from mouse
        /// </summary>
        public event GetMouseCursorDel OnGetMouseCursor {
            add => getMouseCursorHandler = (GetMouseCursorDel)Delegate.Combine(getMouseCursorHandler, value);
            remove => getMouseCursorHandler = (GetMouseCursorDel)Delegate.Remove(getMouseCursorHandler, value);
        }

        /// <summary>
        /// set screen point for mouse
        /// </summary>
        private SetMouseCursorDel setMouseCursorHandler;

        /// <summary>
        /// set screen point for mouse
        /// </summary>
        public event SetMouseCursorDel OnSetMouseCursor {
            add => setMouseCursorHandler = (SetMouseCursorDel)Delegate.Combine(setMouseCursorHandler, value);
            remove => setMouseCursorHandler = (SetMouseCursorDel)Delegate.Remove(setMouseCursorHandler, value);
        }

        private sdInsertBlockDialog insertBlockDialogHandler;

        /// <summary>
        /// open Insert Block Dialog
        /// </summary>
        public event sdInsertBlockDialog OnInsertBlockDialog {
            add => insertBlockDialogHandler = (sdInsertBlockDialog)Delegate.Combine(insertBlockDialogHandler, value);
            remove => insertBlockDialogHandler = (sdInsertBlockDialog)Delegate.Remove(insertBlockDialogHandler, value);
        }

        private sdInputTextDialog inputTextDialogHandler;

        /// <summary>
        /// Single line text Dialog
        /// </summary>
        public event sdInputTextDialog OnInputTextDialog {
            add => inputTextDialogHandler = (sdInputTextDialog)Delegate.Combine(inputTextDialogHandler, value);
            remove => inputTextDialogHandler = (sdInputTextDialog)Delegate.Remove(inputTextDialogHandler, value);
        }

        private sdFillInputBox fillInputBoxHandler;

        /// <summary>
        /// fill input Dialog
        /// </summary>
        public event sdFillInputBox OnFillInputBox {
            add => fillInputBoxHandler = (sdFillInputBox)Delegate.Combine(fillInputBoxHandler, value);
            remove => fillInputBoxHandler = (sdFillInputBox)Delegate.Remove(fillInputBoxHandler, value);
        }

        /// <summary>
        /// Raised only through RaiseUpdateInputWithoutCommand.
        /// </summary>
        private sdUpdateInputWithoutCommand updateInputWithoutCommandHandler;
        public event sdUpdateInputWithoutCommand OnUpdateInputWithoutCommand {
            add => updateInputWithoutCommandHandler = (sdUpdateInputWithoutCommand)Delegate.Combine(updateInputWithoutCommandHandler, value);
            remove => updateInputWithoutCommandHandler = (sdUpdateInputWithoutCommand)Delegate.Remove(updateInputWithoutCommandHandler, value);
        }

        /// <summary>
        /// Backed by the field declared just below; member order inside the class does not matter.
        /// </summary>
        public event sdUpdateBigDisplayBox OnUpdateBigDisplayBox {
            add => updateBigDisplayBoxHandler = (sdUpdateBigDisplayBox)Delegate.Combine(updateBigDisplayBoxHandler, value);
            remove => updateBigDisplayBoxHandler = (sdUpdateBigDisplayBox)Delegate.Remove(updateBigDisplayBoxHandler, value);
        }

        private sdUpdateBigDisplayBox updateBigDisplayBoxHandler;
        /// <summary>
        /// The single-argument UpdateCommandText raises this hook, while the two-argument overload
        /// raises updateCommandTextExHandler, so a host that subscribes to only one event misses
        /// the other overload's calls.
        /// </summary>
        private sdUpdateCommandText updateCommandTextHandler;

        public event sdUpdateCommandText OnUpdateCommandText {
            add => updateCommandTextHandler = (sdUpdateCommandText)Delegate.Combine(updateCommandTextHandler, value);
            remove => updateCommandTextHandler = (sdUpdateCommandText)Delegate.Remove(updateCommandTextHandler, value);
        }

        private sdUpdateCommandTextEx updateCommandTextExHandler;

        public event sdUpdateCommandTextEx OnUpdateCommandTextEx {
            add => updateCommandTextExHandler = (sdUpdateCommandTextEx)Delegate.Combine(updateCommandTextExHandler, value);
            remove => updateCommandTextExHandler = (sdUpdateCommandTextEx)Delegate.Remove(updateCommandTextExHandler, value);
        }

        /// <summary>
        /// Filled with default entries in the constructor; ProcessString uses it only to map a
        /// command word to the text shown in the input box.
        /// </summary>
        internal Localization.TranslationTable commandParser;

        internal string pendingText;
        /// <summary>
        /// Null or a ToolNone means the next text is read as a command; any other tool receives the
        /// text as input.
        /// </summary>
        public sdTool activeTool;
        /// <summary>
        /// ProcessString dereferences doc without a check, while KeyDown tolerates null.
        /// </summary>
        public Main.sdDrawArea doc;

        public sdInterpreter() {
            commandParser = new Localization.TranslationTable();
            pendingText = "";
            // Entries are added after the table is created, so Translate has defaults as soon as
            // the constructor returns.
            commandParser.AddDefaultEntries();
        }

        static sdInterpreter() {
            // LicenseManager.Validate throws a LicenseException when no license is granted, so the
            // type cannot be used at all in that case.
            LicenseManager.Validate(typeof(sdInterpreter));
        }

        internal void SetActiveTool(sdTool tool) {
            activeTool = tool;
        }

        internal void ResetState() { }

        public void KeyDown(Main.sdKeyEventArgs e) {
            if (doc != null) {
                // The enum value doubles as an index into doc.Tools, so the key goes to the tool
                // for the current mode before the mode is reset to none.
                doc.Tools[(int)doc.ActiveToolType].KeyDown(doc, e);
                doc.ActiveToolType = Constants.DrawToolType.none;
            }

            // These steps run even when doc is null; false is passed as ClearPreviousMessage and
            // reaches only the Ex hook.
            activeTool = null;
            UpdateCommandText("命令:", false);
        }

        internal void CancelTool() {
            activeTool = null;
            UpdateCommandText("命令:", false);
        }

        /// <summary>
        /// Splits on both the full-width and the ASCII comma; two numbers give z = 0, three give x,
        /// y, z, and any other count fails. For example, "3,4" gives (3,4,0), "1，2,5" gives
        /// (1,2,5), and "3" returns false. On failure pt keeps its old value. TryParse allows
        /// surrounding whitespace, so "3, 4" also parses.
        /// </summary>
        public bool GetPoint(ref Point3D pt, string text) {
            char[] separator = "，,".ToCharArray();
            // The limit of 100 pieces still leaves four or more pieces when extra commas are
            // present, so such text fails.
            string[] parts = text.Split(separator, 100);
            if (parts.Length == 2) {
                if (!double.TryParse(parts[0], out var x)) {
                    return false;
                }

                if (!double.TryParse(parts[1], out var y)) {
                    return false;
                }

                pt = new Point3D(x, y, 0.0);
                return true;
            }

            if (parts.Length == 3) {
                if (!double.TryParse(parts[0], out var x)) {
                    return false;
                }

                if (!double.TryParse(parts[1], out var y)) {
                    return false;
                }

                if (!double.TryParse(parts[2], out var z)) {
                    return false;
                }

                pt = new Point3D(x, y, z);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requires doc to be set. While in Select mode, text that parses as a point goes straight
        /// to the Select slot of doc.Tools as coordinates instead of being read as a command.
        /// </summary>
        public void ProcessString(string str) {
            var gotPoint = false;
            if (doc.ActiveToolType == Constants.DrawToolType.Select) {
                Point3D pt = new Point3D(0.0, 0.0, 0.0);
                if (GetPoint(ref pt, str)) {
                    gotPoint = true;
                    // Setting activeTool here, together with gotPoint, skips the command branch,
                    // so the point text reaches InputText on the Select tool.
                    activeTool = doc.Tools[(int)Constants.DrawToolType.Select];
                }
            }

            // Text is a new command only when no tool is collecting input. The input box shows
            // the command's display name from the table (command word -> name); the command word
            // itself is what doc runs, since ExecuteCommand compares command words.
            if ((activeTool == null || activeTool is ToolNone) && !gotPoint) {
                // The box is filled before doc runs the command, so the translated name is shown
                // whether or not the command is recognized.
                FillInputBox(commandParser.Translate(str));
                // handled records doc's result. It stops the unknown-command message when the
                // command was handled but left no tool active.
                var handled = doc.HandleCommandInput(str);
                // If the command switched modes, the new tool starts with InitialAction. Select
                // mode falls back to the none slot of doc.Tools without an initial action.
                if (doc.ActiveToolType != Constants.DrawToolType.Select) {
                    activeTool = doc.Tools[(int)doc.ActiveToolType];
                    // InitialAction receives this interpreter so the new tool can prompt and query
                    // the host through the events above.
                    activeTool.InitialAction(this);
                }
                else {
                    activeTool = doc.Tools[(int)Constants.DrawToolType.none];
                }

                // For example, an unknown word that leaves the mode at none, when doc returns
                // false and the slot holds a ToolNone, falls through to the unknown-command
                // message.
                if (!(activeTool is ToolNone) || handled) {
                    return;
                }

                RaiseUpdateBigDisplayBox("未知命令！");
                return;
            }

            if (activeTool != null) {
                // The raw text goes to the tool untranslated; the tool decides what to do with it.
                activeTool.InputText(str, this);
            }
            else {
                // Reached only when a point was parsed in Select mode but the Select slot of
                // doc.Tools held null, since a null activeTool without a point takes the command
                // branch.
                RaiseUpdateBigDisplayBox("未知命令！");
            }
        }

        /// <summary>
        /// With no subscriber the text is dropped silently.
        /// </summary>
        public void FillInputBox(string str) {
            if (fillInputBoxHandler != null) {
                fillInputBoxHandler(this, str);
            }
        }

        internal void RaiseUpdateInputWithoutCommand(string text) {
            if (updateInputWithoutCommandHandler != null) {
                updateInputWithoutCommandHandler(this, text);
            }
        }

        /// <summary>
        /// out message
        /// </summary>
        /// <param name="message"></param>
        internal void RaiseUpdateBigDisplayBox(string message) {
            if (updateBigDisplayBoxHandler != null) {
                updateBigDisplayBoxHandler(this, message);
            }
        }

        /// <summary>
        /// Returns the origin when no host is listening; with several subscribers, the value of the
        /// last one invoked is returned.
        /// </summary>
        internal Point2D RequestMouseCursor() {
            if (getMouseCursorHandler != null) {
                return getMouseCursorHandler(this);
            }

            return new Point2D(0.0, 0.0);
        }

        internal void RaiseSetMouseCursor(Point2D point) {
            if (setMouseCursorHandler != null) {
                setMouseCursorHandler(this, point);
            }
        }

        internal void RaisePurgeForm() {
            if (purgeFormHandler != null) {
                purgeFormHandler.Invoke(this);
            }
        }

        /// <summary>
        /// C# requires out parameters to be assigned, so without a handler every value is zero and
        /// the result is false, and callers can tell the dialog never ran.
        /// </summary>
        public bool InsertBlockDialog(out double angle, out Point3D insertPt, out Point3D scale) {
            if (insertBlockDialogHandler != null) {
                return insertBlockDialogHandler(this, out angle, out insertPt, out scale);
            }

            insertPt = new Point3D(0.0, 0.0, 0.0);
            scale = new Point3D(0.0, 0.0, 0.0);
            angle = 0.0;
            return false;
        }

        /// <summary>
        /// Input Text Dialog
        /// </summary>
        /// <param name="textheight"></param>
        /// <returns></returns>
        public string InputTextDialog(out double textheight) {
            // With no handler an empty string and zero height are returned.
            if (inputTextDialogHandler != null) {
                return inputTextDialogHandler(this, out textheight);
            }

            textheight = 0.0;
            return "";
        }

        public void UpdateCommandText(string str) {
            if (updateCommandTextHandler != null) {
                updateCommandTextHandler(this, str);
            }
        }

        /// <summary>
        /// Uses a separate hook from the single-argument overload; ClearPreviousMessage is passed
        /// through unchanged.
        /// </summary>
        public void UpdateCommandText(string str, bool ClearPreviousMessage) {
            if (updateCommandTextExHandler != null) {
                updateCommandTextExHandler(this, str, ClearPreviousMessage);
            }
        }
    }
}
