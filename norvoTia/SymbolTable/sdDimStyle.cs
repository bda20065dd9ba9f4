using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Professional.Misc;
using Pens;
using ArrowSymbols.Secondary;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using Export;
using DxfImport;
using Resources;
using Licensing3;

namespace norvoTia.SymbolTable
{
	/// <summary>
	/// Provides a class containing all the dimension properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[LicenseProvider(typeof(LicenseKeyProvider))]
	public class sdDimStyle
	{
		/// <summary>
		/// When set, Copy leaves the arrow size unchanged.
		/// </summary>
		internal bool ArrowSizeLocked;

		internal string PrefixText;

		internal string SuffixText;

		internal double DefaultScale;

		internal bool DimLineInsideFlag;

		internal bool SuppressArrowsFlag;

		internal bool DimLineForceFlag;

		internal DimFitEnum DimFitValue;

		internal TextMoveEnum TextMovementValue;

		internal bool TextInsideFlag;

		internal bool TextFrameFlag;

		internal double DimGapValue;

		internal double OverallScaleValue;

		internal sdBase OwnerEntity;

		internal sdDrawArea DrawArea;

		internal string NameText;

		private double textHeight;

		private int precision;

		private DimentionUnit dimUnit;

		private string precisionFormat;

		private double arrowSize;

		private sdTextStyle textStyle;

		private PenProperties extLinePen;

		private bool extLine1;

		private bool extLine2;

		private double extLineExt;

		private PenProperties dimLinePen;

		private bool dimLine1;

		private bool dimLine2;

		private sdColor dimLineColor;

		private sdColor extLineColor;

		private sdColor textFillColor;

		private sdColor textColor;

		private bool textFill;

		/// <summary>
		/// Set through SetPurged so that the text style and arrow blocks follow the same state.
		/// </summary>
		internal bool PurgedFlag;

		/// <summary>
		/// Saved and loaded with the style, but not copied by Copy.
		/// </summary>
		internal bool FixedTextHeight;

		internal DimTextHorJust TextHorJustValue;

		internal DimTextVerJust TextVerJustValue;

		internal double LinearScaleValue;

		internal double TextRotationValue;

		internal LineWeightEnum ExtLwValue;

		internal LineWeightEnum DimLwValue;

		internal string Dimblk1Name;

		internal string Dimblk2Name;

		internal double ExtLineOffsetValue;

		internal bool TextInsideAlignFlag;

		internal bool TextOutsideAlignFlag;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual bool GetPurged()
		{
			return PurgedFlag;
		}

		/// <summary>
		/// Purging spreads to the text style and to both arrow blocks. A block is skipped when
		/// there is no drawing area, when its name is empty, or when no block of that name exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void SetPurged(bool value)
		{
			PurgedFlag = value;
			// textStyle must be set before this is called.
			textStyle.Purged = value;
			if (DrawArea != null && Dimblk1Name != "")
			{
				sdBlock firstBlock = DrawArea.Blocks[Dimblk1Name];
				if (firstBlock != null)
				{
					firstBlock.SetPurged(value);
				}
			}
			if (DrawArea != null && Dimblk2Name != "")
			{
				sdBlock secondBlock = DrawArea.Blocks[Dimblk2Name];
				if (secondBlock != null)
				{
					secondBlock.SetPurged(value);
				}
			}
		}

