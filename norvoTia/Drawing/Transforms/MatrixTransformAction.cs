/*
 * Records an undoable geometric transform of a fixed set of drawing objects: Redo applies the
 * stored matrix to each object and Undo applies its inverse. After changing each object's geometry
 * it rebuilds it, with RegenAll for objects implementing IRegenAll and Regen for the rest. The
 * draw area is refreshed once after the whole set. Undo and Redo each run the base DrawingAction
 * step first.
 */
using System.Collections.Generic;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Drawing.Transforms;
using UndoBase;
using Licensing3;

namespace Drawing.Transforms
{
	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal class MatrixTransformAction : DrawingAction
	{
		private sdDrawArea drawArea;

		private List<sdBase> objects;

		private sdMatrix transform;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixTransformAction(List<sdBase> objects, sdMatrix transform, sdDrawArea drawArea)
			: base(drawArea)
		{
			// Copying the list means later additions or removals in the caller's list do not
			// change which objects get transformed; the objects themselves are shared.
			this.objects = new List<sdBase>();
			this.objects.AddRange(objects);
			this.transform = new sdMatrix(transform.mat);
			this.drawArea = drawArea;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Redo()
		{
			base.Redo();
			ApplyTransform(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Undo()
		{
			base.Undo();
			ApplyTransform(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Register()
		{
			base.Register();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransform(bool inverse)
		{
			if (inverse)
			{
				// The inverse is computed again from the stored matrix on every Undo.
				sdMatrix matrix = transform.Inverse();
				for (int i = 0; i < objects.Count; i++)
				{
					objects[i].ApplyMatrix(matrix);
					if (objects[i] is norvoTia.Interface.IRegenAll)
					{
						((objects[i] as norvoTia.Interface.IRegenAll)).RegenAll();
					}
					else
					{
						objects[i].Regen();
					}
				}
			}
			else
			{
				for (int j = 0; j < objects.Count; j++)
				{
					objects[j].ApplyMatrix(transform);
					if (objects[j] is norvoTia.Interface.IRegenAll)
					{
						((objects[j] as norvoTia.Interface.IRegenAll)).RegenAll();
					}
					else
					{
						objects[j].Regen();
					}
				}
			}
			// One refresh after all objects, not one per object.
			drawArea.Refresh();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MatrixTransformAction()
		{
			LicenseManager.Validate(typeof(MatrixTransformAction));
		}
	}
}
