/*
 * Records the removal of a set of table entries (blocks, dimension styles, layers, line types and
 * text styles) from a draw area as one undoable drawing action. Redo and Undo each call the base
 * class and then ApplyTables, which removes or re-adds every stored entry across all five tables
 * and then redraws once. The constructor fixes the set of entries, and Dispose releases each of
 * them and empties the lists.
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

namespace TableImport
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class PurgeOperation : UndoBase.DrawingAction
	{
		private sdDrawArea drawArea;

		private sdMatrix matrix;

		private List<sdBlock> blocks;

		private List<sdDimStyle> dimStyles;

		private List<sdLayer> layers;

		private List<sdLineType> lineTypes;

		private List<sdTextStyle> textStyles;

		/// <summary>
		/// Each of the five lists is copied into a fresh list, so later changes to the caller's
		/// lists do not change what this action removes and restores. A null list makes AddRange
		/// throw an ArgumentNullException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PurgeOperation(List<sdBlock> blocks, List<sdDimStyle> dimStyles, List<sdLayer> layers, List<sdLineType> lineTypes, List<sdTextStyle> textStyles, sdDrawArea drawArea) : base(drawArea)
		{
			this.blocks = new List<sdBlock>();
			this.dimStyles = new List<sdDimStyle>();
			this.layers = new List<sdLayer>();
			this.lineTypes = new List<sdLineType>();
			this.textStyles = new List<sdTextStyle>();
			this.blocks.AddRange(blocks);
			this.dimStyles.AddRange(dimStyles);
			this.layers.AddRange(layers);
			this.lineTypes.AddRange(lineTypes);
			this.textStyles.AddRange(textStyles);
			this.drawArea = drawArea;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PurgeOperation()
		{
			// Validates the license once, before the type is first used. A LicenseException from
			// LicenseManager.Validate stops the type from being used without a valid license.
			LicenseManager.Validate(typeof(PurgeOperation));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Redo()
		{
			base.Redo();
			this.ApplyTables(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Undo()
		{
			base.Undo();
			this.ApplyTables(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Register()
		{
			base.Register();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTables(bool undo)
		{
			if (undo)
			{
				// Undo re-adds every purged entry. Blocks go into Blocks.Blocks keyed by their own
				// Name, and their visibility flag is cleared as for other restored objects.
				for (int i = 0; i < this.blocks.Count; i++)
				{
					this.drawArea.Blocks.Blocks.Add(this.blocks[i].Name, this.blocks[i]);
					this.blocks[i].SetVisibilityFlag(false);
				}
				for (int i = 0; i < this.dimStyles.Count; i++)
				{
					this.drawArea.DimStyles.DimStyleList.Add(this.dimStyles[i]);
				}
				for (int i = 0; i < this.layers.Count; i++)
				{
					this.drawArea.Layers.Add(this.layers[i]);
				}
				for (int i = 0; i < this.lineTypes.Count; i++)
				{
					this.drawArea.LineTypes.Add(this.lineTypes[i]);
				}
				for (int i = 0; i < this.textStyles.Count; i++)
				{
					this.drawArea.TextStyles.FontStyles.Add(this.textStyles[i]);
				}
			}
			else
			{
				// Redo removes the same entries again, so undo and redo can alternate any number
				// of times over one fixed set.
				for (int i = 0; i < this.blocks.Count; i++)
				{
					// Blocks are removed through the Blocks table itself, while undo adds them to
					// the inner Blocks.Blocks collection by name.
					this.drawArea.Blocks.Remove(this.blocks[i]);
				}
				for (int i = 0; i < this.dimStyles.Count; i++)
				{
					this.drawArea.DimStyles.DimStyleList.Remove(this.dimStyles[i]);
				}
				for (int i = 0; i < this.layers.Count; i++)
				{
					this.drawArea.Layers.Remove(this.layers[i]);
				}
				for (int i = 0; i < this.lineTypes.Count; i++)
				{
					// Line types are removed from LineTypeList inside the table, while undo adds
					// them through LineTypes.Add.
					this.drawArea.LineTypes.LineTypeList.Remove(this.lineTypes[i]);
				}
				for (int i = 0; i < this.textStyles.Count; i++)
				{
					this.drawArea.TextStyles.FontStyles.Remove(this.textStyles[i]);
				}
			}
			// One refresh after all tables have changed, not one per entry.
			this.drawArea.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			// Each kind of entry is released in its own way: blocks and line types are disposed,
			// dimension styles release their references and layers are released. Text styles are
			// handled in the loop below.
			for (int i = 0; i < this.blocks.Count; i++)
			{
				this.blocks[i].Dispose();
			}
			for (int i = 0; i < this.dimStyles.Count; i++)
			{
				this.dimStyles[i].ReleaseReferences();
			}
			for (int i = 0; i < this.layers.Count; i++)
			{
				this.layers[i].Release();
			}
			for (int i = 0; i < this.lineTypes.Count; i++)
			{
				this.lineTypes[i].Dispose();
			}
			for (int i = 0; i < this.textStyles.Count; i++)
			{
				// Text styles are released from the draw area's renderer, so the draw area must
				// still exist when this action is disposed.
				this.textStyles[i].ReleaseFromRenderer(this.drawArea.Renderer);
			}
			// The lists are cleared only after every entry has been released. A second Dispose
			// call therefore loops over empty lists and releases nothing twice.
			this.blocks.Clear();
			this.dimStyles.Clear();
			this.layers.Clear();
			this.lineTypes.Clear();
			this.textStyles.Clear();
			base.Dispose();
		}
	}
}
