/*
 * Routes input to one of several sub-tools chosen by a typed keyword. InputText maps a keyword to
 * a CircleCommandMode, stores it as lastCommand and calls that sub-tool's InitialAction. Other
 * text goes to subTools[(int)mode], as does every mouse and key event. An empty entry repeats
 * lastCommand, which InitializeDrawing clears.
 */
using System.Windows.Forms;

using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Tools;
using norvoTia.Visual;
using norvoTia.External;
using norvoTia.External.Rendering;

namespace CircleCommandTools
{
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    class CircleCommandTool : sdTool
    {
        public CircleCommandTool()
            : base()
        {
            lastCommand = "";
            // Four slots, but only indexes 0 to 2 are filled here; mode values are cast to index
            // this array.
            subTools = new sdTool[4];            
            subTools[0] = new ToolNone();
            subTools[1] = new RotatedDimension.RotatedDimensionTool(this);
            subTools[2] = new AlignedDimension.AlignedDimensionTool(this);
        }

        static CircleCommandTool()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(CircleCommandTool));
        }

        public sdTool[] subTools;
        bool flag = false;
        /// <summary>
        /// Starts at the enum's zero value, so until a keyword is typed, events go to subTools[0].
        /// </summary>
        internal CircleCommandMode mode;
        string lastCommand;
        /// <summary>
        /// Left empty, so calling it changes neither mode nor lastCommand.
        /// </summary>
        public override void Initialize(sdDrawArea pView)
        {
        }

        public override void InitializeDrawing(sdDrawArea pView)
        {
            lastCommand = "";
            base.InitializeDrawing(pView);
        }

        public override void InitialAction(sdInterpreter pInterpreter)
        {
            pInterpreter.UpdateCommandText(Resources.StringTable.GetString2(40572));
        }

        public override void InputText(string strText, sdInterpreter pInterpreter)
        {            
            // An empty entry repeats the last keyword and shows it in the input box.
            if(strText =="")
            {
                strText = lastCommand;
                if (strText != "")
                {
                    pInterpreter.FillInputBox(lastCommand);
                }
            }
            // No return follows this branch, so the keyword also reaches the test below. Unless it
            // matches there, it is passed on to the sub-tool's InputText as well.
            if (strText == Resources.StringTable.GetString2(27210))
            {
                mode = CircleCommandMode.PolyLine;
                pInterpreter.UpdateCommandText(Resources.StringTable.GetString2(40588));
                lastCommand = Resources.StringTable.GetString2(27210);
                subTools[(int)mode].InitialAction(pInterpreter);
            }
            if (strText == Resources.StringTable.GetString2(40668) || strText == Resources.StringTable.GetString2(40682))
            {
                mode = CircleCommandMode.Circle;
                lastCommand = Resources.StringTable.GetString2(40668);
                subTools[(int)mode].InitialAction(pInterpreter);
                return;
            }
            else if (mode != CircleCommandMode.FreeHandDraw)
            {                          
                subTools[(int)mode].InputText(strText, pInterpreter);
                return;
                
                
            }
            else
            {
                pInterpreter.RaiseUpdateBigDisplayBox(Resources.StringTable.GetString2(40700));
            }
            return;
        }

        public override void OnMouseDown(sdDrawArea pView, sdMouseEventArgs pE)
        {
            subTools[(int)mode].OnMouseDown(pView, pE);
        }

        public override void OnMouseMove(sdDrawArea pView, sdMouseEventArgs pE)
        {
            subTools[(int)mode].OnMouseMove(pView, pE);
        }

        public override void OnMouseUp(sdDrawArea pView, sdMouseEventArgs pE)
        {
            subTools[(int)mode].OnMouseUp(pView, pE);
        }

        public override void KeyDown(sdDrawArea pView, sdKeyEventArgs pE)
        {
            subTools[(int)mode].KeyDown(pView, pE);
        }


    }

}
