/*
 * Wraps a GLSL shader program for a shadow pass and feeds it the fixed-function transform.
 * InitializeEx builds the program through the base class and keeps the result in shaderPass.
 * UseProgram activates the program and caches three uniform locations. ApplyTexture reads the
 * current modelview and projection matrices, multiplies them into one matrix, and uploads it to
 * the location stored in MvpUniformId. That field is assigned only by UseProgram, so UseProgram
 * has to run first.
 */
using System.Collections.Generic;
using System.IO;

using OpenGl;


namespace norvoTia.Professional.Shader
{
	/// <summary>
	/// ShaderShadow
	/// </summary>
	[System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class ShaderShadow : ShaderBase
	{
		/// <summary>
		/// tex_size
		/// </summary>
		public int tex_size;

		/// <summary>
		/// m_glslFrameBufferTexture
		/// </summary>
		public int m_glslFrameBufferTexture;

		/// <summary>
		/// MvpUniformId
		/// </summary>
		public int MvpUniformId;

		/// <summary>
		/// DepthBiasID
		/// </summary>
		public int DepthBiasID;

		/// <summary>
		/// TextureID
		/// </summary>
		public int TextureID;

		/// <summary>
		/// ShadowMapID
		/// </summary>
		public int ShadowMapID;

		/// <summary>
		/// width
		/// </summary>
		public float width;

		/// <summary>
		/// height
		/// </summary>
		public float height;

		/// <summary>
		/// Initializes a new instance of the <see cref="ShaderShadow"/> class.
		/// </summary>
		public ShaderShadow()
		{
		}

		/// <summary>
		/// InitializeEx
		/// </summary>
		/// <param name="vertexShader">vertexShader</param>
		/// <param name="fragmentShader">fragmentShader</param>
		public override void InitializeEx(Stream vertexShader, Stream fragmentShader)
		{
			this.shaderPass = this.Initialize(vertexShader, fragmentShader);
		}

		/// <summary>
		/// UseProgram
		/// </summary>
		public void UseProgram()
		{
			Gl.glUseProgramObjectARB(this.m_glslContext);
			// The uniform names come from the string table. A name that is not an active uniform
			// yields -1, and GL ignores uploads to -1.
			this.MvpUniformId = Gl.glGetUniformLocationARB(this.m_glslContext, Resources.StringTable.GetString2(45724));
			this.DepthBiasID = Gl.glGetUniformLocationARB(this.m_glslContext, Resources.StringTable.GetString2(46032));
			this.ShadowMapID = Gl.glGetUniformLocationARB(this.m_glslContext, Resources.StringTable.GetString2(46060));
		}

		/// <summary>
		/// ApplyTexture
		/// </summary>
		/// <param name="uiFrameBufferTexture">uiFrameBufferTexture</param>
		public override void ApplyTexture(int uiFrameBufferTexture)
		{
			base.ApplyTexture(uiFrameBufferTexture);

            float[] passmat = new float[16];
            double[] mp = new double[16];
            var tmpMat = new sdGeometry.sdMatrix();
            double[] ProjectionMatrix = new double[16];
            double[] ModelMatrix = new double[16];

            // These read the live GL matrix stacks, so their values reflect whatever transforms
            // are set when ApplyTexture is called.
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, ModelMatrix);
			Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, ProjectionMatrix);

			mp = norvoTia.Main.sdDrawArea.Multiply(ProjectionMatrix, ModelMatrix);

			for (int i = 0; i < 16; i++)
			{
				// The values are narrowed to float because glUniformMatrix4fvARB accepts only
				// single-precision data.
				passmat[i] = (float)mp[i];
			}

			// A count of 1 uploads one 4x4 matrix. A transpose flag of 0 reads the 16 values in
			// column-major order, which is the layout glGetDoublev returns.
			Gl.glUniformMatrix4fvARB(this.MvpUniformId, 1, 0, passmat);
		}

		static ShaderShadow()
		{
			// LicenseManager.Validate throws a LicenseException when no valid license is found, so
			// the first use of the class fails before any member runs.
			System.ComponentModel.LicenseManager.Validate(typeof(ShaderShadow));
		}
	}
}

[System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
internal class UniformLocationCache
{
	static internal System.Collections.Generic.Dictionary<string, int> UniformLocations;

	static UniformLocationCache()
	{
		System.ComponentModel.LicenseManager.Validate(typeof(UniformLocationCache));
	}
}
