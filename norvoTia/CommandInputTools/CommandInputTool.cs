using System.ComponentModel;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Tools;
using norvoTia.Utility;

namespace CommandInputTools
{
	/// <summary>
	/// Summary description for CommandInputTool.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class CommandInputTool : sdTool
	{
		private RubberRecord rubber;

		public CommandInputTool()
		{
		}

		static CommandInputTool()
		{
			LicenseManager.Validate(typeof(CommandInputTool));
		}

		/// <summary>
		/// Mouse Down event handler.
		/// </summary>
		public override void OnMouseDown(sdDrawArea v, sdMouseEventArgs e)
		{                       			
			
		}


		/// <summary>
		/// Mouse Up event handler.
		/// </summary>
		public override void OnMouseUp(sdDrawArea v, sdMouseEventArgs e)
		{
			
		}


		/// <summary>
		/// Mouse Move event handler.
		/// </summary>
		public override void OnMouseMove(sdDrawArea v, sdMouseEventArgs e)
		{
			
		}


		/// <summary>
		/// Key Down event handler.
		/// </summary>
		public override void KeyDown(sdDrawArea v, sdKeyEventArgs e)
		{
			if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
			{
				InitializeDrawing(v);
			}
		}

		/// <summary>
		/// subroutine to deal with the string value.
		/// </summary>
		public override void InputText(string InputString, sdInterpreter i)
		{
			sdDrawArea v = i.doc;
			bool isInitializeDrawing = true;
			// Each command has two accepted strings, checked pairwise.
			if (InputString == Resources.StringTable.GetString2(41810)
				|| InputString == Resources.StringTable.GetString2(35436))
			{
				v.ZoomAll();
				v.Refresh();
			}
			else if (InputString == Resources.StringTable.GetString2(41820)
				|| InputString == Resources.StringTable.GetString2(23262))
			{
				// Goes back to the view saved in the document's view history before the last
				// zoom or pan; RestoreView redraws itself, so the refresh the others do is skipped.
				v.Document.RestoreView();
			}
			else if (InputString == Resources.StringTable.GetString2(37012)
				|| InputString == Resources.StringTable.GetString2(23262))
			{
				// A synthetic left event at the last mouse position with a step of 1 zooms in one
				// step there; -1 below zooms out.
				sdMouseEventArgs e = new sdMouseEventArgs(ButtonEnum.Left, 0, v.lastMouseArgs.X, v.lastMouseArgs.Y, 1);
				v.ZoomAtPoint(e, v.ActiveView);
				v.Refresh();
			}
			else if (InputString == Resources.StringTable.GetString2(41840)
				|| InputString == Resources.StringTable.GetString2(37666))
			{
				sdMouseEventArgs e = new sdMouseEventArgs(ButtonEnum.Left, 0, v.lastMouseArgs.X, v.lastMouseArgs.Y, -1);
				v.ZoomAtPoint(e, v.ActiveView);
				v.Refresh();
			}
			else if (InputString == Resources.StringTable.GetString2(41850)
				|| InputString == Resources.StringTable.GetString2(39158))
			{
				// The tool is kept active because control passes to another command, which sets
				// its own last-command value.
				isInitializeDrawing = false;
				v.SetCommandDrawEx(Resources.StringTable.GetString2(27324));
				v.LastCommand = Resources.StringTable.GetString2(26826);
			}
			else
			{
				// Unknown input shows a message and leaves the tool active so the user can type
				// again.
				i.RaiseUpdateBigDisplayBox(Resources.StringTable.GetString2(41866));		
				isInitializeDrawing = false;
			}

			// Reset only after a command has finished here.
			if(isInitializeDrawing)
				InitializeDrawing(v);
		}

		/// <summary>
		/// It is an behavior when the tool executes. It prints a guide message.
		/// </summary>
		public override void InitialAction(sdInterpreter i)
		{
			// Shown when the tool starts, asking for a command.
			i.RaiseUpdateBigDisplayBox(Resources.StringTable.GetString2(41900));		
		}
	}
}
