/*
 * Provides a drop-down colour editor for a property grid, for drawing objects, layers, draw areas
 * and dimension style settings. EditValue picks a row of preset colours and captions from the
 * edited instance's type, wires the mouse handlers and blocks in the editor service until the
 * drop-down closes. A click either maps its row to a colour index or, on the last row, opens
 * FormColor for a palette or true-colour pick. SetColorIndex and SetTrueColor then write straight
 * onto the instance, dispatching on its type and the property's display name. The four fields are
 * set by EditValue and read by the handlers, so the handlers rely on EditValue having run first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ColorPalettes;
using norvoTia.cForm;
using norvoTia.Constants;
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using norvoTia.SymbolTable;

namespace ColorEditors
{
	/// <summary>
	/// Names the provider that LicenseManager.Validate in the static constructor consults for this
	/// type.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ColorPickerEditor : UITypeEditor
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ColorPickerEditor()
		{
		}

        /// <summary>
        /// Asks the grid for a drop-down arrow, so EditValue hosts a control under the property
        /// rather than opening a modal window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

        /// <summary>
        /// Picks a colour that stands out against the area's top background colour: white for a
        /// black background or a null area, black otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Color GetContrastColor(sdDrawArea area)
		{
			if (area == null)
			{
				return Color.White;
			}
			// Only an exact match with Color.Black selects white, so any other dark background
			// gets black.
			if (area.BackgroundColor.TopColor == Color.Black)
			{
				return Color.White;
			}
			return Color.Black;
		}

        /// <summary>
        /// Builds and shows the colour list, then waits in DropDownControl until a mouse handler
        /// calls CloseDropDown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a context, an instance and a provider nothing is shown, and the value passes
			// straight to the base editor.
			if (context != null && context.Instance != null && provider != null)
			{
				// The service is kept in a field because the mouse handlers need it later to close
				// the drop-down.
				this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				this.editContext = context;
				// The type checks run in order and the first match wins, so a type that matches
				// more than one test gets only the first branch's colours.
				if (context.Instance is sdBase)
				{
					sdBase sdBase = context.Instance as sdBase;
					Color contrastColor = this.GetContrastColor(sdBase.document);
					// Ten swatches: black, white, palette entries 1 to 6 taken from the object's
					// document, the contrast colour and coral.
					this.colors = new Color[]
					{
						Color.Black,
						Color.White,
						IndexedColorPalette.GetColor(1, sdBase.Document),
						IndexedColorPalette.GetColor(2, sdBase.Document),
						IndexedColorPalette.GetColor(3, sdBase.Document),
						IndexedColorPalette.GetColor(4, sdBase.Document),
						IndexedColorPalette.GetColor(5, sdBase.Document),
						IndexedColorPalette.GetColor(6, sdBase.Document),
						contrastColor,
						Color.Coral
					};
				}
				else if (context.Instance is sdLayer)
				{
					sdLayer sdLayer = context.Instance as sdLayer;
					Color contrastColor = this.GetContrastColor(sdLayer.parent.drawArea);
					// Layers get six swatches and, further down, no extra rows; OnListMouseDown
					// shifts layer row numbers to make up for the missing rows.
					this.colors = new Color[]
					{
						Color.Red,
						Color.Blue,
						Color.Green,
						Color.Yellow,
						contrastColor,
						Color.Coral
					};
				}
				else if (context.Instance is sdDrawArea)
				{
					sdDrawArea sdDrawArea = context.Instance as sdDrawArea;
					Color contrastColor = this.GetContrastColor(sdDrawArea);
					// The second swatch is the area's current active line colour rather than
					// white.
					this.colors = new Color[]
					{
						Color.Black,
						sdDrawArea.ActiveLineColor.RGBColor,
						IndexedColorPalette.GetColor(1, sdDrawArea),
						IndexedColorPalette.GetColor(2, sdDrawArea),
						IndexedColorPalette.GetColor(3, sdDrawArea),
						IndexedColorPalette.GetColor(4, sdDrawArea),
						IndexedColorPalette.GetColor(5, sdDrawArea),
						IndexedColorPalette.GetColor(6, sdDrawArea),
						contrastColor,
						Color.Coral
					};
				}
				else if (context.Instance is DimensionStyleProp)
				{
					DimensionStyleProp dimensionStyleProp = context.Instance as DimensionStyleProp;
					Color contrastColor = this.GetContrastColor(dimensionStyleProp.draw);
					// Palette entries are looked up against the style's own draw area, so they
					// follow that area's palette.
					this.colors = new Color[]
					{
						Color.Black,
						Color.White,
						IndexedColorPalette.GetColor(1, dimensionStyleProp.draw),
						IndexedColorPalette.GetColor(2, dimensionStyleProp.draw),
						IndexedColorPalette.GetColor(3, dimensionStyleProp.draw),
						IndexedColorPalette.GetColor(4, dimensionStyleProp.draw),
						IndexedColorPalette.GetColor(5, dimensionStyleProp.draw),
						IndexedColorPalette.GetColor(6, dimensionStyleProp.draw),
						contrastColor,
						Color.Coral
					};
				}
				else if (context.Instance is object[])
				{
					// Multiple selections are checked only through their first element, and only
					// an sdBase first element replaces the colours; otherwise the colours from an
					// earlier call stay in place.
					object[] instances = context.Instance as object[];
					// The second swatch here is the line colour of the first object's layer.
					if (instances[0] is sdBase)
					{
						sdBase sdBase = instances[0] as sdBase;
						Color contrastColor = this.GetContrastColor(sdBase.document);
						this.colors = new Color[]
						{
							Color.Black,
							sdBase.LayerPtr.LineColor.RGBColor,
							Color.Red,
							Color.Blue,
							Color.Green,
							Color.Yellow,
							contrastColor,
							Color.Coral
						};
					}
				}
				// A new list is created on every call, so handlers from earlier drop-downs are not
				// attached to it.
				this.colorList = new ColorListBox(this.colors);
				this.colorList.AddOwnerDrawStyle();
				// Location is set here, although the list is shown by the editor service, which
				// places it under the grid row.
				this.colorList.Location = new Point(50, 100);
				this.colorList.Size = new Size(50, 140);
				// MouseDown applies the choice and MouseMove only moves the highlight, so hovering
				// changes nothing until a click.
				this.colorList.MouseDown += this.OnListMouseDown;
				this.colorList.MouseMove += this.OnListMouseMove;
				// These two captions become rows 0 and 1, the rows OnListMouseDown turns into
				// by-block and by-layer; a layer or an array never gets them.
				if (context.Instance is sdBase || context.Instance is sdDrawArea || context.Instance is DimensionStyleProp)
				{
					this.colorList.Items.Add(Resources.StringTable.GetString2(10626));
					this.colorList.Items.Add(Resources.StringTable.GetString2(10662));
				}
				// These eight captions are always added, so the last one, the row that opens the
				// colour dialog, is always the final item: index 9 with the two extra rows and
				// index 7 without them.
				this.colorList.Items.Add(Resources.StringTable.GetString2(44260));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44270));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44286));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44300));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44312));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44324));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44342));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44356));
				// Blocks until CloseDropDown is called, so every change has already been applied
				// by the time this returns.
				this.editorService.DropDownControl(this.colorList);
			}
			// The base editor returns the value unchanged; the chosen colour reaches the objects
			// through SetColorIndex or SetTrueColor, not through this return value.
			return base.EditValue(context, provider, value);
		}

        /// <summary>
        /// Returning true makes the grid call PaintValue to draw a swatch beside the property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

        /// <summary>
        /// Fills the swatch with the colour GetDisplayColor reads for this property's display name,
        /// taken from the first object when several are selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PaintValue(PaintValueEventArgs e)
		{
			Color color = default(Color);
			// For an array the swatch reflects only the first object, even if the others have
			// different colours.
			if (e.Context.Instance is object[])
			{
				object[] array = e.Context.Instance as object[];
				color = ColorPickerEditor.GetDisplayColor(array[0], e.Context.PropertyDescriptor.DisplayName);
			}
			else
			{
				color = ColorPickerEditor.GetDisplayColor(e.Context.Instance, e.Context.PropertyDescriptor.DisplayName);
			}
			e.Graphics.FillRectangle(new SolidBrush(color), e.Bounds);
			base.PaintValue(e);
		}

        /// <summary>
        /// Applies the clicked row: the last row opens FormColor, and any other row is turned into
        /// a colour index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnListMouseDown(object sender, MouseEventArgs e)
		{
			// IndexFromPoint returns -1 below the last item, which clears the selection and makes
			// the handler return without changing anything.
			int index = this.colorList.IndexFromPoint(e.X, e.Y);
			this.colorList.SelectedIndex = index;
			if (index == -1)
			{
				return;
			}
			// Compared against the live item count, so the dialog row is found whether or not the
			// two extra rows were added.
			bool isLastRow = index == this.colorList.Items.Count - 1;
			if (isLastRow)
			{
				sdBase sdBase = this.editContext.Instance as sdBase;
				// The drop-down is closed before the modal dialog opens, which also lets
				// DropDownControl in EditValue return.
				this.editorService.CloseDropDown();
				// GetDocumentFor returns null for an array, so a multiple selection opens the
				// dialog without a draw area.
				FormColor formColor = new FormColor(this.GetDocumentFor(this.editContext.Instance));
				// The dialog starts on the current line colour index only for a single sdBase; in
				// every other case it opens with its own default.
				if (sdBase != null)
				{
					formColor.SelectColor(sdBase.LineColor.ColorIndex);
				}
				if (formColor.ShowDialog() == DialogResult.OK)
				{
					// A true-colour pick goes through SetTrueColor with the RGB value; otherwise
					// the dialog's palette index goes through SetColorIndex. Either way it is
					// applied to every element when the instance is an array.
					if (formColor.IsTrueColor())
					{
						if (this.editContext.Instance is object[])
						{
							object[] instances = this.editContext.Instance as object[];
							int i = 0;
							while (i < instances.Length)
							{
								ColorPickerEditor.SetTrueColor(this.editContext.PropertyDescriptor.DisplayName, instances[i], index, formColor.selectedRGBColor);
								i++;
							}
						}
						else
						{
							ColorPickerEditor.SetTrueColor(this.editContext.PropertyDescriptor.DisplayName, this.editContext.Instance, index, formColor.selectedRGBColor);
						}
					}
					else if (this.editContext.Instance is object[])
					{
						object[] instances = this.editContext.Instance as object[];
						int i = 0;
						while (i < instances.Length)
						{
							ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, instances[i], formColor.selectedColorIndex);
							i++;
						}
					}
					else
					{
						ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, this.editContext.Instance, formColor.selectedColorIndex);
					}
				}
			}
			else
			{
				// Non-last rows map to colour indices: row 1 becomes 256 (by layer) and row N
				// becomes N-1, so row 0 gives -1, which SetColorIndex clamps to 0 (by block). For
				// example, row 3 becomes index 2. This holds only when the list has the two extra
				// rows added for sdBase, sdDrawArea and DimensionStyleProp; for sdLayer the row
				// numbers are shifted by two first.
				if (this.editContext.Instance is sdLayer)
				{
					// Example: layer row 0 becomes 2 here and 1 below, and row 1 becomes 3 and
					// then 2, so a layer never reaches 0 or 256.
					index += 2;
				}
				if (index == 1)
				{
					index = 256;
				}
				else
				{
					index--;
				}
				// The same index is written to every selected object, and the property is
				// identified by its display name.
				if (this.editContext.Instance is object[])
				{
					object[] instances = this.editContext.Instance as object[];
					int i = 0;
					while (i < instances.Length)
					{
						ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, instances[i], index);
						i++;
					}
				}
				else
				{
					ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, this.editContext.Instance, index);
				}
				this.editorService.CloseDropDown();
			}
		}

        /// <summary>
        /// Keeps the highlight under the pointer; -1 off the items clears it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnListMouseMove(object sender, MouseEventArgs e)
		{
			this.colorList.SelectedIndex = this.colorList.IndexFromPoint(e.X, e.Y);
		}

        /// <summary>
        /// Reads the RGB colour shown for one property of one object; a property name that matches
        /// no branch leaves the result black.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color GetDisplayColor(object instance, string prop)
		{
			// Any exception while reading is swallowed, and red is returned instead, so the swatch
			// turns red rather than the paint call failing.
			try
			{
				// Opaque black is the default for unknown types and for unmatched display names.
				Color color = Color.FromArgb(0, 0, 0);
				if (instance is sdBase)
				{
					// Display names are compared against string-table captions, so these captions
					// must match the names the properties show in the grid.
					bool isLineColorProp = prop == Resources.StringTable.GetString2(44238);
					if (isLineColorProp)
					{
						sdBase sdBase = instance as sdBase;
						color = sdBase.LineColor.RGBColor;
					}
					else
					{
						bool isDimLineColorProp = prop == Resources.StringTable.GetString2(44130);
						if (isDimLineColorProp)
						{
							bool isDimension = instance is sdDimBase;
							if (isDimension)
							{
								sdDimBase sdDimBase = instance as sdDimBase;
								color = sdDimBase.DimLineColor.RGBColor;
							}
						}
						else
						{
							bool isExtLineColorProp = prop == Resources.StringTable.GetString2(44158);
							if (isExtLineColorProp)
							{
								bool isDimension = instance is sdDimBase;
								if (isDimension)
								{
									// The sdDimBase check guards this branch, but the colour is
									// read through IDimExtension.
									IDimExtension dimExtension = instance as IDimExtension;
									color = dimExtension.ExtLineColor.RGBColor;
								}
							}
							else
							{
								bool isTextFillColorProp = prop == Resources.StringTable.GetString2(44186);
								if (isTextFillColorProp)
								{
									bool isDimension = instance is sdDimBase;
									if (isDimension)
									{
										sdDimBase sdDimBase = instance as sdDimBase;
										color = sdDimBase.TextFillColor.RGBColor;
									}
								}
								else
								{
									bool isTextColorProp = prop == Resources.StringTable.GetString2(44216);
									if (isTextColorProp)
									{
										bool isDimension = instance is sdDimBase;
										if (isDimension)
										{
											sdDimBase sdDimBase = instance as sdDimBase;
											color = sdDimBase.TextColor.RGBColor;
										}
									}
								}
							}
						}
					}
				}
				else if (instance is sdLayer)
				{
					// Layers and draw areas have one colour, so the property name is ignored for
					// them.
					sdLayer sdLayer = instance as sdLayer;
					color = sdLayer.LineColor.RGBColor;
				}
				else if (instance is sdDrawArea)
				{
					sdDrawArea sdDrawArea = instance as sdDrawArea;
					color = sdDrawArea.ActiveLineColor.RGBColor;
				}
				else if (instance is DimensionStyleProp)
				{
					DimensionStyleProp dimensionStyleProp = instance as DimensionStyleProp;
					// The style's four colours are chosen by the same captions the dimension
					// branches above use.
					if (prop == Resources.StringTable.GetString2(44130))
					{
						color = dimensionStyleProp.DimLineColor.RGBColor;
					}
					else if (prop == Resources.StringTable.GetString2(44158))
					{
						color = dimensionStyleProp.ExtLineColor.RGBColor;
					}
					else if (prop == Resources.StringTable.GetString2(44216))
					{
						color = dimensionStyleProp.TextColor.RGBColor;
					}
					else if (prop == Resources.StringTable.GetString2(44186))
					{
						color = dimensionStyleProp.TextFillColor.RGBColor;
					}
				}
				return color;
			}
			catch (Exception)
			{
			}
			return Color.Red;
		}

        /// <summary>
        /// Finds the draw area that owns an object, which FormColor needs for its palette; any
        /// other type, arrays included, gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDrawArea GetDocumentFor(object obj)
		{
			if (obj is sdBase)
			{
				return (obj as sdBase).Document;
			}
			if (obj is sdLayer)
			{
				sdLayer sdLayer = obj as sdLayer;
				return sdLayer.parent.drawArea;
			}
			if (obj is sdDrawArea)
			{
				sdDrawArea sdDrawArea = obj as sdDrawArea;
				return sdDrawArea;
			}
			if (obj is DimensionStyleProp)
			{
				DimensionStyleProp dimensionStyleProp = obj as DimensionStyleProp;
				return dimensionStyleProp.draw;
			}
			return null;
		}

        /// <summary>
        /// Writes colour index x to the named property: 0 means by-block, 256 means by-layer, and
        /// other values are own palette indices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetColorIndex(string prop, object obj, int x)
		{
			// Negative input, such as -1 from row 0, is clamped to 0 and so becomes by-block.
			bool isNegative = x < 0;
			if (isNegative)
			{
				x = 0;
			}
			if (obj is sdBase)
			{
				bool isLineColorProp = prop == Resources.StringTable.GetString2(44238);
				if (isLineColorProp)
				{
					sdBase sdBase = obj as sdBase;
					// Line colour uses ApplyColorIndex directly, which changes only the mode for 0
					// and 256 and keeps the stored RGB.
					ColorPickerEditor.ApplyColorIndex(x, sdBase.LineColor);
				}
				else
				{
					bool isDimLineColorProp = prop == Resources.StringTable.GetString2(44130);
					if (isDimLineColorProp)
					{
						bool isDimension = obj is sdDimBase;
						if (isDimension)
						{
							sdDimBase sdDimBase = obj as sdDimBase;
							// Dimension colours differ from ApplyColorIndex here: by-layer and
							// by-block also copy the layer's line RGB into the colour, so its
							// stored RGB follows the layer at the moment of the change.
							bool isByLayer = x == 256;
							if (isByLayer)
							{
								sdDimBase.DimLineColor.ByColor = ByType.ByLayer;
								sdDimBase.DimLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
							}
							else
							{
								bool isByBlock = x == 0;
								if (isByBlock)
								{
									sdDimBase.DimLineColor.ByColor = ByType.ByBlock;
									sdDimBase.DimLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
								}
								else
								{
									ColorPickerEditor.ApplyColorIndex(x, sdDimBase.DimLineColor);
								}
							}
						}
					}
					else
					{
						bool isExtLineColorProp = prop == Resources.StringTable.GetString2(44158);
						if (isExtLineColorProp)
						{
							bool isDimension = obj is sdDimBase;
							if (isDimension)
							{
								sdDimBase sdDimBase = obj as sdDimBase;
								IDimExtension dimExtension = obj as IDimExtension;
								bool isByLayer = x == 256;
								if (isByLayer)
								{
									dimExtension.ExtLineColor.ByColor = ByType.ByLayer;
									dimExtension.ExtLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
								}
								else
								{
									bool isByBlock = x == 0;
									if (isByBlock)
									{
										dimExtension.ExtLineColor.ByColor = ByType.ByBlock;
										dimExtension.ExtLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
									}
									else
									{
										ColorPickerEditor.ApplyColorIndex(x, dimExtension.ExtLineColor);
									}
								}
							}
						}
						else
						{
							bool isTextFillColorProp = prop == Resources.StringTable.GetString2(44186);
							if (isTextFillColorProp)
							{
								bool isDimension = obj is sdDimBase;
								if (isDimension)
								{
									sdDimBase sdDimBase = obj as sdDimBase;
									bool isByLayer = x == 256;
									if (isByLayer)
									{
										sdDimBase.TextFillColor.ByColor = ByType.ByLayer;
										sdDimBase.TextFillColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
									}
									else
									{
										bool isByBlock = x == 0;
										if (isByBlock)
										{
											sdDimBase.TextFillColor.ByColor = ByType.ByBlock;
											sdDimBase.TextFillColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											ColorPickerEditor.ApplyColorIndex(x, sdDimBase.TextFillColor);
										}
									}
								}
							}
							else
							{
								bool isTextColorProp = prop == Resources.StringTable.GetString2(44216);
								if (isTextColorProp)
								{
									bool isDimension = obj is sdDimBase;
									if (isDimension)
									{
										sdDimBase sdDimBase = obj as sdDimBase;
										bool isByLayer = x == 256;
										if (isByLayer)
										{
											sdDimBase.TextColor.ByColor = ByType.ByLayer;
											sdDimBase.TextColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											bool isByBlock = x == 0;
											if (isByBlock)
											{
												sdDimBase.TextColor.ByColor = ByType.ByBlock;
												sdDimBase.TextColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
											}
											else
											{
												ColorPickerEditor.ApplyColorIndex(x, sdDimBase.TextColor);
											}
										}
									}
								}
							}
						}
					}
				}
				(obj as sdBase).document.Refresh();
			}
			else if (obj is sdLayer)
			{
				sdLayer sdLayer = obj as sdLayer;
				// A layer gets the raw index assigned without any change of by-mode, so 0 and 256
				// are stored as plain indices.
				sdLayer.LineColor.ColorIndex = x;
			}
			else if (obj is sdDrawArea)
			{
				sdDrawArea sdDrawArea = obj as sdDrawArea;
				// The draw area's active line colour follows the same 0/256 rules as
				// ApplyColorIndex.
				ColorPickerEditor.ApplyColorIndex(x, sdDrawArea.ActiveLineColor);
			}
			else if (obj is DimensionStyleProp)
			{
				DimensionStyleProp dimensionStyleProp = obj as DimensionStyleProp;
				bool isDimLineColorProp = prop == Resources.StringTable.GetString2(44130);
				if (isDimLineColorProp)
				{
					ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.DimLineColor);
				}
				else
				{
					bool isExtLineColorProp = prop == Resources.StringTable.GetString2(44158);
					if (isExtLineColorProp)
					{
						ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.ExtLineColor);
					}
					else
					{
						bool isTextColorProp = prop == Resources.StringTable.GetString2(44216);
						if (isTextColorProp)
						{
							ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.TextColor);
						}
						else
						{
							bool isTextFillColorProp = prop == Resources.StringTable.GetString2(44186);
							if (isTextFillColorProp)
							{
								ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.TextFillColor);
							}
						}
					}
				}
				// The style is regenerated after any write, including when no caption matched.
				dimensionStyleProp.Regen();
			}
		}

        /// <summary>
        /// Writes a true RGB colour to the named property; for dimension properties x equal to 1
        /// means by-layer and x equal to 0 means by-block, both copying the layer's line RGB, and
        /// any other x applies the given colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTrueColor(string prop, object obj, int x, Color color)
		{
			if (obj is sdBase)
			{
				bool isLineColorProp = prop == Resources.StringTable.GetString2(44238);
				if (isLineColorProp)
				{
					sdBase sdBase = obj as sdBase;
					// The line colour ignores x and always takes the given RGB as its own colour.
					ColorPickerEditor.ApplyRgbColor(sdBase.LineColor, color);
				}
				else
				{
					bool isDimLineColorProp = prop == Resources.StringTable.GetString2(44130);
					if (isDimLineColorProp)
					{
						bool isDimension = obj is sdDimBase;
						if (isDimension)
						{
							sdDimBase sdDimBase = obj as sdDimBase;
							bool isByLayer = x == 1;
							if (isByLayer)
							{
								sdDimBase.DimLineColor.ByColor = ByType.ByLayer;
								sdDimBase.DimLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
							}
							else
							{
								bool isByBlock = x == 0;
								if (isByBlock)
								{
									sdDimBase.DimLineColor.ByColor = ByType.ByBlock;
									sdDimBase.DimLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
								}
								else
								{
									ColorPickerEditor.ApplyRgbColor(sdDimBase.DimLineColor, color);
								}
							}
						}
					}
					else
					{
						bool isExtLineColorProp = prop == Resources.StringTable.GetString2(44158);
						if (isExtLineColorProp)
						{
							bool isDimension = obj is sdDimBase;
							if (isDimension)
							{
								sdDimBase sdDimBase = obj as sdDimBase;
								IDimExtension dimExtension = obj as IDimExtension;
								bool isByLayer = x == 1;
								if (isByLayer)
								{
									dimExtension.ExtLineColor.ByColor = ByType.ByLayer;
									dimExtension.ExtLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
								}
								else
								{
									bool isByBlock = x == 0;
									if (isByBlock)
									{
										dimExtension.ExtLineColor.ByColor = ByType.ByBlock;
										dimExtension.ExtLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
									}
									else
									{
										ColorPickerEditor.ApplyRgbColor(dimExtension.ExtLineColor, color);
									}
								}
							}
						}
						else
						{
							bool isTextFillColorProp = prop == Resources.StringTable.GetString2(44186);
							if (isTextFillColorProp)
							{
								bool isDimension = obj is sdDimBase;
								if (isDimension)
								{
									sdDimBase sdDimBase = obj as sdDimBase;
									bool isByLayer = x == 1;
									if (isByLayer)
									{
										sdDimBase.TextFillColor.ByColor = ByType.ByLayer;
										sdDimBase.TextFillColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
									}
									else
									{
										bool isByBlock = x == 0;
										if (isByBlock)
										{
											sdDimBase.TextFillColor.ByColor = ByType.ByBlock;
											sdDimBase.TextFillColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											ColorPickerEditor.ApplyRgbColor(sdDimBase.TextFillColor, color);
										}
									}
								}
							}
							else
							{
								bool isTextColorProp = prop == Resources.StringTable.GetString2(44216);
								if (isTextColorProp)
								{
									bool isDimension = obj is sdDimBase;
									if (isDimension)
									{
										sdDimBase sdDimBase = obj as sdDimBase;
										bool isByLayer = x == 1;
										if (isByLayer)
										{
											sdDimBase.TextColor.ByColor = ByType.ByLayer;
											sdDimBase.TextColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											bool isByBlock = x == 0;
											if (isByBlock)
											{
												sdDimBase.TextColor.ByColor = ByType.ByBlock;
												sdDimBase.TextColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
											}
											else
											{
												ColorPickerEditor.ApplyRgbColor(sdDimBase.TextColor, color);
											}
										}
									}
								}
							}
						}
					}
				}
				(obj as sdBase).document.Refresh();
			}
			else if (obj is sdLayer)
			{
				sdLayer sdLayer = obj as sdLayer;
				// A layer's RGB is assigned directly, without setting its by-mode.
				sdLayer.LineColor.RGBColor = color;
			}
			else if (obj is sdDrawArea)
			{
				sdDrawArea sdDrawArea = obj as sdDrawArea;
				ColorPickerEditor.ApplyRgbColor(sdDrawArea.ActiveLineColor, color);
			}
			else if (obj is DimensionStyleProp)
			{
				DimensionStyleProp dimensionStyleProp = obj as DimensionStyleProp;
				bool isDimLineColorProp = prop == Resources.StringTable.GetString2(44130);
				if (isDimLineColorProp)
				{
					ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.DimLineColor, color);
				}
				else
				{
					bool isExtLineColorProp = prop == Resources.StringTable.GetString2(44158);
					if (isExtLineColorProp)
					{
						ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.ExtLineColor, color);
					}
					else
					{
						bool isTextColorProp = prop == Resources.StringTable.GetString2(44216);
						if (isTextColorProp)
						{
							ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.TextColor, color);
						}
						else
						{
							bool isTextFillColorProp = prop == Resources.StringTable.GetString2(44186);
							if (isTextFillColorProp)
							{
								ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.TextFillColor, color);
							}
						}
					}
				}
				// As in SetColorIndex, the style is regenerated whether or not a property matched.
				dimensionStyleProp.Regen();
			}
		}

        /// <summary>
        /// Turns an index into a by-mode: 0 is by-block, 256 is by-layer, and any other value
        /// becomes the colour's own index. Example: 7 sets ByOwn with index 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyColorIndex(int x, sdColor sd)
		{
			bool isByBlock = x == 0;
			if (isByBlock)
			{
				// Only the mode changes here; the stored ColorIndex and RGB keep their previous
				// values.
				sd.ByColor = ByType.ByBlock;
			}
			else
			{
				bool isByLayer = x == 256;
				if (isByLayer)
				{
					sd.ByColor = ByType.ByLayer;
				}
				else
				{
					sd.ByColor = ByType.ByOwn;
					sd.ColorIndex = x;
				}
			}
		}

        /// <summary>
        /// Forces ByOwn before converting, so a by-layer or by-block colour stops following its
        /// owner once it is given an RGB value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyRgbColor(sdColor sd, Color color)
		{
			sd.ByColor = ByType.ByOwn;
			sd.FromSystemColor(color);
		}

        /// <summary>
        /// Validates the licence the first time the type is used; if validation throws, the type
        /// cannot be initialised and the editor cannot be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ColorPickerEditor()
		{
			LicenseManager.Validate(typeof(ColorPickerEditor));
		}

		/// <summary>
		/// Set on each EditValue call and used by OnListMouseDown to close the drop-down.
		/// </summary>
		private IWindowsFormsEditorService editorService;

		/// <summary>
		/// Swatch colours handed to the ColorListBox; an array whose first element is not an sdBase
		/// leaves the previous call's array here.
		/// </summary>
		private Color[] colors;

		/// <summary>
		/// The list shown in the drop-down, rebuilt on every EditValue call.
		/// </summary>
		private ColorListBox colorList;

		/// <summary>
		/// Context of the edit in progress; the handlers read its Instance and the property's
		/// display name from it to know what to change.
		/// </summary>
		private ITypeDescriptorContext editContext;
	}
}
