/*
 * Adapts one geometry entity, either an sdPolyface or an sd3dSolid, to the IMesh interface by
 * forwarding each property to the matching member of whichever concrete type the entity turns out
 * to be. Every forwarded accessor tests the entity's runtime type on each call, sdPolyface first
 * and then sd3dSolid. Any other type gets null, 0, -1 or false from getters, and setters leave it
 * untouched. Apart from the cube-map reflection flag, the wrapper keeps no mesh state of its own,
 * so writes land directly on the entity. The static constructor validates the type's license
 * before the class can be used.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;

namespace App.Rendering.Wrappers
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class MeshWrapper : IMesh
	{
		/// <summary>
		/// The only link to the mesh data, set once by the constructor. Most accessors fall to
		/// their default branch when it is null, but ColorOGL dereferences it with no type test, so
		/// a null entity must not reach that property.
		/// </summary>
		private sdBase entity;

		/// <summary>
		/// Backing field for CubeMapReflection and the only state held by the wrapper rather than
		/// the entity; being public, it can also be set without going through the property.
		/// </summary>
		public bool cubeMapReflectionFlag;

		public sdMatrix TextureMat
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.TextureMat;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					return sd3dSolid.textureMatrix;
				}
				// Any entity that is neither type yields null here, so callers must handle a
				// missing matrix.
				return null;
			}
		}

		public int[] M_nVBOVertices
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.BindOffsets;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					// For a solid this slot is backed by its cornerIndices field.
					return sd3dSolid.cornerIndices;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.BindOffsets = value;
				}
				else if (entity is sd3dSolid sd3dSolid)
				{
					sd3dSolid.cornerIndices = value;
				}
			}
		}

		/// <summary>
		/// Only polyfaces supply this buffer. For a solid the getter returns null and the setter
		/// discards the value without error.
		/// </summary>
		public int[] ArrayIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.IndexBuffer;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.IndexBuffer = value;
				}
			}
		}

		public bool CubeMap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.HasCubeMapTexture();
				}
				// False both when the entity is neither type and when a solid reports no cube-map
				// texture.
				if (entity as sd3dSolid is sd3dSolid sd3dSolid && sd3dSolid.HasCubeMapTexture())
				{
					return true;
				}
				return false;
			}
		}

		public bool SphereMap
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.SphereMap;
				}
				if (entity as sd3dSolid is sd3dSolid sd3dSolid && sd3dSolid.SphereMap)
				{
					return true;
				}
				return false;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.SphereMap = value;
				}
				else if (entity as sd3dSolid is sd3dSolid sd3dSolid)
				{
					sd3dSolid.SphereMap = value;
				}
			}
		}

		/// <summary>
		/// For a solid this slot reads and writes the solid's normals field, so the two entity
		/// types fill the same interface member from differently named data.
		/// </summary>
		public float[] Vertex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.VertexPositions;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					return sd3dSolid.normals;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.VertexPositions = value;
				}
				else if (entity is sd3dSolid sd3dSolid)
				{
					sd3dSolid.normals = value;
				}
			}
		}

		/// <summary>
		/// Polyface-only, like ArrayIndex: null for solids, and writes to a solid are dropped.
		/// </summary>
		public float[] PColorList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.ColorBuffer;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.ColorBuffer = value;
				}
			}
		}

		public float[] PNorList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.NormalBuffer;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					// For a solid the normal slot is backed by lightValues.
					return sd3dSolid.lightValues;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.NormalBuffer = value;
				}
				else if (entity is sd3dSolid sd3dSolid)
				{
					sd3dSolid.lightValues = value;
				}
			}
		}

		public int NumVertex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.VertexDrawCount;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					return sd3dSolid.vertexStamp;
				}
				// Zero for an unsupported entity, so a caller that draws NumVertex vertices draws
				// nothing.
				return 0;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.VertexDrawCount = value;
				}
				else if (entity is sd3dSolid sd3dSolid)
				{
					sd3dSolid.vertexStamp = value;
				}
			}
		}

		public float[] TextCor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.TexCoordBuffer;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					// For a solid the texture-coordinate slot is backed by colorData.
					return sd3dSolid.colorData;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.TexCoordBuffer = value;
				}
				else if (entity is sd3dSolid sd3dSolid)
				{
					sd3dSolid.colorData = value;
				}
			}
		}

		/// <summary>
		/// A polyface stores this flag as ConvexHint and a solid as smoothNormals. Only the solid
		/// branch has a side effect when set.
		/// </summary>
		public bool TextureOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.ConvexHint;
				}
				if (entity as sd3dSolid is sd3dSolid sd3dSolid && sd3dSolid.smoothNormals)
				{
					return true;
				}
				return false;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.ConvexHint = value;
					return;
				}
				if (entity as sd3dSolid is sd3dSolid sd3dSolid)
				{
					sd3dSolid.smoothNormals = value;
					// Runs on every write, even when the value is unchanged, so the solid's
					// derived coordinates always reflect the flag just stored.
					sd3dSolid.BuildTextureCoords();
				}
			}
		}

		public int TextureID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.TextureId;
				}
				if (entity as sd3dSolid is sd3dSolid sd3dSolid)
				{
					// -1 is the no-texture value, returned for a solid without a texture object
					// and for any unsupported entity.
					if (sd3dSolid.texture == null)
					{
						return -1;
					}
					return sd3dSolid.texture.ID;
				}
				return -1;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Only polyfaces accept a new id; a solid keeps its texture object and ignores the
				// value.
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.TextureId = value;
				}
			}
		}

		public bool UseVertexColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.VertexColorFlag;
				}
				if (entity as sd3dSolid is sd3dSolid sd3dSolid && sd3dSolid.vertexColorFlag)
				{
					return true;
				}
				return false;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.VertexColorFlag = value;
					// Each write also raises the entity's change marker, inicializar_bufferColor
					// for a polyface and vertexColorChanged for a solid, even when the flag keeps
					// its value.
					sdPolyface2.inicializar_bufferColor = true;
				}
				else if (entity as sd3dSolid is sd3dSolid sd3dSolid)
				{
					sd3dSolid.vertexColorFlag = value;
					sd3dSolid.vertexColorChanged = true;
				}
			}
		}

		public float[] ColorOGL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// LineColor lives on sdBase, so this works for any entity type without a type
				// test.
				return entity.LineColor._colorOgl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				entity.LineColor._colorOgl = value;
			}
		}

		public uint[] WireIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (entity is sdPolyface sdPolyface2)
				{
					return sdPolyface2.WireIndices;
				}
				if (entity is sd3dSolid sd3dSolid)
				{
					// For a solid the wire index slot is backed by indexBuffer.
					return sd3dSolid.indexBuffer;
				}
				return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (entity is sdPolyface sdPolyface2)
				{
					sdPolyface2.WireIndices = value;
				}
				else if (entity is sd3dSolid sd3dSolid)
				{
					sd3dSolid.indexBuffer = value;
				}
			}
		}

		public bool CubeMapReflection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Not forwarded to the entity. Two wrappers around the same entity can therefore
				// hold different values.
				return cubeMapReflectionFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				cubeMapReflectionFlag = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MeshWrapper(sdBase entity)
		{
			this.entity = entity;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MeshWrapper()
		{
			// LicenseManager.Validate throws LicenseException when no valid license is granted.
			// That surfaces as a TypeInitializationException on first use of MeshWrapper, and the
			// type then stays unusable for the rest of the application domain.
			LicenseManager.Validate(typeof(MeshWrapper));
		}
	}
}
