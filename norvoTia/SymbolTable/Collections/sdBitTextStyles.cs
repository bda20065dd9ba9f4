using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;

using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Constants;
using norvoTia.SymbolTable.Collections;


namespace norvoTia.SymbolTable.Collections
{
	#region +->| Text Styles |<-+
	[Serializable()]
	[LicenseProvider( typeof( Licensing3.LicenseKeyProvider ) )]
	[TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
	public class sdBitTextStyles
	{
		#region Variables

		internal List<sdBitTextStyle> Styles;
		internal bool IsBitmap;
		internal sdDrawArea Owner;

		/// <summary>
		/// Array access via integer
		/// </summary>
		public sdBitTextStyle this[int index]
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get
			{
				return Styles[index];
			}
		}

		/// <summary>
		/// Array access via style font name
		/// </summary>
		public sdBitTextStyle this[string name]
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get
			{
				sdBitTextStyle style = Find( name );
				if ( style == null ) return null;
				return style;
			}
		}

		/// <summary>
		/// FontStyles make it usable in an array context
		/// </summary>
		public List<sdBitTextStyle> FontStyles
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get
			{
				return Styles;
			}
		}
		#endregion						

		#region Build Methods

		/// <summary>
		/// creates an instance of this class
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal sdBitTextStyles( bool bitmap, sdDrawArea draw1 )
		{
			Styles = new List<sdBitTextStyle>();
			IsBitmap = bitmap;
			Owner = draw1;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		static sdBitTextStyles()
		{
			// Licensing is checked once, before first use of the type. An invalid license makes
			// LicenseManager.Validate throw.
			LicenseManager.Validate( typeof( sdBitTextStyles ) );
		}

		#endregion			
		#region Remove

		/// <summary>
		/// Removes a font by name.
		/// </summary>
		/// <param name="fontStyle">Name of the font</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void Remove( string fontStyle )
		{
			sdBitTextStyle style = Find( fontStyle );
			// The style whose lowercased name equals string table entry 10302 is never removed.
			// The name is lowercased first, so a null name throws here before the missing-style
			// check is reached.
			if ( fontStyle.ToLower() == Resources.StringTable.GetString2( 10302 ) ) return;
			if ( style == null ) return;

			// The renderer context must be current before RemoveFontEx runs. The style is taken
			// out of the list first, so no further lookups can return it once its renderer font is
			// gone.
			Owner.Renderer.MakeCurrent();
            Styles.Remove( style );
			Owner.Renderer.RemoveFontEx( style.FontId, style.numList );
		}

		/// <summary>
		/// Removes a font by class.
		/// </summary>
		/// <param name="pFont">Font reference</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void Remove( sdBitTextStyle pFont )
		{
			// This guard matches the one in Remove(string). The protected style stays in the list
			// even when it is passed in directly.
			if ( pFont.style.ToLower() == Resources.StringTable.GetString2( 10302 ) ) return;
			
			Owner.Renderer.MakeCurrent();
            Styles.Remove( pFont );
			Owner.Renderer.RemoveFontEx( pFont.FontId, pFont.numList );
		}

		/// <summary>
		/// Disposes of unmanaged includes
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ReleaseFonts() 
		{
			// The fonts are released but the list is kept. The renderer context is dropped at the
			// end, so a later call must make it current again.
			Owner.Renderer.MakeCurrent();
			for(int i = 0; i < Styles.Count; i++) 
			{
				sdBitTextStyle font = Styles[i];
				Owner.Renderer.RemoveFontEx( font.FontId, font.numList );
			}
			Owner.Renderer.RemoveCurrentContext();
		}

		/// <summary>
		/// No undo is available.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void RemoveAll()
		{
			// Unlike ReleaseFonts, this also empties the list and leaves the renderer context
			// current.
			Owner.Renderer.MakeCurrent();
			for( int i = 0 ; i < Styles.Count; i++ )
			{
				sdBitTextStyle font = Styles[i];
				Owner.Renderer.RemoveFontEx( font.FontId, font.numList );
			}
			Styles.Clear();
		}

		#endregion

		#region Utility Methods

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void DisposeStyles() 
		{
			// Each style releases its own renderer font. Styles is then set to null, so the table
			// cannot be used until ResetStyles gives it a new list.
			for( int i = 0; i < Styles.Count; i++ )
			{
				sdBitTextStyle font = Styles[i];
				font.ReleaseFont( Owner.Renderer );
				font = null;
			}
			Styles.Clear();
			Styles = null;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ResetToDefault() 
		{

			// This replaces the owner's FontBitmapList list, while Add below writes to this
			// instance's Styles. The default style is an 8-point font and is antialiased, which
			// keeps it out of Purge.
			Owner.FontBitmapList.Styles = new List<sdBitTextStyle>();
			sdBitTextStyle style = Add( new sdFont( Resources.StringTable.GetString2( 0 ), 8 ), Resources.StringTable.GetString2( 10322 ) );
			style.isAntialiased = true;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ResetStyles()
		{
			// DisposeStyles leaves Styles null, so it must be given a new list before any other
			// call.
			DisposeStyles();
			Styles = new List<sdBitTextStyle>();
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal sdBitTextStyle FindByName( string name )
		{
			foreach ( sdBitTextStyle sumo in Styles )
			{
				// Unlike Find, this compares displayName with exact case.
				if ( sumo.displayName == name ) return sumo;
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void PurgeElement( out ArrayList canPurge, out ArrayList cantPurge )
		{
			canPurge = new ArrayList(); cantPurge = new ArrayList();

			// Every style is marked purged first. Each drawing object then clears the flag on
			// whatever it uses, so a style that stays marked is unused.
			foreach ( sdBitTextStyle sumo in Styles ) sumo.Purged = true;
			foreach ( sdBase sumo in Owner.Objects2 ) sumo.SetPurged( false );
			{
                for ( int i = Styles.Count - 1; i >= 0; i-- )
                {
                    sdBitTextStyle sww = Styles[i];
                    // A style can go only if no drawing object cleared its flag and it is not
                    // antialiased. The default style from ResetToDefault is antialiased, so it
                    // always ends up in cantPurge. The loop runs backwards, so both lists come out
                    // in reverse table order.
                    if ( sww.Purged && sww.isAntialiased == false ) canPurge.Add(sww);
                    else cantPurge.Add(sww);
                }
			}
		}

        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public ArrayList Purge()
        {
            ArrayList canPurge = new ArrayList();
            ArrayList cantPurge = new ArrayList();

            PurgeElement( out canPurge, out cantPurge );

            // Purge takes the purged styles out of the list and returns them to the caller.
            for ( int i = 0; i < canPurge.Count; i++ ) Styles.Remove( canPurge[i] as sdBitTextStyle );

            return canPurge;
        }

		#endregion
		#region Commercial Methods

		/// <summary>
		/// attach all xref font to as being a part of the drawing
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void CopyFrom( sdBitTextStyles copyFrom )
		{
			// Styles go through Add, so a name already in this table is skipped, ignoring case.
			for ( int i = 0; i < copyFrom.Styles.Count; i++ )
			{
				sdBitTextStyle font = copyFrom.Styles[i];
				Add( font.currentFont, font.Style );
			}
		}

		/// <summary>
		/// Add a new font by font name.
		/// </summary>
		/// <param name="fs">Font</param>
		/// <param name="styleName">Style Name</param>
		/// <returns>Font Class created</returns>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public sdBitTextStyle Add( sdFont fs, string styleName )
		{
			// An empty style name adds nothing and returns null. A null name does not match this
			// check.
			if ( styleName == "" ) return null;

			// Style names are unique regardless of case. Adding a name that already exists returns
			// null and leaves the table unchanged.
			for ( int i = 0; i < Styles.Count; i++ )
			{
				sdBitTextStyle sumo = Styles[i];
				if ( sumo.Style.Equals( styleName, StringComparison.OrdinalIgnoreCase ) ) return null;
			}

			sdBitTextStyle style = new sdBitTextStyle( this );
			style.currentFont = fs;
			style.style = styleName;
			style.fontFileName = fs.Name;
			// The renderer font is built before the font file is loaded and before the style is
			// listed. Only a fully built style is ever visible in Styles.
			Owner.Renderer.Build2DFont( style );

			style.LoadFontFile();
			Styles.Add( style );
			return style;
		}

		/// <summary>
		/// Rebuild the 2D lists array if ever something happens like a screen rez change
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void RebuildFonts()
		{
			Owner.Renderer.MakeCurrent();
			// All renderer fonts are released before any are rebuilt. Rebuilding inside a single
			// loop would mix old and new font ids while both are alive.
			for ( int i = 0 ; i < Styles.Count; i++ )
			{
				sdBitTextStyle font = Styles[i];
				Owner.Renderer.RemoveFontEx( font.FontId, font.numList );
			}
			for ( int i = 0 ; i < Styles.Count; i++ )
			{
				sdBitTextStyle font = Styles[i];
				font.BuildFont( Owner.Renderer, IsBitmap );
			}
		}

		/// <summary>
		/// Search fonts by name to see if it is in our list.
		/// </summary>
		/// <param name="fontStyle">Font Style</param>
		/// <returns>Font class</returns>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public sdBitTextStyle Find( string fontStyle )
		{
			for ( int i = 0; i < Styles.Count; i++ )
			{
				sdBitTextStyle font = Styles[i];
				// Matching ignores case and returns the first hit, which agrees with the
				// uniqueness rule in Add. A null fontStyle throws.
				if ( font.Style.ToLower() == fontStyle.ToLower() ) return font;
			}
			return null;
		}

		/// <summary>
		/// Search fonts by name to see if it is in our list and return the index.
		/// </summary>
		/// <param name="fontStyle">Font Style</param>
		/// <returns>Font class</returns>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public int GetIndex( string fontStyle )
		{
			for ( int i = 0; i < Styles.Count; i++ )
			{
				sdBitTextStyle font = Styles[i];
				if ( font.Style.ToLower() == fontStyle.ToLower() ) return i;
			}
			// -1 means no style has that name, ignoring case.
			return -1;
		}
		#endregion						
		#region Read/Write Methods

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void WriteStyles( BinaryWriter writer )
		{
			// File layout: version, IsBitmap, count, then one record per style. In bitmap mode a
			// record is the style's full serialization. Otherwise it is the name, the antialias
			// flag and the height.
			int version = 1;
			writer.Write(version);
			writer.Write(IsBitmap);		//messy global so reader can not set the global and set teh one 
											//alreay set for teh font family
			writer.Write(Styles.Count);
			if (IsBitmap) 
			{
				for(int i = 0; i < Styles.Count; i++) 
				{
					sdBitTextStyle font = Styles[i];
					font.Serialize(writer);
				}
			}
			else 
			{
				for(int i = 0; i < Styles.Count; i++) 
				{
					sdBitTextStyle font = Styles[i];
					writer.Write(font.style);
					writer.Write(font.isAntialiased);
					writer.Write(font.Height);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal virtual void Deserialize( BinaryReader reader )
		{
			// Only version 1 is understood. Any other value throws, and nothing has been added to
			// the table at that point.
			int lVersion = reader.ReadInt32();
			switch (lVersion) 
			{
				case 1:
					ReadVersion1(reader);
					break;
				default:
					throw new Exception(Resources.StringTable.GetString2(16));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		private void ReadVersion1(BinaryReader reader) 
		{
			IsBitmap = reader.ReadBoolean();
			int no = reader.ReadInt32();
			for (int i = 0; i < no; i++) 
			{
				// Each record is rebuilt through Add at its saved height, so a duplicate name in
				// the file is dropped rather than added twice.
				if (!IsBitmap)
				{
					// WriteStyles keeps only the name, the antialias flag and the height here, so
					// the style takes the default font of ResetToDefault.
					string name = reader.ReadString();
					reader.ReadBoolean();
					Add(new sdFont(Resources.StringTable.GetString2(0), reader.ReadDouble()), name);
					continue;
				}
				sdBitTextStyle font = new sdBitTextStyle(this);
				font.Deserialize(reader);
				Add(new sdFont(font.Font.Name, font.Height), font.style);
			}
		}
	
		/// <summary>
		/// Write out a DXF file Class Object
		/// </summary>
		/// <param name="sw">file output stream</param>
		/// <param name="dxf">DXF writer</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ExportText( StreamWriter sw, Export.DxfWriter dxf )
		{
			// A failure is logged and not rethrown, so the output may end partway through this
			// table.
			try
			{
				// Group codes 0, 2 and 5 are written in this exact sequence, then the table rows,
				// then the closing code 0 entry.
				dxf.WriteStringValue( 0, Resources.StringTable.GetString2( 10342 ) );
				dxf.WriteStringValue( 2, Resources.StringTable.GetString2( 10356 ) );
				if ( dxf.IsSupportedVersion() ) dxf.WriteIntegerCode( 5, Export.DxfWriter.ColorGreen );
                if ( dxf.IsSupportedVersion() )
                {
                    sw.WriteLine( Resources.StringTable.GetString2( 10370 ) );
                    sw.WriteLine(Resources.StringTable.GetString2( 10380 ) );
                }
                sw.WriteLine(Resources.StringTable.GetString2( 10414 ) );
				sw.WriteLine( Resources.StringTable.GetString2( 4816 ) );

				for ( int i = 0; i < Styles.Count; i++ )
				{
					sdBitTextStyle sumo = Styles[i];
					sumo.WriteTextInfo( sw, dxf );
				}

				dxf.WriteStringValue( 0, Resources.StringTable.GetString2( 10422 ) );
			}
			catch ( Exception und )
			{
				new norvoTia.Diagnostics.BugLogger( und );
			}
		}
	    #endregion
    }

	#endregion
	#region +->| Block Tables |<-+
	[Serializable()]
	[LicenseProvider( typeof( Licensing3.LicenseKeyProvider ) )]
	[TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
	public class sdBlocks
	{
		#region Variables

		/// <summary>
		/// Blocks are keyed by their Name, so each name is held by at most one definition.
		/// </summary>
		internal	Hashtable Blocks;

		private		int saveCounter;
		private		norvoTia.Main.sdDrawArea drawArea;

		/// <summary>
		/// Alternate Hash lookup
		/// </summary>
		public sdBlock this[ string name ]
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get
			{
				sdBlock block = Find( name );
				if ( block == null ) return null;
				return block;
			}
		}

		/// <summary>
		/// Get a reference to the block list
		/// </summary>
		public Hashtable m_blocks
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get
			{
				return Blocks;
			}
		}

		#endregion		
		#region Build Methods

		/// <summary>
		/// create an instance of the sdBlocks class
		/// </summary>
		/// <param name="d">reference to the drawing area</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public sdBlocks( norvoTia.Main.sdDrawArea d )
		{
			Blocks = new Hashtable();
			drawArea = d;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		static sdBlocks()
		{
			LicenseManager.Validate( typeof( sdBlocks ) );
		}

		#endregion		
		#region Grip Microtype

        /// <summary>
        /// Create a block definition from a file on disk.
        /// </summary>
        /// <param name="filename">filename to load from.</param>
        /// <param name="blkname">string name of the block. Note. must be block friendly. No commas. Like "Chair" or "Ball_4".</param>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public sdBlock AddFromFile( string filename, string blkname, IUserControl tem, IMeasureString g, IRenderer renderGraphic )
        {
            sdDrawArea source = new sdDrawArea( tem, g );
            source.AttachRenderer( true, renderGraphic );
            try
            {
                bool b = false;
                // The file is opened before the name is checked, so a failed open returns null
                // whatever blkname is.
                b = source.OpenFile( filename );
                if ( b == false ) return null;
                if ( Find( blkname ) != null ) return null;
                // The source's symbol tables are merged before the block is built, so the block's
                // objects can refer to styles and layers from that file.
                drawArea.MergeSymbolTables( source );
                sdBlock block = drawArea.AddBlock( source.Objects2, blkname, new Point3D( 0, 0, 0 ), AddBlockType.retain );
                // Objects2 is cleared before Dispose. The objects now belong to the new block and
                // must survive disposal of the source drawing.
                source.Objects2.Clear();
                source.Dispose( true );
                return block;
            }
            catch ( Exception )
            {
                // The same clear-then-dispose cleanup runs on failure, and the method then returns
                // null.
                source.Objects2.Clear();
                source.Dispose( true );
            }
            return null;
        }

		/// <summary>
		/// Copy blocks from one drawing to the active drawing
		/// </summary>
		/// <param name="source">teh source blocks to copy</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void MergeFrom( sdBlocks source )
		{
			IDictionaryEnumerator enumerator = source.m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				// Source blocks are moved, not copied. Each is hidden, reattached to this drawing
				// and added, and a block with an existing name replaces the old one.
				sdBlock blk = enumerator.Value as sdBlock;
				blk.SetVisibilityFlag( false );
				blk.AttachToDocument( drawArea );
				Add( blk );
			}
		}
		#endregion
		#region Main Methods

		/// <summary>
		/// Remove all blocks
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ResetBlocks() 
		{
			DisposeBlocks();
			Blocks = new Hashtable();
		}

		/// <summary>
		/// Add a new block by name, sets the name and uses more default settings
		/// </summary>
		/// <param name="name">name of block verify it is ok</param>
		/// <returns>a new sdBlock</returns>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public sdBlock Add( string name )
		{
			sdBlock blk = new sdBlock();
			blk.document = drawArea;
			blk.BlockName = name;
			blk.LayerName = drawArea.ActiveLayer.Name;
			blk.SetVisibilityFlag( false );
			this.Add( blk );
			// The origin vertex is added after the block is registered and serves as its base
			// point.
			blk.VertexList.Add( new Point3D( 0, 0, 0 ) );

			return blk;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void RegenAll() 
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				( enumerator.Value as sdBlock ).ApplyBackgroundColor();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void RebuildAll() 
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				( enumerator.Value as sdBlock ).OnReset();
			}
		}

		/// <summary>
		/// Add a new block into the blocks repository.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void Add( sdBlock blk )
		{
			try
			{
				// Every stored block is put on the layer from string table entry 3172 and uses the
				// active line type, whatever it was given.
				blk.LayerName = Resources.StringTable.GetString2( 3172 );
				blk.LineType = drawArea.ActiveLineTypeStr;
				blk.SetVisibilityFlag( false );
				blk.Regen();

				// When a block replaces one of the same name, every live insert of the old block
				// is redirected to the new one. Disposed inserts are dropped. The loop runs
				// backwards so RemoveAt does not skip entries.
				if ( Blocks.Contains( blk.Name ) )
				{
					sdBlock sss = Blocks[ blk.Name ] as sdBlock;

					for ( int i = sss.InsertRefs.Count - 1; i >= 0; i-- )
					{
						sdInsert ii = sss.InsertRefs[i] as sdInsert;
						if ( sss.InsertRefs[i].isDisposed ) sss.InsertRefs.RemoveAt( i );
						else
						{
							ii.SetBlock( blk );
							ii.Update();
							ii.Regen();
						}
					}
					Blocks.Remove( blk.Name );
					Blocks.Add( blk.Name, blk );
					// saveCounter rises on every add or replacement. For example, a replacement
					// that follows two adds gets LastSaveId 2.
					blk.LastSaveId = saveCounter++;
				}
				else
				{
					Blocks.Add( blk.Name, blk );
					blk.LastSaveId = saveCounter++;
					blk.document = drawArea;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Find in Blocks a reference to this sdBlock.
		/// </summary>
		/// <param name="name">Name that corresponds to a sdBlock</param>
		/// <returns>a reference to the found sdBlock of null</returns>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public norvoTia.Objects.sdBlock Find( string name )
		{
			// The Hashtable indexer returns null for a missing name. A null name throws
			// ArgumentNullException.
			return Blocks[ name ] as sdBlock;
		}

		/// <summary>
		/// Remove all block definitions that are not used in the drawing.
		/// Force them out the door.
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public ArrayList Purge()
		{
			ArrayList canPurge = new ArrayList();
			ArrayList cantPurge = new ArrayList();
			PurgeElement( drawArea.Objects2, out canPurge, out cantPurge );
			// Only the table entries are removed here. Purged blocks are handed back to the caller
			// undisposed.
			foreach ( sdBlock blk in canPurge )
			{
				Blocks.Remove( blk.Name );
			}
            return canPurge;
		}

        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void PurgeElement( List<sdBase> list, out ArrayList canPurge, out ArrayList cantPurge )
        {
            canPurge = new ArrayList();
            cantPurge = new ArrayList();
            IDictionaryEnumerator enumerator = Blocks.GetEnumerator();
            while ( enumerator.MoveNext() )
            {
                sdBlock blk = enumerator.Value as sdBlock;
                // Blocks are marked purged first, and each drawing object then clears the flag on
                // what it uses. The default dimension arrow block is always kept.
                blk.SetPurged( true );
            }
            sdBlock arrowBlock = Blocks[ norvoTia.Main.sdDrawArea.ConstantDefaultDimArrow ] as sdBlock;
            if ( arrowBlock != null ) arrowBlock.SetPurged( false );
            foreach ( sdBase blk in list ) blk.SetPurged( false );
            {
                ArrayList keys = new ArrayList();
                enumerator = Blocks.GetEnumerator();
                while ( enumerator.MoveNext() )
                {
                    sdBlock blk = enumerator.Value as sdBlock;
                    if ( blk.GetPurged() )
                    {
                        canPurge.Add(blk);
                        keys.Add(blk);
                    }
                    else if ( drawArea.StringItems.Contains( blk.Name ) == false ) cantPurge.Add(blk);
                }
            }
        }

		/// <summary>
		/// Disposes every block definition and releases the table.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void DisposeBlocks() 
		{
			// After disposal Blocks is null, so ResetBlocks or a new table is needed before
			// further use.
			IDictionaryEnumerator enumerator = Blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				sdBase lss = enumerator.Value as sdBlock;
				lss.Dispose( true );
				lss = null;
			}
			Blocks.Clear();
			Blocks = null;
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal norvoTia.Objects.sdBlock FindByKey( string handle )
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				// This is a linear scan by OwnerHandle, which is not the hash key, and it returns
				// the first match.
				if ( ( enumerator.Value as sdBlock ).OwnerHandle == handle ) return enumerator.Value as sdBlock;
			}
			return null;
		}

		#endregion		
		#region Utility Methods

		/// <summary>
		/// Completes the geometry of every block definition.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void CompleteAll() 
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				( enumerator.Value as sdBlock ).FinishGeometry();
			}
		}

		/// <summary>
		/// Get the blocks in a sorted list.
		/// </summary>
		/// <returns>List of sorted blocks</returns>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal List<norvoTia.Objects.sdBlock> GetSortedBlocks() 
		{
			List<norvoTia.Objects.sdBlock> list = new List<norvoTia.Objects.sdBlock>();
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				list.Add( enumerator.Value as sdBlock );
			}
			BlockOrdering.BlockComparer fdi = new BlockOrdering.BlockComparer();
			// The descending sort makes the order fixed, so repeated saves of the same drawing
			// write blocks in the same sequence.
			fdi.Descending = true;
			list.Sort( fdi );
			return list;
		}
		#endregion
		#region Commercial Methods

		/// <summary>
		/// Removes a block definition from the block table.
		/// </summary>
		/// <param name="blk">block definition to remove</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public void Remove( sdBlock blk )
		{
			// The block is made visible again and taken out of the table. Its inserts keep their
			// references to it.
			blk.SetVisibilityFlag( true );
			Blocks.Remove( blk.Name );
		}

		/// <summary>
		/// Passes the DXF reader to every block definition.
		/// </summary>
		/// <param name="tagNum">DXF reader</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ApplyToAll( DxfImport.DxfEntityReader tagNum ) 
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				( enumerator.Value as sdBlock ).ReadHatch( tagNum );
			}
		}

		/// <summary>
		/// update tag number
		/// </summary>
		/// <param name="id">next tag number</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void NumberAll( ref int id )
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				( enumerator.Value as sdBlock ).AssignId( ref id );
			}
		}
	    #endregion						
	    #region Read/Write Methods

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void WriteBlocks( BinaryWriter writer )
		{
			int version = 1;
			writer.Write(version);
			// The count comes from the table before sorting, and the sorted list holds the same
			// entries, so reader and writer agree.
			writer.Write(m_blocks.Count);
			List<sdBlock> uu = GetSortedBlocks();		//sort the blocks so they appear the same every time a drawing is created
			for(int i = 0; i < uu.Count; i++) uu[i].Serialize(writer);
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal virtual void Deserialize( BinaryReader reader )
		{
			int lVersion = reader.ReadInt32();
			switch (lVersion) 	
			{
				case 1: 
					ReadVersion1(reader);
					break;
				default : 
					throw new Exception(Resources.StringTable.GetString2(16));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		private void ReadVersion1( BinaryReader reader )
		{
			int count = reader.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				sdBlock block = new sdBlock();
				// document must be set before Deserialize, which may need the drawing. Add then
				// applies the fixed layer and line type.
				block.document = drawArea;
				block.Deserialize( reader );
				Add( block );
			}
		}
	
		/// <summary>
		/// Write out a DXF file.
		/// </summary>
		/// <param name="sw">the file output stream</param>
		/// <param name="dxf">DXF writer</param>
		/// <param name="reader">DXF entity reader</param>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void ExportBlocks( StreamWriter sw, Export.DxfWriter dxf, DxfImport.DxfEntityReader reader )
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				sdBlock lss = enumerator.Value as sdBlock;
				// Blocks with reserved names are left out of the exported block section.
				if ( reader.IsNameReserved( lss.Name, drawArea ) ) continue;
				lss.WriteDxfBody( sw, dxf );
			}
		}

		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void CollectDimensions( List<sdDimBase> dims )
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				sdBlock lss = enumerator.Value as sdBlock;
				// Only direct children of each block are scanned, not nested inserts.
				for ( int i = 0; i < lss.Children.Count; i++ ) if ( lss.Children[i] is sdDimBase ) dims.Add( lss.Children[i] as sdDimBase );
			}
		}

		/// <summary>
		/// Collects all block entities of the given type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		internal void CollectByType( Type type, List<sdBase> list ) 
		{
			IDictionaryEnumerator enumerator = m_blocks.GetEnumerator();
			while ( enumerator.MoveNext() )
			{
				sdBlock lss = enumerator.Value as sdBlock;
				lss.CollectByType( type, list );
			}
		}
	    #endregion						
    }
	#endregion
}
