/*
 * Wraps OpenGL EXT and ARB extension calls for off-screen rendering and GLSL programs, and every
 * call here needs a GL context current on the calling thread. FboEx allocates a framebuffer with a
 * color texture, a depth texture and a packed depth-stencil renderbuffer, then binds and unbinds
 * it around rendering. ShaderBase reads vertex and fragment source from streams, compiles both,
 * links a program and records success in shaderPass, which later calls check before touching GL.
 * Each subclass adds uniform or attribute locations, looked up either right after linking in
 * InitializeEx or on each UseProgram call. Every class runs a license check in its static
 * constructor before its first use.
 */
using System;
using OpenGl;
using System.Text;
using System.IO;
using System.ComponentModel;
using Licensing3;
using norvoTia.External.Rendering;
namespace norvoTia.Professional.Shader
{
  /// <summary>
  /// Owns one framebuffer, one renderbuffer and two textures, all sized to the last Initialize
  /// request; the int fields start at 0, so an Initialize(0, 0) on a fresh object returns true
  /// without creating anything.
  /// </summary>
  [LicenseProvider(typeof(LicenseKeyProvider))]
     public class FboEx
   {
     /// <summary>
     /// Framebuffer name from glGenFramebuffersEXT; Attach binds it and Detach replaces it with 0.
     /// </summary>
     int m_iFboId;
     /// <summary>
     /// Renderbuffer with packed 24-bit depth and 8-bit stencil storage; Attach uses it for the
     /// stencil attachment.
     /// </summary>
     int m_iFboDepthId;
     /// <summary>
     /// Depth texture name; Attach leaves this texture on the depth attachment point, and
     /// GetDepthTexture and DetachSaveImage expose it.
     /// </summary>
     int m_iDepthTextureId;
     int m_iRenderTextureId;
     /// <summary>
     /// Width and height of the current allocation, compared by Initialize to skip reallocating
     /// when the size has not changed.
     /// </summary>
     int m_iFrameWidth;
     int m_iFrameHeight;
     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static FboEx()
     {
      // LicenseManager.Validate throws a LicenseException when no valid license is found; thrown
      // from a static constructor it reaches callers as a TypeInitializationException, and the
      // type stays unusable for the rest of the process.
      LicenseManager.Validate(typeof(FboEx));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     private int FindPOT(int a, int b)
     {
        int POT;
        if (a <= 256 && b <= 256)
        {
            POT = 256;
        }
        else if (a <= 512 && b <= 512)
        {
            POT = 512;
        }
        else if (a <= 1024 && b <= 1024)
        {
            POT = 1024;
        }
        else if (a <= 2048 && b <= 2048)
        {
            POT = 2048;
        }
        else if (a <= 4096 && b <= 4096)
        {
            POT = 4096;
        }
        else
        {
            // Reached when either side exceeds 4096; FindPOT(5000, 100) returns 3072 here.
            POT = 3072;
        }
        return POT;
     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public bool Initialize(int iWidth, int iHeight)
     {
       // The requested width and height are compared with the allocated ones. Only an identical
       // request returns true and keeps the existing objects and their allocation.
       if (iWidth == m_iFrameWidth && iHeight == m_iFrameHeight)
       {
           return true;
       }
       // Frees the previous objects before the out parameters overwrite their names; on the first
       // call every name is still 0, which the glDelete functions ignore.
       Destroy();

       Gl.glGenFramebuffersEXT(1, out m_iFboId);
       Gl.glGenRenderbuffersEXT(1, out m_iFboDepthId);

       // Storage can only be given to the renderbuffer while it is bound; the packed depth-stencil
       // format lets one buffer also serve the stencil attachment.
       Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, m_iFboDepthId);
       Gl.glRenderbufferStorageEXT(Gl.GL_RENDERBUFFER_EXT,
       Gl.GL_DEPTH24_STENCIL8_EXT, iWidth, iHeight);


     Gl.glGenTextures(1, out m_iRenderTextureId);
     Gl.glBindTexture(Gl.GL_TEXTURE_2D, m_iRenderTextureId);
     // A null data pointer allocates the storage without uploading anything, so the contents stay
     // undefined until something renders into them.
     Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA8, iWidth, iHeight, 0,
     Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, null);
     // The default minifying filter uses mipmaps, and these textures have only level 0; without
     // NEAREST here, sampling them would see an incomplete texture.
     Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
     Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);

