/*
 * Undoable record of one vertex moved on a drawing object. The caller passes the vertex position
 * from before the move, and the constructor reads the current position as the moved one. Undo and
 * Redo each run the base action first, then ApplyVertex writes the matching position back,
 * regenerates the object and repaints the draw area.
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

namespace VertexEdit
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class MoveObjectOperation : UndoBase.DrawingAction
	{
		private sdDrawArea drawArea;

		private sdBase target;

		private Point3D originalVertex;

		private Point3D movedVertex;

		private int vertexIndex;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MoveObjectOperation(sdBase target, sdDrawArea drawArea, Point3D originalVertex, int vertexIndex) : base(drawArea)
		{
			this.target = target;
			this.drawArea = drawArea;
			this.originalVertex = originalVertex;
			// This read happens at construction, so the move must already be applied; built
			// earlier, both stored positions would match and undo would change nothing.
			this.movedVertex = this.target.GetVertex(vertexIndex);
			this.vertexIndex = vertexIndex;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MoveObjectOperation()
		{
			LicenseManager.Validate(typeof(MoveObjectOperation));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Redo()
		{
			base.Redo();
			this.ApplyVertex(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Undo()
		{
			base.Undo();
			this.ApplyVertex(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Register()
		{
			base.Register();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyVertex(bool undo)
		{
			if (undo)
			{
				this.target.SetWorldVertex(this.vertexIndex, this.originalVertex);
			}
			else
			{
				this.target.SetWorldVertex(this.vertexIndex, this.movedVertex);
			}
			// IRegenAll objects get RegenAll here instead of the plain Regen call.
			if (this.target is IRegenAll)
			{
				(this.target as IRegenAll).RegenAll();
			}
			else
			{
				this.target.Regen();
			}
			this.drawArea.Refresh();
		}
	}
}
