/*
 * Loads image files into OpenGL textures, draws textured quads, and builds and draws display-list
 * fonts for the sdRender renderer. LoadTextureFile reads a bitmap through LoadBMP and either
 * uploads it as one 2D texture or, for a cube map, has SphereToCube fill a temp folder and hands
 * six face paths to LoadCubeFaces. Files LoadBMP rejects fall back to LoadTGA when their extension
 * matches a resource string. The quad draw methods bind a texture id, emit four corners with
 * texture coordinates and then disable texturing. Font builders create GDI fonts, select them into
 * DeviceContext2 and turn glyphs into blocks of display lists whose base id is stored on the style
 * object, which the text draw methods later pass to glListBase.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.IO;
using Platform.Windows;
using norvoTia.Main;
using norvoTia.View;
using OpenGl;
using Resources;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using norvoTia.External;
using norvoTia.External.Rendering;
using sap.ftgl;

namespace norvoTia.RenderEngine
{
	/// <summary>
	/// Summary description for sdRender.
	/// </summary>
	public partial class sdRender : IRenderer
	{
		/// <summary>
		/// 创建临时目录
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string CreateTempFolder()
		{
			// GetTempFolder supplies the path; Directory.CreateDirectory does not throw when the
			// folder already exists, so a repeated call for the same path still returns it.
			string tempFolder = GetTempFolder();
			Directory.CreateDirectory(tempFolder);	//这里只是创建了一个文件夹用来放临时的文件

			return tempFolder;
		}

		/// <summary>
		/// 加载图片
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool LoadTextureFile(string filename, int[] texCount, int Count, TextureProperty textpty, bool sphereTextrue, bool createCubeMap)
		{
			// Stays false when LoadBMP returns null and the extension does not match; otherwise
			// the branch taken sets it, and the cube-map branch takes LoadCubeFaces' result.
			bool bReturn = false;
			Bitmap[] bitmap = new Bitmap[1]; //创建bitmap数组

			bitmap[0] = LoadBMP(filename);

			if (bitmap[0] != null)
			{
				if (createCubeMap)
				{
					// Half the source bitmap width, passed as r to SphereToCube; a 2048-pixel-wide
					// image gives 1024.
					int r = bitmap[0].Width / 2;

					//创建临时file

					// 先创建6个临时的bmp文件
					string faceTempFolder = CreateTempFolder();
					global::ImageMapper.PRojectionTransformation.SphereToCube(faceTempFolder, filename, r);

					// Six base names, each joined with the shared suffix from GetString(4566); the
					// order of this array is the order of the paths handed to LoadCubeFaces.
					string[] names = new string[] { ResourceStrings.GetString(4488), 
						ResourceStrings.GetString(4502), 
						ResourceStrings.GetString(4514), 
						ResourceStrings.GetString(4524), 
						ResourceStrings.GetString(4540), 
						ResourceStrings.GetString(4554), 
					};
					// The temp folder is deleted recursively right after LoadCubeFaces returns, so
					// the face files must be fully read by then.
					List<string> BMPFile = new List<string>();
					for (int i = 0; i < 6; i++)
					{
						string tempBmpFile = Path.Combine(faceTempFolder, names[i] + ResourceStrings.GetString(4566));
						BMPFile.Add(tempBmpFile);
					}

					// 加载 6个临时图片
					bReturn = LoadCubeFaces(BMPFile, texCount);

					// 删除临时图片
					Directory.Delete(faceTempFolder, true);
				}
				else
				{
					// Alignment 4 matches the locked 32-bit rows below, whose length is width*4
					// bytes and so always a multiple of 4.
					Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 4);
					Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 4);
					// The new id is written into texCount[0], which the caller keeps for later
					// binding; the array needs at least one element.
					Gl.glGenTextures(1, texCount);
					bReturn = true;
					// Rotate180FlipX is a vertical flip: GDI+ rows run top to bottom while OpenGL
					// takes the first row as the bottom of the texture.
					bitmap[0].RotateFlip(RotateFlipType.Rotate180FlipX);
					textpty.Width = bitmap[0].Width;
					textpty.Height = bitmap[0].Height;
					
					Rectangle rect = new Rectangle(0, 0, bitmap[0].Width, bitmap[0].Height);
					// LockBits converts to 32bpp ARGB, which is stored in memory as B, G, R, A per
					// pixel, matching the GL_BGRA upload below.
					BitmapData bmpData = bitmap[0].LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					
					Gl.glBindTexture(Gl.GL_TEXTURE_2D, texCount[0]);
					Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
					Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
					Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, 4, bitmap[0].Width, bitmap[0].Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bmpData.Scan0);
					// Mipmaps are derived from level 0, so this call must follow glTexImage2D.
					Gl.glGenerateMipmapEXT(Gl.GL_TEXTURE_2D);	//OpenGL1.4 need version support
				
					// Clamping to the edge stops linear filtering at a border from blending in
					// texels from the opposite border.
					if (sphereTextrue)
					{
						//OpenGL 1.2 version or support GL_BGRA_EXT
						Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
						Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
						Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_R, Gl.GL_CLAMP_TO_EDGE);
					}

					// UnlockBits must come before Dispose; glTexImage2D has already copied the
					// pixels, so the bitmap is no longer needed.
					if (bitmap[0] != null)
					{
						bitmap[0].UnlockBits(bmpData);
						bitmap[0].Dispose();
					}

				}				
			}
			else if (Path.GetExtension(filename) == ResourceStrings.GetString(4578))
			{
				// Reached only when LoadBMP returned null; string == compares ordinally, so the
				// extension must match in case as well.
				LoadTGA(filename, texCount, textpty);
				bReturn = true;
			}

			return bReturn;
		}

		/// <summary>
		/// 加载TGA 图片
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadTGA(string filename, int[] texCount, TextureProperty textpty)
		{
			// A missing file, and one that cannot be opened, both return without generating a
			// texture or touching texCount.
			if (!File.Exists(filename))
			{
				return;
			}
			
			// tgaCompare takes the first 12 bytes only to move the stream past them; header then
			// holds width, height and bit depth.
			byte[] tgaCompare = new byte[12],
				header = new byte[6];

			uint bytesPerPixel,
				imageSize,
				temp,
				type = Gl.GL_RGBA;

			TextureImage texture = new TextureImage();

			FileStream file = null;
			try
			{
				file = File.OpenRead(filename);
			}
			catch (Exception)
			{
			}
			if (file == null)
			{
				return;
			}

			file.Read(tgaCompare, 0, tgaCompare.Length);
			file.Read(header, 0, header.Length);

			// Little-endian 16-bit fields: header[0] = 128 and header[1] = 2 give 2*256 + 128 =
			// 640.
			texture.width = header[1] * 256u + header[0];			
			texture.height = header[3] * 256u + header[2];
			textpty.Width = texture.width;
			textpty.Height = texture.height;
			texture.BitsPerPixel = header[4];
           
			// 24 bits gives 3 and 32 gives 4; any other depth, such as 16 giving 2, closes the
			// file and returns with no texture.
			bytesPerPixel = texture.BitsPerPixel / 8;

			if (bytesPerPixel != 3 && bytesPerPixel != 4)
			{
				file.Close();
				return;
			}

			// Computed in long so a 65535 by 65535 by 4 header cannot overflow; sizes above
			// int.MaxValue or larger than the bytes left in the file are rejected.
			long dataSize = (long)texture.width * texture.height * bytesPerPixel;
			if (dataSize > int.MaxValue || dataSize > file.Length - file.Position)
			{
				file.Close();
				return;
			}

			imageSize = (uint)dataSize;
			texture.imageData = new byte[imageSize];

			file.Read(texture.imageData, 0, (int)imageSize);

			// Swaps bytes 0 and 2 of each pixel, turning the file's B, G, R order into R, G, B;
			// with 4 bytes per pixel the alpha byte at offset 3 stays in place.
			for (uint i = 0; i < imageSize; i += bytesPerPixel)
			{
				temp = texture.imageData[i];
				texture.imageData[i] = texture.imageData[i + 2];
				texture.imageData[i + 2] = (byte)temp;
			}
			file.Close();

			Gl.glGenTextures(1, texCount);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, texCount[0]); // Bind To The Texture ID
			Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
			Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);	/*线形插值*/

			// The format follows the bit depth read from the header. 24 bpp uploads as GL_RGB, 32
			// bpp as GL_RGBA, so each row is width*3 or width*4 bytes, with no padding: the rows
			// are unpacked at alignment 1.
			if (texture.BitsPerPixel == 24)
			{
				type = Gl.GL_RGB;
			}
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			// gluBuild2DMipmaps scales the image to power-of-two sizes when needed and builds
			// every level; the same type serves as internal and pixel format.
			Glu.gluBuild2DMipmaps(Gl.GL_TEXTURE_2D, (int)type, (int)texture.width, (int)texture.height, (int)type, Gl.GL_UNSIGNED_BYTE, texture.imageData);

			// Leaves no 2D texture bound and texturing disabled, so each draw method enables
			// texturing and binds its id again.
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
			Gl.glDisable(Gl.GL_TEXTURE_2D);
		}

		/// <summary>
		/// 绘画纹理
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawQuad(int tex, Point3DList vert)
		{
			// Corners 0 to 3 of vert get texture corners (0,0), (1,0), (1,1), (0,1), so vert must
			// hold at least four points and the texture is stretched once over the quad; the mode
			// is set back to REPLACE afterwards whatever it was before.
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex);
			{
				Gl.glBegin(Gl.GL_POLYGON);
				Gl.glTexCoord2d(0, 0);
				Gl.glVertex3d(vert._array[0].x, vert._array[0].y, vert._array[0].z);
				Gl.glTexCoord2d(1, 0);
				Gl.glVertex3d(vert._array[1].x, vert._array[1].y, vert._array[1].z);
				Gl.glTexCoord2d(1, 1);
				Gl.glVertex3d(vert._array[2].x, vert._array[2].y, vert._array[2].z);
				Gl.glTexCoord2d(0, 1);
				Gl.glVertex3d(vert._array[3].x, vert._array[3].y, vert._array[3].z);
				Gl.glEnd();
			}
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_REPLACE);
		}

		/// <summary>
		/// 绘制纹理
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawQuadWithCoords(int tex, Point3DList vert, Point2DList coor)
		{
			// Same drawing as DrawQuad, but each corner's texture coordinate comes from coor at
			// the same index, so coor also needs four points.
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex);
			{
				Gl.glBegin(Gl.GL_POLYGON);
				Gl.glTexCoord2d(coor[0].x, coor[0].y);
				Gl.glVertex3d(vert._array[0].x, vert._array[0].y, vert._array[0].z);
				Gl.glTexCoord2d(coor[1].x, coor[1].y);
				Gl.glVertex3d(vert._array[1].x, vert._array[1].y, vert._array[1].z);
				Gl.glTexCoord2d(coor[2].x, coor[2].y);
				Gl.glVertex3d(vert._array[2].x, vert._array[2].y, vert._array[2].z);
				Gl.glTexCoord2d(coor[3].x, coor[3].y);
				Gl.glVertex3d(vert._array[3].x, vert._array[3].y, vert._array[3].z);
				Gl.glEnd();
			}
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_REPLACE);
		}
  
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TextureType(bool clamp)
		{
			// Applies to whichever texture is currently bound, so it has to be called after
			// glBindTexture for the intended texture.
			if (clamp)
			{				
				Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP);
				Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP);
			}
			else
			{
				Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
				Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
			}
		}
       
		/// <summary>
		/// 绘画文件图片
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawTextureNoColor(int tex, Point3DList vert, Point2DList coor, float transParent)
		{			
			Gl.glEnable(Gl.GL_TEXTURE_2D);

			// Below 1 the quad is alpha-blended: MODULATE multiplies the texture by a white color
			// carrying the alpha. Depth writes are turned off so surfaces drawn later behind it
			// are not hidden. Both settings are restored after drawing. At 1 the texture replaces
			// the current color.
			if (transParent < 1)
			{
				Gl.glEnable(Gl.GL_BLEND);
				Gl.glDepthMask(Gl.GL_FALSE);
				Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
				Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
				Gl.glColor4f(1.0f, 1.0f, 1.0f, transParent);
			}
			else
			{
				Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_REPLACE);
			}
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex);
			{
				Gl.glBegin(Gl.GL_POLYGON);
				Gl.glTexCoord2d(coor[0].x, coor[0].y);
				Gl.glVertex3d(vert._array[0].x, vert._array[0].y, vert._array[0].z);
				Gl.glTexCoord2d(coor[1].x, coor[1].y);
				Gl.glVertex3d(vert._array[1].x, vert._array[1].y, vert._array[1].z);
				Gl.glTexCoord2d(coor[2].x, coor[2].y);
				Gl.glVertex3d(vert._array[2].x, vert._array[2].y, vert._array[2].z);
				Gl.glTexCoord2d(coor[3].x, coor[3].y);
				Gl.glVertex3d(vert._array[3].x, vert._array[3].y, vert._array[3].z);
				Gl.glEnd();
			}
			// The same test decides the restore, so blending and the depth mask are reset only
			// when the first branch changed them.
			if (transParent < 1)
			{
				Gl.glDepthMask(Gl.GL_TRUE);
				Gl.glDisable(Gl.GL_BLEND);
			}
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_REPLACE);
		}

		/// <summary>
		/// 绘画文字
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawQuadDefaultCoords(int tex, Point3DList vert)
		{
			// Unlike DrawQuad this leaves the texture environment mode as the caller set it.
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex);
			{
				Gl.glBegin(Gl.GL_POLYGON);
				Gl.glTexCoord2d(0, 0);
				Gl.glVertex3d(vert._array[0].x, vert._array[0].y, vert._array[0].z);
				Gl.glTexCoord2d(1, 0);
				Gl.glVertex3d(vert._array[1].x, vert._array[1].y, vert._array[1].z);
				Gl.glTexCoord2d(1, 1);
				Gl.glVertex3d(vert._array[2].x, vert._array[2].y, vert._array[2].z);
				Gl.glTexCoord2d(0, 1);
				Gl.glVertex3d(vert._array[3].x, vert._array[3].y, vert._array[3].z);
				Gl.glEnd();
			}
			Gl.glDisable(Gl.GL_TEXTURE_2D);
		}

		/// <summary>
		/// 绘画文字
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawTexture(int tex, Point3DList vert, double size)
		{
			// Coordinates run from 0 to 1/size: size 2 maps a quarter of the texture (half on each
			// axis), size 0.5 spans it twice per axis, and size 0 gives infinite coordinates.
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex);
			{
				Gl.glBegin(Gl.GL_POLYGON);
				Gl.glTexCoord2d(0, 0);
				Gl.glVertex3d(vert._array[0].x, vert._array[0].y, vert._array[0].z);
				Gl.glTexCoord2d(1 / size, 0);
				Gl.glVertex3d(vert._array[1].x, vert._array[1].y, vert._array[1].z);
				Gl.glTexCoord2d(1 / size, 1 / size);
				Gl.glVertex3d(vert._array[2].x, vert._array[2].y, vert._array[2].z);
				Gl.glTexCoord2d(0, 1 / size);
				Gl.glVertex3d(vert._array[3].x, vert._array[3].y, vert._array[3].z);
				Gl.glEnd();
			}
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_REPLACE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateAutoSpin(sdViewport vp)
		{
			// Spins only when the spin vector is longer than 0.01 and fly mode is on; the same
			// length sets the angle in ApplyAutoSpin.
			double fDelta = vp.dirAutoSpin.Length();
			if (fDelta > 0.01 && vp.IsFlyOn())
			{
				ApplyAutoSpin(vp, fDelta);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyAutoSpin(sdViewport vp, double fDelta)
		{
			double[] pCameraForm = (double[])vp.Object16form.Clone();	//No use

			// Degrees per call are 40 times the spin length, so a length of 0.05 turns 2 degrees.
			double fAngle = fDelta * 40;
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			double[] pM = new double[16];
			// The inner push loads Object16form, moves to SpherePoint and reads the matrix back;
			// pM[12..14] is then the sphere point in eye coordinates, and for other projection
			// types only the translation to SpherePoint.
			Gl.glPushMatrix();
			if (vp.Projection == ProjType.Perspective)
			{
				Gl.glMultMatrixd(vp.Object16form);
			}
			else if (vp.Projection == ProjType.Orthographic)
			{
				Gl.glMultMatrixd(vp.Object16form);
			}
			Point3D spherePoint	 = this.SpherePoint;
			Gl.glTranslated(spherePoint.X, this.SpherePoint.Y, this.SpherePoint.Z);
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, pM);
			Gl.glPopMatrix();
			// Translate to the pivot, rotate about RotAxisAutoSpin, translate back, so the
			// rotation is centred on the sphere point; multiplying by Object16form and reading the
			// result back makes each call compound the previous rotation.
			Gl.glTranslated(pM[12], pM[13], pM[14]);
			Gl.glRotated(fAngle, vp.RotAxisAutoSpin.X, vp.RotAxisAutoSpin.Y, vp.RotAxisAutoSpin.Z);
			Gl.glTranslated(-pM[12], -pM[13], -pM[14]);
			if (vp.Projection == ProjType.Perspective)
			{
				Gl.glMultMatrixd(vp.Object16form);
				Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, vp.Object16form);
			}
			else if (vp.Projection == ProjType.Orthographic)
			{
				Gl.glMultMatrixd(vp.Object16form);
				Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, vp.Object16form);
			}
			// The outer pop restores the caller's modelview matrix; only Object16form keeps the
			// change.
			Gl.glPopMatrix();
		}


		/// <summary>
		/// 读取字符字典文件，真类型
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Build2DFont(norvoTia.SymbolTable.sdBitTextStyle f)
		{
			// Lists are created in the context MakeCurrent selects, so it must run before
			// glGenLists.
			MakeCurrent();
			// A non-zero FontId means lists from an earlier build exist; they are freed over the
			// same numList range before a new block is allocated and its base stored back.
			if (f.FontId != 0)
			{
				DeleteDisplayLists(f.FontId, f.numList);				
			}
			f.FontId = Gl.glGenLists(f.numList);

			IntPtr	hFont, oldhFont;
			int		fHeight = (int)f.Height;
			hFont = Gdi.CreateFont(fHeight, 0, 0, 0, 0, f.Font.Italic,
				f.Font.Underline, f.Font.Strikeout, 0/*ANSI character set*/,
				4, 0, 1, 0, f.Font.Name);
			oldhFont = Gdi.SelectObject(DeviceContext2, hFont);
			// Fills numList lists from glyph 0, so list FontId + c draws character code c; the
			// lists keep their own bitmaps, so the old font is reselected and the new one deleted.
			Wgl.wglUseFontBitmapsA(DeviceContext2, 0, f.numList, f.FontId);
			Gdi.SelectObject(DeviceContext2, oldhFont);
			Gdi.DeleteObject(hFont);
			// Clears any pending error flag so it is not reported against a later call.
			Gl.glGetError();

			return f.FontId;
		}

		/// <summary>
		/// 读取字符字典文件
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Build2DFont(ITextStyle f)
		{
			GraphicsUnit unit = GraphicsUnit.Pixel;
			float gdi_fontSize = (float)f.Font.Size;
			Font gdiFont = new Font(f.Font.Name, (float)f.Height, unit);
			int gdi_lineSpacing = gdiFont.FontFamily.GetLineSpacing(FontStyle.Regular);
			float gdi_emHeight = gdiFont.FontFamily.GetEmHeight(FontStyle.Regular);
			float gdi_scale = gdi_fontSize *gdi_emHeight / gdi_lineSpacing;

			MakeCurrent();
			if (f.FontId != 0)
			{
				DeleteDisplayLists(f.FontId, f.NumList);
			}
			f.FontId = Gl.glGenLists(f.NumList);

			IntPtr	hFont, oldhFont;
			int		fHeight = (int)f.Height;
			// Overwrites the cast of f.Height with the GDI+ font's line spacing in pixels;
			// CreateFont reads a positive height as cell height.
			fHeight = gdiFont.Height;
			hFont = Gdi.CreateFont(fHeight, 0, 0, 0, 0, f.Font.Italic, 
				f.Font.Underline, f.Font.Strikeout, 0/*ANSI character set*/, 
				4, 0, 1, 0, f.FontFamilyName);
			oldhFont = Gdi.SelectObject(DeviceContext2, hFont);
			// The W variant maps character codes by Unicode value, so list FontId + c covers code
			// c for the whole NumList range.
			Wgl.wglUseFontBitmapsW(DeviceContext2, 0, f.NumList, f.FontId);
			Gdi.SelectObject(DeviceContext2, oldhFont);
			Gdi.DeleteObject(hFont);
			Gl.glGetError();

			return f.FontId;
		}

		/// <summary>
		/// 读取字符字典文件
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Build3DFont(ITextStyle fs, ITextStyle uniFont)
		{
			MakeCurrent();
			if (fs.FontId != 0)
			{
				// Both the polygon block and the wire block are freed, each with
				// GlyphMetrics.Length as its count.
				DeleteDisplayLists(fs.FontId, fs.GlyphMetrics.Length);
				DeleteDisplayLists(fs.IDWireFont, fs.GlyphMetrics.Length);
			}

			IntPtr hDC = Wgl.wglGetCurrentDC();
			IntPtr hGLRC = Wgl.wglGetCurrentContext();
			// If the current DC and context cannot be made current, no lists are built: both ids
			// become 0 and metrics are copied from uniFont before FillText.
			if (!Wgl.wglMakeCurrent(hDC, hGLRC))
			{
				fs.FontId = 0;
				fs.IDWireFont = 0;
				fs.GlyphMetrics = (GLYPHMETRICSFLOAT[])uniFont.GlyphMetrics.Clone();
				fs.FillText();
			}
			else
			{
				// Two 256-list blocks: FontId receives filled polygon glyphs and IDWireFont line
				// glyphs, both filling the same GlyphMetrics array.
				fs.IDWireFont = Gl.glGenLists(256);
				fs.FontId = Gl.glGenLists(256);
				// A negative height asks GDI for a character height of 10 logical units, excluding
				// internal leading.
				IntPtr hFont = Gdi.CreateFont(-10, 0, 0, 0,
							fs.FontWeight,
							false,
							false, 
							false, 
							fs.GdiCharSet,
							4,
							0,
							4, 
							0,
							fs.FontFamilyName);
				IntPtr oldhFont = Gdi.SelectObject(DeviceContext2, hFont);
				// Deviation 0 and extrusion 0 produce flat glyphs; metrics for each glyph are
				// written into fs.GlyphMetrics.
				Wgl.wglUseFontOutlinesA(DeviceContext2, 0, fs.NumList, fs.FontId, 0f,0f,
					1 /*WGL_FONT_POLYGONS*/,
					fs.GlyphMetrics);
				Gdi.SelectObject(DeviceContext2, hFont);
				Wgl.wglUseFontOutlinesA(DeviceContext2, 0, fs.NumList, fs.IDWireFont, 0f,0f,
					0 /*WGL_FONT_LINES*/,
					fs.GlyphMetrics);
			
				fs.FillText();
				Gdi.DeleteObject(hFont);
			}
			// Set on both the success and the fallback path.
			fs.ReOpenFreeType = true;
			return fs.FontId;
		}

		/// <summary>
		/// 释放资源， 删除创建的字符
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeleteDisplayLists(int i, int range)
		{
			// Names in the range that are not lists are ignored, and a range of 0 deletes nothing.
			Gl.glDeleteLists(i, range);
		}

		/// <summary>
		/// 删除一些资源
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveFontEx(int i, int range)
		{
			Gl.glDeleteLists(i, range);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawDisplayListText(string text, Point3D pos)
		{
			// Each character code is used directly as a list id, with no list base, inside a
			// matrix translated to pos.
			Gl.glPushMatrix();
			Gl.glTranslated(pos.x, pos.y, pos.z);
			int[] nTextIndex = new int[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				nTextIndex[i] = text[i];
				Gl.glCallList(text[i]);
			}
			Gl.glPopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawText3D(string text, Point3D pos, int fontStyle, double size, double[] mat)
		{
			// The single size is copied to all three axes for uniform scaling.
			DrawScaledText3D(text, pos, fontStyle, new Point3D(size, size, size), mat);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawScaledText3D(string text, Point3D pos, int fontStyle, Point3D size, double[] mat)
		{
			// Translate to pos, apply mat, then scale, so scaling acts in the text's own frame
			// after mat's rotation.
			Gl.glPushMatrix();
			Gl.glTranslated(pos.x, pos.y, pos.z);
			Gl.glMultMatrixd(mat);
			Gl.glScaled(size.x, size.y, size.z);

			DrawListText(text, fontStyle);

			Gl.glPopMatrix();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawText3D(string text, int fontStyle, double[] mat, Point3D pos)
		{
			Gl.glPushMatrix();
			Gl.glTranslated(pos.x, pos.y, pos.z);
			Gl.glMultMatrixd(mat);
			DrawListText(text, fontStyle);

			Gl.glPopMatrix();
		}

		/// <summary>
		/// 绘画文本2
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawMatrixText(string text, int fontStyle, double[] mat)
		{
			Gl.glPushMatrix();
			Gl.glMultMatrixd(mat);
			DrawListText(text, fontStyle);

			Gl.glPopMatrix();
		}

		/// <summary>
		/// 绘画文本3
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawFontText(string text, FTFont font, double[] mat, Point3D pos)
		{
			// A null font draws nothing, yet the push and pop still balance.
			Gl.glPushMatrix();
			Gl.glTranslated(pos.x, pos.y, pos.z);
			Gl.glMultMatrixd(mat);
			if (font != null)
			{
				font.Render(text);
			}

			Gl.glPopMatrix();
		}


		/// <summary>
		/// 启用多重采样    反移锯齿
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnableMultisample()
		{
			// Has an effect only when the pixel format has multisample buffers.
			Gl.glEnable(Gl.GL_MULTISAMPLE);
		}

		/// <summary>
		/// 禁用多重采样    关闭反移锯齿
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisableMultisample()
		{
			Gl.glDisable(Gl.GL_MULTISAMPLE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnablePolygonOffsetFill()
		{
			Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisablePolygonOffsetFill()
		{
			Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glPolygonOffset(float PolygonOffsetFac, float PolygonOffsetUnit)
		{
			// The factor scales with the polygon's depth slope and the units with the smallest
			// resolvable depth step; it applies only while EnablePolygonOffsetFill is in effect.
			Gl.glPolygonOffset(PolygonOffsetFac, PolygonOffsetUnit);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImproveTextQuality()
		{
			// DisableImproveTextQuality reverses blending and line smoothing only; depth testing
			// has to be re-enabled by the caller.
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			Gl.glEnable(Gl.GL_LINE_SMOOTH);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DisableImproveTextQuality()
		{
			Gl.glDisable(Gl.GL_BLEND);
			Gl.glDisable(Gl.GL_LINE_SMOOTH);
		}

		/// <summary>
		/// 显示字符在3D空间
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawListText(string text, int fontStyle)
		{
			if (text == null || text.Length == 0)
				return;
			// GL_LIST_BIT saves the list base, so glListBase affects only this call; each
			// character keeps only its low byte, so 'A' (65) calls list fontStyle + 65.
			Gl.glPushAttrib(Gl.GL_LIST_BIT);
			Gl.glListBase(fontStyle);

			byte[] lpszText = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				lpszText[i] = (byte)(text[i]);
			}
			Gl.glCallLists(text.Length, Gl.GL_UNSIGNED_BYTE, lpszText);
			Gl.glPopAttrib();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BuildFont()
		{			
			MakeCurrent();
			// A block of 256 lists is reserved, of which wglUseFontBitmapsA fills 255 starting at
			// code 0.
			Font2D = Gl.glGenLists(256);

			IntPtr hFont = Gdi.CreateFont(20, 0, 0, 0, 100,
				false,
				false,
				false,
				0,
				4,
				0,
				1,
				0,
				ResourceStrings.GetString(3456));					//strFontName 
			IntPtr oldhFont = Gdi.SelectObject(DeviceContext2, hFont);

			Wgl.wglUseFontBitmapsA(DeviceContext2, 0, 255, Font2D);		//Font2D 已经被绑定

			Gdi.SelectObject(DeviceContext2, oldhFont);
			Gdi.DeleteObject(hFont);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawBitmapString(string text, int fontStyle)
		{
			if (text == null || text.Length == 0)
				return;
			// Same byte-per-character list calls as DrawListText, drawn at the current raster
			// position as window-space bitmaps.
			Gl.glPushAttrib(Gl.GL_LIST_BIT);
			Gl.glListBase(fontStyle);
			byte[] nText = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				nText[i] = (byte)(text[i]);
			}
			Gl.glCallLists(text.Length, Gl.GL_UNSIGNED_BYTE, nText);
			Gl.glPopAttrib();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRasterPosition(string text, Point3D pos)
		{
			// Only pos is used; text does not affect the position.
			Gl.glRasterPos3d(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// 绘画文字
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawBitmapText(string text, Point3D pos, int fontStyle)
		{
			Gl.glRasterPos3d(pos.x, pos.y, pos.z);
			DrawBitmapString(text, fontStyle);
		}

		/// <summary>
		/// 绘画文字
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawBitmapText(string text, Point3D pos, sdBitTextStyle fontstyle)
		{			
			// The raster color is latched when glRasterPos3d runs, so setting the color afterwards
			// would draw with the previous color.
			Set2DColor(this.LineColor.R / 255f, this.LineColor.G / 255f, this.LineColor.B / 255f, 1f);
			Gl.glRasterPos3d(pos.x, pos.y, pos.z);
			DrawBitmapString(text, fontstyle.FontId);
		}

		/// <summary>
		/// 绘画文字
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawBitmapText(string text, Point3D pos)		
		{			
			Set2DColor(this.LineColor.R / 255f, this.LineColor.G / 255f, this.LineColor.B / 255f, 1f);
			Gl.glRasterPos3d(pos.x, pos.y, pos.z);
			DrawBitmapString(text, drawArea.ActiveBitmapFont.FontId);
		}

		/// <summary>
		/// 绘画文字
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawBitmapText(string text, Point3D pos, TextJustification just)
		{			
			Set2DColor(this.LineColor.R / 255f, this.LineColor.G / 255f, this.LineColor.B / 255f, 1f);
			// GetActualPos shifts pos for the justification and this text before the raster
			// position is set.
			Point3D actualPos = drawArea.ActiveBitmapFont.GetActualPos(pos, just, text);
			Gl.glRasterPos3d(actualPos.x, actualPos.y, actualPos.z);
			DrawBitmapString(text, drawArea.ActiveBitmapFont.FontId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void glRasterPos3d(Point3D pt)
		{
			Gl.glRasterPos3d(pt.x, pt.y, pt.z);
		}
	}
}