     Gl.glGenTextures(1, out m_iDepthTextureId);
     Gl.glBindTexture(Gl.GL_TEXTURE_2D, m_iDepthTextureId);
     // Same size as the color texture; EXT_framebuffer_object requires all attachments to share
     // dimensions for the framebuffer to be complete.
     Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_DEPTH_COMPONENT24, iWidth, iHeight, 0,
     Gl.GL_DEPTH_COMPONENT, Gl.GL_UNSIGNED_BYTE, null);
     Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
     Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
   
     // The allocated iWidth and iHeight are recorded. The next Initialize compares against these
     // values.
     m_iFrameWidth = iWidth;
     m_iFrameHeight = iHeight;
      // The completeness status refers to the bound framebuffer, so the objects are attached and
      // bound before the check.
      Attach();
      bool bComplete = Gl.glCheckFramebufferStatusEXT (Gl.GL_FRAMEBUFFER_EXT) == Gl.GL_FRAMEBUFFER_COMPLETE_EXT;
      // Restores the default framebuffer, so the caller's next draws go to the window rather than
      // the textures.
      Detach();
      return bComplete;
    }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Attach()
     {
       Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, m_iFboId);
    
       Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT,
       Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, m_iRenderTextureId, 0);

        Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT,
        Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, m_iFboDepthId);
       // The depth attachment point is set twice. This texture call replaces the renderbuffer
       // at the same point, so the depth texture is the one left attached.
       Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT,
       Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_TEXTURE_2D, m_iDepthTextureId, 0);
        // Stencil comes from the packed renderbuffer, while depth now comes from the texture
        // attached just above.
        Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT,
        Gl.GL_STENCIL_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, m_iFboDepthId);
        int err = GetError();
    }
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public static int GetError()
     {
        // glGetError returns one recorded error flag and clears it, so each call reports a
        // different pending error until it returns zero.
        int err = Gl.glGetError();
        return err;
    }
    

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Detach()
     {
       Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);

     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void DetachSaveImage()
     {
       Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
       Gl.glBindTexture(Gl.GL_TEXTURE_2D, m_iDepthTextureId);
       Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Destroy()
     {
       Gl.glDeleteTextures(1, ref m_iRenderTextureId);
       Gl.glDeleteTextures(1, ref m_iDepthTextureId);

       Gl.glDeleteFramebuffersEXT(1, ref m_iFboId);
       Gl.glDeleteRenderbuffersEXT(1, ref m_iFboDepthId);
     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public int GetDepthTexture()
     {
        // Returns 0 until the first allocating Initialize.
        return m_iDepthTextureId;
     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public int GetColorTexture()
     {
         return m_iRenderTextureId;
     }

     #endregion
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderBase
   {
     /// <summary>
     /// Result of the last InitializeEx; while false, ApplyTexture, Disable and Destroy return
     /// without any GL call.
     /// </summary>
     public bool shaderPass ;
     /// <summary>
     /// Program object handle from glCreateProgramObjectARB; subclasses use it to look up uniform
     /// and attribute locations.
     /// </summary>
     public int m_glslContext;
     public int m_glslVertexShader;
     public int m_glslPixelShader;
     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderBase()
     {
      LicenseManager.Validate(typeof(ShaderBase));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public  virtual void InitializeEx(Stream vertexShader, Stream fragmentShader)
     {
        shaderPass = Initialize(vertexShader, fragmentShader);
     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public   virtual bool Initialize(Stream vertexShader, Stream fragmentShader)
     {
       int status_ok;
       string s;
       // The program is created first so each shader can be attached as soon as it is compiled.
       m_glslContext = Gl.glCreateProgramObjectARB();

       s = loadResourceFileContent(vertexShader);
       // Empty text, as from an empty stream, stops the build before a vertex shader object is
       // created.
       if (s == "")
       {
         return false;
       }
       string[] pVertShader = new string[1];

       pVertShader[0]=s;

       m_glslVertexShader = Gl.glCreateShaderObjectARB(Gl.GL_VERTEX_SHADER_ARB);
       // IntPtr.Zero as the length array tells GL to read each source string up to its terminator.
       Gl.glShaderSourceARB(m_glslVertexShader, 1, pVertShader, IntPtr.Zero);
       Gl.glCompileShaderARB(m_glslVertexShader);
       Gl.glGetObjectParameterivARB(m_glslVertexShader, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out status_ok);

       Gl.glAttachObjectARB(m_glslContext, m_glslVertexShader);
       getInfoLog(s);
     
         s = loadResourceFileContent(fragmentShader);
       if (s == "")
       {
         return false;
       }
       // The one-element array is reused to pass the fragment source.
       pVertShader[0] = s;

       m_glslPixelShader = Gl.glCreateShaderObjectARB(Gl.GL_FRAGMENT_SHADER_ARB);
       Gl.glShaderSourceARB(m_glslPixelShader, 1, pVertShader, IntPtr.Zero);
       Gl.glCompileShaderARB(m_glslPixelShader);
       Gl.glGetObjectParameterivARB(m_glslPixelShader, Gl.GL_OBJECT_COMPILE_STATUS_ARB, out status_ok);

       Gl.glAttachObjectARB(m_glslContext, m_glslPixelShader);
       getInfoLog(s);

       Gl.glLinkProgramARB(m_glslContext);
       Gl.glGetObjectParameterivARB(m_glslContext, Gl.GL_OBJECT_LINK_STATUS_ARB, out status_ok);
       // A zero link status makes the result false, and InitializeEx then stores false in
       // shaderPass.
       if (status_ok == 0)
       {
         return false;
       }

        return true;
    }
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     private string getShaderBuffer(StreamReader f)
     {
      string b = f.ReadLine();
        if (b == null)
        {
            return "";
        }
        return b;
    }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     private string loadResourceFileContent(Stream vertexShader)
     {
         var encoding = System.Text.Encoding.Default;
         var tsr = new StreamReader(vertexShader, encoding);
         string vertexShaderResource = tsr.ReadToEnd();
        tsr.Close();
         return vertexShaderResource;
     }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     private void getInfoLog(string fragmentShaderResource)
     {
         fragmentShaderResource = "";
    }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public virtual void ApplyTexture(int uiFrameBufferTexture)
     {
      if (!shaderPass)
      {
      return;
      }
      // The program must be current before the texture bind. The shader's sampler reads texture
      // unit 0, so the texture is bound while unit 0 is active.
      Gl.glUseProgramObjectARB(m_glslContext);
      Gl.glActiveTexture(Gl.GL_TEXTURE0);
      Gl.glBindTexture(Gl.GL_TEXTURE_2D, uiFrameBufferTexture);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Disable()
     {
    if (!shaderPass)
    {
    return;
    }
    Gl.glUseProgramObjectARB(0);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Destroy()
     {
    if (!shaderPass)
    {
    return;
    }
        Gl.glDeleteObjectARB(m_glslPixelShader);
    Gl.glDeleteObjectARB(m_glslContext);
    }

    #endregion
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class BlurShaders: ShaderBase
   {
     /// <summary>
     /// Uniform location of m_vSampleDist, or -1 if the linked program does not use that name, in
     /// which case glUniform calls on it are ignored.
     /// </summary>
     internal int SampleDistLocation;
     internal int SourceTextureLocation;
     /// <summary>
     /// Sample distance sent to the shader on each ApplyTexture; set it before that call.
     /// </summary>
     public float fSampleDist ;
     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static BlurShaders()
     {
      LicenseManager.Validate(typeof(BlurShaders));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public    override void InitializeEx(System.IO.Stream vertexShader, System.IO.Stream fragmentShader)
     {
    shaderPass =  Initialize(vertexShader, fragmentShader);
    SampleDistLocation = Gl.glGetUniformLocationARB(m_glslContext, "m_vSampleDist");
    SourceTextureLocation = Gl.glGetUniformLocationARB(m_glslContext, "m_uiRenderTexture");
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public override    void ApplyTexture(int uiFrameBufferTexture)
     {
        if (!shaderPass)
        {
        return;
        }
         Gl.glUseProgramObjectARB(m_glslContext);
      	// glUniform writes to the current program, so it must follow glUseProgramObjectARB.
      	Gl.glUniform1fARB(SampleDistLocation, fSampleDist);
      	// Sampler value 0 matches the GL_TEXTURE0 unit activated next.
      	Gl.glUniform1iARB(SourceTextureLocation, 0);
      	Gl.glActiveTexture(Gl.GL_TEXTURE0);
      	Gl.glBindTexture(Gl.GL_TEXTURE_2D, uiFrameBufferTexture);

    }

    #endregion
    }


    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderDepthTest: ShaderBase, IShaderDepthTest
   {
     /// <summary>
     /// Location of the ShadowMapSize uniform, not a size.
     /// </summary>
     public int tex_size;
     public int m_glslFrameBufferTexture;
     int _ObjectMvpIndex;
     public int ObjectMvpIndex
     {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
         {
             return _ObjectMvpIndex;
         }
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         set
         {
             _ObjectMvpIndex = value;
         }
     }
     public int MVPidx;
     public int shadowTexture;
     public int depthTexture;
     public int CurrentDepthTexture;

     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderDepthTest()
     {
      LicenseManager.Validate(typeof(ShaderDepthTest));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public   override void InitializeEx(System.IO.Stream pBlurVS, System.IO.Stream pBlurPS)
     {
    shaderPass =  Initialize(pBlurVS, pBlurPS);
    shadowTexture = Gl.glGetUniformLocationARB(m_glslContext, "shadowTexture");
    depthTexture = Gl.glGetUniformLocationARB(m_glslContext, "depthTexture");
    m_glslFrameBufferTexture = Gl.glGetUniformLocationARB(m_glslContext, "m_uiRenderTexture");
    CurrentDepthTexture = Gl.glGetUniformLocationARB(m_glslContext, "CurrentDepthTexture");
    tex_size    = Gl.glGetUniformLocationARB(m_glslContext,  "ShadowMapSize");
    MVPidx    = Gl.glGetUniformLocationARB(m_glslContext,  "MVP");
    ObjectMvpIndex = Gl.glGetUniformLocationARB(m_glslContext,  "ObjMVP");
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Blur(float fSampleDist, int uiFrameBufferTexture)
     {
       if (!shaderPass)
       {
           return;
       }
       Gl.glUseProgramObjectARB(m_glslContext);
       Gl.glActiveTexture(Gl.GL_TEXTURE0);
       Gl.glBindTexture(Gl.GL_TEXTURE_2D, uiFrameBufferTexture);
       Gl.glUniform1iARB(m_glslFrameBufferTexture, 0);

       Gl.glActiveTexture(Gl.GL_TEXTURE1);
       Gl.glBindTexture(Gl.GL_TEXTURE_2D, uiFrameBufferTexture);
       Gl.glUniform1iARB(m_glslFrameBufferTexture, 1);
    
    }
    

    #endregion
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderShadowMap: ShaderBase
   {
     public int tex_size;
     public int m_glslFrameBufferTexture;
     public int MVPidx;
     public int DepthBiasID;
     public float width;
     public float height;

     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderShadowMap()
     {
      LicenseManager.Validate(typeof(ShaderShadowMap));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public    override void InitializeEx(System.IO.Stream vertexShader, System.IO.Stream fragmentShader)
     {
    shaderPass =  Initialize(vertexShader, fragmentShader);
      m_glslFrameBufferTexture = Gl.glGetUniformLocationARB(m_glslContext, "m_uiRenderTexture");
    }



     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public    override void ApplyTexture(int uiFrameBufferTexture)
     {
      base.ApplyTexture(uiFrameBufferTexture);
    }

    

    #endregion
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderQuadDepth: ShaderBase
   {
     public int texID;
     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderQuadDepth()
     {
      LicenseManager.Validate(typeof(ShaderQuadDepth));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public override void InitializeEx(System.IO.Stream pBlurVS, System.IO.Stream pBlurPS)
     {
        shaderPass = Initialize(pBlurVS, pBlurPS);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void UseProgram()
     {
      Gl.glUseProgramObjectARB(m_glslContext);
      texID = Gl.glGetUniformLocationARB(m_glslContext, "uSampler");
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Disable()
     {
    if (!shaderPass)
    {
    return;
    }
    Gl.glUseProgramObjectARB(0);
    }
    

    #endregion
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderQuad: ShaderBase
   {
     public int texID;
     public int mPositionHandle;
    #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderQuad()
     {
      LicenseManager.Validate(typeof(ShaderQuad));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public override void InitializeEx(System.IO.Stream pBlurVS, System.IO.Stream pBlurPS)
     {
        shaderPass = Initialize(pBlurVS, pBlurPS);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void UseProgram()
     {
        Gl.glUseProgramObjectARB(m_glslContext);
        texID = Gl.glGetUniformLocationARB(m_glslContext, "texture0");
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Disable()
     {
    if (!shaderPass)
    {
    return;
    }
    Gl.glUseProgramObjectARB(0);
    }
    

    #endregion
    }

    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderDepth: ShaderBase
   {
     public int depthMatrixID;
     public int mPositionHandle;
     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderDepth()
     {
      LicenseManager.Validate(typeof(ShaderDepth));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public override void InitializeEx(System.IO.Stream pBlurVS, System.IO.Stream pBlurPS)
     {
        shaderPass = Initialize(pBlurVS, pBlurPS);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void UseProgram()
     {
        Gl.glUseProgramObjectARB(m_glslContext);
        depthMatrixID = Gl.glGetUniformLocationARB(m_glslContext, "depthMVP");
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Disable()
     {
    if (!shaderPass)
    {
    return;
    }
    Gl.glUseProgramObjectARB(0);
    }
    

    #endregion
  }


    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderShaded: ShaderBase
   {
     public int MatrixID;
     public int ModelMatrixID;
     public int ViewMatrixID;
     public int LightID;
    #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderShaded()
     {
      LicenseManager.Validate(typeof(ShaderShaded));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public override void InitializeEx(System.IO.Stream pBlurVS, System.IO.Stream pBlurPS)
     {
        shaderPass = Initialize(pBlurVS, pBlurPS);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void UseProgram()
     {
      Gl.glUseProgramObjectARB(m_glslContext);
      MatrixID = Gl.glGetUniformLocationARB(m_glslContext, "MVP");
      ModelMatrixID = Gl.glGetUniformLocationARB(m_glslContext, "M");
      ViewMatrixID = Gl.glGetUniformLocationARB(m_glslContext, "V");
      LightID = Gl.glGetUniformLocationARB(m_glslContext, "LightPosition_worldspace");
         }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Disable()
     {
    if (!shaderPass)
    {
    return;
    }
    Gl.glUseProgramObjectARB(0);
    }
    
    #endregion
  }


    [LicenseProvider(typeof(LicenseKeyProvider))]
   public    class ShaderNormal: ShaderBase
   {
     public int mMVPMatrixHandle;
     public int mMVPMatrixHandleNormal;
     public int mLightPosHandle;
     public int mPositionHandle;
     public int mColorHandle;
     public int mNormalHandle;
     #region Constructors
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     static ShaderNormal()
     {
      LicenseManager.Validate(typeof(ShaderNormal));
     }
     #endregion
     #region Methods

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public override void InitializeEx(System.IO.Stream pBlurVS, System.IO.Stream pBlurPS)
     {
        shaderPass = Initialize(pBlurVS, pBlurPS);
    }


     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void UseProgram()
     {
      Gl.glUseProgramObjectARB(m_glslContext);
      mMVPMatrixHandle = Gl.glGetUniformLocationARB(m_glslContext, "u_MVPMatrix");
      mMVPMatrixHandleNormal = Gl.glGetUniformLocationARB(m_glslContext, "u_MVMatrix");
      mLightPosHandle = Gl.glGetUniformLocationARB(m_glslContext, "u_LightPos");
      mPositionHandle = Gl.glGetAttribLocationARB(m_glslContext, "a_Position");
      mColorHandle = Gl.glGetAttribLocationARB(m_glslContext, "a_Color");
      mNormalHandle = Gl.glGetAttribLocationARB(m_glslContext, "a_Normal");
        }

     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
     public void Disable()
     {
    if (!shaderPass)
    {
    return;
    }
    Gl.glUseProgramObjectARB(0);
    }

    #endregion
  }
}
