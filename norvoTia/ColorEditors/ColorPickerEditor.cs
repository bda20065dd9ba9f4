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
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class ColorPickerEditor : UITypeEditor
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
		public ColorPickerEditor()
		{
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

        /// <summary>
        /// Returns white for a null area or a pure black top background, and black otherwise, so
        /// the swatch stays visible against the canvas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Color GetContrastColor(sdDrawArea area)
		{
			if (area == null)
			{
				return Color.White;
			}
			if (area.BackgroundColor.TopColor == Color.Black)
			{
				return Color.White;
			}
			return Color.Black;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null && provider != null)
			{
				this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				this.editContext = context;
				// Each branch builds the swatch array that ColorListBox paints. Index 8 (or 4 for
				// layers, 6 for arrays) is a contrast colour against the background, and the last
				// entry is Coral.
				if (context.Instance is sdBase)
				{
					sdBase sdBase = context.Instance as sdBase;
					Color color = this.GetContrastColor(sdBase.document);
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
						color,
						Color.Coral
					};
				}
				else if (context.Instance is sdLayer)
				{
					sdLayer sdLayer = context.Instance as sdLayer;
					Color color2 = this.GetContrastColor(sdLayer.parent.drawArea);
					this.colors = new Color[]
					{
						Color.Red,
						Color.Blue,
						Color.Green,
						Color.Yellow,
						color2,
						Color.Coral
					};
				}
				else if (context.Instance is sdDrawArea)
				{
					sdDrawArea sdDrawArea = context.Instance as sdDrawArea;
					Color color3 = this.GetContrastColor(sdDrawArea);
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
						color3,
						Color.Coral
					};
				}
				else if (context.Instance is DimensionStyleProp)
				{
					DimensionStyleProp dimensionStyleProp = context.Instance as DimensionStyleProp;
					Color color4 = this.GetContrastColor(dimensionStyleProp.draw);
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
						color4,
						Color.Coral
					};
				}
				else if (context.Instance is object[])
				{
					object[] array = context.Instance as object[];
					// Only the first element sets the palette. The other elements are edited with
					// the same choice even though their documents may differ.
					if (array[0] is sdBase)
					{
						sdBase sdBase2 = array[0] as sdBase;
						Color color5 = this.GetContrastColor(sdBase2.document);
						this.colors = new Color[]
						{
							Color.Black,
							sdBase2.LayerPtr.LineColor.RGBColor,
							Color.Red,
							Color.Blue,
							Color.Green,
							Color.Yellow,
							color5,
							Color.Coral
						};
					}
				}
				// The list is rebuilt on every open, so handlers and colours never carry over
				// between edits. Any types not matched above keep this.colors from a previous
				// edit, or null on the first one.
				this.colorList = new ColorListBox(this.colors);
				this.colorList.AddOwnerDrawStyle();
				this.colorList.Location = new Point(50, 100);
				this.colorList.Size = new Size(50, 140);
				this.colorList.MouseDown += this.OnListMouseDown;
				this.colorList.MouseMove += this.OnListMouseMove;
				// The two leading rows exist only for these three instance kinds. OnListMouseDown
				// treats rows 0 and 1 as by block and by layer, so this order must match that
				// mapping.
				if (context.Instance is sdBase || context.Instance is sdDrawArea || context.Instance is DimensionStyleProp)
				{
					this.colorList.Items.Add(Resources.StringTable.GetString2(10626));
					this.colorList.Items.Add(Resources.StringTable.GetString2(10662));
				}
				this.colorList.Items.Add(Resources.StringTable.GetString2(44260));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44270));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44286));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44300));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44312));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44324));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44342));
				this.colorList.Items.Add(Resources.StringTable.GetString2(44356));
				// DropDownControl blocks until OnListMouseDown calls CloseDropDown or the user
				// dismisses the drop-down.
				this.editorService.DropDownControl(this.colorList);
			}
			// The colour is written directly to the instance inside the mouse handlers, so the
			// base result only returns the value unchanged.
			return base.EditValue(context, provider, value);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PaintValue(PaintValueEventArgs e)
		{
			// For an object[] the swatch shows the first element's colour only.
			Color color = default(Color);
			if (e.Context.Instance is object[])
			{
				object[] array = e.Context.Instance as object[];
				color = ColorPickerEditor.GetDisplayColor(array[0], e.Context.PropertyDescriptor.DisplayName);
			}
			else
			{
				color = ColorPickerEditor.GetDisplayColor(e.Context.Instance, e.Context.PropertyDescriptor.DisplayName);
			}
			// The brush is not disposed here.
			e.Graphics.FillRectangle(new SolidBrush(color), e.Bounds);
			base.PaintValue(e);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnListMouseDown(object sender, MouseEventArgs e)
		{
			int num = this.colorList.IndexFromPoint(e.X, e.Y);
			this.colorList.SelectedIndex = num;
			if (num == -1)
			{
				return;
			}
			// The last row is always the item that opens the full colour dialog, so this test
			// depends on nothing being added after the final Items.Add in EditValue.
			bool flag = num == this.colorList.Items.Count - 1;
			if (flag)
			{
				sdBase sdBase = this.editContext.Instance as sdBase;
				// The drop-down is closed before the modal dialog is shown, so the dialog does not
				// open on top of the drop-down host.
				this.editorService.CloseDropDown();
				FormColor formColor = new FormColor(this.GetDocumentFor(this.editContext.Instance));
				if (sdBase != null)
				{
					// The dialog is preselected only for a single sdBase; for arrays and other
					// instances it opens with its own default.
					formColor.SelectColor(sdBase.LineColor.ColorIndex);
				}
				if (formColor.ShowDialog() == DialogResult.OK)
				{
					if (formColor.IsTrueColor())
					{
						// A multi-selection arrives as object[]; every element gets the same
						// colour.
						if (this.editContext.Instance is object[])
						{
							object[] array = this.editContext.Instance as object[];
							int i = 0;
							while (i < array.Length)
							{
								// SetTrueColor receives the clicked row, which here is always the
								// last row. Its x == 0 and x == 1 branches therefore act only if
								// the list has one or two rows.
								ColorPickerEditor.SetTrueColor(this.editContext.PropertyDescriptor.DisplayName, array[i], num, formColor.selectedRGBColor);
								i++;
							}
						}
						else
						{
							ColorPickerEditor.SetTrueColor(this.editContext.PropertyDescriptor.DisplayName, this.editContext.Instance, num, formColor.selectedRGBColor);
						}
					}
					else if (this.editContext.Instance is object[])
					{
						object[] array2 = this.editContext.Instance as object[];
						int i = 0;
						while (i < array2.Length)
						{
							ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, array2[i], formColor.selectedColorIndex);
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
				// numbers are shifted by two.
				if (num == 1)
				{
					num = 256;
				}
				else
				{
					num--;
				}
				if (this.editContext.Instance is object[])
				{
					object[] array3 = this.editContext.Instance as object[];
					int i = 0;
					while (i < array3.Length)
					{
						ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, array3[i], num);
						i++;
					}
				}
				else
				{
					ColorPickerEditor.SetColorIndex(this.editContext.PropertyDescriptor.DisplayName, this.editContext.Instance, num);
				}
				this.editorService.CloseDropDown();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnListMouseMove(object sender, MouseEventArgs e)
		{
			this.colorList.SelectedIndex = this.colorList.IndexFromPoint(e.X, e.Y);
		}

        /// <summary>
        /// Maps a property display name to the sdColor it shows. Unknown names, and dimension names
        /// on objects that are not sdDimBase, give opaque black. Any exception gives red, so a
        /// failed lookup is visible in the grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Color GetDisplayColor(object instance, string prop)
		{
			try
			{
				Color color = Color.FromArgb(0, 0, 0);
				if (instance is sdBase)
				{
					bool flag = prop == Resources.StringTable.GetString2(44238);
					if (flag)
					{
						sdBase sdBase = instance as sdBase;
						color = sdBase.LineColor.RGBColor;
					}
					else
					{
						bool flag2 = prop == Resources.StringTable.GetString2(44130);
						if (flag2)
						{
							bool flag3 = instance is sdDimBase;
							if (flag3)
							{
								sdDimBase sdDimBase = instance as sdDimBase;
								color = sdDimBase.DimLineColor.RGBColor;
							}
						}
						else
						{
							bool flag4 = prop == Resources.StringTable.GetString2(44158);
							if (flag4)
							{
								bool flag5 = instance is sdDimBase;
								if (flag5)
								{
									// The sdDimBase check is followed by an IDimExtension cast. A
									// dimension without that interface yields null here, which the
									// catch turns into red.
									IDimExtension dimExtension = instance as IDimExtension;
									color = dimExtension.ExtLineColor.RGBColor;
								}
							}
							else
							{
								bool flag6 = prop == Resources.StringTable.GetString2(44186);
								if (flag6)
								{
									bool flag7 = instance is sdDimBase;
									if (flag7)
									{
										sdDimBase sdDimBase2 = instance as sdDimBase;
										color = sdDimBase2.TextFillColor.RGBColor;
									}
								}
								else
								{
									bool flag8 = prop == Resources.StringTable.GetString2(44216);
									if (flag8)
									{
										bool flag9 = instance is sdDimBase;
										if (flag9)
										{
											sdDimBase sdDimBase3 = instance as sdDimBase;
											color = sdDimBase3.TextColor.RGBColor;
										}
									}
								}
							}
						}
					}
				}
				else if (instance is sdLayer)
				{
					sdLayer sdLayer = instance as sdLayer;
					color = sdLayer.LineColor.RGBColor;
				}
				else if (instance is sdDrawArea)
				{
					sdDrawArea sdDrawArea = instance as sdDrawArea;
					color = sdDrawArea.ActiveLineColor.RGBColor;
				}
				return color;
			}
			catch (Exception)
			{
			}
			return Color.Red;
		}

        /// <summary>
        /// Returns null for unrecognised instances, including object[]. FormColor then receives a
        /// null document when several objects are selected.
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
        /// x follows the palette convention: 0 means by block, 256 means by layer, and any other
        /// value is an own colour index. Negative values are clamped to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetColorIndex(string prop, object obj, int x)
		{
			bool flag = x < 0;
			if (flag)
			{
				x = 0;
			}
			if (obj is sdBase)
			{
				bool flag2 = prop == Resources.StringTable.GetString2(44238);
				if (flag2)
				{
					sdBase sdBase = obj as sdBase;
					ColorPickerEditor.ApplyColorIndex(x, sdBase.LineColor);
				}
				else
				{
					bool flag3 = prop == Resources.StringTable.GetString2(44130);
					if (flag3)
					{
						bool flag4 = obj is sdDimBase;
						if (flag4)
						{
							sdDimBase sdDimBase = obj as sdDimBase;
							bool flag5 = x == 256;
							if (flag5)
							{
								// For dimension parts, both by layer and by block also copy the
								// layer's current RGB, so the cached colour matches what is drawn
								// until the next regen.
								sdDimBase.DimLineColor.ByColor = ByType.ByLayer;
								sdDimBase.DimLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
							}
							else
							{
								bool flag6 = x == 0;
								if (flag6)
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
						bool flag7 = prop == Resources.StringTable.GetString2(44158);
						if (flag7)
						{
							bool flag8 = obj is sdDimBase;
							if (flag8)
							{
								sdDimBase sdDimBase2 = obj as sdDimBase;
								IDimExtension dimExtension = obj as IDimExtension;
								bool flag9 = x == 256;
								if (flag9)
								{
									dimExtension.ExtLineColor.ByColor = ByType.ByLayer;
									dimExtension.ExtLineColor.RGBColor = sdDimBase2.LayerPtr.LineColor.RGBColor;
								}
								else
								{
									bool flag10 = x == 0;
									if (flag10)
									{
										dimExtension.ExtLineColor.ByColor = ByType.ByBlock;
										dimExtension.ExtLineColor.RGBColor = sdDimBase2.LayerPtr.LineColor.RGBColor;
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
							bool flag11 = prop == Resources.StringTable.GetString2(44186);
							if (flag11)
							{
								bool flag12 = obj is sdDimBase;
								if (flag12)
								{
									sdDimBase sdDimBase3 = obj as sdDimBase;
									bool flag13 = x == 256;
									if (flag13)
									{
										sdDimBase3.TextFillColor.ByColor = ByType.ByLayer;
										sdDimBase3.TextFillColor.RGBColor = sdDimBase3.LayerPtr.LineColor.RGBColor;
									}
									else
									{
										bool flag14 = x == 0;
										if (flag14)
										{
											sdDimBase3.TextFillColor.ByColor = ByType.ByBlock;
											sdDimBase3.TextFillColor.RGBColor = sdDimBase3.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											ColorPickerEditor.ApplyColorIndex(x, sdDimBase3.TextFillColor);
										}
									}
								}
							}
							else
							{
								bool flag15 = prop == Resources.StringTable.GetString2(44216);
								if (flag15)
								{
									bool flag16 = obj is sdDimBase;
									if (flag16)
									{
										sdDimBase sdDimBase4 = obj as sdDimBase;
										bool flag17 = x == 256;
										if (flag17)
										{
											sdDimBase4.TextColor.ByColor = ByType.ByLayer;
											sdDimBase4.TextColor.RGBColor = sdDimBase4.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											bool flag18 = x == 0;
											if (flag18)
											{
												sdDimBase4.TextColor.ByColor = ByType.ByBlock;
												sdDimBase4.TextColor.RGBColor = sdDimBase4.LayerPtr.LineColor.RGBColor;
											}
											else
											{
												ColorPickerEditor.ApplyColorIndex(x, sdDimBase4.TextColor);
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
				// Layers set ColorIndex directly without touching ByColor, so 0 and 256 are stored
				// as plain indices.
				sdLayer.LineColor.ColorIndex = x;
			}
			else if (obj is sdDrawArea)
			{
				sdDrawArea sdDrawArea = obj as sdDrawArea;
				ColorPickerEditor.ApplyColorIndex(x, sdDrawArea.ActiveLineColor);
			}
			else if (obj is DimensionStyleProp)
			{
				DimensionStyleProp dimensionStyleProp = obj as DimensionStyleProp;
				bool flag19 = prop == Resources.StringTable.GetString2(44130);
				if (flag19)
				{
					ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.DimLineColor);
				}
				else
				{
					bool flag20 = prop == Resources.StringTable.GetString2(44158);
					if (flag20)
					{
						ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.ExtLineColor);
					}
					else
					{
						bool flag21 = prop == Resources.StringTable.GetString2(44216);
						if (flag21)
						{
							ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.TextColor);
						}
						else
						{
							bool flag22 = prop == Resources.StringTable.GetString2(44186);
							if (flag22)
							{
								ColorPickerEditor.ApplyColorIndex(x, dimensionStyleProp.TextFillColor);
							}
						}
					}
				}
				dimensionStyleProp.Regen();
			}
		}

        /// <summary>
        /// Here x is the raw list row, not a palette index. 1 means by layer and 0 means by block,
        /// unlike SetColorIndex where 256 means by layer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTrueColor(string prop, object obj, int x, Color color)
		{
			if (obj is sdBase)
			{
				bool flag = prop == Resources.StringTable.GetString2(44238);
				if (flag)
				{
					sdBase sdBase = obj as sdBase;
					ColorPickerEditor.ApplyRgbColor(sdBase.LineColor, color);
				}
				else
				{
					bool flag2 = prop == Resources.StringTable.GetString2(44130);
					if (flag2)
					{
						bool flag3 = obj is sdDimBase;
						if (flag3)
						{
							sdDimBase sdDimBase = obj as sdDimBase;
							bool flag4 = x == 1;
							if (flag4)
							{
								sdDimBase.DimLineColor.ByColor = ByType.ByLayer;
								sdDimBase.DimLineColor.RGBColor = sdDimBase.LayerPtr.LineColor.RGBColor;
							}
							else
							{
								bool flag5 = x == 0;
								if (flag5)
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
						bool flag6 = prop == Resources.StringTable.GetString2(44158);
						if (flag6)
						{
							bool flag7 = obj is sdDimBase;
							if (flag7)
							{
								sdDimBase sdDimBase2 = obj as sdDimBase;
								IDimExtension dimExtension = obj as IDimExtension;
								bool flag8 = x == 1;
								if (flag8)
								{
									dimExtension.ExtLineColor.ByColor = ByType.ByLayer;
									dimExtension.ExtLineColor.RGBColor = sdDimBase2.LayerPtr.LineColor.RGBColor;
								}
								else
								{
									bool flag9 = x == 0;
									if (flag9)
									{
										dimExtension.ExtLineColor.ByColor = ByType.ByBlock;
										dimExtension.ExtLineColor.RGBColor = sdDimBase2.LayerPtr.LineColor.RGBColor;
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
							bool flag10 = prop == Resources.StringTable.GetString2(44186);
							if (flag10)
							{
								bool flag11 = obj is sdDimBase;
								if (flag11)
								{
									sdDimBase sdDimBase3 = obj as sdDimBase;
									bool flag12 = x == 1;
									if (flag12)
									{
										sdDimBase3.TextFillColor.ByColor = ByType.ByLayer;
										sdDimBase3.TextFillColor.RGBColor = sdDimBase3.LayerPtr.LineColor.RGBColor;
									}
									else
									{
										bool flag13 = x == 0;
										if (flag13)
										{
											sdDimBase3.TextFillColor.ByColor = ByType.ByBlock;
											sdDimBase3.TextFillColor.RGBColor = sdDimBase3.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											ColorPickerEditor.ApplyRgbColor(sdDimBase3.TextFillColor, color);
										}
									}
								}
							}
							else
							{
								bool flag14 = prop == Resources.StringTable.GetString2(44216);
								if (flag14)
								{
									bool flag15 = obj is sdDimBase;
									if (flag15)
									{
										sdDimBase sdDimBase4 = obj as sdDimBase;
										bool flag16 = x == 1;
										if (flag16)
										{
											sdDimBase4.TextColor.ByColor = ByType.ByLayer;
											sdDimBase4.TextColor.RGBColor = sdDimBase4.LayerPtr.LineColor.RGBColor;
										}
										else
										{
											bool flag17 = x == 0;
											if (flag17)
											{
												sdDimBase4.TextColor.ByColor = ByType.ByBlock;
												sdDimBase4.TextColor.RGBColor = sdDimBase4.LayerPtr.LineColor.RGBColor;
											}
											else
											{
												ColorPickerEditor.ApplyRgbColor(sdDimBase4.TextColor, color);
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
				// Layers take the RGB value without setting ByColor to own.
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
				bool flag18 = prop == Resources.StringTable.GetString2(44130);
				if (flag18)
				{
					ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.DimLineColor, color);
				}
				else
				{
					bool flag19 = prop == Resources.StringTable.GetString2(44158);
					if (flag19)
					{
						ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.ExtLineColor, color);
					}
					else
					{
						bool flag20 = prop == Resources.StringTable.GetString2(44216);
						if (flag20)
						{
							ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.TextColor, color);
						}
						else
						{
							bool flag21 = prop == Resources.StringTable.GetString2(44186);
							if (flag21)
							{
								ColorPickerEditor.ApplyRgbColor(dimensionStyleProp.TextFillColor, color);
							}
						}
					}
				}
				dimensionStyleProp.Regen();
			}
		}

        /// <summary>
        /// ByColor is set before ColorIndex. For 0 and 256 the existing index is left as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyColorIndex(int x, sdColor sd)
		{
			bool flag = x == 0;
			if (flag)
			{
				sd.ByColor = ByType.ByBlock;
			}
			else
			{
				bool flag2 = x == 256;
				if (flag2)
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyRgbColor(sdColor sd, Color color)
		{
			// ByOwn is set first, so the RGB value is used instead of any inherited setting.
			sd.ByColor = ByType.ByOwn;
			sd.FromSystemColor(color);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ColorPickerEditor()
		{
			LicenseManager.Validate(typeof(ColorPickerEditor));
		}

		private IWindowsFormsEditorService editorService;

		private Color[] colors;

		private ColorListBox colorList;

		private ITypeDescriptorContext editContext;
	}
}