		public bool TextInsideAlign
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextInsideAlignFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextInsideAlignFlag = value;
			}
		}

		public bool TextOutsideAlign
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextOutsideAlignFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextOutsideAlignFlag = value;
			}
		}

		/// <summary>
		/// Sets or returns the lineweight of the dimension symbol
		/// </summary>
		public LineWeightEnum DimLw
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DimLwValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DimLwValue = value;
			}
		}

		/// <summary>
		/// Sets or returns the lineweight of the extension lines
		/// </summary>
		public LineWeightEnum ExtLw
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ExtLwValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ExtLwValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension value prefix name field.
		/// </summary>
		public string Prefix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return PrefixText;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				PrefixText = value;
			}
		}

		/// <summary>
		/// Sets or returns the arrow type for the first arrowhead of a dimension
		/// </summary>
		public string Dimblk1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Dimblk1Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Dimblk1Name = value;
			}
		}

		/// <summary>
		/// Sets or returns the arrow type for the second arrowhead of a dimension
		/// </summary>
		public string Dimblk2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Dimblk2Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Dimblk2Name = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension value suffix unit field.
		/// </summary>
		public string Suffix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SuffixText;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SuffixText = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimline inside extension line field. False is the default value.
		/// </summary>
		public bool DimLineInside
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DimLineInsideFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DimLineInsideFlag = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimline suppress arrowheads field. False is the default value.
		/// </summary>
		public bool SuppressArrows
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SuppressArrowsFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SuppressArrowsFlag = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal dimension text inside extension line field. False is the default value.
		/// </summary>
		public bool TextInside
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextInsideFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextInsideFlag = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension line force in inside position field. False is the default value.
		/// </summary>
		public bool DimLineForce
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DimLineForceFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DimLineForceFlag = value;
			}
		}

		/// <summary>
		/// Gets or sets a field controlling the horizontal justification of the text.
		/// </summary>
		public DimTextHorJust TextHorJust
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextHorJustValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextHorJustValue = value;
			}
		}

		/// <summary>
		/// Gets or sets a field controlling the vertical justification of the text. Above is the default value.
		/// </summary>
		public DimTextVerJust TextVerJust
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextVerJustValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextVerJustValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension text rotation angle field in counter clockwise degree. Zero is the default value.
		/// </summary>
		public double TextRotation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextRotationValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextRotationValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the flag to draw the dimension text background or not.
		/// </summary>
		public bool TextFill
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return textFill;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				textFill = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension text background fill color field.
		/// </summary>
		public sdColor TextFillColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return textFillColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the dimensionline color field.
		/// </summary>
		public sdColor DimLineColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dimLineColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the extensionline color field.
		/// </summary>
		public sdColor ExtLineColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return extLineColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the dimension text movement type field after the dimension line was moved by the user using the GripImpl point.
		/// </summary>
		public TextMoveEnum TextMovement
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextMovementValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextMovementValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension text and arrows fit type field.
		/// </summary>
		public DimFitEnum DimFit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DimFitValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DimFitValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the extension offset distance field.
		/// </summary>
		public double ExtLineOffset
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ExtLineOffsetValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				ExtLineOffsetValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the overall scale of the dimension style field. This defines the scale of all the dimension elements.
		/// </summary>
		public double OverallScale
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return OverallScaleValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				OverallScaleValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension text offset distance field. Distance to offset dimension text from the dimension line.
		/// </summary>
		public double DimGap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DimGapValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DimGapValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension value measument scale field. One is the default value.
		/// </summary>
		public double LinearScale
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LinearScaleValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				LinearScaleValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension value display unit type field. Decimal is the default value.
		/// </summary>
		public DimentionUnit DimUnit
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dimUnit;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dimUnit = value;
			}
		}

		/// <summary>
		/// Gets or sets the dimension value text digit decimal point field. Value should equal or greater than zero.
		/// </summary>
		public int Precision
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return precision;
			}
			// Negative values are clamped to zero. A precision of zero gives an empty format
			// string.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				precision = value;
				precisionFormat = StringTable.GetString2(19324);
				if (precision == 0)
				{
					precisionFormat = string.Empty;
				}
				else
				{
					// Keeps the first two characters of the table format and drops 10 - precision
					// characters after them. For example, precision 3 removes seven characters
					// starting at index 2.
					precisionFormat = precisionFormat.Remove(2, 10 - precision);
				}
			}
		}

		/// <summary>
		/// Gets or sets the dimension text color field.
		/// </summary>
		public sdColor TextColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return textColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
			}
		}

		/// <summary>
		/// Sets or returns the name of the dimension style
		/// </summary>
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return NameText;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				NameText = value;
			}
		}

		/// <summary>
		/// Sets or returns a value indicating whether the first dimension line will be displayed
		/// </summary>
		public bool DimLine1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dimLine1;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dimLine1 = value;
			}
		}

		/// <summary>
		/// Sets or returns a value indicating whether the second dimension line will be displayed
		/// </summary>
		public bool DimLine2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dimLine2;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dimLine2 = value;
			}
		}

		/// <summary>
		/// Sets or returns a value indicating whether the dimension text should be framed by a rectangle
		/// </summary>
		public bool TextFrame
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return TextFrameFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TextFrameFlag = value;
			}
		}

		/// <summary>
		/// Sets or returns a value indicating whether the first extension line will be displayed
		/// </summary>
		public bool ExtLine1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return extLine1;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				extLine1 = value;
			}
		}

		/// <summary>
		/// Sets or returns a value indicating whether the second extension line will be displayed
		/// </summary>
		public bool ExtLine2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return extLine2;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				extLine2 = value;
			}
		}

		/// <summary>
		/// Sets or returns the distance the extension lines extend passed the dimension line
		/// </summary>
		public double ExtLineExt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return extLineExt;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				extLineExt = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal sdTextStyle GetTextStyle()
		{
			return textStyle;
		}

		/// <summary>
		/// Besides storing the style, this pushes a style that is not null to the owning entity's
		/// text object when the owner is a dimension. That keeps an attached dimension's text in step
		/// with its style.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetTextStyle(sdTextStyle value)
		{
			textStyle = value;
			if (value != null && OwnerEntity != null && OwnerEntity is sdDimBase)
			{
				((sdDimBase)OwnerEntity).textObject.Style = value.Style;
			}
		}

		/// <summary>
		/// Sets or returns the name of the dimension text style for the dimension
		/// </summary>
		public string TextStyle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return textStyle.Style;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// An unknown style name is ignored and the current style is kept. DrawArea must be
				// set for this lookup to run.
				sdTextStyle sdTextStyle = DrawArea.TextStyles.Find(value);
				if (sdTextStyle != null)
				{
					SetTextStyle(sdTextStyle);
				}
			}
		}

		/// <summary>
		/// Sets or returns the height of the dimension text
		/// </summary>
		public double TextHeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return textHeight;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				textHeight = value;
			}
		}

		/// <summary>
		/// Sets or returns the size of the dimensioning arrows.
		/// </summary>
		public double ArrowSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return arrowSize;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				arrowSize = value;
			}
		}

		/// <summary>
		/// Sets the default values: scales of 1.0, text height and arrow size of 0.18, gap 0.09,
		/// extension offset 0.0625, precision 4, decimal units and text above the line. Both arrow
		/// block names start empty and are only filled in with the default arrow when the style is
		/// loaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdDimStyle(sdDrawArea ds)
		{
			PrefixText = string.Empty;
			SuffixText = string.Empty;
			DefaultScale = 1.0;
			DimGapValue = 0.09;
			OverallScaleValue = 1.0;
			textHeight = 0.18;
			precision = 4;
			dimUnit = DimentionUnit.Decimal;
			arrowSize = 0.18;
			extLinePen = new PenProperties();
			extLine1 = true;
			extLine2 = true;
			dimLinePen = new PenProperties();
			dimLine1 = true;
			dimLine2 = true;
			TextVerJustValue = DimTextVerJust.Above;
			LinearScaleValue = 1.0;
			Dimblk1Name = string.Empty;
			Dimblk2Name = string.Empty;
			ExtLineOffsetValue = 0.0625;
			TextInsideAlignFlag = true;
			TextOutsideAlignFlag = true;
			DrawArea = ds;
			dimUnit = DimentionUnit.Decimal;
			dimLineColor = new sdColor(this);
			extLineColor = new sdColor(this);
			textFillColor = new sdColor(this);
			textColor = new sdColor(this);
			// The dimension line, extension line and text colours start as ByBlock with white as
			// their RGB value. The text fill colour keeps whatever sdColor gives it by default.
			dimLineColor.RGBColor = Color.White;
			dimLineColor.ByColor = ByType.ByBlock;
			extLineColor.RGBColor = Color.White;
			extLineColor.ByColor = ByType.ByBlock;
			textColor.RGBColor = Color.White;
			textColor.ByColor = ByType.ByBlock;
		}

		/// <summary>
		/// Copies every setting from another style onto this one, except the arrow size when
		/// ArrowSizeLocked is set. The text style is looked up by name in the source's drawing area
		/// rather than shared by reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Copy(sdDimStyle sd)
		{
			Name = sd.Name;
			// A locked arrow size keeps this style's own value, so a copy cannot resize the arrows
			// of an entity that has fixed them.
			if (!ArrowSizeLocked)
			{
				ArrowSize = sd.ArrowSize;
			}
			DimLine1 = sd.DimLine1;
			DimLine2 = sd.DimLine2;
			ExtLine1 = sd.ExtLine1;
			ExtLine2 = sd.ExtLine2;
			ExtLineExt = sd.ExtLineExt;
			TextInsideAlign = sd.TextInsideAlign;
			TextOutsideAlign = sd.TextOutsideAlign;
			ExtLw = sd.ExtLw;
			DimLw = sd.DimLw;
			ExtLineOffset = sd.ExtLineOffset;
			TextFrame = sd.TextFrame;
			TextHeight = sd.TextHeight;
			DimGapValue = sd.DimGapValue;
			TextHorJustValue = sd.TextHorJustValue;
			TextVerJustValue = sd.TextVerJustValue;
			// This goes through the Precision setter rather than the field, so the cached format
			// string is rebuilt for the new precision.
			Precision = sd.Precision;
			DimUnit = sd.DimUnit;
			// The text style is only copied when the source has both a text style and a drawing
			// area. Otherwise this style keeps its current text style.
			if (sd.GetTextStyle() != null && sd.DrawArea != null)
			{
				SetTextStyle(sd.DrawArea.TextStyles.Find(sd.GetTextStyle().Style));
				// If the source's text style name is not found, the first text style in the
				// source's drawing area is used, so this style is not left without one.
				if (GetTextStyle() == null)
				{
					SetTextStyle(sd.DrawArea.TextStyles.FontStyles[0]);
				}
			}
			Dimblk1 = sd.Dimblk1;
			Dimblk2 = sd.Dimblk2;
			// The colours are copied value by value into this style's own sdColor objects, because
			// the colour properties have no working setters.
			DimLineColor.RGBColor = sd.DimLineColor.RGBColor;
			DimLineColor.ByColor = sd.DimLineColor.ByColor;
			DimLineColor.m_nColor = sd.DimLineColor.m_nColor;
			ExtLineColor.RGBColor = sd.ExtLineColor.RGBColor;
			ExtLineColor.ByColor = sd.ExtLineColor.ByColor;
			ExtLineColor.m_nColor = sd.ExtLineColor.m_nColor;
			TextFillColor.RGBColor = sd.TextFillColor.RGBColor;
			TextFillColor.ByColor = sd.TextFillColor.ByColor;
			TextFillColor.m_nColor = sd.TextFillColor.m_nColor;
			TextColor.RGBColor = sd.TextColor.RGBColor;
			TextColor.ByColor = sd.TextColor.ByColor;
			TextColor.m_nColor = sd.TextColor.m_nColor;
			TextFill = sd.TextFill;
			OverallScaleValue = sd.OverallScaleValue;
			LinearScaleValue = sd.LinearScaleValue;
			DimFitValue = sd.DimFitValue;
			DimLineInsideFlag = sd.DimLineInsideFlag;
			SuppressArrowsFlag = sd.SuppressArrowsFlag;
			TextMovementValue = sd.TextMovementValue;
			DimLineForceFlag = sd.DimLineForceFlag;
			TextInsideFlag = sd.TextInsideFlag;
			PrefixText = sd.Prefix;
			SuffixText = sd.Suffix;
		}

		/// <summary>
		/// Writes format version 2. The field order must match DeserializeVersion1, followed by the
		/// two arrow block names that DeserializeVersion2 reads. Only the fields written here
		/// survive a save and load.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Serialize(BinaryWriter a)
		{
			int value = 2;
			a.Write(value);
			a.Write(Name);
			dimLinePen.Serialize(a);
			a.Write(DimLine1);
			a.Write(DimLine2);
			extLinePen.Serialize(a);
			a.Write(ExtLine1);
			a.Write(ExtLine2);
			TextColor.Serialize(a);
			// Only the text style's name is stored. On load it is resolved again against the
			// drawing area's text styles.
			a.Write(textStyle.Style);
			a.Write(arrowSize);
			dimLineColor.Serialize(a);
			extLineColor.Serialize(a);
			a.Write(TextFill);
			textFillColor.Serialize(a);
			a.Write((short)dimUnit);
			a.Write((short)precision);
			a.Write(textHeight);
			a.Write(FixedTextHeight);
			a.Write((short)TextHorJustValue);
			a.Write((short)TextVerJustValue);
			a.Write(OverallScaleValue);
			a.Write((short)ExtLw);
			a.Write((short)DimLw);
			a.Write(Dimblk1);
			a.Write(Dimblk2);
		}

		/// <summary>
		/// Deserializes the object from a binary reader object.
		/// </summary>
		/// <param name="reader">The reader to read the dimension style from.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
		{
			// Version 1 data has no arrow block names and version 2 data adds them. Any other
			// version number raises an exception before any field is read.
			int value = reader.ReadInt32();
			int num = value;
			if (num != 1)
			{
				if (num != 2)
				{
					throw new Exception(StringTable.GetString2(16));
				}
				DeserializeVersion2(reader);
			}
			else
			{
				DeserializeVersion1(reader);
			}
			// An empty arrow block name, whether from version 1 data or saved empty, is replaced
			// by the default arrow block. That block is created at scale 1.0 in the drawing area
			// if it does not exist yet, so both arrowheads always resolve to a block after
			// loading.
			if (Dimblk1Name == string.Empty)
			{
				if (DrawArea.Blocks.Find(sdDrawArea.ConstantDefaultDimArrow) == null)
				{
					ArrowMarker.CreateArrowBlock(sdDrawArea.ConstantDefaultDimArrow, DrawArea, 1.0);
				}
				Dimblk1Name = sdDrawArea.ConstantDefaultDimArrow;
			}
			if (Dimblk2Name == string.Empty)
			{
				if (DrawArea.Blocks.Find(sdDrawArea.ConstantDefaultDimArrow) == null)
				{
					ArrowMarker.CreateArrowBlock(sdDrawArea.ConstantDefaultDimArrow, DrawArea, 1.0);
				}
				Dimblk2Name = sdDrawArea.ConstantDefaultDimArrow;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion1(BinaryReader a)
		{
			// The read order must mirror Serialize exactly. Each enum is read back from a 16-bit
			// value because it was written as a short.
			Name = a.ReadString();
			dimLinePen.Deserialize(a);
			DimLine1 = a.ReadBoolean();
			DimLine2 = a.ReadBoolean();
			extLinePen.Deserialize(a);
			ExtLine1 = a.ReadBoolean();
			ExtLine2 = a.ReadBoolean();
			TextColor.Deserialize(a);
			string text = a.ReadString();
			// If no text style in the drawing area has the stored name, the first text style in
			// the drawing area is used, as Copy does, so this style is not left without one.
			textStyle = DrawArea.TextStyles.Find(text);
			if (textStyle == null)
			{
				textStyle = DrawArea.TextStyles.FontStyles[0];
			}
			arrowSize = a.ReadDouble();
			dimLineColor.Deserialize(a);
			extLineColor.Deserialize(a);
			TextFill = a.ReadBoolean();
			textFillColor.Deserialize(a);
			dimUnit = (DimentionUnit)a.ReadInt16();
			// This assigns the field directly, so the Precision setter and its format rebuild are
			// not run here.
			precision = a.ReadInt16();
			textHeight = a.ReadDouble();
			FixedTextHeight = a.ReadBoolean();
			TextHorJustValue = (DimTextHorJust)a.ReadInt16();
			TextVerJustValue = (DimTextVerJust)a.ReadInt16();
			OverallScaleValue = a.ReadDouble();
			ExtLwValue = (LineWeightEnum)a.ReadInt16();
			DimLwValue = (LineWeightEnum)a.ReadInt16();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion2(BinaryReader a)
		{
			// Version 2 is version 1 followed by the two arrow block names.
			DeserializeVersion1(a);
			Dimblk1Name = a.ReadString();
			Dimblk2Name = a.ReadString();
		}

		/// <summary>
		/// Writes each setting as a header variable: a group 9 name followed by its value under
		/// group 40 for doubles, 70 for integers, or 1, 2 or 7 for strings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void WriteDxfFields(DxfWriter a)
		{
			a.WriteStringValue(9, StringTable.GetString2(13286));
			a.WriteDoubleValue(40, TextHeight);
			a.WriteStringValue(9, StringTable.GetString2(13304));
			a.WriteDoubleValue(40, OverallScale);
			a.WriteStringValue(9, StringTable.GetString2(13326));
			a.WriteDoubleValue(40, ArrowSize);
			a.WriteStringValue(9, StringTable.GetString2(13344));
			a.WriteDoubleValue(40, ExtLineExt);
			a.WriteStringValue(9, StringTable.GetString2(13362));
			a.WriteStringValue(1, Suffix);
			a.WriteStringValue(9, StringTable.GetString2(13382));
			a.WriteDoubleValue(40, DimGap);
			a.WriteStringValue(9, StringTable.GetString2(13400));
			// The flag is written inverted: a visible extension line gives 0 and a hidden one
			// gives 1.
			a.WriteIntValue(70, ExtLine1 ? 0 : 1);
			a.WriteStringValue(9, StringTable.GetString2(13418));
			a.WriteIntValue(70, ExtLine2 ? 0 : 1);
			a.WriteStringValue(9, StringTable.GetString2(13436));
			// Only Above maps to 1. Every other vertical justification is written as 0.
			a.WriteIntValue(70, (TextVerJust == DimTextVerJust.Above) ? 1 : 0);
			a.WriteStringValue(9, StringTable.GetString2(13454));
			a.WriteIntValue(70, DimLineForce ? 1 : 0);
			a.WriteStringValue(9, StringTable.GetString2(13474));
			a.WriteIntValue(70, TextInside ? 1 : 0);
			a.WriteStringValue(9, StringTable.GetString2(13492));
			a.WriteIntValue(70, SuppressArrows ? 1 : 0);
			a.WriteStringValue(9, StringTable.GetString2(13512));
			a.WriteIntValue(70, (int)TextMovement);
			a.WriteStringValue(9, StringTable.GetString2(13534));
			// The dimension line flags are inverted in the same way as the extension line flags:
			// shown gives 0 and hidden gives 1.
			a.WriteIntValue(70, DimLine1 ? 0 : 1);
			a.WriteStringValue(9, StringTable.GetString2(13552));
			a.WriteIntValue(70, DimLine2 ? 0 : 1);
			a.WriteStringValue(9, StringTable.GetString2(13570));
			a.WriteIntValue(70, (int)DimFit);
			a.WriteStringValue(9, StringTable.GetString2(13592));
			a.WriteIntValue(70, DimLineColor.ColorIndex);
			a.WriteStringValue(9, StringTable.GetString2(13612));
			a.WriteIntValue(70, ExtLineColor.ColorIndex);
			a.WriteStringValue(9, StringTable.GetString2(13632));
			a.WriteIntValue(70, TextColor.ColorIndex);
			a.WriteStringValue(9, StringTable.GetString2(13652));
			a.WriteStringValue(2, Name);
			a.WriteStringValue(9, StringTable.GetString2(13674));
			// Precision is written under two header variables with the same value.
			a.WriteIntValue(70, Precision);
			a.WriteStringValue(9, StringTable.GetString2(13692));
			a.WriteIntValue(70, Precision);
			a.WriteStringValue(9, StringTable.GetString2(13712));
			a.WriteDoubleValue(40, ExtLineOffset);
			a.WriteStringValue(9, StringTable.GetString2(19824));
			a.WriteStringValue(7, TextStyle);
		}

		/// <summary>
		/// Writes this style as a table entry. Entries with codes go through the DxfWriter, while
		/// fixed text lines go straight to the StreamWriter. The two must write to the same output
		/// in order, or the entries will be interleaved wrongly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void WriteDxfStyle(StreamWriter a, DxfWriter b)
		{
			b.WriteStringValue(0, StringTable.GetString2(10438));
			b.NextHandle();
			// The two group 100 subclass markers are only written for versions the writer reports
			// as supported.
			if (b.IsSupportedVersion())
			{
				b.WriteStringValue(100, StringTable.GetString2(10530));
				b.WriteStringValue(100, StringTable.GetString2(19846));
			}
			b.WriteStringValue(2, NameText);
			// These fixed lines are only written when the writer's version equals
			// DxfEntityReader.HeaderMarker.
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(10984));
				a.WriteLine(string.Empty);
				a.WriteLine(StringTable.GetString2(10990));
				a.WriteLine(string.Empty);
				a.WriteLine(StringTable.GetString2(10996));
				a.WriteLine(string.Empty);
				a.WriteLine(StringTable.GetString2(11002));
				a.WriteLine(string.Empty);
				a.WriteLine(StringTable.GetString2(11008));
				a.WriteLine(string.Empty);
				a.WriteLine(StringTable.GetString2(11260));
				a.WriteLine(StringTable.GetString2(19896));
			}
			b.WriteDoubleValue(41, ArrowSize);
			b.WriteDoubleValue(44, ExtLineExt);
			b.WriteDoubleValue(40, OverallScaleValue);
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(11392));
				a.WriteLine(StringTable.GetString2(10652));
				a.WriteLine(StringTable.GetString2(11376));
				a.WriteLine(StringTable.GetString2(10652));
				a.WriteLine(StringTable.GetString2(11408));
				a.WriteLine(StringTable.GetString2(10652));
				a.WriteLine(StringTable.GetString2(11416));
				a.WriteLine(StringTable.GetString2(10652));
			}
			a.WriteLine(StringTable.GetString2(10414));
			a.WriteLine(StringTable.GetString2(3172));
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(11284));
				a.WriteLine(StringTable.GetString2(3172));
				a.WriteLine(StringTable.GetString2(11336));
				a.WriteLine(StringTable.GetString2(3172));
			}
			// The suppress codes are inverted from the visibility flags: true gives 0 and false
			// gives 1.
			b.WriteIntValue(75, DimLine1 ? 0 : 1);
			b.WriteIntValue(76, DimLine2 ? 0 : 1);
			b.WriteIntValue(281, ExtLine1 ? 0 : 1);
			b.WriteIntValue(282, ExtLine2 ? 0 : 1);
			b.WriteIntValue(77, (TextVerJust == DimTextVerJust.Above) ? 1 : 0);
			b.WriteDoubleValue(140, TextHeight);
			b.WriteDoubleValue(144, LinearScaleValue);
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(11476));
				a.WriteLine(StringTable.GetString2(10652));
			}
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(11496));
				a.WriteLine(StringTable.GetString2(19896));
				a.WriteLine(StringTable.GetString2(11506));
				a.WriteLine(StringTable.GetString2(10652));
				a.WriteLine(StringTable.GetString2(11516));
				a.WriteLine(StringTable.GetString2(19896));
			}
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(11546));
				a.WriteLine(StringTable.GetString2(10652));
			}
			b.WriteIntValue(176, DimLineColor.ColorIndex);
			b.WriteIntValue(177, ExtLineColor.ColorIndex);
			b.WriteIntValue(178, TextColor.ColorIndex);
			if (b.DxfVersion == DxfEntityReader.HeaderMarker)
			{
				a.WriteLine(StringTable.GetString2(19906));
				a.WriteLine(StringTable.GetString2(3172));
				a.WriteLine(StringTable.GetString2(11576));
				a.WriteLine(StringTable.GetString2(3172));
				a.WriteLine(StringTable.GetString2(11586));
				a.WriteLine(StringTable.GetString2(3172));
				a.WriteLine(StringTable.GetString2(11596));
				a.WriteLine(StringTable.GetString2(3172));
				a.WriteLine(StringTable.GetString2(11606));
				a.WriteLine(StringTable.GetString2(3172));
				a.WriteLine(StringTable.GetString2(11616));
				a.WriteLine(StringTable.GetString2(3172));
			}
			b.WriteIntValue(271, Precision);
			// Precision is written under both codes 271 and 272.
			b.WriteIntValue(272, Precision);
			b.WriteIntValue(287, (int)DimFit);
			// A numeric text style value is written as an integer code, and any other value as a
			// string. An empty value falls back to 11.
			if (textStyle.TextValue != "")
			{
				short result = 0;
				if (short.TryParse(textStyle.TextValue, out result))
				{
					b.WriteIntegerCode(340, result);
				}
				else
				{
					b.WriteStringValue(340, textStyle.TextValue);
				}
			}
			else
			{
				b.WriteIntValue(340, 11);
			}
		}

		/// <summary>
		/// Detaches this style from its drawing area and resets and drops both pens. The style
		/// should not be serialized or have purge state applied afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReleaseReferences()
		{
			DrawArea = null;
			if (dimLinePen != null)
			{
				dimLinePen.Reset();
			}
			dimLinePen = null;
			if (extLinePen != null)
			{
				extLinePen.Reset();
			}
			extLinePen = null;
		}

		/// <summary>
		/// Runs once, before the type is first used, so licence validation happens before any style
		/// can be created.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static sdDimStyle()
		{
			LicenseManager.Validate(typeof(sdDimStyle));
		}
	}
}
