using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.Resources;
using norvoTia.Main;
using ViewState;
using System.Collections.Generic;

namespace ViewHistory
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class CommandHandler
	{
		public Stack<MatrixSnapshot> snapshots;

		private sdDrawArea drawArea;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandHandler(sdDrawArea drawArea)
		{
			this.snapshots = new Stack<MatrixSnapshot>();
			this.drawArea = drawArea;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CommandHandler()
		{
			LicenseManager.Validate(typeof(CommandHandler));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SaveView(double[] matrix)
		{
			// Isometric views are never saved; false tells the caller nothing was pushed.
			if (this.drawArea.ActiveView.Projection == norvoTia.External.Rendering.ProjType.Perspective)
			{
				return false;
			}
			// Cloned so later changes to the caller's array do not alter the saved view.
			MatrixSnapshot item = new MatrixSnapshot
			{
				Matrix = (double[])matrix.Clone()
			};
			// A matrix equal to the one on top is not pushed again, so repeated identical views
			// take one step back.
			if (this.snapshots.Count > 0)
			{
				MatrixSnapshot previousViewMatrix = this.snapshots.Peek();
				if (previousViewMatrix.Matrix != null && previousViewMatrix.Matrix.SequenceEqual(item.Matrix))
				{
					return false;
				}
			}
			this.snapshots.Push(item);
			return true;
		}

		/// <summary>
		/// The mirror command. Like the other edit actions it runs through the object edit tool
		/// in the MainEx slot: the tool takes the Mirror action, and once the selection is
		/// confirmed (Enter) it hands the selected objects to the transform tool in mirror mode.
		/// ExecuteCommand returns right after this, so the interpreter makes that tool active.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Mirror()
		{
			this.drawArea.ActiveTool = norvoTia.Constants.DrawToolType.MainEx;
			this.drawArea.Tools[(int)norvoTia.Constants.DrawToolType.MainEx].Attach(norvoTia.Constants.ExAction.Mirror, this.drawArea);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanUndo()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RestoreView()
		{
			// Isometric views are not restored either, and the stack is left as it is.
			if (this.drawArea.ActiveView.Projection == norvoTia.External.Rendering.ProjType.Perspective)
			{
				return;
			}
			if (this.snapshots.Count > 0)
			{
				// Popping removes the snapshot, so each saved view is restored once; an empty
				// stack does nothing.
				MatrixSnapshot snapshot = this.snapshots.Pop();
				if (snapshot != null)
				{
					this.drawArea.ActiveView.SetMatrixView(snapshot.Matrix);
					this.drawArea.Refresh();
				}
			}
		}
	}
}
