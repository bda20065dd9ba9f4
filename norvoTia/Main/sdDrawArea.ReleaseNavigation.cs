/*
 * Tears down the draw area and handles hatch pattern data, mouse-driven view navigation, tool
 * input, picking points on the working plane, object snapping and object coordinate axes.
 * ReleaseAll disposes and nulls most shared members, so every method that later reads those
 * members (Tools, Renderer, Selections, Viewports) must not run after it. View navigation is a
 * three-step sequence: BeginViewNavigation on press, ContinueViewNavigation on each move and
 * EndViewNavigation on release, with IsExporting set for the whole drag and Renderer.LastP
 * refreshed at each step. UpdateObjectSnap gathers snap candidates from the picked objects and
 * writes the one nearest the cursor into Osnap.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using norvoTia.Constants;
using norvoTia.External;
using norvoTia.External.Rendering;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using norvoTia.Hatch;
using norvoTia.Objects;
using norvoTia.Frustum;
using norvoTia.View;
using norvoTia.Diagnostics;

namespace norvoTia.Main
{
	public partial class sdDrawArea : IDrawArea
	{
		/// <summary>
		/// Frees the drawing's tables, styles, objects, viewports, layouts, tools and shaders, then
		/// nulls the fields. Because SnapEnabled is set to true partway through and checked on
		/// entry, a second call returns at once without touching anything.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ReleaseAll()
		{
			// Once teardown has passed the flag assignment below, this guard turns any later call
			// into a no-op.
			if(SnapEnabled)
			{
				return;
			}
			if ( LabelText != null )
			{
				LabelText.Dispose();
				LabelText = null;
			}

			SnapEnabled = true;
			
			if (MlineStyles != null)
			{
				MlineStyles.Dispose();
			}

			MlineStyles = null;
			
			if (Renderer != null)
			{
				Renderer.RemoveCollection();
			}

			OverlayItem.ReleaseResources();
			OverlayItem = null;
			
			DrawState.ClearAll();
			CurrentMatrix = null;
		
			selection = null;

			GetBaseObjects().Clear();
			hiddenEntities = null;

			Objects.Clear();
			Objects = null;
			
			if (loadedObjects != null)
			{
				loadedObjects.Clear();
				loadedObjects = null;
			}
			
			deletedEntities.Clear();
			deletedEntities = null;

			// The loop counter is declared once here and reused by the later loops over Objects2,
			// Lights, Tools, Viewports and Layouts.
			int i;
			for (i = 0; i < Objects2.Count; i++)
			{
				// Each dispose is wrapped on its own, so one failing object is logged through
				// BugLogger and the loop goes on with the next index instead of stopping the
				// teardown.
				try
				{
					Objects2[i].Dispose( true );
					Objects2[i] = null;
				}
				catch (Exception e)
				{
					BugLogger logger = new BugLogger(e);
				}
			}
			Objects2.Clear();
			Objects2 = null;

			Blocks.DisposeBlocks();
			Blocks = null;
			if (Layers != null)
			{
				Layers.ClearAll();
			}
			LayerTable = null;

			TextStyles.DisposeStyles();
			TextStyleTable = null;
			
			if(DimStyles != null)
			{
				DimStyles.ReleaseStyles();
			}
			DimStyleTable = null;

			FontBitmapList.DisposeStyles();
			BitmapFontTable = null;

			if (currentBitTextStyle != null)
			{
				currentBitTextStyle.ReleaseFont( Renderer );
				currentBitTextStyle = null;
			}

			TextureMng.ReleaseItems();
			TextureMng = null;

			pageSetup.Release();
			pageSetup = null;

			RenderCache.Release();
			RenderCache = null;

			RubberBand.Release();
			RubberBand = null;
			
			if (Lights != null)
			{
				// Only slots 0 through 7 are visited; empty slots are skipped.
				for (i = 0; i < 8; i++)
				{
					if (Lights[i] != null)
					{
						Lights[i].Dispose( true );
						Lights[i] = null;
					}
				}
			}
			Lights = null;
			
			int lim = 47;
			if(Tools != null)
			{
				// Only the first lim entries of Tools are cleared before the array reference
				// itself is dropped.
				for(i=0;i<lim;i++)
				{
					Tools[i] = null;
				}
			}
			Tools = null;

			for (i = 0; i < Viewports.Count; i++)
			{
				sdViewport vp = Viewports[i];
				vp.ReleaseResources();
				vp = null;
			}
			Viewports.Clear();

			for (i = 0; i < Layouts.Count; i++)
			{
				sdLayout layout = Layouts[i] as sdLayout;
				layout.ReleaseResources();
				layout = null;
			}
			Layouts.Clear();
			
			Highlighter.Release();
			Highlighter = null;

			objectSnap.Dispose();
			objectSnap = null;
			ObjectSnap2 = null;

			HatchPatternTable.ReleasePatterns();
			HatchPatternTable = null;
			windowSelectionRect = null;

			UndoManager.ClearHistory();
			UndoManager = null;
			
			if (LineTypes != null)
			{
				LineTypes.DisposeAll();
			}
			LineTypeTable = null;
			camera2 = null;
			
			if(Selections != null)
			{
				Selections.ReleaseResources();
			}
			Selections = null;
			CurrentLayer = null;
			CurrentDimStyle = null;
			CurrentTextStyle = null;
			CurrentColor = null;
			CurrentHatchPattern = null;
			CurrentLineType = null;
			CurrentBitmapFont = null;
			Grounds.Clear();

			// The shader programs are destroyed only when the renderer's context can be made
			// current; otherwise they are left as they are.
			if (Renderer.MakeCurrent())
			{
				normalShader.Destroy();
				depthShader.Destroy();
				quadShader.Destroy();
				quadDepthShader.Destroy();
				shadowShader.Destroy();
				shadedShader.Destroy();
			}
			
			// The first collection queues finalizers, WaitForPendingFinalizers lets them run, and
			// the second pass reclaims what those finalizers released; the sequence is repeated
			// once more.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Fills HatchPatterns from the binary stream that GetHatch returns, then closes that
		/// stream.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void LoadHatchPatterns()
		{ 
			System.IO.Stream manifest = GetHatch();	
			// If GetHatch finds no resource of that name, manifest is null and building the reader
			// throws before anything is read.
			BinaryReader reader = new BinaryReader(manifest);
			HatchPatterns.Deserialize(reader);
			manifest.Close();
		}
	
		/// <summary>
		/// Opens an embedded resource of the executing assembly whose name is the assembly's short
		/// name followed by a fixed suffix.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static Stream GetHatch()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			string resourceName = assembly.GetName().Name + "IgAA\x11SAABfGtOcGoAc0x2AABzYwlsA3R:cgKA\x2AABwYXAA4HRhdABfAGcAGABzABkABwABuGEA3Q2LQAuGBhdB\x2AqBcC\x18Af\x21AaACa\x2BAAuCADA3I0AGpqGBmZmZGd\x18AYJCABdBHguA3AA3ABnBcbGoAv4BAGFGHgsA2wA3AA1\x2AigmBqAAPQJADwPgCGZDqAABA3wKA3QLACpqGBmZmZGpGBoGgDA3CAC24A2\x2AqBABA2\x2Ag/Dg2UA3YuDw/WA4hcBgqOCadWA3Eti64SA2BcA3AKC3IA3AuA3qLAGdA3AoA3A3QLAwANCmtJdGFAgdQKCo6FCwOBCw5QAleXCw6cBg/xt2pmqGdkABIAM7hjABYWHzYACMEGFLgaA0ALDScuFmFocHDU5GrEN2\x2AkA9hlyoDGBigdoEBYcB7YWaGdkABkUACMg2y05BA4GC7AKMQDg82CKqYoWEt+BB/8UEA7/kA1ABE852ACIyEAWwIC75NDEZccD7B3BF65NEQ/1dEy7mCI1TCH35CNFlA/v5CQ77CQ7BDGCDBdCBFZBHV45B7tABxbABYfBuA7Bg9oCIdoD0eoDEDABV6ABXtBprDM17Dm2cATqBS7yrCY0DBxYCEykA0XODUs/CRlCAhUDgC9F2wyACncDzqA56aE6wFDcnnHMaoFI3/\x2ALqAww7BIG3qHAHwErKBDyPDFmpGw6DDxeIJAwxHCayJA7kBSa3EA0jEAX8BE6kCJA8FDwdFLkTKa\x2/IPMDD7JBCCK\x2A\x2AwFC\x2AwCFCw4DDwyAJAwaBDCmFNYDV4D0mxBL9DqoBLgKQMBDwwBDa\x2AQFPoPKYJMIKANwCEyDDkz8CaF9GEwQMHKsABrACPouYKCCConCYO4RJNPVl5oSL1CdeCEQmYyEDCEqjBCssErCgNIAP\x2Aly/SIA+zKADqdJAoJHBA\x2APUZG\x2A2kIP\x2Apjl1eHSEMWCABLtCBuap5EoTKTICHrABwrBCW8tC\x2ArkhLz\x2AM04BAC9DCRckCHq6ACCDToCD7GACs4FMV9ZA\x2A\x2AH7z8UA5ScC9tIF0yoN\x2AiIFF3KFk2DDsziJDwCDIc5/kEKLrBCaCCfAnLDq2faBA3IBR1P\x2Apk9X7WWLP1TmWDUJcQIWhYDBgkB1DJlW\x2A0p7rKE5IKUiPF4JEE6gKKNaCw6ADSBFyFDr4BA\x2AtCQdsIkFF0NGFVqADDHCSAADSAIDSTuGMDGzA/ymA9zRIRFaJABNEXFR5GG9/2fWADt2WypA5xChVla8QhtkGMsE//hCMs\x2AIEAKjC\x2AEiE6uqIGBsD2xBGEAD2\x2AjCCCwcOEiKDCMGAGxJAH6Mvn2yIH\x2AA6\x21FGXU2SC\x2A\x2ArQRTWBaMIFFwJFCFRY61BOrG\x2ADKBYCCDg\x2A42UB\x2ADuAGKQ7lLIJuJLBP\x2A04/JBtfDA7CEk7AwK\x2AIDG\x2A1gSGsIDzB4JAU3EuEDIIHkYTkJEgSD7ABHssODQUDkfl\x2APLAI6kJAQIbDBoLBPREDCUHC90ID\x2A\x2ABADEUC8AQ8vAP5IMFILFKHEQKENCxUCPkwLABIKEIPVBA7RFQbKBBbMA5YoCPAIkCD3p6B0LDJ8vBBZJCOEABAoMEJQF\x2AORYBF0NFsGDA6/\x2A2BBDEAB3gBCCL8n9k5DIL87kDCotFCYcBfIsCmqRr1N79HEONELMQBhBdADiMGAlfiBNcBrDH43MBAQMD\x2AE2O2JLwS\x2A373LKn17DC54G00PEDEOUEBg7Ank7bj3BwAAxIFHD\x2AA\x2AqIsSwWHDAAwVU76AtUBBEQ8s78CRv68yYHFNEBQLAX\x2AIT7JGOD8VIL3BIHCQCG6BBv1m2yAkBIcdsm9FQwsWmCooC34MBDGz\x2A4BmgpBYnEBAMMFEA/kx\x2Agsj/hEDor7\x2A8DkBsUFCDIsFgUAESDK\x2A\x2A\x2AHgFk0PVwkFFqAFKDCKDAMkACcKYXB280DJDoDJDwB34lI\x2A5C\x2A6xMJyoIMCcQrUEg\x2A4mssrBAIX24g4f9zE5TprDoIyFwaI4eBA6LBDCCCqvP7RCDkYlAABMvzdb88kKJJ7AJoLKKACGzhph/\x2AtBBqOABqdSJDwFwz32rs5LxmqVpWFNFSEEXQLVIFgDz\x2A/knBCBp7/vGrILC4X5uDBPDFIEu5kIRP4BBA4BBABBBCDKFEz/dLCh8qUuktCE7CLrtDJFqkBp7VEg/Q5CBCCvAgvAK7mGMCCgF8kNItCOd5TVE36BCss7CwBHtAxy/4X8g8lClre\x2AeAlDC9VJBccJJYIDA1EIJOlOK/SwAGQGb8pG\x2AKBIcfErHG\x2AuPKvruIJFhGpwBg\x2AW3JOFPV5Hp1DkyPn6QCmuGVHMuulgN5wfR0oaYujwDhb0BDwEFEwcG8jNccDAO\x2A\x2AC0B7IHDNGPA21ABHHBHH6Aw\x2An9rExk1H7ltFB92ABbT0UuABgKHGlCGv688kOzo8D7Agw8vBEbsADIGFOHCWDDoaFJM6HG60BCwULE9ILbIm1rcAQeAAP0S1\x2AFcpsRJ5DCDqFgCCw3DAKHRGBoHwDw7Fg4QHDgwB7E6E3qwAQI/FACE8oEG9QQFEA5CBFEEBgEpDB9D\x2Ar\x2AIDwBAE5IHwDI3sCDICDA1BI3oBABN7JGuACE7CQsCGCcHBwPICCw7oEBAAIFH6GCAFJAwyGBcBKuB8\x2A7JCCxKCC8AQB8KJG0BE3EB+08GKEDuwBDKB1DP5a8G5DhuLC9JDBd3SCCHwBCABFY3IDCCJdATWHd95fH\x2A72PavaDwRBCI\x2AQJ2cGCGAEEwHGBC\x2AGLCBC9WC6\x2AdtSJPIEBCcDlsICcDmRW\x2AxOC6DlXCGDsCA+rCMI7uKSscCKeDlfCGDoCIgIbXCACC\x2A9bGm5GKEpGHqOC89BsgvHCHcNWsG4FM0AcKDAMiIWH5CDw\x2Awg8\x2AIYCDDCCIDcFEyCDACDABkWDCCDG6AGDA4wKAqNACssK\x2Aolx25AHKHCCFEWAE7FGGHDGJA1NA1Q1GDw\x2Ar0BCC\x2Ax9W3F\x2BG\x2AoIyODDB0Byxpp6UAMglgOgBwK3\x2ABCoUK8TGBAGHA3RSG3a40CGFOyMJUCkq28J4z4ImIkI8HkEkzeQkFFABEgoJEDS4BDDKrg9FAAwu8SCGgAEQ\x2ArCBoo82EwKDIDJatBQEf9E69yBHAEyQTqqgsrrIBnPBwEKEQKDAHD0pf2G6oBK1a/1yoD\x2Aog1D9MFBIA1MF7g\x2A\x2AWDKFHFGCGGI6g6v0G\x2A\x2Ao8dF7EbkB\x2A\x2A1eBFoE0CAH1FBuIgC3sFA\x2AEKoJ\x2A\x2AE\x2AqDOoNA2\x2A8vKC7/FGzeCs64CGAOggDCBGDO5tCGcwKAzzYHrCsiV0IxSAVqMJFtByIvzMAJJfNyz\x2AJOT5F2ABmnEDc79LAYOKK/fFFjMLH\x2AGFNDODOgCFEu2ANBMHACC0ICogOJ7tlyXH7DCAAOQ\x2AiOJFDoCNIIEkAOKGydNLK\x2A\x2ADs5D\x2AADojI1TMHGZgGGGFFaPFCEABA12EgBBe\x2Ag4AGe4eFWbEU+PFJCCibCg\x2AOiiD1WCnoQDkBFVM8EQJSEBsCH4DJkCNJGAQJNWOGHDIozMwyCPC\x2AB65J\x2A7\x2A6Hi1Do3BGEaII16IkIkXgQHGKmT1EOLDJYEiJ5I7hIA8ci5l6v4kmvGPKy/0VWitLIFIHwl8K\x2AKEA\x2AN\x2AZwwBDEzBn9lYdYhio49B1CEYm3JDDEA9QAy5BEBCJiDEKgHC7fIEV7yL9HNkLH63eJnFAFknBkLCBDIHFBAqewBxGKJNIDSHSECICGBCBEFU65BCIX8\x2A80RCELBBysBCGFLCwEwHA6J9CEw66HBK04BB6DqARNCQ9mBQHDEo\x2BBAbhwE9\x2AkBVA9EJIuDDDUrpFGKHwwAINuBGgqBmIGAC44GBECLC7uBI9WyIHDDrID9iH4kIkIGOBECADGK7DGBsFkzD/jEI7KJDC\x2A/XDuQFPLDH65JGGF\x2AFB747BBJCGFxFBFe3A3x5HkHoBBXeQD7JHGCoBBs7xGBF\x2A++w7ewHDN0gAGI\x2AFOQVUGIgIEoJA94EHDJHHEJQ4FDEHBJECEGC3I\x2AMA6IDEGEE1ADoH7ANUANAFN0XFGQ1aG\x2A042FZ298Ku16ND/2aIAA0AL/8TCNLsAC7YABBAAAABQU0FEL1F7BAFM9IAFPe1JRGN5EXzUWMcN\x2A2GRNNF8AMfVkGG0288V8IOMAP0BQ4QQWAA8kPB\x2ADhTDgUWPNRMAKS8BEuFEHX26E3VoAxGYsBhm6sUHBQqHXcPJEEMCDCk09zAO0bOYB5hzAxU8CYIEKRRwHWCyBMy/kADk3ubeB5jAAt5Tj/GGCe2GHwrew5GWBEEW\x2AMBHAHPEENAB1avdIGBvwB0zFbwaatTB/AA50sFtJ\x2AGWm0Ss/NVn8aSDcT6JAJ9/cU5w\x2AogAIg/Ya\x2Ai577ePX5\x2A5\x2AGeACCAjuaNaYYrSAM1NCQmctDAXMKScE4Y53jHrFCMGmBAFGgASIfFm5sdaIul\x2A9HQGDHwCYCPQlsrDZF8MCGC7uSCINBZ3QEwYU3QCKffHE66XdpEcJDv1jCwpMg8IMw80oFCh67qNOpuPDR7h0YeBYbcPDXjWw2bN1A\x2A4dVtzN/YzUhIACFWqDQsFIEGYQWFQKCGAJ\x2A\x2ADB3OcyAKHBIkOBLMwAA3hiTifYSHA0D4XU8/ibgE3PdLgmDE58WlC1/EnnA\x2AAPGvCwhIMQIzFFIDIwGKaCF0WwC3GpymAgqD\x2AnA\x2AnHAboFdhgm5cay0lDAGkojIYSSGY\x2A2BfIEciBYHKY7ALmEqrx7/sOyGslmKgIkCgKJLqS36IRuguA0D3oA/VkB0ldaD7ABvY9dSGWDmjgCvdADggGSG4A8p7hPD3ccqpcs0bHOYD5rC2mNdjX\x2AG3M65wBdAMtOe/4uA68NM93eAI/gH8rAA7jABU\x2AAYlVTwC\x2ACF2uak6x89/xzbwX0lJEIYecAGLOHwdEHGJqehF7OQs3Hnah7Gxsa4FF31sMFA9CG738uKRG0DgwBJI5FGa\x2ALuvlwGlqH5Ys2MwP5jz\x2AA1ABoI2BHJLFIAsbFuKGJkMJ4KxAF7YM\x2ALw/j0WwYdTnGKyEX8fW2BmrgHEcKCKoDDFkuHgDHBKVCCCEDFPFXoCwTGLG\x2Ar0vhJPtZpf18pH54FSABKEBFpdEImYTwxABHADBPpDACUuHF8OCC+8/0yCFuWBMG8n411nFeDME9BgtPC\x2AFJDxYiGXhMUN8EACawAaSFEFGuHmTJXrbd0pEByiLFHBAK\x2AE9Gc8\x2AGgODEBCCH4oDHS\x2ACwDG5cAlAbJICwhpsP9uv3RGcrCHhDk3c4bH7EmoCX9khYr9v38Jv68UDwYBC0HIc8\x2ABdExxAEDF\x2AruBdcr2Y/WvCzK82JRcaA6m3EKCAR8/2fHHHU3iD3encG2KX8TBhtLha35HSQt/6qTDvtgRCqVA\x2ADQgKIRhICKM88CEiIaBACGIQkGObUXLyOYiAymMbEkKCCDqCHOgLklF7D8EXo8r2LBBAAAABA7iiih69mA\x2ASXmKWD3iAy1JPSBkepCMTUUQa8Ro49ifG2Dh40sEldOLhg4qxgA8N6GpKJEKp\x2AGxNx1yoSs2RLqbkDHQEMqMOzGbsCIQGMIJr8oAKHZVnA0EEc\x2ARfMMAUnbBCf7wfIdHkBLtaX7gcg4JBSBDGt6Bi2fHLQLmBgQH0\x2ACIQJsHIRmMoBGSgc44w8B0cAFDwz/8YQSCHEuqy1UL\x2ASy03SJiDgOAbAcshZm3OOfvkA38Pv2FIQnoA1yH2aOejFhzIe4ojHCHyc7ZoAsWlACS47Jx3buRUyGF3mxpej7L5PmE7czieJ0\x2AoYm\x2A\x2Ap\x2A2FeEAE1JupivBBYwP7wwoi\x2AAEZIuhqCGE5m6GSYQJ10iMesUzacB8\x2AulLkqOMt00GBjD\x2AeGoDIcisj1AexWQQzEFv\x2A\x2AfLEBJk1BBMsCfL6r1QFFE9CRPA\x2AYeafkN7U6OTENxhyq4StqIeaL4QmFN8EBfUt77W6WtiXj9z/s5lGFd8mfY4kDEyAcjhzAEzGAAQ0fU3yGJRtC2QDR0OLk21Ei9Frvv28UhPeCmXhYbmGFutsCaogXHfb8qNu9Hka6vp2xQe23bRscQcBEhJUQUvIgvHauzDnht32IJH03\x2Ax8BX4\x2A1Qqw2AkTY5gelcANbkI5htXbE80spm\x2A7fDtRR6vdgZFQdpYFWaBOTBvNiuqTCEaHXJ\x2AemAwcIfb2w120cp/HNDQQ6WFZfb4tmv4tlhuP7TuDIApFk7ibWAbM0PBVbgKLBPjCSVALCowFoZwQmYVV9JQkmktjiA5kQA\x2AA\x2A98anaBuDkVA8CndyPL9H9W7LSjNFfFML\x2A6k25m\x2APlINV3h\x2AkKD\x2ApVCU0VTRFlLitvaw08Q7mg2Ug0znLNEf\x2A6CtDpGBImAP34rFwdH\x2AVGBwBHwm2pLrgee1rQEGFJRa\x2ArSNg8YVAHBgWCiXm5L7nBjV5M9DCABDoYrg584Qc3TKgiLw/Ajuvp2\x2AGHAqVc4EgxRsdxbU2X2e8yk\x2AQsygpHQI8JFCuoYDgwO8FP\x2AIgkm5toCRrBEbGICKlwKMI\x2Aw\x2AyKA9aG\x2Af/qcFPBACwxC2BgpBYAVg1WB93RTnJt9\x2Ac4Pi2KWhDhG24LC4sFIheEHDlCuB7OCm9BNBqFsrAFoWQA\x2AC36rH8YHh6kc8Fu794CxGya2wFxnWfhhjs9OAHFZQABnwUEFDG6F4ozDvI86D4vH6fB3Nf4dBKfFLijECH4hb3BaCr\x2AIHAieQwayz9mMHAv\x2AFhfv8PK\x2AQkOcao3Wbdw7HE3BEDscVHuSYB9of\x2A4OAB\x2Ap2F6N74fPvfRqEhJjoh2yA15P6ZbklJre4PuOA9J4JB\x2AJ1PDmCyauTn/rdse85PEMRwa\x2AgE3\x2AcdfqH";
			// GetManifestResourceStream returns null when no resource has this exact name.
			return assembly.GetManifestResourceStream(resourceName);
		}

		/// <summary>
		/// Writes HatchPatterns in binary form to Hatchs.txt in the current working directory,
		/// replacing any earlier copy.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SaveHatchPatterns()
		{
			// The old file is deleted first because FileMode.CreateNew below throws when the file
			// already exists.
			if (File.Exists("Hatchs.txt"))
			{
				File.Delete("Hatchs.txt");
			}
			FileStream stream = new FileStream("Hatchs.txt", FileMode.CreateNew);
			BinaryWriter writer = new BinaryWriter(stream);
			HatchPatterns.Serialize(writer);
			stream.Close();
		}

		/// <summary>
		/// Reads a text file of name pairs, one pair per line, into a local table keyed by the
		/// lower-cased first token.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ReadHatchPairs(string path)
		{
			///파일에서 hatch정보를 읽는다
			string pairSep = "IgAA/wBP/wA="; 
			// ToCharArray makes each character of pairSep a separator of its own, not the whole
			// string one separator.
			char[] separators = pairSep.ToCharArray();
			string[] tokens = null;
			StreamReader sr = new StreamReader(path);
			string line = "";
			System.Collections.Hashtable addArray = new System.Collections.Hashtable();
			while ((line = sr.ReadLine()) != null)
			{
				// Lines that begin with this prefix are skipped.
				if (line.StartsWith( "AggAAwA" ))
				{
					continue;
				}
				// At most 20 substrings are produced; any remaining text stays in the last one.
				tokens = line.Split(separators, 20);
				// Only lines that split into exactly two tokens are used; the two given substrings
				// are removed from the value and both sides are lower-cased. A key that appears
				// twice makes Hashtable.Add throw, which ends the read.
				if (tokens.Length == 2)
				{
					string s = tokens[1].Replace( "PQBOAA==" , "");
					s = s.Replace( "Lw==" , "");
					addArray.Add(tokens[0].ToLower(), s.ToLower());
				}
			}	
			sr.Close();
		}

		/// <summary>
		/// Builds sdHatchPattern objects from a text file in which a header line starts each
		/// pattern and the following lines describe its pattern lines.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ImportHatchPatterns(string path)
		{
			///파일에서 hatch정보를 읽는다
			String pairSep = "IgAA/wBP/wA="; 
			// As in ReadHatchPairs, every character of pairSep acts as its own separator.
			char[] separators = pairSep.ToCharArray();
			string[] tokens = null;
			StreamReader sr = new StreamReader(path);
			
			String line = "";
			// Stays null until the first header line, so data lines before any header are ignored.
			sdHatchPattern pattern = null;
			while ((line = sr.ReadLine()) != null)
			{
				// A header line closes the previous pattern: one that has collected more than 10
				// pattern lines is taken back out of hatchPatternList.
				if (line.StartsWith( "PQBOAA==" ))
				{
					if (pattern != null)
					{
						if (pattern.patternLines.Count > 10)
						{
							HatchPatterns.hatchPatternList.Remove(pattern);
						}
					}

					pattern = new sdHatchPattern();
					tokens = line.Split(separators, 20);
					// The pattern name is the first token minus its first character; a first token
					// of one character gives an empty name.
					char [] nameChars = tokens[0].ToCharArray(1, tokens[0].Length - 1);
					pattern.patternName = new string( nameChars );
					// The pattern is added to the table before its lines are read; later lines are
					// appended to this same object.
					HatchPatterns.Add(pattern);
				}
				else if (pattern != null)
				{
					tokens = line.Split(separators, 20);
					// A data line needs at least five tokens; shorter lines are skipped. For
					// example, seven tokens give the five constructor values plus two dash
					// lengths.
					if (tokens.Length >= 5)
					{
						// The numbers are read in the invariant culture. A bad value here ends the
						// import with an exception.
						sdPatternLine patternLine = new sdPatternLine(double.Parse(tokens[0], CultureInfo.InvariantCulture), double.Parse(tokens[1], CultureInfo.InvariantCulture), double.Parse(tokens[2], CultureInfo.InvariantCulture), double.Parse(tokens[3], CultureInfo.InvariantCulture), double.Parse(tokens[4], CultureInfo.InvariantCulture));
						// The pattern line is stored before its dashes are parsed, so a bad dash
						// value still leaves the line in the pattern.
						pattern.patternLines.Add(patternLine); 
						try
						{
							// Any tokens after the fifth are dash lengths. A value that fails to
							// parse, including an empty token from two separators in a row, stops
							// the dash list there; dashes read before it are kept.
							for(int i = 5 ; i < tokens.Length ; i++)
							{ 
								patternLine.Dashs.Add(double.Parse(tokens[i], CultureInfo.InvariantCulture));
							}
						}
						catch (Exception e)
						{
							BugLogger logger = new BugLogger(e);
						}
					}
				}
			}
			sr.Close();
		}

		/// <summary>
		/// Returns the box of the whole drawing, filled by ComputeBoundingBox, which takes the max
		/// corner first and then the min corner.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public sdBox GetBoundingBox()
		{
			sdBox box;
			box = new sdBox();
			ComputeBoundingBox(ref box.max, ref box.min);
			
			return box;
		}

		/// <summary>
		/// Builds a box enclosing the given objects by collecting the min and max corner of each
		/// object's own box and letting SetBoundingBox fit them.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public sdBox GetBoundingBox(List<sdBase> objs)
		{
			Point3DList points = new Point3DList();
			sdBox box;
			box = new sdBox();
			for(int i = 0 ; i < objs.Count ; i++)
			{
				sdBox objBox = objs[i].GetBoundingBox();
				points.Add (objBox.min);
				points.Add (objBox.max);
			}

			box.SetBoundingBox(points);
			return box;
		}

		/// <summary>
		/// Starts a drag-driven rotate or pan in the active viewport; ContinueViewNavigation and
		/// EndViewNavigation are expected to follow.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void BeginViewNavigation(sdMouseEventArgs ev, ViewNavigation vn)
		{ 
			sdViewport vp = Viewports[ActiveViewIndex];
			// While dimensioning in a perspective viewport, the press is only projected into the
			// perspective view with a forced Z, and no rotate or pan is started.
			if (IsDimensioning && vp.Projection == ProjType.Perspective)
			{
				vp.perspectView.ScreenToWorld3DforceGivenZ(new Point2D(ev.X, ev.Y), false, 10, 10);
			}
			else
			{
				Renderer.MouseDownRotatePan(ev, vn);
				
				// The press position is stored as LastP; each ContinueViewNavigation step replaces
				// it with the latest mouse position.
				Renderer.LastP = new Point2D(ev.X, ev.Y);
				// A portion image of the active view is captured only for a pan, and only when
				// panning is enabled.
				if (IsPanEnabled && vn == ViewNavigation.PAN)
				{
					PortionImage = new sdPortionImage(this);
					PortionImage.ApplyViewport(ActiveView);
				}

				// IsExporting stays true for the whole drag and is cleared in EndViewNavigation.
				IsExporting = true;
			}
		}

		/// <summary>
		/// Applies one mouse-move step of the drag started in BeginViewNavigation.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ContinueViewNavigation(sdMouseEventArgs ev, ViewNavigation vn)
		{
			sdViewport vp = Viewports[ActiveViewIndex];
			// Same test as in BeginViewNavigation with the operands swapped, so the
			// perspective-dimensioning case is routed the same way on press and on move.
			if (vp.Projection == ProjType.Perspective && IsDimensioning)
			{
				vp.perspectView.BeginNavigation(new Point2D(ev.X, ev.Y));
			}
			else
			{
				Renderer.RotateAndPan(vp, ev, vn);
				
				Renderer.LastP = new Point2D(ev.X, ev.Y);
				// Each step marks the scene dirty and resets textureCount to zero.
				MarkSceneDirty();

				textureCount = 0;
			}
		}

		/// <summary>
		/// Finishes a drag: refreshes views after a pan, redraws the cursor, then resets the
		/// navigation state.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void EndViewNavigation(sdMouseEventArgs ev, ViewNavigation vn)
		{
			// This block tests the NavigationMode property, while the blocks below test the vn
			// argument.
			if (NavigationMode == ViewNavigation.PAN)
			{
				sdViewport vp = Viewports[ActiveViewIndex];
				vp.isLinked = true;

				Renderer.RegenerateColorPicker = true;
				// Viewports are re-rendered only when something is selected and either only
				// selected objects are being drawn or XOR mode is off.
				if (Selections.m_sObject.Count > 0)
				{
					if (GetDrawingState( DrawingState.DrawSelectObjectOnly ) || XORMode == false)
					{
						RenderAllViewports();
					}
				}

				if (XORMode == false)
				{
					IsRedrawPending = true;
				}
			}
			
			ViewNavigation navigation = vn;
			// Outside XOR mode, a pan that ended while a command was active is redrawn from a
			// saved copy of the current view: the front buffer is saved and timed, the cursor is
			// drawn into the front buffer, and the result is flushed.
			if (!(XORMode) && navigation == ViewNavigation.PAN && isCommandActive)
			{
				SceneDirty = false;

				int startMs, endMs;
				double elapsed;
				DateTime dt = DateTime.Now;
				startMs = dt.Millisecond;
				Renderer.SaveCurrentViewFrontBuffer();
				endMs = DateTime.Now.Millisecond;
				elapsed = (endMs - startMs) / 1000.0;
				Console.WriteLine( "HwBbAFcATwBvAGcABQAvAA==" + elapsed);

				Renderer.DrawFrontBuffer();
				GetCursorObject().DrawCursorAt(GetCursorObject().worldPosition);
				Renderer.DrawBackBuffer();

				Renderer.Flush();
			}
			else if (XORMode && lastMouseArgs != null)
			{
				if(userControl.GetCursor() == ArrowCursor.cursor)
				{
					GetCursorObject().MouseMove(lastMouseArgs);
				}
				else if (navigation == ViewNavigation.PAN)
				{
					GetCursorObject().MouseMove(lastMouseArgs);
				}
			}

			// The navigation mode goes back to NONE and both flags are cleared whichever branch
			// ran above.
			SetViewNavigation(ViewNavigation.NONE, vn);
			isCommandActive = false;
			IsExporting = false;
		}

		/// <summary>
		/// Forwards a press to the tool selected by ActiveToolType, used as an index into Tools; it
		/// must not run after ReleaseAll, which nulls Tools.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ToolMouseDown(sdMouseEventArgs ev)
		{
			Tools[(int)ActiveToolType].OnMouseDown(this, ev);
		}

		/// <summary>
		/// Forwards a move to the active tool, with the same index rule as ToolMouseDown.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ToolMouseMove(sdMouseEventArgs ev)
		{
			Tools[(int)ActiveToolType].OnMouseMove(this, ev);
		}

		/// <summary>
		/// Forwards a release to the active tool, with the same index rule as ToolMouseDown.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ToolMouseUp( sdMouseEventArgs ev )
		{
			Tools[(int)ActiveToolType].OnMouseUp( this, ev );
		}

		/// <summary>
		/// Converts a screen position into a point on the active viewport's working plane and snaps
		/// it to the grid.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal Point3D GetPlanePoint(Point2D screenPoint)
		{
			sdViewport vp = Viewports[ActiveViewIndex];

			// The screen point is unprojected at depths 0.01 and 0.99 through the active viewport,
			// giving two world points on the line under the cursor.
			Point3D[] rayPoints = new Point3D[2];
			rayPoints[0] = new Point3D(screenPoint.X, screenPoint.Y, 0.01);
			rayPoints[0] = Renderer.GetWorldPointEx(rayPoints[0], vp);
			rayPoints[1] = new Point3D(screenPoint.X, screenPoint.Y, 0.99); 
			rayPoints[1] = Renderer.GetWorldPointEx(rayPoints[1], vp);

			Point3D V2 = new Point3D(0.0, 0.0, 0.0);
			double distance = 0.0;
			
			Point3D[] plane = new Point3D[3];
			plane = vp.GetPlane();
			
			// Computes the plane values that LinePlaneIntersectionPoint then uses to find where
			// that line crosses the plane.
			sdMath.AreEndpointsOnOppositeSidesWithNormal(plane, rayPoints, ref V2, ref distance);
			Point3D result = sdMath.LinePlaneIntersectionPoint (V2, rayPoints, distance);

			SnapToGrid(ref result);
			return result;
		}

		/// <summary>
		/// Returns true when a snap point is found near the mouse and leaves it in Osnap. size is
		/// the width of the square pick area in pixels.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal bool UpdateObjectSnap(Point2D point, int size)
		{
			Point2D mousePoint = point;
			int pickSize = size;
			// The search goes ahead when GetOSnapFlag is true, or when both ObjectSnap and
			// DrawOSnapObject are true; otherwise it returns false.
			if (GetOSnapFlag() == false)
			{
				if (ObjectSnap == false || DrawOSnapObject == false)
				{
					return false;
				}
			}

			ArrayList select = Renderer.IcolorPickingManyObjectBlock(mousePoint, pickSize, ConvertTosdSelectBase(Entities));

			if (select == null)
			{
				return false;
			}

			// Lines and polylines in EventRouter.Items are also turned into segments, and those
			// that fall in the pick square are added to the candidates.
			if (EventRouter.Items.Count > 0)
			{
				List<sdBase> boundaries = EventRouter.Items;
				double halfSize = 0;
				int x, y;
				// pickSize / 2 is integer division. For a mouse at (100, 50) with size 7, halfSize
				// is 3, so x is 97, y is 47 and the pick rectangle spans (97, 47) to (103, 53).
				halfSize = pickSize / 2;
				x=(int)(mousePoint.x - halfSize);
				y = (int)(mousePoint.y - halfSize);
				sdFrustumClass fru = new sdFrustumClass(mousePoint, x, y, pickSize, pickSize, Renderer);

				List<sdSelectBase> clipBase = new List<sdSelectBase>();
				for (int i = 0; i < boundaries.Count; i++)
				{
					if (boundaries[i] is sdPolyline)
					{
						sdPolyline polyline = boundaries[i] as sdPolyline;
						// Each pair of neighbouring vertices becomes a segment. For example, four
						// vertices make the segments 0-1, 1-2 and 2-3.
						for (int k = 0; k < polyline.VertexList.Count - 1; k++)
						{
							sdSelectLine selectLine = new sdSelectLine(polyline.VertexList[k], polyline.VertexList[k + 1]);
							clipBase.Add(selectLine);
						}
					}
					else if (boundaries[i] is sdLine)
					{
						sdSelectLine selectLine = new sdSelectLine(boundaries[i].VertexList[0], boundaries[i].VertexList[1]);
						clipBase.Add(selectLine);
					}
				}

				sdRect pickRect = new sdRect(x, y, mousePoint.x + halfSize, mousePoint.y + halfSize);
				List<sdSelectBase> hatchSelection = FilterSelectBases(pickRect, clipBase);

				///@ 이 부분에서 헤치와 스냅 부분에 부합되면 select에 추가
				select.AddRange(hatchSelection);
			}

			// The active view's matrix is applied before DrOsnap and before GetWindowPointEx below
			// turn world points into screen points.
			MultiplyActiveViewMatrix(false);

			Point3DList SelectPoint = new Point3DList();
			List<SnapPoint> arPoint = new List<SnapPoint>();
			ArrayList snaps = new ArrayList();

			sdViewport VP = GetActiveViewport(); //ActiveViewport
			// DrOsnap fills Osnap with the snap found on the picked objects; if its type is not
			// none, that point becomes the first candidate.
			VP.DrOsnap(mousePoint, pickSize, select);

			bool result = false;

			if(Osnap.Type != OSnapType.none)
			{
				SelectPoint.Add(Osnap.WorldPoint);
				snaps.Add(Osnap);
				result = true;
			}

			if (select == null)
			{
				return result;
			}

			// The pairwise intersection search and the nearest-candidate choice run only for at
			// most 50 picked items; with more, the Osnap left by DrOsnap is kept as it is.
			if(select.Count <= 50)
			{
				if (Osnap.Intersection)
				{
					// Each unordered pair is tested once because k starts at i + 1; 50 items make
					// 50 * 49 / 2 = 1225 pairs.
					for (int i = 0; i < select.Count; i++)
					{
						sdSelectBase body1 = select[i] as sdSelectBase;
						for (int k = i + 1; k < select.Count; k++)
						{
							sdSelectBase body2 = select[k] as sdSelectBase;
							arPoint.Clear();
							// An item that is neither an sdBase nor an sdSelectLine adds no
							// intersection points.
							if (body1 is sdBase)
							{
								(body1 as sdBase).AddSnapPoints(body2, arPoint);
							}
							else if(body1 is sdSelectLine)
							{
								(body1 as sdSelectLine).GetIntersectPoints(body2, arPoint);
							}

							for (int f = 0; f < arPoint.Count; f++)
							{
								SelectPoint.Add( arPoint[f].point );
								sdObjectSnap os = new sdObjectSnap(this);
								os.Type = arPoint[f].type;
								os.WorldPoint = arPoint[f].point;
								snaps.Add(os);
							}
						}
					}
				}
				
				// The candidate closest to the mouse in screen pixels wins and overwrites Osnap.
				// The first candidate is always taken as the starting minimum, so Osnap is set
				// whenever there is any candidate.
				double minDis = 0;
                for (int i = 0; i < snaps.Count; i++)
                {
                    sdObjectSnap osnap = snaps[i] as sdObjectSnap;

                    Point3D screenPoint = Renderer.GetWindowPointEx(osnap.WorldPoint);
                    Point2D screenPoint2D = new Point2D (screenPoint.x, screenPoint.y);
                    double dis = screenPoint2D.Distance(mousePoint);
                    if (i == 0)
                    {
                        minDis = dis;
                        Osnap.Type = osnap.Type;
                        Osnap.WorldPoint = osnap.WorldPoint;
                        result = true;
                    }
                    else if (dis < minDis)
                    {
                        minDis = dis;
                        Osnap.Type = osnap.Type;
                        Osnap.WorldPoint = osnap.WorldPoint;
                        result = true;
                    }
                }
            }
            

			select.Clear();
			for (int i = 0; i < snaps.Count; i++)
			{
				snaps[i] = null;
			}
			snaps.Clear();

			SelectPoint.Clear();
			arPoint.Clear();
			return result;
		}

		/// <summary>
		/// Zooms the active view about the mouse position given in the event.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void ZoomAtMouse(sdMouseEventArgs ev)
		{
			ZoomAtPoint(ev, ActiveView);
			return;
		}

		/// <summary>
		/// Keeps ViewTransform and Renderer.Movement set to the same mode; previous is not read.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SetViewNavigation(ViewNavigation navigation, ViewNavigation previous)
		{
			ViewTransform = navigation;
			Renderer.Movement = navigation;
		}

		/// <summary>
		/// Maps a screen position to a world point on the active viewport's plane using two
		/// unprojected depths, 0.4 and 0.7.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal Point3D GetWorldPointOnPlane(Point2D screenPoint, bool ignorePlane)
		{
			Point3D[] pointCamera = new Point3D[2];
			
			pointCamera[0] = new Point3D(screenPoint.X, screenPoint.Y, 0.4);
			pointCamera[0] = Renderer.GetWorldPoint(pointCamera[0]);
			
			pointCamera[1] = new Point3D(screenPoint.X, screenPoint.Y, 0.7);
			pointCamera[1] = Renderer.GetWorldPoint(pointCamera[1]);

			Point3D intersection = new Point3D(0.0, 0.0, 0.0);
			double distance = 0.0;
			
			Point3D[] plane = new Point3D[3];
			sdViewport vp;
			// With ignorePlane set, intersection and distance stay at zero, and the result is
			// computed from those zero values.
			if (!ignorePlane)
			{
				vp = GetActiveViewport(); 
				plane = vp.GetPlane();
				sdMath.AreEndpointsOnOppositeSidesWithNormal(plane, pointCamera, ref intersection, ref distance);
			}

			Point3D result = sdMath.LinePlaneIntersectionPoint( intersection, pointCamera, distance );
			return result;
		}

		/// <summary>
		/// Stores the current width and height in ScaleX and ClientHeight and then renders the
		/// scene. The object parameter fits the shape of a timer or thread-pool callback and is not
		/// read.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		void RefreshSize(object state)
		{
			ScaleX = Width;
			ClientHeight = Height;
			RenderScene();
		}

		/// <summary>
		/// Gives obj axes that face the active view. After ResetAxes, the first three axis points
		/// come from the viewport's view axes.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SetViewAxes(sdBase obj, double angle)
		{
			sdViewport vp = GetActiveViewport();

			obj.ResetAxes();
			Point3D[] axis = vp.GetViewAxes();
			obj.ocsPoints[0] = axis[0];
			obj.ocsPoints[1] = axis[1];
			obj.ocsPoints[2] = axis[2];

			// A non-zero angle rotates all four axis points about the axis through ocsPoints[2]
			// and ocsPoints[3].
			if (angle != 0.0)
			{
				sdMatrix matr = new sdMatrix();
				matr.SetIdentity();
				matr.Rotate(obj.ocsPoints[2], obj.ocsPoints[3], angle);
				matr.TransFormPts(obj.ocsPoints, 4);
			}
		}

		/// <summary>
		/// Orients obj's axes to the plane through planePoints: the plane normal gives a matrix
		/// that moves the first three reset axis points, and a non-zero angle then rotates them as
		/// in SetViewAxes.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SetAxesFromPlane(sdBase obj, double angle, Point3D[] planePoints)
		{
			sdViewport vp = GetActiveViewport();
			obj.ResetAxes();
			Point3D vert = sdMath.Normal(planePoints);
			sdMatrix matr = new sdMatrix();
			sdMath.GetMatrixDxf(vert, matr);
			matr.TransFormPts(obj.ocsPoints, 3);
			if (angle != 0.0)
			{
				matr.SetIdentity();
				matr.Rotate(obj.ocsPoints[2], obj.ocsPoints[3], angle);
				matr.TransFormPts(obj.ocsPoints, 4);
			}
		}

		/// <summary>
		/// Orients obj's axes to the plane through planePoints and places them at the object's
		/// first vertex, or at the world origin when it has none.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SetAxesFromPlaneAtOrigin(sdBase obj, Point3D[] planePoints)
		{
			Point3D origin = new Point3D(0.0, 0.0, 0.0);
			if (obj.VertexList.Count > 0)
			{
				origin = new Point3D(obj.VertexList[0]);
			}
			else
			{
				origin = new Point3D(0.0, 0.0, 0.0);
			}

			sdViewport vp = GetActiveViewport();
			obj.ResetAxes();
			Point3D vert = sdMath.Normal(planePoints);
			sdMatrix matr = new sdMatrix();
			sdMath.GetMatrixDxf(vert, matr);
			matr.TransFormPts(obj.ocsPoints, 3);
			// The axis tips are moved by the origin and the origin is stored in slot 3. For
			// example, origin (5, 0, 0) turns a tip at (1, 0, 0) into (6, 0, 0).
			for (int i = 0; i < 3; i++)
			{
				obj.ocsPoints[i].X += origin.X;
				obj.ocsPoints[i].Y += origin.Y;
				obj.ocsPoints[i].Z += origin.Z;
			}
			obj.ocsPoints[3] = origin;
		}

		/// <summary>
		/// Same placement as SetAxesFromPlaneAtOrigin, but the three axis directions come from the
		/// active viewport's plane axes.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SetUcsAxesAtOrigin(sdBase obj)
		{
			Point3D origin = new Point3D(0.0, 0.0, 0.0);
			if (obj.VertexList.Count > 0)
			{
				origin = new Point3D(obj.VertexList[0]);
			}
			else
			{
				origin = new Point3D(0.0, 0.0, 0.0);
			}
			sdViewport vp = GetActiveViewport();
			obj.ResetAxes();
			Point3D[] axis = vp.GetPlaneAxes();
			obj.ocsPoints[0] = axis[0];
			obj.ocsPoints[1] = axis[1];
			obj.ocsPoints[2] = axis[2];
			for (int i = 0; i < 3; i++)
			{
				obj.ocsPoints[i].X += origin.X;
				obj.ocsPoints[i].Y += origin.Y;
				obj.ocsPoints[i].Z += origin.Z;
			}
			obj.ocsPoints[3] = origin;
			return;
		}

		/// <summary>
		/// Sets obj's coordinate axes from the normal of the plane through p1, p2 and p3, then
		/// moves them to the object's first vertex, or to the world origin when it has no vertices.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		internal void SetOcsFromPoints(sdBase obj, Point3D p1, Point3D p2, Point3D p3)
		{
			Point3D origin = new Point3D(0.0, 0.0, 0.0);
			if (obj.VertexList.Count > 0)
			{
				origin = new Point3D(obj.VertexList[0]);
			}
			else
			{
				origin = new Point3D(0.0, 0.0, 0.0);
			}

			Point3D vert = sdMath.Normal(new Point3D[] { p1, p2, p3 });
			
			sdMatrix axis = new sdMatrix();
			
			sdMath.GetOcsMatrix(vert, axis);
			
			obj.SetOCSAxis(axis);
			
			obj.TranslateAxes(origin);
		}
	}
}
