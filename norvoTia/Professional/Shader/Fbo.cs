/*
 * Wraps an OpenGL extension framebuffer used as an off-screen render target. It is either
 * depth-only (InitializeDepth) or a colour texture plus a depth or depth-stencil renderbuffer
 * (InitializeColor). Each Initialize call frees the previous objects through Destroy and recreates
 * them, unless the requested size equals the stored width and height. Callers bracket rendering
 * with Attach and then Detach or DetachSaveImage, and fetch texture names with GetColorTexture or
 * GetDepthTexture. Every call acts on the current GL context.
 */
#pragma warning disable SYSLIB0044
#pragma warning disable SYSLIB0003
using Resources;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.IO.Compression;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
namespace norvoTia.Professional.Shader
{
[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
public class Fbo : IFbo
	{
		/// <summary>
		/// GL object names filled in by the Initialize methods; zero until first generated. Destroy
		/// deletes the objects but leaves these values in place.
		/// </summary>
		private int frameBuffer;
		private int colorRenderBuffer;
		private int depthBuffer;
		private int depthStencilBuffer;
		private int colorTexture;
		private int depthTexture;
		/// <summary>
		/// Size of the current attachments; starts at 0x0 and is the key for the early return in
		/// both Initialize methods.
		/// </summary>
		internal int width;
		internal int height;
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsFboSupported()
		{
			// Asks the GL driver whether an extension is available, using a name taken from the
			// string table.
			bool supported = OpenGl.Gl.IsExtensionSupported(StringTable.GetString2(24296));
			return supported;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Fbo()
		{
			LicenseManager.Validate(typeof(Fbo));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Fbo()
		{
		}
		/// <summary>
		/// Picks the smallest square power-of-two size from 256 to 4096 that holds both dimensions,
		/// e.g. 300x200 gives 512 and 1025x40 gives 2048; anything wider or taller than 4096 falls
		/// to the last branch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetTextureSize(int requestedWidth, int requestedHeight)
		{
			int size;
			if (requestedWidth <= 256 && requestedHeight <= 256)
			{
				size = 256;
			}
			else if (requestedWidth <= 512 && requestedHeight <= 512)
			{
				size = 512;
			}
			else if (requestedWidth <= 1024 && requestedHeight <= 1024)
			{
				size = 1024;
			}
			else if (requestedWidth <= 2048 && requestedHeight <= 2048)
			{
				size = 2048;
			}
			else if (requestedWidth <= 4096 && requestedHeight <= 4096)
			{
				size = 4096;
			}
			else
			{
				size = 3072;
			}
			return size;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool InitializeDepth(int iWidth, int iHeight)
		{
			int textureSize = GetTextureSize(iWidth, iHeight);
			// Nothing is rebuilt when the size matches the last call, whichever Initialize method
			// made it; a first request of 0x0 therefore returns true with no objects created.
			if (iWidth == width && iHeight == height)
			{
				return true;
			}
			// Frees the old objects first; GL ignores deletes of names that are still zero.
			Destroy();
			width = textureSize;
			height = textureSize;
			// The rounded size is overwritten here, so the storage allocated below uses exactly
			// the requested width and height.
			height = iHeight;
			width = iWidth;
			OpenGl.Gl.glGenFramebuffersEXT(1, out frameBuffer);
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, frameBuffer);
			OpenGl.Gl.glGenTextures(1, out depthTexture);
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, depthTexture);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_WRAP_S, OpenGl.Gl.GL_CLAMP_TO_EDGE);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_WRAP_T, OpenGl.Gl.GL_CLAMP_TO_EDGE);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_MIN_FILTER, OpenGl.Gl.GL_NEAREST);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_MAG_FILTER, OpenGl.Gl.GL_NEAREST);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_COMPARE_FUNC_ARB, OpenGl.Gl.GL_LEQUAL);
			// Null data reserves storage for the depth texture without uploading any pixels.
			OpenGl.Gl.glTexImage2D(OpenGl.Gl.GL_TEXTURE_2D, 0, 33189, width, height, 0, OpenGl.Gl.GL_DEPTH_COMPONENT, OpenGl.Gl.GL_UNSIGNED_BYTE, null);
			OpenGl.Gl.glFramebufferTextureEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_DEPTH_ATTACHMENT_EXT, depthTexture, 0);
			// With no colour attachment, the draw and read buffers are set to none so the
			// framebuffer can be complete with only a depth texture.
			OpenGl.Gl.glDrawBuffer(OpenGl.Gl.GL_NONE);
			OpenGl.Gl.glReadBuffer(OpenGl.Gl.GL_NONE);
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, 0);
			// The framebuffer stays bound on return, so later drawing goes into the depth texture
			// until Detach is called.
			bool complete = OpenGl.Gl.glCheckFramebufferStatusEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT) == OpenGl.Gl.GL_FRAMEBUFFER_COMPLETE_EXT;
			return complete;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool InitializeColor(int iWidth, int iHeight)
		{
			int textureSize = GetTextureSize(iWidth, iHeight);
			if (iWidth == width && iHeight == height)
			{
				return true;
			}
			Destroy();
			width = textureSize;
			height = textureSize;
			height = iHeight;
			width = iWidth;
			OpenGl.Gl.glGenFramebuffersEXT(1, out frameBuffer);
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, frameBuffer);
			// These calls change global GL state (shading model, unpack alignment, 2D texturing)
			// rather than the framebuffer, and stay in effect after this method returns.
			OpenGl.Gl.glShadeModel(OpenGl.Gl.GL_SMOOTH);
			OpenGl.Gl.glPixelStorei(OpenGl.Gl.GL_UNPACK_ALIGNMENT, 4);
			OpenGl.Gl.glEnable(OpenGl.Gl.GL_TEXTURE_2D);
			OpenGl.Gl.glGenTextures(1, out colorTexture);
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, colorTexture);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_WRAP_S, 10496f);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_WRAP_T, 10496f);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_MIN_FILTER, 9728f);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_MAG_FILTER, 9728f);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, 34891, 32841);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, 34892, 34894);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_COMPARE_FUNC_ARB, OpenGl.Gl.GL_LEQUAL);
			OpenGl.Gl.glTexImage2D(OpenGl.Gl.GL_TEXTURE_2D, 0, OpenGl.Gl.GL_RGB, width, height, 0, OpenGl.Gl.GL_RGB, OpenGl.Gl.GL_UNSIGNED_BYTE, null);
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, 0);
			// A second, float depth texture is created but not attached here; it is reachable only
			// through GetDepthTexture.
			OpenGl.Gl.glGenTextures(1, out depthTexture);
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, depthTexture);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_WRAP_S, 10496f);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_WRAP_T, 10496f);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_MIN_FILTER, 9728f);
			OpenGl.Gl.glTexParameterf(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_MAG_FILTER, 9728f);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, 34891, 32841);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, 34892, 34894);
			OpenGl.Gl.glTexParameteri(OpenGl.Gl.GL_TEXTURE_2D, OpenGl.Gl.GL_TEXTURE_COMPARE_FUNC_ARB, OpenGl.Gl.GL_LEQUAL);
			OpenGl.Gl.glTexImage2D(OpenGl.Gl.GL_TEXTURE_2D, 0, 33189, width, height, 0, OpenGl.Gl.GL_DEPTH_COMPONENT, OpenGl.Gl.GL_FLOAT, null);
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, 0);
			// A colour renderbuffer with no storage is bound to colour attachment 0; the texture
			// attached to that same point in either branch below takes its place.
			OpenGl.Gl.glGenRenderbuffersEXT(1, out colorRenderBuffer);
			OpenGl.Gl.glBindRenderbufferEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, colorRenderBuffer);
			OpenGl.Gl.glFramebufferRenderbufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_COLOR_ATTACHMENT0_EXT, OpenGl.Gl.GL_RENDERBUFFER_EXT, colorRenderBuffer);
			// The extension check chooses between one combined depth-stencil renderbuffer,
			// attached to both the depth and stencil points, and a depth-only renderbuffer.
			bool depthStencilSupported = OpenGl.Gl.IsExtensionSupported(StringTable.GetString2(45478));
			if (depthStencilSupported)
			{
				OpenGl.Gl.glGenRenderbuffersEXT(1, out depthStencilBuffer);
				OpenGl.Gl.glBindRenderbufferEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, depthStencilBuffer);
				OpenGl.Gl.glRenderbufferStorageEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, OpenGl.Gl.GL_DEPTH_STENCIL_EXT, width, height);
				OpenGl.Gl.glBindRenderbufferEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, 0);
				OpenGl.Gl.glFramebufferTexture2DEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_COLOR_ATTACHMENT0_EXT, OpenGl.Gl.GL_TEXTURE_2D, colorTexture, 0);
				OpenGl.Gl.glFramebufferRenderbufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_DEPTH_ATTACHMENT_EXT, OpenGl.Gl.GL_RENDERBUFFER_EXT, depthStencilBuffer);
				OpenGl.Gl.glFramebufferRenderbufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_STENCIL_ATTACHMENT_EXT, OpenGl.Gl.GL_RENDERBUFFER_EXT, depthStencilBuffer);
			}
			else
			{
				OpenGl.Gl.glGenRenderbuffersEXT(1, out depthBuffer);
				OpenGl.Gl.glBindRenderbufferEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, depthBuffer);
				OpenGl.Gl.glRenderbufferStorageEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, OpenGl.Gl.GL_DEPTH_COMPONENT, width, height);
				OpenGl.Gl.glBindRenderbufferEXT(OpenGl.Gl.GL_RENDERBUFFER_EXT, 0);
				OpenGl.Gl.glFramebufferTexture2DEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_COLOR_ATTACHMENT0_EXT, OpenGl.Gl.GL_TEXTURE_2D, colorTexture, 0);
				OpenGl.Gl.glFramebufferRenderbufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, OpenGl.Gl.GL_DEPTH_ATTACHMENT_EXT, OpenGl.Gl.GL_RENDERBUFFER_EXT, depthBuffer);
			}
			// Completeness is checked while the framebuffer is still bound. The default
			// framebuffer is then restored, so unlike InitializeDepth this method leaves drawing
			// on screen.
			bool complete = OpenGl.Gl.glCheckFramebufferStatusEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT) == OpenGl.Gl.GL_FRAMEBUFFER_COMPLETE_EXT;
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, 0);
			return complete;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Attach()
		{
			// Routes later drawing into this framebuffer; pair each call with Detach or
			// DetachSaveImage.
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, frameBuffer);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Detach()
		{
			// Returns to the default framebuffer and briefly binds the result texture. It then
			// unbinds it and turns off 2D texturing, so no texture binding is left behind.
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, 0);
			if (colorTexture != 0)
			{
				OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, colorTexture);
			}
			else
			{
				OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, depthTexture);
			}
			OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, 0);
			OpenGl.Gl.glDisable(OpenGl.Gl.GL_TEXTURE_2D);
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, 0);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DetachSaveImage()
		{
			// Same as Detach except that the colour texture, or the depth texture when no colour
			// texture exists, stays bound so the caller can read or save it.
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, 0);
			if (colorTexture != 0)
			{
				OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, colorTexture);
			}
			else
			{
				OpenGl.Gl.glBindTexture(OpenGl.Gl.GL_TEXTURE_2D, depthTexture);
			}
			OpenGl.Gl.glBindFramebufferEXT(OpenGl.Gl.GL_FRAMEBUFFER_EXT, 0);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Destroy()
		{
			// Releases every object this class may have created. Width and height are left
			// unchanged, so a later Initialize call with the same size returns early without
			// recreating anything.
			OpenGl.Gl.glDeleteTextures(1, ref colorTexture);
			OpenGl.Gl.glDeleteTextures(1, ref depthTexture);
			OpenGl.Gl.glDeleteFramebuffersEXT(1, ref frameBuffer);
			OpenGl.Gl.glDeleteRenderbuffersEXT(1, ref depthBuffer);
			OpenGl.Gl.glDeleteRenderbuffersEXT(1, ref depthStencilBuffer);
			OpenGl.Gl.glDeleteRenderbuffersEXT(1, ref colorRenderBuffer);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetDepthTexture()
		{
			// Zero until an Initialize call has generated the texture.
			return depthTexture;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetColorTexture()
		{
			return colorTexture;
		}
	}
}
