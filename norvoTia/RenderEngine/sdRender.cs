/*
 * Creates and configures the OpenGL rendering context for a drawing area and manages the GPU
 * resources tied to it: pixel formats, shader passes, lights, materials and textures. Setup runs
 * through InitializeRender, which binds the draw area and its device context. InitializeContext
 * then builds either a multisample context, using a format probed on a throwaway control, or a
 * plain double-buffered one, and creates the framebuffer and shader objects that InitializeShaders
 * loads later. Texture loaders read images through LoadBMP, upload them into GL objects and record
 * file names under an incrementing key. Dispose frees GL objects before DestroyContexts, because
 * GL deletions only work while a context is current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using norvoTia.Diagnostics;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using Platform.Windows;
using OpenGl;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using System.Runtime.CompilerServices;
using norvoTia.Professional.Shader;
using ImageMapper;

namespace norvoTia.RenderEngine
{
	public partial class sdRender : IRenderer
	{
		/// <summary>
		/// Builds the rendering context for drawArea's window. When the document asks for
		/// multisampling and InitializeMultisampleContext succeeds, only the extensions are queried
		/// and the method returns at once. None of the framebuffer or shader objects below are
		/// created on that path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool InitializeContext()
		{
			if (this.drawArea.DocInter.Multisampling)
			{
				if (this.InitializeMultisampleContext())
				{
					this.QueryExtensions();
					return false;
				}
			}

			// The process terminates here when the document window has no handle, so no later GL
			// call runs without a window.
			windowHandle = drawArea.DocInter.Handle;
			if (windowHandle == IntPtr.Zero)
			{
				System.Environment.Exit(-1);
			}

			//set the pixel format for the DC
			Gdi.PIXELFORMATDESCRIPTOR pfd =
					new Gdi.PIXELFORMATDESCRIPTOR();
			// nSize must hold the marshalled size of the struct. Windows uses it to recognise the
			// descriptor layout.
			pfd.nSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(pfd);
			pfd.nVersion = 1;
			pfd.dwFlags = PixelFormatDescriptorFlags.PFD_DRAW_TO_WINDOW |
					PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL |
					PixelFormatDescriptorFlags.PFD_DOUBLEBUFFER;
			pfd.iPixelType = PixelType.PFD_TYPE_RGBA;
			// Asks for 8 bits each of red, green and blue at shifts 16, 8 and 0, with no alpha.
			// Colour, accumulation, depth and stencil totals come from the instance fields.
			pfd.cColorBits = colorBits;
			pfd.cRedBits = 8;
			pfd.cRedShift = 16;
			pfd.cGreenBits = 8;
			pfd.cGreenShift = 8;
			pfd.cBlueBits = 8;
			pfd.cBlueShift = 0;
			pfd.cAlphaBits = 0;
			pfd.cAlphaShift = 0;
			pfd.cAccumBits = accumBits;
			pfd.cAccumRedBits = 16;
			pfd.cAccumGreenBits = 16;
			pfd.cAccumBlueBits = 16;
			pfd.cAccumAlphaBits = 0;
			pfd.cDepthBits = depthBits;
			pfd.cStencilBits = stencilBits;
			pfd.cAuxBuffers = 0;
			pfd.iLayerType = PixelFormatPlanes.PFD_MAIN_PLANE;
			pfd.bReserved = 0;
			pfd.dwLayerMask = 0;
			pfd.dwVisibleMask = 0;
			pfd.dwDamageMask = 0;
			DeviceContext = User.GetDC(windowHandle);
			int selectedPixelFormat;
			// multisampleReady and pixelFormatIndex are set by ChooseMultisampleFormat. When it
			// found a format, that index is used and its description is read back instead of
			// letting Windows pick a match.
			if (!multisampleReady)
			{
				selectedPixelFormat = Wgl.wglChoosePixelFormat(DeviceContext, ref pfd);
			}
			else
			{
				selectedPixelFormat = pixelFormatIndex;
				Wgl.wglDescribePixelFormat(DeviceContext, selectedPixelFormat, 40, ref pfd);
				Wgl.wglSwapBuffers(DeviceContext);
			}

			//set the pixel format for the device context
			Gdi.SetPixelFormat(DeviceContext, selectedPixelFormat, ref pfd);

			glContext2 = Wgl.wglCreateContext(DeviceContext);

			MakeCurrent();
			// Passing -1 for both limits asks Windows to trim the process working set after the
			// context allocations.
			Kernel.SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
			// The single-sample path keeps multisampling off even if the driver enables it by
			// default.
			Gl.glDisable(Gl.GL_MULTISAMPLE);
			
			this.QueryExtensions();

			// These objects are only constructed here. Setting shadersLoaded lets the next
			// InitializeShaders call load their programs.
			this.depthFb0 = new Fbo();
			this.DepthFrameBuffer = new Fbo();
			this.ColorFrameBuffer = new Fbo();
			this.ShadowMapShd = new ShaderShadowMap();
			this.BlurShader = new BlurShaders();
			this.DepthShaders = new ShaderDepthTest();
			shadersLoaded = true; 
			return true;
		}

		public bool IsSoftShadowSupported()
		{
			return false;
		}

		/// <summary>
		/// Loads the blur, depth-test and shadow-map programs, in that order, once after
		/// InitializeContext has created them. Clearing shadersLoaded first makes later calls
		/// return without reloading.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeShaders()
		{
			if (shadersLoaded && this.BlurShader != null)
			{
				shadersLoaded = false;
				LoadShaderPass(this.BlurShader, true, Resources.ResourceStrings.GetString(3504), Resources.ResourceStrings.GetString(3522));
				LoadShaderPass(this.DepthShaders, true, Resources.ResourceStrings.GetString(3540), Resources.ResourceStrings.GetString(3560));
				LoadShaderPass(this.ShadowMapShd, true, Resources.ResourceStrings.GetString(3580), Resources.ResourceStrings.GetString(3608));
			}
		}

		/// <summary>
		/// Refreshes PassSupported on every call. When use is true, pp.shaderPass records whether
		/// its extension exists, and the two named files are opened as streams and handed to
		/// InitializeEx in fName, vName order. Any exception during loading marks the pass
		/// unsupported instead of propagating. When use is false, pp is left untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void LoadShaderPass(ShaderBase pp, bool use, string fName, string vName)
		{
			PassSupported = this.IsExtensionSupported(Resources.ResourceStrings.GetString(3636));

			if (use)
			{
				pp.shaderPass = this.IsExtensionSupported(Resources.ResourceStrings.GetString(3694));
				try
				{
					if (pp.shaderPass)
						pp.InitializeEx(
							sdDrawArea.GetFileStream(fName),
							 sdDrawArea.GetFileStream(vName));

				}
				catch
				{
					pp.shaderPass = false;
				}
			}
		}
		
		/// <summary>
		/// The two extension flags are read once per instance, guarded by extensionsQueried. NPOT
		/// is read again on every call, so it follows whichever context is current.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void QueryExtensions()
		{
			EmptyHook();

			if (extensionsQueried == false) 
			{
				extensionsQueried = true; 
				ExtensionFlagA = Gl.IsExtensionSupported(Resources.ResourceStrings.GetString(3740));
				ExtensionFlagB = Gl.IsExtensionSupported(Resources.ResourceStrings.GetString(3794));
			}

			NPOT = Gl.IsExtensionSupported(Resources.ResourceStrings.GetString(3852));
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EmptyHook()
		{
		}

		/// <summary>
		/// Finds a multisample pixel format without touching the real window. Windows lets a
		/// window's pixel format be set only once, so a hidden Control receives a basic format and
		/// a temporary context instead. The WGL extension entry points can only be loaded while a
		/// context is current, which is why the context is made current and functions are reloaded
		/// before querying. On success, the chosen index is written to pixelFormat.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ProbeMultisampleFormat(ref int pixelFormat, int attribFlags)
		{
			//create the dummy controller  
			Control dummyController = new Control();

			//get the device context for it  
			IntPtr hdc = User.GetDC(dummyController.Handle);

			const int descriptorFlags = PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL;

			Gdi.PIXELFORMATDESCRIPTOR pfd =
				new Gdi.PIXELFORMATDESCRIPTOR();

			pfd.dwFlags = descriptorFlags | attribFlags;
			pfd.iPixelType = PixelType.PFD_TYPE_RGBA;
			pfd.cColorBits = 24;
			pfd.cColorBits = 0;

			// A result of zero or less means no format matched. The control is disposed before
			// throwing.
			int selectedPixelFormat = Gdi.ChoosePixelFormat(hdc, ref pfd);
			if (selectedPixelFormat <= 0)
			{
				dummyController.Dispose();
				throw new Exception(Resources.ResourceStrings.GetString(3918));
			}

			Wgl.wglDescribePixelFormat(hdc, selectedPixelFormat, 40, ref pfd);
			Wgl.wglSwapBuffers(hdc);
			Gdi.SetPixelFormat(hdc, selectedPixelFormat, ref pfd);

			IntPtr hglrc = Wgl.wglCreateContext(hdc);
			if (hglrc == IntPtr.Zero)
			{
				dummyController.Dispose();
				throw new Exception(Resources.ResourceStrings.GetString(3972));
			}
			// Making the temporary context current and reloading Wgl fills the extension function
			// pointers that the checks below rely on.
			Wgl.wglMakeCurrent(hdc, hglrc);
			Wgl.ReloadFunctions();

			bool extensionDefined = Wgl.IsExtensionSupported(Resources.ResourceStrings.GetString(4036));
			Wgl.wglGetProcAddress(Resources.ResourceStrings.GetString(4090));
			// Each early exit deletes the temporary context and disposes the control, so no probe
			// objects stay alive on failure.
			if (!extensionDefined)
			{
				Wgl.wglDeleteContext(hglrc);
				dummyController.Dispose();
				return false;
			}

			List<string> extensions = new List<string>(Wgl.wglGetExtensionsStringEXT().Split(new char[] { ' ' },
										StringSplitOptions.RemoveEmptyEntries));
			bool isWglARBMultisampleSupported = extensions.Contains(Resources.ResourceStrings.GetString(4144));
			if (!isWglARBMultisampleSupported)
			{
				Wgl.wglDeleteContext(hglrc);
				dummyController.Dispose();
				return false;
			}

			bool isPixelFormatSupported = extensions.Contains(Resources.ResourceStrings.GetString(4188));
			if (!isPixelFormatSupported)
			{
				Wgl.wglDeleteContext(hglrc);
				dummyController.Dispose();
				return false;
			}

			// Attribute pairs of key and value, ended by 0, 0. The pairs run from index 0 up to
			// the WGL_SAMPLES_ARB pair at 18 and 19, so index 19 holds the sample count.
			int[] iAttributes = new int[]
			{
                WGL_ARB_pbuffer.WGL_DRAW_TO_WINDOW_ARB,1,
                WGL_ARB_pbuffer.WGL_SUPPORT_OPENGL_ARB,1,
                WGL_ARB_pbuffer.WGL_ACCELERATION_ARB,WGL_ARB_pbuffer.WGL_FULL_ACCELERATION_ARB,
                WGL_ARB_pbuffer.WGL_COLOR_BITS_ARB, 24,
                WGL_ARB_pbuffer.WGL_ALPHA_BITS_ARB,8,
                WGL_ARB_pbuffer.WGL_DEPTH_BITS_ARB,16,
                WGL_ARB_pbuffer.WGL_STENCIL_BITS_ARB,8,
                WGL_ARB_pbuffer.WGL_DOUBLE_BUFFER_ARB,1,
                WGL_ARB_pbuffer.WGL_SAMPLE_BUFFERS_ARB, 1,
                WGL_ARB_pbuffer.WGL_SAMPLES_ARB, 4, // Check For 4x Multisampling
				0, 0
			};

			// First We Check To See If We Can Get A Pixel Format For 4 Samples
			int[] pixelFormats = new int[1];
			int[] dummyNumFormats = new int[1];
			// Asks for at most one match. dummyNumFormats[0] receives how many formats were found,
			// so a true return with a count of 0 still counts as failure.
			bool valid = Wgl.wglChoosePixelFormatARB(hdc, iAttributes, null, pixelFormats.Length,
				  pixelFormats, dummyNumFormats);

			// If We Returned More Than 0 Formats Then This Format Is OK To Use
			if (!valid || dummyNumFormats[0] <= 0)
			{
				// Our Pixel Format With 4 Samples Failed, Test For 2 Samples
				iAttributes[19] = 2;
				// Retries with 2 samples by overwriting index 19, the sample value, in place. For
				// example, 4 becomes 2 while every other attribute stays the same.
				valid = Wgl.wglChoosePixelFormatARB(hdc, iAttributes, null, pixelFormats.Length,
					  pixelFormats, dummyNumFormats);
			}

			// Release the dummy rendering context and device context
			Wgl.wglMakeCurrent((System.IntPtr)0, (System.IntPtr)0);
			// The temporary context is released, and the DC returned to Windows, before the result
			// is checked. The message box and failure return therefore leave nothing behind.
			Wgl.wglDeleteContext(hglrc);
			User.ReleaseDC(dummyController.Handle, hdc);
			dummyController.Dispose();

			if (!valid || dummyNumFormats[0] <= 0)
			{
				MessageBox.Show(Resources.ResourceStrings.GetString(4230));
				return false;
			}

			pixelFormat = pixelFormats[0];
			return true;
		}

		/// <summary>
		/// Probes for a multisample format on a throwaway control, then applies that format index
		/// to the document window's DC and creates the real context on it. Returns false only when
		/// probing fails. Failure to set the format or create the context throws instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool InitializeMultisampleContext()
		{
			int pixelformat = 0;
			if (!ProbeMultisampleFormat(ref pixelformat, PixelFormatDescriptorFlags.PFD_DRAW_TO_WINDOW))
			{
				return false;
			}

			this.windowHandle = this.drawArea.DocInter.Handle;
			this.DeviceContext = User.GetDC(this.windowHandle);

			if (DeviceContext == IntPtr.Zero)
			{
				// The process terminates here when the window yields no device context.
				Environment.Exit(-1);
			}

			Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();
			pfd.nSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(pfd);
			pfd.nVersion = 1;
			pfd.dwFlags = PixelFormatDescriptorFlags.PFD_DRAW_TO_WINDOW |
											PixelFormatDescriptorFlags.PFD_SUPPORT_OPENGL |
											PixelFormatDescriptorFlags.PFD_DOUBLEBUFFER |
											unchecked((int)0x80000000);
			pfd.iPixelType = PixelType.PFD_TYPE_RGBA;
			pfd.cColorBits = colorBits;
			pfd.cRedBits = 8;
			pfd.cRedShift = 16;
			pfd.cGreenBits = 8;
			pfd.cGreenShift = 8;
			pfd.cBlueBits = 8;
			pfd.cBlueShift = 0;
			// Unlike the single-sample path, this descriptor asks for 8 alpha bits. The chosen
			// format still comes from the probed index passed below.
			pfd.cAlphaBits = 8;
			pfd.cAlphaShift = 0;
			pfd.cAccumBits = accumBits;
			pfd.cAccumRedBits = 16;
			pfd.cAccumGreenBits = 16;
			pfd.cAccumBlueBits = 16;
			pfd.cAccumAlphaBits = 0;
			pfd.cDepthBits = depthBits;
			pfd.cStencilBits = stencilBits;
			pfd.cAuxBuffers = 0;
			pfd.iLayerType = PixelFormatPlanes.PFD_MAIN_PLANE;
			pfd.bReserved = 0;
			pfd.dwLayerMask = 0;
			pfd.dwVisibleMask = 0;
			pfd.dwDamageMask = 0;

			Wgl.wglDescribePixelFormat(this.DeviceContext, pixelformat, 40, ref pfd);
			Wgl.wglSwapBuffers(this.DeviceContext);

			bool bSetFlags = Gdi.SetPixelFormat(this.DeviceContext, pixelformat, ref pfd);
			if (!bSetFlags)
			{
				throw new Exception(Resources.ResourceStrings.GetString(4290));
			} 
			glContext2 = Wgl.wglCreateContext(DeviceContext);

			if (glContext2 == IntPtr.Zero)
			{
				throw new Exception(Resources.ResourceStrings.GetString(4338));
			}
			MakeCurrent();
			// Function pointers are reloaded for both Gl and Wgl after the new context becomes
			// current, so later calls resolve against this context.
			OpenGl.Gl.ReloadFunctions();
			Wgl.ReloadFunctions();

			Kernel.SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
			return true;
		}

		/// <summary>
		/// Searches for a 4-sample, then a 2-sample, accelerated double-buffered format. The result
		/// is stored in pixelFormatIndex and multisampleReady for InitializeContext's
		/// non-multisample branch. When the pixel-format extension is missing, multisampleReady is
		/// cleared. When both searches fail, its previous value is returned unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ChooseMultisampleFormat()
		{
			Wgl.ReloadFunctions();
			if (!Wgl.IsExtensionSupported(Resources.ResourceStrings.GetString(4188)))
			{
				multisampleReady = false;
				return false;
			}

			int[] pixelFormats = new int[1];
			bool valid;
			int[] dummyNumFormats = new int[1];
			float[] fDummyAttribs = { 0.0f, 0.0f };
			int[] iAttributes = new int[]
			{
                WGL_ARB_pbuffer.WGL_DRAW_TO_WINDOW_ARB, 1,
                WGL_ARB_pbuffer.WGL_SUPPORT_OPENGL_ARB, 1,
                WGL_ARB_pbuffer.WGL_ACCELERATION_ARB, WGL_ARB_pbuffer.WGL_FULL_ACCELERATION_ARB,
                WGL_ARB_pbuffer.WGL_COLOR_BITS_ARB, 24,
                WGL_ARB_pbuffer.WGL_ALPHA_BITS_ARB, 8,
                WGL_ARB_pbuffer.WGL_DEPTH_BITS_ARB, 16,
                WGL_ARB_pbuffer.WGL_STENCIL_BITS_ARB, 0,
                WGL_ARB_pbuffer.WGL_DOUBLE_BUFFER_ARB, 1,
                WGL_ARB_pbuffer.WGL_SAMPLE_BUFFERS_ARB, 1,
                WGL_ARB_pbuffer.WGL_SAMPLES_ARB, 4, // Check For 4x Multisampling
				0,0
			};

			// First We Check To See If We Can Get A Pixel Format For 4 Samples
			valid = Wgl.wglChoosePixelFormatARB(this.DeviceContext, iAttributes, fDummyAttribs, 1, pixelFormats, dummyNumFormats);

			// If We Returned More Than 0 Formats Then This Format Is OK To Use
			if (valid && dummyNumFormats[0] >= 1)
			{
				multisampleReady = true;
				pixelFormatIndex = pixelFormats[0];
				return multisampleReady;
			}

			// Our Pixel Format With 4 Samples Failed, Test For 2 Samples
			iAttributes[19] = 2;
			// The 2-sample retry queries DeviceContext2, the DC captured in AssignDC. The 4-sample
			// query above uses DeviceContext.
			valid = Wgl.wglChoosePixelFormatARB(this.DeviceContext2, iAttributes, fDummyAttribs, 1, pixelFormats, dummyNumFormats);
			if (valid && dummyNumFormats[0] >= 1)
			{
				multisampleReady = true;
				pixelFormatIndex = pixelFormats[0];
				return multisampleReady;
			}

			return multisampleReady;
		}


		public bool IsExtensionSupported(string str)
		{
			return Gl.IsExtensionSupported(str);
		}

		/// <summary>
		/// drawControl must be an sdDrawArea. Otherwise drawArea becomes null and reading its
		/// handle throws.
		/// </summary>
		public void AssignDC(IDrawArea drawControl)
		{
			this.drawArea = drawControl as sdDrawArea;
			this.DeviceContext2 = User.GetDC(drawArea.DocInter.Handle);
		}


		/// <summary>
		/// Order matters: AssignDC sets drawArea, which InitializeContext reads. InitializeGl and
		/// Build3DFont then run against the context created here.
		/// </summary>
		public void InitializeRender(object drawControl, ITextStyle uniFont)
		{
			this.AssignDC(drawControl as sdDrawArea);
			this.InitializeContext();
			if (InitPending)
			{
				InitPending = false;
			}
			this.InitializeGl();
			this.Build3DFont(uniFont, uniFont);
		}

		public void RemoveCollection()
		{
			//Clear selection list
			if (drawArea.DocInter.ColorSelectionList != null)
			{
				drawArea.DocInter.ColorSelectionList.Clear();
			}
		}

		/// <summary>
		/// Does nothing unless disposing is true. Only sdSelectLine entries are disposed before the
		/// whole selection list is cleared and set to null.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (!disposing)
				return;

			for (int i = 0; i < drawArea.DocInter.ColorSelectionList.Count; i++)
			{
				sdSelectBase selcol = drawArea.DocInter.ColorSelectionList[i];
				if (selcol is sdSelectLine)
				{
					selcol.Dispose(disposing);
					selcol = null;
				}
			}

			drawArea.DocInter.ColorSelectionList.Clear();
			drawArea.DocInter.ColorSelectionList = null;
			this.lineType = null;

			frustum.Dispose();
			frustum = null;

			try
			{
				// Deletes ViewTextures.Length consecutive display lists starting at the first
				// entry. Any exception here is swallowed, so cleanup carries on.
				Gl.glDeleteLists(ViewTextures[0], ViewTextures.Length);
			}
			catch { }

			if (this.BlurShader != null)
                BlurShader.Destroy();
			
			// Frees 256 consecutive display lists starting at Font2D.
			Gl.glDeleteLists(Font2D, 256);
			Gl.glDeleteTextures(1, DepthTexture);
			Gl.glDeleteTextures(1, BlurTexture);
			Gl.glDeleteTextures(1, ShadowTexture);

			// Runs last because every GL deletion above needs the context still current.
			this.DestroyContexts();
		}

		/// <summary>
		/// Maps a light index to its GL enum, for example 3 to GL_LIGHT3. Any index outside 0 to 7
		/// returns 0.
		/// </summary>
		public int GetLightName(int ID)
		{
			if (ID == 0)
				return Gl.GL_LIGHT0;
			if (ID == 1)
				return Gl.GL_LIGHT1;
			if (ID == 2)
				return Gl.GL_LIGHT2;
			if (ID == 3)
				return Gl.GL_LIGHT3;
			if (ID == 4)
				return Gl.GL_LIGHT4;
			if (ID == 5)
				return Gl.GL_LIGHT5;
			if (ID == 6)
				return Gl.GL_LIGHT6;
			if (ID == 7)
				return Gl.GL_LIGHT7;
			else return 0;
		}

		/// <summary>
		/// The material setters apply to both front and back faces and affect geometry drawn after
		/// the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSpecularMaterial(float[] value)
		{
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAmbientMaterial(float[] value)
		{
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetShininess(float value)
		{
			// Fixed-function GL accepts values 0..128.
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, ref value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDiffuseMaterial(float[] value)
		{
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_DIFFUSE, value);
		}

		/// <summary>
		/// Loads every parameter of L into the GL light L.LightID and enables it. Makes the context
		/// current first, so the calls reach this renderer's context.
		/// </summary>
		public void SetLight(ILight L)
		{
			Point3D pos;
			pos = new Point3D();
			pos = L.Position;

			MakeCurrent();
			if (L.CastLightFromCenter)
			{
				// Unprojects the centre of the drawing area at window depths 0.01 and 0.99 into
				// world points. It then uses ray.GetPoint(10) on the line between them as the
				// light position.
				Point2D point = new Point2D(drawArea.Width / 2, drawArea.Height / 2);
				Point3D[] points = new Point3D[2];
				points[0] = new Point3D(point.X, point.Y, 0.01);
				points[0] = drawArea.RenderGraphic.GetWorldPointEx(points[0], drawArea.ActiveView);
				points[1] = new Point3D(point.X, point.Y, 0.99);
				points[1] = drawArea.RenderGraphic.GetWorldPointEx(points[1], drawArea.ActiveView);
				Line3D ray = new Line3D(points[1], points[0]);
				pos = ray.GetPoint(10);

			}

			// glLightfv takes arrays, so each scalar attenuation and spot value is wrapped in a
			// one-element array.
			float[] constant_attenuation = new float[1];
			float[] linear_attenuation = new float[1];
			float[] quadratic_attenuation = new float[1];
			float[] spot_cutoff = new float[1];
			float[] spot_exponent = new float[1];
			constant_attenuation[0] = L.PConstant_Attenuation;
			linear_attenuation[0] = L.PLinear_Attenuation;
			quadratic_attenuation[0] = L.PQuadratic_Attenuation;
			spot_cutoff[0] = L.PSpotCutoff;
			spot_exponent[0] = L.PSpotExponent;
			Gl.glLightfv(L.LightID, Gl.GL_AMBIENT, L.PAmbient);
			Gl.glLightfv(L.LightID, Gl.GL_DIFFUSE, L.PDiffuse);
			Gl.glLightfv(L.LightID, Gl.GL_SPECULAR, L.PSpecular);
			// The fourth component is L.IsSpot. In fixed-function GL, a w of 0 makes the light
			// directional and a non-zero w makes it positional. GL transforms this position by the
			// model-view matrix current at this call.
			float[] u = new float[]{
				(float)pos.x,
				(float)pos.y,
				(float)pos.z,
				L.IsSpot};
			Gl.glLightfv(L.LightID, Gl.GL_POSITION, u);
			Gl.glLightfv(L.LightID, Gl.GL_SPOT_DIRECTION, L.PSpotDirection);
			Gl.glLightfv(L.LightID, Gl.GL_CONSTANT_ATTENUATION, constant_attenuation);
			Gl.glLightfv(L.LightID, Gl.GL_LINEAR_ATTENUATION, linear_attenuation);
			Gl.glLightfv(L.LightID, Gl.GL_QUADRATIC_ATTENUATION, quadratic_attenuation);
			Gl.glLightfv(L.LightID, Gl.GL_SPOT_CUTOFF, spot_cutoff);
			Gl.glLightfv(L.LightID, Gl.GL_SPOT_EXPONENT, spot_exponent);

			Gl.glEnable(L.LightID);
		}

		/// <summary>
		/// ID is a GL light enum such as one from GetLightName, not a 0 to 7 index.
		/// </summary>
		public void DisableLight(int ID)
		{
			Gl.glDisable(ID);
		}

		public void EableLight(int ID)
		{
			Gl.glEnable(ID);
		}

		/// <summary>
		/// Returns null for a null or empty name, or for one particular extension. Otherwise it
		/// tries, in order, the name as given and then two paths formatted with the directory
		/// separator. The first existing file is loaded. Load failures are logged and return null.
		/// </summary>
		public static Bitmap LoadBMP(string fileName)
		{
			if (fileName == null || fileName == string.Empty)
				return null;
			string ext = Path.GetExtension(fileName);
			if (ext == Resources.ResourceStrings.GetString(4384))
				return null;
			string dirName = string.Format(Resources.ResourceStrings.GetString(4394), Path.DirectorySeparatorChar, fileName);
			string dirName2 = string.Format(Resources.ResourceStrings.GetString(4414), Resources.ResourceStrings.GetString(4462), Path.DirectorySeparatorChar, fileName);
			if (!File.Exists(fileName) && !File.Exists(dirName) && !File.Exists(dirName2))
				return null;
			try
			{
				if (File.Exists(fileName))
				{
					return new Bitmap(fileName);
				}
				else if (File.Exists(dirName))
				{
					return new Bitmap(dirName);
				}
				else if (File.Exists(dirName2))
				{
					return new Bitmap(dirName2);
				}
			}
			catch (Exception ex)
			{
				new BugLogger(ex);
			}
			return null;
		}

		/// <summary>
		/// Frees each managed texture's GL object but leaves the manager's item list as it is.
		/// </summary>
		public void RemoveAllTexture()
		{
			foreach (sdTextureItem textItem in this.drawArea.TextureMng.Items)
			{
				Gl.glDeleteTextures(1, textItem.Ids);
			}
		}

		public void RemoveTexture(ref int ID)
		{
			Gl.glDeleteTextures(1, ref ID);
		}

		/// <summary>
		/// Frees every managed GL texture first, then has the texture manager load them all again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReloadTextures()
		{
			foreach (sdTextureItem textItem in this.drawArea.TextureMng.Items)
			{
				Gl.glDeleteTextures(1, textItem.Ids);
			}

			drawArea.TextureMng.Reloadtexture();
		}


		/// <summary>
		/// Returns the new cube texture id, or -1 when any face fails. Unlike the other loaders,
		/// this one records no file name.
		/// </summary>
		public int LoadCubeMap(List<string> filenames)
		{
			int[] id = new int[1];
			bool ok = LoadCubeFaces(filenames, id);

			if (ok)
			{
				int val = id[0];

				return val;
			}

			return -1;
		}


		/// <summary>
		/// Splits one image into six cube faces written under the user application-data folder,
		/// then uploads them. Each face edge is half the source width; a 4096-pixel-wide image
		/// gives faces of 2048. The six file names are built in the same order as the face targets
		/// in LoadCubeFaces, because face i goes to target i.
		/// </summary>
		public int LoadCubeMap(string filename)
		{
			Bitmap[] bmp = new Bitmap[1];
			bmp[0] = sdRender.LoadBMP(filename);
			if (bmp[0] != null)
			{
				int size = (bmp[0].Width / 2);
				var appDataPath = System.Windows.Forms.Application.UserAppDataPath;
				string outfolder = System.IO.Path.Combine(appDataPath, Resources.ResourceStrings.GetString(4470));

				if (!System.IO.Directory.Exists(outfolder))
					System.IO.Directory.CreateDirectory(outfolder);

				global::ImageMapper.PRojectionTransformation.SphereToCube(outfolder, filename, size);
				string[] extensionName = new string[] {
					Resources.ResourceStrings.GetString(4488),
					Resources.ResourceStrings.GetString(4502),
					Resources.ResourceStrings.GetString(4514),
					Resources.ResourceStrings.GetString(4524),
					Resources.ResourceStrings.GetString(4540),
					Resources.ResourceStrings.GetString(4554)};
				List<string> filenames = new List<string>();
				for (int i = 0; i < 6; i++)
				{
					string cubeFile = Path.Combine(outfolder, extensionName[i] + Resources.ResourceStrings.GetString(4566));
					filenames.Add(cubeFile);
				}
				int[] id = new int[1];
				bool ok = LoadCubeFaces(filenames, id);

				if (ok)
				{
					int val = id[0];
					// On success, the source file name is recorded under the current key, and the
					// key advances for the next texture.
					this.TextureNames[this.NextTextureKey++] = filename;
					return val;
				}

				return -1;
			}

			return -1;
		}

		/// <summary>
		/// Same as the overload below with Clamp fixed to true. The name is only recorded, and
		/// NextTextureKey only advanced, when loading succeeds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int LoadTextures(string str, norvoTia.External.Rendering.TextureProperty textpty, bool CubeMap)
		{
			int[] id = new int[1];
			bool ok = LoadTextureFile(str, id, NextTextureKey, textpty, true, CubeMap);

			if (ok)
			{
				int val = id[0];
				this.TextureNames[this.NextTextureKey++] = str;
				return val;
			}

			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int LoadTextures(string str, norvoTia.External.Rendering.TextureProperty textpty, bool Clamp, bool CubeMap)
		{  
			int[] id = new int[1];
			bool ok = LoadTextureFile(str, id, NextTextureKey, textpty, Clamp, CubeMap);

			if (ok)
			{
				int val = id[0];
				this.TextureNames[this.NextTextureKey++] = str;
				return val;
			}

			return -1;
		}

		/// <summary>
		/// Uploads a[0] to a[5] into one new cube-map texture, whose id is written to b[0] before
		/// loading starts. A missing file, or a list shorter than six entries, throws inside the
		/// loop and yields false. Cube-map texturing is disabled again before returning in either
		/// case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool LoadCubeFaces(List<string> a, int[] b)
		{
			bool bk = false;
			Gl.glEnable(Gl.GL_TEXTURE_CUBE_MAP);
			Gl.glGenTextures(1, b);
			Gl.glBindTexture(Gl.GL_TEXTURE_CUBE_MAP, b[0]);

			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_WRAP_R, Gl.GL_CLAMP_TO_EDGE);
			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);

			// Base and max level 0 limit sampling to the single uploaded level, so the texture is
			// complete without mipmaps.
			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_BASE_LEVEL, 0);
			Gl.glTexParameteri(Gl.GL_TEXTURE_CUBE_MAP, Gl.GL_TEXTURE_MAX_LEVEL, 0);

			int[] buffer = new int[6] {
				Gl.GL_TEXTURE_CUBE_MAP_POSITIVE_X,
				Gl.GL_TEXTURE_CUBE_MAP_NEGATIVE_X,
				Gl.GL_TEXTURE_CUBE_MAP_POSITIVE_Y,
				Gl.GL_TEXTURE_CUBE_MAP_NEGATIVE_Y,
				Gl.GL_TEXTURE_CUBE_MAP_POSITIVE_Z,
				Gl.GL_TEXTURE_CUBE_MAP_NEGATIVE_Z
			};

			try
			{
				for (int i = 0; i < 6; i++)
				{
					Bitmap bmp = LoadBMP(a[i]);
					// Rotating by 180 degrees and then flipping on X amounts to a top-to-bottom
					// flip of the bitmap rows before upload.
					bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
					Rectangle rc = new Rectangle(0, 0, bmp.Width, bmp.Height);
					// GDI+ 32bpp ARGB pixels sit in memory as blue, green, red, alpha bytes, which
					// matches the GL_BGRA upload format below.
					BitmapData bmpd = bmp.LockBits(rc, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

					Gl.glTexImage2D(buffer[i], 0/* level*/, 4,
						bmp.Width, bmp.Height, 0/* border*/,
						Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bmpd.Scan0);

					if (bmp != null)
					{
						bmp.UnlockBits
						(
							bmpd
						);
						bmp.Dispose();
					}
				}
				bk = true;
			}
			catch
			{
				bk = false;
			}

			Gl.glDisable(Gl.GL_TEXTURE_CUBE_MAP);

			return bk;
		}

		
		/// <summary>
		/// Repeats random names under the system temp path until one matches neither an existing
		/// directory nor an existing file. The path is returned without being created.
		/// </summary>
		public string GetTempFolder()
		{
			string tempdPath =
			Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

			do
			{
				tempdPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			}
			while (Directory.Exists(tempdPath) || File.Exists(tempdPath));

			return tempdPath;
		}
	
	}
}
