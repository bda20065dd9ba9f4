/*
 * Computes vertical offsets for a group of text labels that share one level count. A label's
 * height is measured either from its rendered bitmap (BitmapText.Height) or by a text style
 * applied to its string, and the group picks its tallest member by that measure. The placement
 * methods set each label's OffsetY to baseOffset minus a spacing that grows with LevelCount, line
 * height and scale. They then reduce the OffsetY of every label other than the tallest by how much
 * shorter it is. Each returns a negative extent for the group, and the ref variants overwrite
 * lineHeight with the group's negated maximum height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using Microsoft.Win32;
using System.Windows.Forms;
namespace Labeling {
    /// <summary>
    /// The static constructor validates this license before the type is first used, so
    /// LicenseManager.Validate can throw at that point if no valid license is found.
    /// </summary>
    [System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    internal class LabelGroup {
        /// <summary>
        /// Number of levels used to scale the vertical spacing; the Place methods treat a value of
        /// zero or less as no level spacing.
        /// </summary>
        public int LevelCount;
        /// <summary>
        /// Labels are read and have their OffsetY changed in place, so edits made here are seen by
        /// whoever else holds the same nodes.
        /// </summary>
        internal System.Collections.Generic.List<LabelModel.TextNode> labels;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LabelGroup() {
            this.labels = new System.Collections.Generic.List<LabelModel.TextNode>();
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static LabelGroup() {
            System.ComponentModel.LicenseManager.Validate(typeof(LabelGroup));
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetMinAnchorY() {
            if (this.labels.Count == 0) {
                return 0;
            }
            double value;
            value = 0;
            {
                LabelModel.TextNode node = this.labels[0];
                value = node.BitmapText.VertexList[0].y;
            }

            int i;
            for(i = 1; i < this.labels.Count; i += 1)
                {
                    LabelModel.TextNode node;
                    double z;
                    node = this.labels[i];
                    z = node.BitmapText.VertexList[0].y;
                if(z < value)
                {
                    value = z;
                }

                }

            return value;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LabelModel.TextNode FindTallestTextLabel(norvoTia.SymbolTable.sdBitTextStyle textStyle) {
            if (this.labels.Count == 0) {
                return null;
            }
            double maxHeight;
            LabelModel.TextNode result = null;
            result = this.labels[0];
            maxHeight = textStyle.GetTextHeight(labels[0].Text);
            int i;
            for(i = 1; i < this.labels.Count; i += 1)
                {
                double z;
                z = textStyle.GetTextHeight(labels[i].Text);
                if(z > maxHeight)
                {
                    maxHeight = z;
                    result = this.labels[i];
                }

                }

            return result;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LabelModel.TextNode FindHighestLabel() {
            if (this.labels.Count == 0) {
                return null;
            }
            LabelModel.TextNode result = null;
            double maxHeight;
            result = this.labels[0];
            maxHeight = this.labels[0].BitmapText.Height;
            int i;
            for(i = 1; i < this.labels.Count; i += 1)
                {
                double z;
                z = this.labels[i].BitmapText.Height;
                if(z > maxHeight)
                {
                    maxHeight = z;
                    result = this.labels[i];
                }

                }

            return result;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetNegativeMaxTextHeight(norvoTia.SymbolTable.sdBitTextStyle textStyle) {
            if (this.labels.Count == 0) {
                return 0;
            }
            double result;
            LabelModel.TextNode node;
            result = 0;
            node = this.labels[0];
            result = textStyle.GetTextHeight(node.Text);
            int i;
            for(i = 1; i < this.labels.Count; i += 1)
                {
                node = this.labels[i];
                double z;
                z = textStyle.GetTextHeight(node.Text);
                if(z > result)
                {
                    result = z;
                }

                }

            return -result;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetNegativeMaxHeight() {
            if (this.labels.Count == 0) {
                return 0;
            }
            double result;
            LabelModel.TextNode node;
            result = 0;
            node = this.labels[0];
            result = node.BitmapText.Height;
            int i;
            for(i = 1; i < this.labels.Count; i += 1)
                {
                node = this.labels[i];
                double z;
                z = node.BitmapText.Height;
                if(z > result)
                {
                    result = z;
                }

                }

            return -result;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal double ArrangeLabels(double baseOffset, double scale) {
            this.GetMinAnchorY();
            double maxHeight;
            double totalSpacing;
            LabelModel.TextNode node;
            maxHeight = this.GetNegativeMaxHeight();
            // With a max height of 12, LevelCount 2 and scale 1 this is 12 * 2 * 1.6667 = 40, and
            // the method returns -40.
            totalSpacing = System.Math.Abs(maxHeight) * LevelCount * 1.6666666666666667 * scale;
            node = null;
            int i;
            for(i = 0; i < this.labels.Count; i += 1)
                {
                node = this.labels[i];
                node.OffsetY = baseOffset;
                // This shift uses only LevelCount and scale, not the label height, so with the
                // same numbers each label sits about 3.33 below baseOffset.
                node.OffsetY -= LevelCount * 1.6666666666666667 * scale;
                }

            return -totalSpacing;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal double PlaceLabelsByTextHeight(double baseOffset, double scale, ref double lineHeight, double defaultLineHeight, double gap, norvoTia.SymbolTable.sdBitTextStyle textStyle) {
            // The default is applied only on the first, untouched call: lineHeight still 0, at
            // least one level, and no base offset yet.
            if((lineHeight == 0) && (LevelCount > 0) && (baseOffset == 0))
            {
                lineHeight = defaultLineHeight;
            }

            double levels;
            double spacing;
            int index;
            double heightDiff;
            double maxTextHeight;
            double gapOffset;
            LabelModel.TextNode tallest;
            LabelModel.TextNode node;
            // Spacing counts the levels above the first, so LevelCount 1 or 0 gives no extra
            // spacing.
            levels = LevelCount - 1;
            if(levels < 0)
            {
                levels = 0;
            }

            // Example: default 10, LevelCount 3, scale 1 gives 10 * 2 * 1.6667 = 33.33.
            spacing = System.Math.Abs(lineHeight) * levels * 1.6666666666666667 * scale;
            tallest = FindTallestTextLabel(textStyle);
            node = null;
            for(index = 0; index < this.labels.Count; index += 1)
            {
                node = this.labels[index];
                node.OffsetY = 0;
                node.OffsetY = baseOffset;
                node.OffsetY -= spacing;
                // The tallest label keeps baseOffset - spacing, and any other label is offset by
                // its height minus the tallest height, a value of zero or less. With heights 12
                // and 8, the second label ends 4 lower, at -37.33.
                if(!object.ReferenceEquals(node, tallest))
                {
                    // The tallest label cannot be null here, because the loop only runs when the
                    // list is non-empty.
                    heightDiff = -textStyle.GetTextHeight(tallest.Text) + textStyle.GetTextHeight(node.Text);
                    node.OffsetY += heightDiff;
                }

            }

            maxTextHeight = this.GetNegativeMaxTextHeight(textStyle);
            // Writing back the negated maximum makes a ref variable carry this group's height into
            // the next call; the sign is harmless because spacing takes Math.Abs of it.
            lineHeight = maxTextHeight;
            gapOffset = System.Math.Abs(gap) * 1 * 0.6 * scale;
            // Continuing the example with gap 5 gives 5 * 0.6 = 3, so the return is -(12 + 3 +
            // 33.33) = -48.33. An empty group still returns the gap and spacing terms.
            return -(System.Math.Abs(maxTextHeight) + System.Math.Abs(gapOffset) + spacing);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal double PlaceLabelsByHeight(double baseOffset, double scale, ref double lineHeight, double defaultLineHeight, double gap) {
            if((lineHeight == 0) && (LevelCount > 0) && (baseOffset == 0))
            {
                lineHeight = defaultLineHeight;
            }

            double levels;
            double spacing;
            int index;
            double heightDiff;
            double maxHeight;
            double gapOffset;
            LabelModel.TextNode highest;
            LabelModel.TextNode node;
            levels = LevelCount - 1;
            if(levels < 0)
            {
                levels = 0;
            }

            spacing = System.Math.Abs(lineHeight) * levels * 1.6666666666666667 * scale;
            highest = FindHighestLabel();
            node = null;
            for(index = 0; index < this.labels.Count; index += 1)
            {
                node = this.labels[index];
                node.OffsetY = 0;
                node.OffsetY = baseOffset;
                node.OffsetY -= spacing;
                if(!object.ReferenceEquals(node, highest))
                {
                    heightDiff = -highest.BitmapText.Height + node.BitmapText.Height;
                    node.OffsetY += heightDiff;
                }

            }

            maxHeight = this.GetNegativeMaxHeight();
            lineHeight = maxHeight;
            gapOffset = System.Math.Abs(gap) * 1 * 0.6 * scale;
            return -(System.Math.Abs(maxHeight) + System.Math.Abs(gapOffset) + spacing);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal double PlaceLabelsByBounds(double baseOffset, double scale, ref double lineHeight, double defaultLineHeight) {
            if((lineHeight == 0) && (LevelCount > 0) && (baseOffset == 0))
            {
                lineHeight = defaultLineHeight;
            }

            double spacing;
            int index;
            double heightDiff;
            double maxHeight;
            double gapOffset;
            LabelModel.TextNode highest;
            LabelModel.TextNode node;
            // Example: lineHeight 10, LevelCount 2, scale 1 gives 10 * 2 * 1.6667 = 33.33.
            spacing = System.Math.Abs(lineHeight) * LevelCount * 1.6666666666666667 * scale;
            highest = FindHighestLabel();
            node = null;
            for(index = 0; index < this.labels.Count; index += 1)
            {
                node = this.labels[index];
                node.OffsetY = baseOffset;
                node.OffsetY -= spacing;
                if(!object.ReferenceEquals(node, highest))
                {
                    heightDiff = -highest.BitmapText.Height + node.BitmapText.Height;
                    node.OffsetY += heightDiff;
                }

            }

            maxHeight = this.GetNegativeMaxHeight();
            lineHeight = maxHeight;
            // lineHeight was just overwritten, so this term uses the new maximum height: a height
            // of 12 with LevelCount 2 gives 12 * 2 * 0.6 = 14.4.
            gapOffset = System.Math.Abs(lineHeight) * LevelCount * 0.6 * scale;
            // With those numbers the method returns -(12 + 14.4) = -26.4.
            return -(System.Math.Abs(maxHeight) + System.Math.Abs(gapOffset));
        }
    }
}
