using norvoTia.SymbolTable;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using norvoTia.Objects;
using System.ComponentModel;
using norvoTia.Professional;

namespace Layout
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	class StackLayout
	{

		public int GapCount;
		internal List<Layers2.MTextNode> Items;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public StackLayout()
		{
			this.Items = new List<Layers2.MTextNode>();
		}

		/// <summary>
		/// Gets the maximum depth of all the columns in the container.
		/// </summary>
		/// <returns>The maximum depth of all the columns in the container.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetMaxDepth()
		{
			if (Items.Count == 0)
			{
				return 0;
			}


			double maxy = 0;
			Layers2.MTextNode mtext = Items[0];

			// Seeded from the first item and kept when a later y is smaller, so the result is the
			// lowest first-vertex y of all items, including negative values.
			maxy = mtext.TextObject.VertexList[0].y;

			for (int i = 1; i < Items.Count; i++)
			{
				mtext = Items[i];
				double y = mtext.TextObject.VertexList[0].y;

				if (y < maxy)
				{
					maxy = y;
				}
			}

			return maxy;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public Layers2.MTextNode FindTallestText(sdBitTextStyle style)
		{
			if (Items.Count == 0) return null;

			Layers2.MTextNode mtext = Items[0];
			double th;

			// The comparison is strict, so if several items tie the earliest one wins.
			th = style.GetTextHeight(Items[0].Text);
			for (int i = 1; i < Items.Count; i++)
			{
				double tl = style.GetTextHeight(Items[i].Text);
				if (tl > th)
				{
					th = tl;
					mtext = Items[i];
				}
			}
			return mtext;
		}

		/// <summary>
		/// Gets the item with the maximum height in the container.
		/// </summary>
		/// <returns>Returns the item with the maximum height.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Layers2.MTextNode FindTallest()
		{
			if (Items.Count == 0) return null;
			Layers2.MTextNode mt = Items[0];

			// Uses the measured object height, not the style's text height, so results can differ
			// from FindTallestText.
			double th = Items[0].TextObject.Height;
			for (int i = 1; i < Items.Count; i++)
			{
				double tl = Items[i].TextObject.Height;
				if (tl > th)
				{
					th = tl;
					mt = Items[i];
				}
			}
			return mt;
		}

		/// <summary>
		/// Gets the maximum height of text in the container.
		/// </summary>
		/// <returns>Returns the maximum height of all text in the container.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetNegativeTextHeight(sdBitTextStyle style)
		{
			if (Items.Count == 0)
			{
				return 0;
			}

			double h;

			Layers2.MTextNode mtext = Items[0];
			h = style.GetTextHeight(mtext.Text);

			for (int i = 1; i < Items.Count; i++)
			{
				mtext = Items[i];
				double l = style.GetTextHeight(mtext.Text);
				if (l > h)
				{
					h = l;
				}
			}

			// Negated because rows stack downward. An empty container gives 0.
			return -h;

		}
		/// <summary>
		/// Gets the maximum height of all the text in the container.
		/// </summary>
		/// <returns>Returns the maximum height of text in the container.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetNegativeHeight()
		{
			if (Items.Count == 0)
			{
				return 0;
			}


			double h;

			Layers2.MTextNode mtext = Items[0];
			h = mtext.TextObject.Height;

			for (int i = 1; i < Items.Count; i++)
			{
				mtext = Items[i];
				double l = mtext.TextObject.Height;
				if (l > h)
				{
					h = l;
				}
			}

			return -h;
		}

		/// <summary>
		/// Positions all the items in the container at the given offset.
		/// </summary>
		/// <param name="yOffset"></param>
		/// <param name="globalScale"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double ArrangeItems(double yOffset, double globalScale)
		{
			GetMaxDepth();
			double th = GetNegativeHeight();
			// Example: tallest height 2, GapCount 3, globalScale 1 gives 2 * 3 * 5/3 = 10,
			// returned as -10.
			double colspace = Math.Abs(th) * GapCount * (5d / 3d) * globalScale;
			Layers2.MTextNode mtext = null;

			for (int i = 0; i < Items.Count; i++)
			{
				mtext = Items[i];
				mtext.OffsetY = yOffset;
				// Each item moves down by the same spacing that is returned. For example, tallest
				// height 2, GapCount 3 and scale 1 move each item down by 10.
				mtext.OffsetY -= colspace;

			}

			return -colspace;
		}

		/// <summary>
		/// Positions all the items in the container, aligned by their text height.
		/// </summary>
		/// <param name="yOffset"></param>
		/// <param name="globalScale"></param>
		/// <param name="ClearTop"></param>
		/// <param name="ExtraLineThickness"></param>
		/// <param name="ExtraThicknessScale"></param>
		/// <param name="style"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double StackWithText(double yOffset, double globalScale, ref double ClearTop, double ExtraLineThickness, double ExtraThicknessScale, sdBitTextStyle style)
		{

			//Is the top for this text container set?
			if (ClearTop == 0 && GapCount > 0)
			{
				//No, set it.
				if (yOffset == 0)
				{
					// ClearTop is seeded only for the first row (yOffset 0), when it is still zero
					// and there are gaps. Later rows inherit it from the previous call.
					ClearTop = ExtraLineThickness;
				}
			}

			//How many columns will be printed between the top border and the last border
			int sc = GapCount - 1;

			//Never fewer than zero
			if (sc < 0)
			{
				sc = 0;
			}
			// Example: ClearTop -4 from the previous row, GapCount 3 and scale 1 give sc 2 and
			// spacing 4 * 2 * 5/3 ≈ 13.33. GapCount 0 or 1 gives no spacing.
			double colspace = Math.Abs(ClearTop) * sc * (5d / 3d) * globalScale;

			//Find the MText Item with the longest string.
			Layers2.MTextNode mtext = FindTallestText(style);
			// This is null only when Items is empty, and then the loop below never dereferences
			// it.
			Layers2.MTextNode mtext_entry = null;

			//Push each item in the table (each row) into the cells.  Do this even for the last row as it might have decimals.
			//These need to be pushed down accordingly.
			for (int i = 0; i < Items.Count; i++)
			{
				mtext_entry = Items[i];
				mtext_entry.OffsetY = 0;
				mtext_entry.OffsetY = yOffset;
				mtext_entry.OffsetY -= colspace;
				if (mtext_entry != mtext)
				{
					//Move it up so it is aligned with the table item with the longest string
					double yOff = -style.GetTextHeight(mtext.Text) + style.GetTextHeight(mtext_entry.Text);
					// yOff is the item's own height minus the tallest height, so it is zero or
					// negative. Example: tallest 5 and own 3 push the item down by 2, which lines
					// it up with the tallest item.
					mtext_entry.OffsetY += yOff;
				}
			}

			//Get the current height of the current text container
			double th2 = GetNegativeTextHeight(style);

			// Passes this row's negative text height back to the caller, so the next row's spacing
			// is based on it.
			ClearTop = th2;

			// Border thickness is 0.6 * |ExtraThicknessScale| * globalScale. For example, 2 and 1
			// give 1.2.
			double extrathickness = Math.Abs(ExtraThicknessScale) * 1 * 0.6 * globalScale;
			// The negative total is how far the caller moves yOffset down for the next row.
			return -(
				Math.Abs(th2)			//Thickness of the text
				+ Math.Abs(extrathickness)	//Thickness of the lower cell border
				+ colspace				//Spacing between the text and the lower cell border
				);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double StackWithHeight(double yOffset, double globalScale, ref double ClearTop, double MinCellHeight, double minCellDepth)
		{

			//Is the top for this text container set?
			if (ClearTop == 0 && GapCount > 0)
			{
				//No, set it.
				if (yOffset == 0)
				{
					// Same seeding rule as StackWithText, but the first row's top comes from
					// MinCellHeight.
					ClearTop = MinCellHeight;
				}
			}

			//How many columns will be printed between the top border and the last border
			int sc = GapCount - 1;


			//Never fewer than zero
			if (sc < 0)
			{
				sc = 0;
			}
			// Same spacing rule as StackWithText: |ClearTop| * max(GapCount - 1, 0) * 5/3 *
			// globalScale.
			double colspace = Math.Abs(ClearTop) * sc * (5d / 3d) * globalScale;

			//Find the MText Item with the longest string.
			Layers2.MTextNode mtext = FindTallest();
			Layers2.MTextNode mtext_entry = null;

			//Push each item in the table (each row) into the cells.  Do this even for the last row as it might have decimals.
			//These need to be pushed down accordingly.
			for (int i = 0; i < Items.Count; i++)
			{
				mtext_entry = Items[i];
				mtext_entry.OffsetY = 0;
				mtext_entry.OffsetY = yOffset;
				mtext_entry.OffsetY -= colspace;
				if (mtext_entry != mtext)
				{
					//Move it up so it is aligned with the table item with the longest string
					double yOff = -mtext.TextObject.Height + mtext_entry.TextObject.Height;
					mtext_entry.OffsetY += yOff;
				}

			}

			//Get the current height of the current text container
			double th2 = GetNegativeHeight();

			ClearTop = th2;

			// Here the border depends only on minCellDepth. For example, depth 2 and scale 1 give
			// 1.2.
			double dmtextlinethickness = Math.Abs(minCellDepth) * 1 * 0.6 * globalScale;
            return -(
                Math.Abs(th2)			//Thickness of the text
                + Math.Abs(dmtextlinethickness)	//Thickness of the lower cell border
                + colspace				//Spacing between the text and the lower cell border
                );
		}

		/// <summary>
		/// Positions the all the MText items within this container.
		/// </summary>
		/// <param name="yOffset"></param>
		/// <param name="globalScale"></param>
		/// <param name="ClearTop"></param>
		/// <param name="MinCellHeight"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double StackByHeight(double yOffset, double globalScale, ref double ClearTop, double MinCellHeight)
		{


			//Is the top for this text container set?
			if (ClearTop == 0 && GapCount > 0)
			{
				//No, set it.
				if (yOffset == 0)
				{
					ClearTop = MinCellHeight;
				}
			}

			// Multiplies by the full GapCount, not GapCount - 1. Example: ClearTop -3, GapCount 2
			// and scale 1 give 10.
			double colspace = Math.Abs(ClearTop) * GapCount * (5d / 3d) * globalScale;

			//Find the MText Item with the longest string.
			Layers2.MTextNode mtext = FindTallest();
			Layers2.MTextNode mtext_entry = null;

			//Push each item in the table (each row) into the cells.  Do this even for the last row as it might have decimals.
			//These need to be pushed down accordingly.
			for (int i = 0; i < Items.Count; i++)
			{
				mtext_entry = Items[i];
				mtext_entry.OffsetY = yOffset;
				mtext_entry.OffsetY -= colspace;
				if (mtext_entry != mtext)
				{
					//Move it up so it is aligned with the table item with the longest string
					double yOff = -mtext.TextObject.Height + mtext_entry.TextObject.Height;
					mtext_entry.OffsetY += yOff;
				}

			}

			//Get the current height of the current text container
			double th2 = GetNegativeHeight();

			// From here on ClearTop holds this row's negative height, and the border below is
			// computed from it.
			ClearTop = th2;

			// Border is 0.6 * |height| * GapCount * globalScale. Example: height 3, GapCount 2 and
			// scale 1 give 3.6. With GapCount 0 there is no border term.
			double dmtextlinethickness = Math.Abs(ClearTop) * GapCount * 0.6 * globalScale;
            // As in the other stack methods, the spacing term is added to the returned advance.
            return -(
                Math.Abs(th2)			//Thickness of the text
                + Math.Abs(dmtextlinethickness)	//Thickness of the lower cell border
                + colspace				//Spacing between the text and the lower cell border
                );
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StackLayout()
		{
			// Validated once, before the first instance or static use.
			LicenseManager.Validate(typeof(StackLayout));
		}
	}
}
