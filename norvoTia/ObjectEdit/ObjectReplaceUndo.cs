/*
 * Records the replacement of one drawing object by a list of result objects as an undoable drawing
 * action. Redo and Undo each call the base class first and then ApplyObjects, which either swaps
 * the results in for the source or puts the source back in place of the results, and ends with one
 * redraw of the draw area. The action keeps its own copy of the result list and disposes those
 * objects when it is disposed.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.Resources;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Interface;
using norvoTia.sdGeometry;
using norvoTia;
using norvoTia.SymbolTable;
using System.Collections.Generic;

namespace ObjectEdit
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ObjectReplaceUndo : UndoBase.DrawingAction
	{
		private sdDrawArea drawArea;

		private List<sdBase> resultObjects;

		private sdMatrix matrix;

		private sdBase sourceObject;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectReplaceUndo(sdBase sourceObject, List<sdBase> resultObjects, sdDrawArea drawArea) : base(drawArea)
		{
			// Copied so the caller can reuse or clear its list without changing which objects this
			// action adds and removes.
			this.resultObjects = new List<sdBase>(resultObjects);
			this.sourceObject = sourceObject;
			this.drawArea = drawArea;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ObjectReplaceUndo()
		{
			// Runs once, before the type is first used; LicenseManager.Validate throws a
			// LicenseException when no valid license is granted, so the type cannot be used
			// without one.
			LicenseManager.Validate(typeof(ObjectReplaceUndo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Redo()
		{
			base.Redo();
			this.ApplyObjects(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Undo()
		{
			base.Undo();
			this.ApplyObjects(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Register()
		{
			base.Register();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyObjects(bool undo)
		{
			if (undo)
			{
				// Undo takes the replacement objects out and puts the single source object back.
				this.drawArea.RemoveObjectsFast(this.resultObjects);
				this.sourceObject.SetVisibilityFlag(false);
				this.drawArea.AddObject(this.sourceObject);
			}
			else
			{
				// Redo adds each result, visibility flag cleared, before removing the source.
				for (int i = 0; i < this.resultObjects.Count; i++)
				{
					this.resultObjects[i].SetVisibilityFlag(false);
					this.drawArea.AddObject(this.resultObjects[i]);
				}
				this.drawArea.RemoveObj(this.sourceObject);
			}
			this.drawArea.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			for (int i = 0; i < this.resultObjects.Count; i++)
			{
				// Dispose(true) is called on the result objects only, and the source object is
				// left alone here.
				this.resultObjects[i].Dispose(true);
			}
			base.Dispose();
		}
	}
}
