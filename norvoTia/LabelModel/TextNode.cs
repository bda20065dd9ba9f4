/*
 * Turns a formatted string of backslash codes and brace groups into a tree of text nodes, gives
 * each non-empty run its own bitmap text object, lays those runs out in lines and draws them.
 * SetContent drives the build: ParseContent fills groups (brace groups) and Fragments (plain
 * runs), ScaleChildren passes scale down the groups, and Rebuild flattens every run into Entries
 * and creates its bitmap text. The layout methods then sort Entries into LabelGroup lines, set
 * each run's OffsetX and move its bitmap text into place. DrawArea and SourceObject must be set on
 * a run before its bitmap text is created, because creation reads the active layer, the source
 * object's layer and its colour.
 */
using Labeling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.Utility;

using Resources;
using DxfImport;

namespace LabelModel
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal partial class TextNode
	{
		/// <summary>
		/// Lines of the last layout, filled by LayoutText or LayoutBitmapText and read by the
		/// arrange and outline methods.
		/// </summary>
		internal List<LabelGroup> Lines = new List<LabelGroup>();
		/// <summary>
		/// Only the constructor that takes a draw area increments this; Clone and the parser use
		/// the other constructor.
		/// </summary>
		public static int InstanceCount;

		/// <summary>
		/// Layout position of a run; OffsetX is set while lines are filled, OffsetY is read back
		/// after the LabelGroup places its labels.
		/// </summary>
		public double OffsetX;
		public double OffsetY;
		internal bool IsBold = false;
		internal bool IsItalic = false;
		internal Color Color = Color.White;
		internal int ColorIndex;
		/// <summary>
		/// Number of \P codes seen since the previous text run. A line that starts at this run
		/// takes it as its LevelCount.
		/// </summary>
		internal int RunIndex = 0;
		/// <summary>
		/// Set by \P and passed on to the next run or group, then cleared, so only the first run
		/// after the code opens a new line.
		/// </summary>
		internal bool StartsNewLine = false;
		internal string FontFile = "";
		internal double LineSpacing = 0.0;
		internal double ParagraphSpacing	= 0.0;
		public string Text = "";
		internal double Scale = 1.0;
		internal double HeightScale = 1.0;
		/// <summary>
		/// Overwritten by \H with a plain number and by CreateTextObject with its height argument.
		/// </summary>
		internal double TextHeight = -1.0;
		internal double ObliqueAngle = 1.0;
		/// <summary>
		/// Set from the integer after \A.
		/// </summary>
		internal int AttachmentPoint	= 0;
		internal double CharacterSpacing = 1.0;
		/// <summary>
		/// Read by CreateTextObject for the layer name and by ApplyColor for the colour and
		/// document, so each run needs it before it gets a bitmap text.
		/// </summary>
		internal sdBase SourceObject	= null;	// 必ずヌルとする
		internal bool IsUnderlined = false;
		
		/// <summary>
		/// Brace groups parsed at this level, each one a TextNode with its own runs and groups.
		/// </summary>
		private ArrayList groups = new ArrayList();
		/// <summary>
		/// Plain text runs at this level, in source order.
		/// </summary>
		public ArrayList Fragments = new ArrayList();
		/// <summary>
		/// Flat list of runs that get bitmap text objects; the layout, colour and render methods
		/// all work on this list.
		/// </summary>
		internal ArrayList Entries = new ArrayList();

		internal norvoTia.Main.sdDrawArea DrawArea	= null;
		internal sdBitmapText BitmapText = null;
		/// <summary>
		/// Pairs of points for the underline, built by UpdateOutline and drawn by Render when not
		/// null.
		/// </summary>
		internal Point3D[] OutlinePoints = null;

		/// <summary>
		/// Runs once before the type is first used; LicenseManager.Validate throws a
		/// LicenseException if no valid licence is granted.
		/// </summary>
		static TextNode()
		{
			LicenseManager.Validate(typeof(TextNode));
		}

		/// <summary>
		/// Passes the flag to SetPurged on each entry's bitmap text; entries without one are
		/// skipped.
		/// </summary>
		internal void SetVisibility(bool a)
		{
			foreach (TextNode sd in Entries)
			{
				if (sd.BitmapText != null)
				{
					sd.BitmapText.SetPurged(a);
				}
			}
		}  

		public TextNode()
		{
		}

		/// <summary>
		/// Runs created by the parser use the parameterless constructor and get DrawArea from their
		/// parent instead.
		/// </summary>
		public TextNode(norvoTia.Main.sdDrawArea a)
		{
			DrawArea = a;
			InstanceCount++;
		}

		/// <summary>
		/// Recurses into groups, runs and entries before dropping its own references. The lists
		/// keep their items, and a run that sits in both Fragments and Entries is released twice.
		/// </summary>
		public void Release()
		{
			foreach (TextNode sd in groups)
			{
				sd.Release();
			}
			foreach (TextNode sd in Fragments)
			{
				sd.Release();
			}
			foreach (TextNode sd in Entries)
			{
				sd.Release();
			}
			DrawArea = null;
			if (BitmapText != null)
			{
				BitmapText.Dispose(true);
				BitmapText = null;
			}
			SourceObject = null;
		}

		/// <summary>
		/// Copies text, DrawArea and formatting, but not ColorIndex, RunIndex, IsUnderlined,
		/// SourceObject or BitmapText, and copies neither groups nor Fragments. Entries are cloned
		/// one by one, so the copy gets fresh nodes without bitmap text.
		/// </summary>
		internal TextNode Clone()
		{
			TextNode mTextData = new TextNode();
			mTextData.Text	= Text;
			mTextData.DrawArea	= DrawArea;
			mTextData.IsBold	= IsBold;
			mTextData.IsItalic	= IsItalic;
			mTextData.Color	= Color;
			mTextData.StartsNewLine	= StartsNewLine;
			mTextData.FontFile	= FontFile;
			mTextData.LineSpacing	= LineSpacing;
			mTextData.ParagraphSpacing	= ParagraphSpacing;
			mTextData.Scale	= Scale;
			mTextData.HeightScale	= HeightScale;
			mTextData.TextHeight	= TextHeight;
			mTextData.ObliqueAngle	= ObliqueAngle;
			mTextData.AttachmentPoint	= AttachmentPoint;
			mTextData.CharacterSpacing	= CharacterSpacing;
			// Each entry is cloned in turn, so its own Entries are copied too.
			foreach(TextNode c in Entries)
			{
				mTextData.Entries.Add(c.Clone());
			}

			return mTextData;
		}

		/// <summary>
		/// Copies characters up to the next ';', skipping each '|' code and the character after its
		/// letter. The ';' test runs after every step, so the character at the starting index is
		/// always read, even if it is ';'. b is left on the ';', or at the end of the string when
		/// there is none.
		/// </summary>
		internal string ReadFormattedText(string a, ref int b)
		{
			char[] c = new char[a.Length];
			
			int i = 0;
			while(true)
			{
				if (a[b] == '|')
				{ 
					b++;
					if (a[b] == 'b')
					{
						b++;
						b++;
					}
					else if (a[b] == 'i')
					{
						b++;
						b++;
					}
					else if (a[b] == 'c')
					{
						b++;
						b++;
					}
					else if (a[b] == 'p')
					{
						b++;
						b++;
					}
				}
				else
				{ 
					c[i++] = a[b];
					b++;
				}
				if (b >= a.Length || a[b] == ';')
					break;
			}
			return new string(c,0,i);
		}

		/// <summary>
		/// Copies a font file name up to ';', which is left at b, or up to a single backslash,
		/// where b is moved back one so the caller's b++ lands on that backslash. For "\Fxyz|b0;"
		/// read from 'x', the '|b' code and the character after its letter are skipped, and "xyz"
		/// is returned with b on ';'.
		/// </summary>
		internal string ReadFontFile(string a, ref int b)
		{
			int count = 0;

			char[] c = new char[a.Length];
			int j = 0;
			while(true)
			{
				if (a[b] == '|')
				{ 
					b++;
					if (a[b] == 'b')
					{
						b++;
						b++;
					}
					else if (a[b] == 'i')
					{
						b++;
						b++;
					}
					else if (a[b] == 'c')
					{
						b++;
						b++;
					}
					else if (a[b] == 'p')
					{
						b++;
						// The number after '|p' is read only to move past it; its value is
						// dropped.
						ReadInteger(a, ref b);

					}
				}
				else
				{
					if (a[b] == ';')
						break;
					// The test reads a[b+1], so a backslash as the last character reaches past the
					// end of the string.
					if ( a[b] == '\\' && a[b+1] != '\\')
					{
						b--;
						break;
					}

					c[j++] = a[b];
					b++;
				}
				count++;

				if (b >= a.Length)
					break;
			}
			return new string(c, 0, j);
		}

		internal double ReadScaledNumber(string a, ref int b, out bool e)
		{
			e = false;
			int count = 0;

			char[] c = new char[a.Length];
			int j = 0;
			while(true)
			{
				// An 'x' anywhere in the number is dropped and reported through e. "2x;" gives 2.0
				// with e set, and ParseContent multiplies HeightScale by it. "2.5;" gives 2.5 with
				// e clear, and ParseContent takes it as an absolute TextHeight. double.Parse uses
				// the invariant culture.
				if (a[b] == ';')
					break;
				else if ( a[b] == '{' || a[b] == '}')
				{
					// b is moved back before a brace so ParseContent's b++ lands on it and the
					// group is still opened or closed.
					b--;
					break;
				}
				else if ( a[b] == 'x' )
				{
					e = true;
				}
				else
					c[j++] = a[b];
				
				b++;
				count++;

				if (b >= a.Length)
					break;
			}
			string cstr = new string(c,0,j);
			return double.Parse(cstr, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Collects characters up to ';' (b left on it) or up to a brace (b left one before it) and
		/// parses them with Int16.Parse. Parsing uses the current culture; an empty string or a
		/// value outside -32768 to 32767 throws.
		/// </summary>
		internal int ReadInteger(string a, ref int b)
		{
			int count = 0;
			char[] c = new char[a.Length];
			int j = 0;
			while(true)
			{
				if (a[b] == ';')
					break;

				else if (a[b] == '{' || a[b] == '}')
				{
					// Moving back one lets the caller's b++ land on the brace.
					b--;
					break;
				}
				else
					c[j++] = a[b++];

				count++;

				if (b >= a.Length)
					break;
			}
			string cstr = new string(c,0,j);
			return Int16.Parse(cstr);
		}

		// '{', '}', '\' まで
		internal string ReadTextSegment(string a, ref int b)
		{
			// Reads plain text up to any backslash or brace and leaves b one before it, so
			// ParseContent's b++ lands on the code. Reading "ab\P" from 0 returns "ab" with b at
			// 1. An exception in the loop is logged through BugLogger and the characters read so
			// far are returned.
			int count = 0;
			char[] c = new char[a.Length];
			int j = 0;

			try{
			while(true)
			{
				if ( a[b] == '\\' && a[b+1] != '\\')
				{
					b--;
					break;
				}

				else if (a[b] == '{' || a[b] == '}' || a[b] == '\\')
				{
					b--;
					break;
				}
				
				else
					c[j++] = a[b++];

				count++;

				if (b >= a.Length)
					break;
			}
			}
            catch (Exception ex) { new norvoTia.Diagnostics.BugLogger(ex); }

			string cstr = new string(c,0,j);
			return cstr;
		}

		/// <summary>
		/// 文字色を指定する
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		private Color ResolveColor(int a)
		{
			Color c = DxfEntityReader.GetColorByIndex( a, DrawArea);
			return c;
		}

		// 行配下にとりうる単位は{ }encode, \A{}align, \C{}Color, \F{}FONT, \FH{}Height, \FQ{}theta, \FT{}text, \L\P, \O\S, \W,
		// 親つまり1文字目には\Lも可能。
		public TextNode ParseContent(string a, ref int b)
		{
			// The replacement works on the local copy, so b indexes into the replaced string, and
			// the position handed back through b is in that string too.
			a = a.Replace(StringTable.GetString2(40024),StringTable.GetString2(16422));
			int count = 0;
			while(b < a.Length)
			{
				if (a[b] == '\\')
				{
					// A code that reads a value moves b past its letter, and the reader leaves b
					// on the closing ';'; the b++ at the bottom of the loop then moves past it. A
					// code with no value moves b by one, and that b++ moves past its letter.
					if (a[b+1] == 'A')
					{
						b += 2;
						AttachmentPoint = ReadInteger(a,ref b);
					}
					else if (a[b+1] == 'C')
					{
						b += 2;
						int ic = ReadInteger(a,ref b);
						this.Color = ResolveColor(ic);
						this.ColorIndex = ic;
					}
					else if (a[b+1] == 'c')
					{
						b += 2;
						int ic = ReadInteger(a,ref b);
						this.Color = ResolveColor(ic);
						this.ColorIndex = ic;
					}
					else if (a[b+1] == 'F')
					{
						b += 2;
						FontFile = ReadFontFile(a,ref b);
					}
					else if (a[b+1] == 'f')
					{
						b += 2;
						FontFile = ReadFontFile(a,ref b);
					}
					else if (a[b+1] == 'H')
					{
						b += 2;
						bool except;
						double jd = ReadScaledNumber(a,ref b,out except);
						if (except == true)
						{
							this.HeightScale *= jd;
						}
						else
						{
							TextHeight = jd;
						}
					}
					else if (a[b+1] == 'L')
					{
						// Sets underlining on this node; groups and runs made after this point
						// inherit it through CopyFormattingTo.
						b += 1;
						this.IsUnderlined = true;
					}
					else if (a[b+1] == 'l')
					{
						b += 1;
					}
					else if (a[b+1] == 'M')
					{
						b += 1;
					}
					else if (a[b+1] == 'O')
					{
						b += 1;
					}
					else if (a[b+1] == 'o')
					{
						b += 1;
					}
					else if (a[b+1] == 'P')
					{
						// count counts the \P codes before the next text run. "\P\Pabc" gives the
						// run "abc" a RunIndex of 2.
						b += 1;
						this.StartsNewLine = true;
						count++;
					}
					else if (a[b+1] == 'Q')
					{
						b += 2;
						bool except;
						ObliqueAngle = ReadScaledNumber(a,ref b, out except);
					}
					else if (a[b+1] == 'S')
					{
						b += 1;
					}
					else if (a[b+1] == 'T')
					{
						b += 2;
						bool except;
						CharacterSpacing = ReadScaledNumber(a,ref b, out except);
					}
					else if (a[b+1] == 'U')
					{
						b += 1;
					}
					else if (a[b+1] == 'W')
					{
						b += 2;
						bool except;
						Scale = ReadScaledNumber(a,ref b, out except);
					}
				}
				else if (a[b] == '{')
				{
					// The child starts with this node's formatting and parses until its closing
					// '}', where it returns with b on the brace; the b++ below then moves past it.
					// If the string ends first the child returns null and the group is not kept.
					b++;
					TextNode child = new TextNode();
					child.DrawArea		= this.DrawArea;
					CopyFormattingTo(child);
					// The group's first run takes the line-start flag and the \P count pending
					// here, so a line can start inside the group.
					TextNode child2 = child.ParseContent(a,ref b);
					if (child2 != null)
					{
						child2.StartsNewLine = this.StartsNewLine;
						if (child2.Fragments.Count > 0)
						{
							(child2.Fragments[0] as TextNode).StartsNewLine = this.StartsNewLine;
							(child2.Fragments[0] as TextNode).RunIndex	= count;
						}
						groups.Add(child2);
						StartsNewLine = false;
					}
				}
				else if (a[b] == '}')
				{
					// b stays on '}' so the parent's b++ moves past it.
					return this;
				}
					
				else
				{
					// Each run takes the formatting in effect at that moment, so "\H2x;ab" gives
					// the run "ab" twice the height scale of the text before it.
					string cl = ReadTextSegment(a,ref b);
					TextNode child = new TextNode();
					child.Text		= cl;
					child.StartsNewLine		= this.StartsNewLine;
					child.RunIndex		= count;
					child.Scale		= this.Scale;
					CopyFormattingTo(child);

					Fragments.Add(child);
					StartsNewLine = false;
					count = 0;
				}
				b++;
			}
			// The top-level call reaches here once the string is used up, so SetContent ignores
			// the return value.
			return null;
		}

		/// <summary>
		/// Hands the formatting in effect here to a new text run or brace group. Scale is left to
		/// the caller: a text run takes it, a brace group gets it through ScaleChildren.
		/// </summary>
		private void CopyFormattingTo(TextNode child)
		{
			child.IsBold		= this.IsBold;
			child.IsItalic		= this.IsItalic;
			child.Color		= this.Color;
			child.ColorIndex		= this.ColorIndex;
			child.FontFile		= this.FontFile;
			child.LineSpacing		= this.LineSpacing;
			child.ParagraphSpacing		= this.ParagraphSpacing;
			child.HeightScale		= this.HeightScale;
			child.TextHeight		= this.TextHeight;
			child.ObliqueAngle		= this.ObliqueAngle;
			child.AttachmentPoint		= this.AttachmentPoint;
			child.CharacterSpacing		= this.CharacterSpacing;
			child.IsUnderlined		= this.IsUnderlined;
		}

		/// <summary>
		/// Each entry's bitmap text is attached to the new draw area before this node takes it.
		/// </summary>
		internal void SetDrawArea(norvoTia.Main.sdDrawArea drawArea)
		{
			foreach (TextNode sd in Entries)
			{
				if (sd.BitmapText != null)
				{
					sd.BitmapText.AttachToDocument(drawArea);
				}
			}
			DrawArea = drawArea;
		}

		/// <summary>
		/// Only the index changes; the bitmap text colours stay as they were until RedrawAll
		/// applies them.
		/// </summary>
		internal void SetColorIndex(int a)
		{
			foreach (TextNode sd in Entries)
			{
				sd.ColorIndex = a;
			}
		}

		/// <summary>
		/// height
		/// </summary>
		/// <param name="a"></param>
		internal void CreateTextObject(double a)
		{
			// The height passed in replaces TextHeight, so SplitNextLine passes the run's own
			// TextHeight to keep it.
			this.TextHeight = a;
			
			// The active layer is switched to the source object's layer while the bitmap text is
			// created and switched back afterwards.
			string nm = DrawArea.ActiveLayerStr;
			DrawArea.ActiveLayerStr = SourceObject.LayerName;

			// bitmapfont or truetype
			string fontName = Path.GetFileNameWithoutExtension(this.FontFile);
			// The style is found by file name without folder or extension, so "fonts/xyz.ttf"
			// looks up "xyz"; when none exists, one is added with an sdFont of that name and size
			// 10.0.
			sdBitTextStyle ftp = null;
			if (this.FontFile != "")
			{
				ftp = DrawArea.defaultBitTextStyles.Find(fontName);
				if (ftp == null)
				{
					ftp = DrawArea.defaultBitTextStyles.Add(new norvoTia.External.Rendering.sdFont(fontName, 10.0), fontName);
				}
			}

			BitmapText = CreateBitmapText(Text, new Point3D(0.0, 0.0, 0.0), TextJustification.topLeft, DrawArea);

			DrawArea.ActiveLayerStr = nm;

			if (ftp != null)
				BitmapText.TextStyle = ftp;

			ApplyColor(BitmapText, ColorIndex);

			// Geometry is rebuilt only for a run with its own font file, after its style has been
			// set.
			if (this.FontFile != "")
				BitmapText.UpdateGeometry();
		}

		/// <summary>
		/// After ResetAxes the four ocsPoints are shifted by the insertion point and vertex 0 is
		/// set to it before Regen. The text style comes from the draw area's active bitmap font.
		/// </summary>
		public static sdBitmapText CreateBitmapText(string a, Point3D b, TextJustification c, norvoTia.Main.sdDrawArea d)
		{
			sdBitmapText bitText = new sdBitmapText(a, b);
			bitText.document = d;
			bitText.SetTextStyle(d.ActiveBitmapFont);
			bitText.Justification = c;
			bitText.ResetAxes();
			for (int ss = 0; ss < 4; ss++)
			{
				bitText.ocsPoints[ss].X += b.X;
				bitText.ocsPoints[ss].Y += b.Y;
				bitText.ocsPoints[ss].Z += b.Z;
			}
			bitText.VertexList[0] = b;
			bitText.Regen();

			return bitText;
		}

		internal static sdText CreateText(string a, Point3D b, double c, double d, TextHoriJustification e, TextVertJustification f,
			double  g, norvoTia.Main.sdDrawArea h, sdTextStyle i)
		{
			// text, insertion point, height and rotation are same as acad
			sdText text = new sdText(a, b);
			text.document = h;
			text.SetTextStyle(i);
			text.WidthScale = d;
			// A height of 0 takes the draw area's active text height instead.
			if (c == 0)
			{
				text.TextHeight = h.ActiveTextHeight;
			}
			else
			{
				text.TextHeight = c;
			}
			text.HorizJustification = e;
			text.VertJustification = f;
			text.ResetAxes();
			for (int ss = 0; ss < 4; ss++)
			{
				text.ocsPoints[ss].X += b.X;
				text.ocsPoints[ss].Y += b.Y;
				text.ocsPoints[ss].Z += b.Z;
			}
			text.VertexList[0] = b;
			// A rotation of 0 leaves the text's rotation as it is.
			if (g != 0)
				text.Rotation = g;
			text.Regen();

			return text;
		}

		// UpdateColor
		internal void RedrawAll()
		{
			// Applies each entry's stored ColorIndex to its bitmap text, such as after
			// SetColorIndex.
			foreach (TextNode sd in Entries)
			{
				if (sd.BitmapText != null)
				{
					sd.ApplyColor(sd.BitmapText, sd.ColorIndex);
				}
			}
		}

		public void ApplyColor(sdBase a, int b)
		{
			// 文字の色
			if (b == 0)
			{
				// Index 0 takes the block colour and copies the source object's RGB; -1 and 256
				// take the layer colour; any other index is looked up through DxfEntityReader in
				// the source object's document.
				a.LineColor.ByColor = ByType.ByBlock;
				a.LineColor.RGBColor = SourceObject.LineColor.RGBColor;
			}
			else if (b == -1 || b == 256)
			{
				a.LineColor.ByColor = ByType.ByLayer;
			}
			else
			{
				a.LineColor.ByColor = ByType.ByOwn;
				a.LineColor.RGBColor = DxfEntityReader.GetColorByIndex(b, SourceObject.Document);
			}
		}



		// UpdateScale
		internal void ScaleChildren(double a)
		{
			// Each group's Scale is multiplied by a, its own groups are then scaled by that new
			// value, and its runs by a. With a top Scale of 2 from \W2;, the group "{\W3;t}" ends
			// with Scale 6 and its run "t" with 6. Runs at the top level keep the Scale they took
			// when they were parsed.
			for (int ss = 0; ss < groups.Count; ss++)
			{
				TextNode data = (groups[ss] as TextNode);
				data.Scale	= data.Scale * a;
				data.ScaleChildren(data.Scale);
				
				for (int sss = 0; sss < data.Fragments.Count; sss++)
				{
					TextNode fragment = (data.Fragments[sss] as TextNode);
					fragment.Scale = fragment.Scale * a;
				}
			}
		}

		internal double GetBaselineLength()
		{
			// Length from corner 0 to corner 1, and height in the next method from corner 0 to
			// corner 3; both give 0 when there is no bitmap text.
			if (BitmapText == null)
				return 0.0;
			double len = BitmapText.Corners[0].Distance(BitmapText.Corners[1]);
			return len;
		}

		internal double GetTextHeight()
		{
			if (BitmapText == null)
				return 0.0;
			double len = BitmapText.Corners[0].Distance(BitmapText.Corners[3]);
			return len;
		}

		// MoveVertex
		internal void SetOrigin(Point3D pt)
		{
			if (BitmapText == null)
				return;

			// Moves vertex 0 of the bitmap text; does nothing when the run has none.
			BitmapText.SetWorldVertex(0, pt);
		}

		public void CollectFragments(ArrayList AL)
		{
			// Depth first: this node's runs come before any group's, so "a{b}c" gives the order a,
			// c, b.
			foreach(TextNode sd in Fragments)
				AL.Add(sd);

			foreach (TextNode sd in groups)
			{
				sd.CollectFragments(AL);
			}
		}

		internal void CopyAttributesTo(TextNode a)
		{
			// SourceObject is copied so the target can create its bitmap text; Text, DrawArea and
			// IsUnderlined are not copied.
			a.SourceObject = this.SourceObject;
			a.IsBold = this.IsBold;
			a.IsItalic = this.IsItalic;
			a.Color = this.Color;
			a.ColorIndex = this.ColorIndex;
			a.StartsNewLine = this.StartsNewLine;
			a.RunIndex = this.RunIndex;
			a.FontFile = this.FontFile;
			a.LineSpacing = this.LineSpacing;
			a.ParagraphSpacing = this.ParagraphSpacing;
			a.Scale = this.Scale;
			a.HeightScale = this.HeightScale;
			a.TextHeight = this.TextHeight;
			a.ObliqueAngle = this.ObliqueAngle;
			a.AttachmentPoint = this.AttachmentPoint;
			a.CharacterSpacing = this.CharacterSpacing;
			// The target is appended to this node's Fragments as well as being returned to the
			// caller through a.
			Fragments.Add(a);
		}

		// ApplyMatrix
		internal void ApplyTransform(sdMatrix a)
		{
			foreach (TextNode sd in Entries)
			{
				// Every entry must have a bitmap text; there is no null check here or in
				// RefreshGeometry and RefreshJustification.
				sd.BitmapText.ApplyMatrix(a);
			}
		}

		// RefreshFrame
		internal void RefreshGeometry()
		{
			foreach (TextNode sd in Entries)
			{
				sd.BitmapText.UpdateBounds();
			}
		}

		internal void Rebuild(double a, sdBase cad)
		{
			// Runs are appended to Entries in CollectFragments order, then empty runs are removed
			// from the end back so RemoveAt does not shift entries still to be checked.
			ArrayList alist = new ArrayList();
			this.CollectFragments(alist);
			foreach (TextNode sd in alist)
			{
				Entries.Add(sd);
			}
			for (int i = Entries.Count-1; i >= 0; i--)
			{
				TextNode sd = Entries[i] as TextNode;
				if (sd.Text == "")
				{
					Entries.RemoveAt(i);
				}
				else
				{
					// DrawArea and SourceObject are set before CreateTextObject, which reads both.
					sd.DrawArea = this.DrawArea;
					sd.SourceObject = cad;
					sd.CreateTextObject(a);
				}
			}
		}

		internal bool HasMultipleLines(string a, out string[] type)
		{
			string s = StringTable.GetString2(40042);
			Char[] delimiter = s.ToCharArray();
			// Only the first break splits: the second piece keeps the later breaks as they were.
			type = a.Split(delimiter, 2);
			if (type.Length > 1)
			{
				return true;
			}
			return false;
		}

		internal string[] JoinLineTail(string[] a)
		{
			// Only the first line is kept apart. HasMultipleLines gives at most two pieces, so the
			// rest comes whole with its breaks: lines A, B, C give ["A", B break C].
			string[] mtext = new string[2];
			mtext[0] = a[0];
			for (int i = 1; i < a.Length; i++)
				mtext[1] += a[i];
			return mtext;
		}

		// ChangeSubChild
		internal TextNode SplitNextLine()
		{
			// Splits the first entry whose text holds the delimiter from the string table into a
			// head, a run holding just the delimiter, and a tail, and returns the delimiter run.
			// The first entry must already have a bitmap text, since its style is read before the
			// loop.
			if (Entries.Count == 0)
				  return null;

			sdBitTextStyle bitFont = (Entries[0] as TextNode).BitmapText.TextStyle;

			int j = 0;
			foreach (TextNode data in Entries)
			{
				string[] word = null;
				if (data.HasMultipleLines(data.Text, out word))
				{
					string[] mtext = JoinLineTail(word);	// mtext[0]直後のmtext[1]
					int idx = j;
					TextNode mData2 = null;
					// "ab" + delimiter + "cd" becomes "ab", the delimiter run and "cd", each with
					// its bitmap text rebuilt. The loop returns right after the inserts, so no
					// further enumeration of Entries happens after the list changes.
					if (mtext[0] != "")
					{
						data.Text = mtext[0];
						data.BitmapText.Dispose(true);
						data.CreateTextObject(data.TextHeight);
						
						mData2 = new TextNode();
						data.CopyAttributesTo(mData2);	// 子にコピーする。
						mData2.DrawArea = DrawArea;
						mData2.Text = StringTable.GetString2(40042);
						idx++;
						Entries.Insert(idx, mData2);

						mData2.CreateTextObject(data.TextHeight);
					}
					else
					{
						// When the text starts with the delimiter, the head is empty and this run
						// is emptied and returned in place of a separate delimiter run.
						data.Text = mtext[0];
						data.BitmapText.Dispose(true);
						data.CreateTextObject(data.TextHeight);
						mData2 = data;
					}
					// A text that ends with the delimiter leaves an empty tail, and no tail run is
					// added.
					if (mtext[1] != "")
					{
						TextNode mData3 = new TextNode();
						data.CopyAttributesTo(mData3);	// 子にコピーする。
						mData3.DrawArea = DrawArea;
						mData3.Text = mtext[1];
						idx++;
						Entries.Insert(idx, mData3);

						mData3.CreateTextObject(data.TextHeight);
						mData3.StartsNewLine	= false;
					}
					// Runs without their own font file are set back to the style of the first
					// entry, which the rebuilt objects may not share.
					ApplyFontStyle(bitFont);	// 親のfontをreplace
					return mData2;
				}
				j++;
			}
			ApplyFontStyle(bitFont);	// 親のfontをreplace
			return null;
		}

		internal void RefreshJustification()
		{
			foreach (TextNode sd in Entries)
			{
				sd.BitmapText.ResetAxes();
			}
		}

		internal void SetContent(string a, double b, sdBase cad)
		{
			// Parse, scale and rebuild must run in this order: ScaleChildren needs the parsed
			// groups, and Rebuild builds each bitmap text from the final runs.
			int position = 0;
			this.ParseContent(a, ref position);
			this.ScaleChildren(this.Scale);
			this.Rebuild(b, cad);
		}

		internal void UpdateOutline()
		{
			// The underline is drawn only when the first brace group is underlined. Each line adds
			// two points, the min corner and GetLowerRight of the box around all its labels; when
			// not underlined, OutlinePoints becomes an empty array.
			if (groups.Count > 0)
			{
				TextNode a = groups[0] as TextNode;
				OutlinePoints = null;
				Point3DList pl = new Point3DList();
				if (a.IsUnderlined == true)
				{
					for (int i = 0; i < Lines.Count; i++)
					{
						Point3DList pl2 = new Point3DList();
						for (int j = 0; j < Lines[i].labels.Count; j++)
						{
							sdBitmapText bt = Lines[i].labels[j].BitmapText;
							string savedText = bt.Text;
							if (j == Lines[i].labels.Count-1)
								bt.Text = bt.Text.Replace(StringTable.GetString2(90), "");
							sdBox box;
							if (bt != null)
							{
								box = bt.GetBoundingBox();
								pl2.Add(box.max);
								pl2.Add(box.min);
							}
							if (j == Lines[i].labels.Count-1)
								bt.Text = savedText;
						}
						sdBox box2 = new sdBox();
						box2.SetBoundingBox(pl2, pl2.Count);
						pl.Add(box2.min);
						pl.Add(box2.GetLowerRight());
					}
				}
				OutlinePoints = pl.ToArray();
			}
		}

		internal void RemoveEmpty(double a)
		{
			// Fills Entries the same way as Rebuild and drops empty runs, without creating any
			// bitmap text.
			ArrayList alist = new ArrayList();
			this.CollectFragments(alist);
			foreach (TextNode sd in alist)
			{
				Entries.Add(sd);
			}
			for (int i = Entries.Count-1; i >= 0; i--)
			{
				TextNode data = Entries[i] as TextNode;
				if (data.Text == "")
				{
					Entries.RemoveAt(i);
				}
			}
		}

		// UpdateLine 
		internal void ArrangeLines(double a, sdBase cad)
		{
			// cad must be an sdMTextBit: otherwise the as-cast gives null and reading Height
			// throws.
			double dval = 0.0;
			if (this.Lines.Count == 0)
				return;
			double prev = Lines[0].GetNegativeMaxHeight();
			for (int i = 0; i < Lines.Count; i++)
			{
				
				// The modulo lets the last line take the first line's height as its next value.
				// PlaceLabelsByHeight returns how far to move down, which is added into dval.
				double next = Lines[(i+1)%Lines.Count].GetNegativeMaxHeight();
				double dd = Lines[i].PlaceLabelsByHeight(dval, a, ref prev, ((cad as sdMTextBit).Height), next);
				dval += dd;
			}
			for (int j = 0; j < this.Lines.Count; j++)
			{
				if (Lines[j].labels.Count != 0)
				{
					// The alignment offset is added to each label's OffsetX only when its vertex
					// is set, so OffsetX keeps the position before alignment.
					double align = GetAlignmentOffset(cad as sdMTextBit, Lines[j]);
					for (int k = 0; k < Lines[j].labels.Count; k++)
					{
						TextNode label = Lines[j].labels[k];
						label.BitmapText.SetWorldVertex(0, new Point3D(label.OffsetX + align, label.OffsetY, 0.0));
					}
				}
			}
		}

		// CreateTextArray
		public void LayoutText(double a, ref double rectwidth, sdBitTextStyle tStyle)
		{
			// Widths come from the style's GetTextWidth, not from bitmap text. A run opens a new
			// line when it has StartsNewLine, or when it would pass rectwidth after other runs on
			// the same line. With rectwidth 10 and widths 6 and 5, the second run starts a new
			// line at 0, since 6 + 5 > 10.
			this.RemoveEmpty(1.0);
			Lines.Clear();
			double offset = 0.0;
			LabelGroup line = new LabelGroup();
			this.Lines.Add(line);
			for (int i = 0; i < Entries.Count; i++)
			{
				TextNode entry = Entries[i] as TextNode;
				bool an = true;
				double ll = tStyle.GetTextWidth(entry.Text);
				if(i+1 < Entries.Count)
				{
					TextNode nextEntry = Entries[i+1] as TextNode;
					if (nextEntry.StartsNewLine == true)
					{
						an = false;
					}
				}
				an = true;

				if (entry.StartsNewLine == true)
				{
					offset = 0.0;
					line = new LabelGroup();
					line.LevelCount = (entry.RunIndex);
					
					this.Lines.Add(line);
				}
				else if (offset+ll > rectwidth)
				{
					// A run that is wider than rectwidth at the start of a line stays there, and a
					// rectwidth of 0 turns wrapping off.
					if (an == true && offset > 0 && rectwidth != 0)
					{
						offset = 0.0;
						line = new LabelGroup();
						
						this.Lines.Add(line);
					}
				}
				entry.OffsetX = offset;
				offset += Math.Abs(tStyle.GetTextWidth(entry.Text));
				
				line.labels.Add(entry);
			}
			this.ArrangeLinesVertically(a, tStyle);
		}

		// CreateTextLine
		internal void LayoutBitmapText(double a, ref double rectwidth, sdBase cad)
		{
			this.Lines.Clear();
			double offset = 0.0;
			LabelGroup line = new LabelGroup();
			this.Lines.Add(line);
			for (int i = 0; i < this.Entries.Count; i++)
			{
				TextNode entry = this.Entries[i] as TextNode;
				if (entry.BitmapText != null)
				{
					bool an = true;
					// Width is the x span from vertex 0 to corner 1 of the bitmap text; entries
					// without one are left out of every line.
					double ll = Math.Abs(entry.BitmapText.Corners[1].x - entry.BitmapText.VertexList[0].x);
					if(i+1 < this.Entries.Count)
					{
						TextNode nextEntry = this.Entries[i+1] as TextNode;
						if (nextEntry.StartsNewLine == true)
						{
							an = false;
						}
					}
					an = true;

					if (entry.StartsNewLine == true)
					{
						offset = 0.0;
						line = new LabelGroup();
						line.LevelCount = (entry.RunIndex);
						
						this.Lines.Add(line);
					}
					else if (offset+ll-entry.BitmapText.ExtraSpacing > rectwidth)
					{
						// ExtraSpacing is subtracted only for the wrap test, not from the offset
						// that the run adds.
						if (an == true && offset > 0 && rectwidth != 0)
						{
							offset = 0.0;
							line = new LabelGroup();
							
							this.Lines.Add(line);
						}
					}
					entry.OffsetX = offset;
					offset += Math.Abs(entry.BitmapText.Corners[1].x - entry.BitmapText.VertexList[0].x);
					line.labels.Add(entry);
				}
			}
			ArrangeLines(a, cad);

			// With this value, rectwidth is reduced to the largest right edge of the last label of
			// any line, and the caller reads it back through ref.
			if (rectwidth == 1000000.0)	// 未指定なら全width
			{
				double cnt = 0.0;
				for (int k = 0; k < Lines.Count; k++)
				{
					if (Lines[k].labels.Count != 0)
					{
						double kd = GetAlignmentOffset(cad as sdMTextBit, Lines[k]);
						TextNode d = Lines[k].labels[Lines[k].labels.Count - 1];
						sdBox box = d.BitmapText.GetBoundingBox();
						if (box.max.x > cnt)
							cnt = box.max.x;
					}
				}
				if (cnt < rectwidth)
					rectwidth = cnt;
			}
		}

		// UpdateLine
		internal void ArrangeLinesVertically(double a, sdBitTextStyle b)
		{
			// Like ArrangeLines, but heights come from the text style and there is no horizontal
			// alignment or vertex update.
			double dval = 0.0;
			if (this.Lines.Count == 0)
				return;
			double prev = Lines[0].GetNegativeMaxTextHeight(b);
			for (int i = 0; i < Lines.Count; i++)
			{
				
				double next = Lines[(i+1)%Lines.Count].GetNegativeMaxTextHeight(b);
				double dd = Lines[i].PlaceLabelsByTextHeight(dval, a, ref prev, prev, next, b);
				dval += dd;
			}
		}

		internal double GetAlignmentOffset(sdMTextBit td, LabelGroup ms)
		{
			// Left and default alignments give 0. For centre or right, the line width runs from
			// the first label's OffsetX to the end of the last label. With RectWidth 20, a first
			// OffsetX of 0, and a last OffsetX of 6 with Length 4, the width is 10, so centre
			// gives 5 and right gives 10. The line must hold at least one label.
			TextJustification valign = td.Align;
			if (valign == TextJustification.topLeft || valign == default(TextJustification) || valign == TextJustification.middleLeft || valign == TextJustification.bottomLeft)
			{
				return 0.0;
			}
			if (valign == TextJustification.topCenter || valign == TextJustification.center || valign == TextJustification.middleCenter  || valign == TextJustification.bottomCenter)
			{
				double lineWidth = ms.labels[ms.labels.Count-1].OffsetX +
					ms.labels[ms.labels.Count-1].BitmapText.Length - ms.labels[0].OffsetX;
				double off = (td.RectWidth - lineWidth) / 2.0;

				off -= ms.labels[0].OffsetX;

				return off;
			}
			if (valign == TextJustification.topRight || valign == TextJustification.right || valign == TextJustification.middleRight  || valign == TextJustification.bottomRight)
			{
				double lineWidth = ms.labels[ms.labels.Count-1].OffsetX +
					ms.labels[ms.labels.Count-1].BitmapText.Length - ms.labels[0].OffsetX;
				double off = (td.RectWidth - lineWidth);

				off -= ms.labels[0].OffsetX;

				return off;
			}
			return 0.0;
		}

		internal void ArrangeHorizontal(double a)
		{
			// Places lines one below another using ArrangeLabels, then sets every label's vertex
			// without any alignment offset.
			double dval = 0.0;
			for (int i = 0; i < Lines.Count; i++)
			{
				double dd = Lines[i].ArrangeLabels(dval, a);
				dval += dd;
			}
			for (int j = 0; j < Lines.Count; j++)
			{
				if (Lines[j].labels.Count != 0)
				{
					for (int k = 0; k < Lines[j].labels.Count; k++)
					{
						TextNode label = Lines[j].labels[k];

						label.BitmapText.SetWorldVertex(0, new Point3D(label.OffsetX, label.OffsetY, 0.0));
					}
				}
			}
		}

		internal Point3DList GetBounds()
		{
			// Returns five points forming a closed rectangle that starts and ends at (max x, min
			// y), with z set to 0.
			Point3DList ptds = new Point3DList();
			Point3D vmin = new Point3D(0.0, 0.0, 0.0);
			Point3D vmax = new Point3D(0.0, 0.0, 0.0);

			// With no entries the rectangle collapses to five points at the origin.
			if (Entries.Count == 0)
			{
				ptds.Add(new Point3D(vmax.x, vmin.y, 0.0));
				ptds.Add(new Point3D(vmax.x, vmax.y, 0.0));
				ptds.Add(new Point3D(vmin.x, vmax.y, 0.0));
				ptds.Add(new Point3D(vmin.x, vmin.y, 0.0));
				ptds.Add(new Point3D(vmax.x, vmin.y, 0.0));

				return ptds;
			}

			TextNode data0 = Entries[0] as TextNode;

			vmin.X = data0.BitmapText.Corners[0].x;
			vmin.Y = data0.BitmapText.Corners[0].y;
			vmin.Z = data0.BitmapText.Corners[0].z;
			vmax.X = data0.BitmapText.Corners[0].x;
			vmax.Y = data0.BitmapText.Corners[0].y;
			vmax.Z = data0.BitmapText.Corners[0].z;
		
			foreach (TextNode sd in Entries)
			{
				if (sd.BitmapText != null)
				{
					sd.BitmapText.ExpandBounds(ref vmin, ref vmax);
				}
			}
			// The bounds start from corner 0 of the first entry, which must have a bitmap text,
			// and are then grown by each entry that has one.
			ptds.Add(new Point3D(vmax.x, vmin.y, 0.0));
			ptds.Add(new Point3D(vmax.x, vmax.y, 0.0));
			ptds.Add(new Point3D(vmin.x, vmax.y, 0.0));
			ptds.Add(new Point3D(vmin.x, vmin.y, 0.0));
			ptds.Add(new Point3D(vmax.x, vmin.y, 0.0));

			return ptds;
		}

		// ReplaceAllFont
		internal void ApplyFontStyle(sdBitTextStyle a)
		{
			// Entries with their own font file keep it; the style is also passed down through each
			// entry's own Entries.
			foreach (TextNode sd in Entries)
			{
				if (sd.BitmapText != null && sd.FontFile == "")
				{
					sd.BitmapText.FontType = a;
				}
				for (int i = 0; i < sd.Entries.Count; i++)
					(sd.Entries[i] as TextNode).ApplyFontStyle(a);
			}
		}

		public TextNode GetFirst()
		{
			if (Entries.Count == 0)
				return null;

			return Entries[0] as TextNode;
		}

		internal void Render(IRenderer ir, bool isSelect)
		{
			// In selection drawing, each entry whose colour is not ByBlock is drawn inside a
			// pushed attribute with its own colour, and the attribute is popped afterwards.
			if (isSelect == true)
			{
				foreach (TextNode sd in Entries)
				{
					if (sd.BitmapText != null)
					{
						bool d = false;
						if (sd.BitmapText.LineColor.ByColor != ByType.ByBlock)	// これがないと選択時に下線部の赤四角が表示できない。
						{
							d = true;
							ir.PushAttribute();
							ir.Set2DColor(sd.BitmapText.LineColor._colorOgl);
						}
						sd.BitmapText.DrawText(ir);
						if (d == true)
							ir.PopAttribute();
					}
				}
			}
			else
			{
				foreach (TextNode sd in Entries)
				{
					if (sd.BitmapText != null)
						sd.BitmapText.DrawText(ir);
				}
			}
			// The underline points from UpdateOutline are drawn in both modes.
			if (OutlinePoints != null)
				ir.DrawLines(OutlinePoints);
		}

		internal void RenderBitmaps(IRenderer ir)
		{
			foreach (TextNode sd in Entries)
			{
				if (sd.BitmapText != null)
				{
					sd.BitmapText.RenderGeometry(ir);
				}
			}
		}

		internal void RenderXor(IRenderer ir, bool isWindow)
		{
			// In window mode, each entry sets the XOR background colour from its own line colour
			// before drawing its wireframe.
			if (isWindow == true)
			{
				foreach (TextNode sd in Entries)
				{
					if (sd.BitmapText != null)
					{
						ir.SetXORBackgroundColor(sd.BitmapText.LineColor._colorOgl);
						sd.BitmapText.DrawWireframe();
					}
				}
			}
			else
			{
				foreach (TextNode sd in Entries)
				{
					if (sd.BitmapText != null)
					{
						sd.BitmapText.DrawWireframe();
					}
				}
			}
		}

		internal void Clear()
		{
			// Unlike Release, this does not recurse into the children; it only drops them from the
			// three lists.
			if (BitmapText != null)
			{
				BitmapText.Dispose(true);
			}
			groups.Clear();
			Fragments.Clear();
			Entries.Clear();
		}
	}
}
