// Stand-in for the OpenGL binding (Tao-style OpenGl.Gl): the enumerant values the library names,
// at their real OpenGL values. The functions and the state they keep are in Gl.cs.
namespace OpenGl
{
	public static partial class Gl
	{
		public const int GL_FALSE = 0;
		public const int GL_TRUE = 1;
		public const int GL_NONE = 0;

		// primitives
		public const int GL_POINTS = 0x0000;
		public const int GL_LINES = 0x0001;
		public const int GL_LINE_LOOP = 0x0002;
		public const int GL_LINE_STRIP = 0x0003;
		public const int GL_TRIANGLES = 0x0004;
		public const int GL_TRIANGLE_STRIP = 0x0005;
		public const int GL_QUADS = 0x0007;
		public const int GL_POLYGON = 0x0009;

		// buffers, accumulation, lists
		public const int GL_ACCUM = 0x0100;
		public const int GL_RETURN = 0x0102;
		public const int GL_ACCUM_BUFFER_BIT = 0x00000200;
		public const int GL_LIST_BIT = 0x00020000;
		public const int GL_COMPILE = 0x1300;
		public const int GL_FRONT = 0x0404;
		public const int GL_BACK = 0x0405;
		public const int GL_FRONT_AND_BACK = 0x0408;

		// comparison functions
		public const int GL_LESS = 0x0201;
		public const int GL_EQUAL = 0x0202;
		public const int GL_LEQUAL = 0x0203;
		public const int GL_GREATER = 0x0204;
		public const int GL_ALWAYS = 0x0207;

		// blending
		public const int GL_SRC_COLOR = 0x0300;
		public const int GL_SRC_ALPHA = 0x0302;
		public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;

		// capabilities
		public const int GL_LINE_SMOOTH = 0x0B20;
		public const int GL_LINE_STIPPLE = 0x0B24;
		public const int GL_POLYGON_STIPPLE = 0x0B42;
		public const int GL_CULL_FACE = 0x0B44;
		public const int GL_LIGHTING = 0x0B50;
		public const int GL_LIGHT_MODEL_LOCAL_VIEWER = 0x0B51;
		public const int GL_LIGHT_MODEL_TWO_SIDE = 0x0B52;
		public const int GL_COLOR_MATERIAL = 0x0B57;
		public const int GL_FOG = 0x0B60;
		public const int GL_DEPTH_TEST = 0x0B71;
		public const int GL_STENCIL_TEST = 0x0B90;
		public const int GL_NORMALIZE = 0x0BA1;
		public const int GL_VIEWPORT = 0x0BA2;
		public const int GL_MODELVIEW_MATRIX = 0x0BA6;
		public const int GL_PROJECTION_MATRIX = 0x0BA7;
		public const int GL_ALPHA_TEST = 0x0BC0;
		public const int GL_DITHER = 0x0BD0;
		public const int GL_BLEND = 0x0BE2;
		public const int GL_COLOR_LOGIC_OP = 0x0BF2;
		public const int GL_SCISSOR_TEST = 0x0C11;
		public const int GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50;
		public const int GL_LINE_SMOOTH_HINT = 0x0C52;
		public const int GL_TEXTURE_GEN_S = 0x0C60;
		public const int GL_TEXTURE_GEN_T = 0x0C61;
		public const int GL_TEXTURE_GEN_R = 0x0C62;
		public const int GL_UNPACK_ALIGNMENT = 0x0CF5;
		public const int GL_PACK_ALIGNMENT = 0x0D05;
		public const int GL_DEPTH_SCALE = 0x0D1E;
		public const int GL_DEPTH_BIAS = 0x0D1F;
		public const int GL_MAX_TEXTURE_SIZE = 0x0D33;
		public const int GL_TEXTURE_1D = 0x0DE0;
		public const int GL_TEXTURE_2D = 0x0DE1;
		public const int GL_POLYGON_OFFSET_FILL = 0x8037;
		public const int GL_TEXTURE_3D = 0x806F;
		public const int GL_MULTISAMPLE = 0x809D;
		public const int GL_CLIP_PLANE0 = 0x3000;
		public const int GL_CLIP_PLANE1 = 0x3001;
		public const int GL_CLIP_PLANE2 = 0x3002;
		public const int GL_CLIP_PLANE3 = 0x3003;
		public const int GL_CLIP_PLANE4 = 0x3004;
		public const int GL_CLIP_PLANE5 = 0x3005;

		// hints
		public const int GL_DONT_CARE = 0x1100;
		public const int GL_NICEST = 0x1102;

		// lights and materials
		public const int GL_AMBIENT = 0x1200;
		public const int GL_DIFFUSE = 0x1201;
		public const int GL_SPECULAR = 0x1202;
		public const int GL_POSITION = 0x1203;
		public const int GL_SPOT_DIRECTION = 0x1204;
		public const int GL_SPOT_EXPONENT = 0x1205;
		public const int GL_SPOT_CUTOFF = 0x1206;
		public const int GL_CONSTANT_ATTENUATION = 0x1207;
		public const int GL_LINEAR_ATTENUATION = 0x1208;
		public const int GL_QUADRATIC_ATTENUATION = 0x1209;
		public const int GL_SHININESS = 0x1601;
		public const int GL_AMBIENT_AND_DIFFUSE = 0x1602;
		public const int GL_LIGHT0 = 0x4000;
		public const int GL_LIGHT1 = 0x4001;
		public const int GL_LIGHT2 = 0x4002;
		public const int GL_LIGHT3 = 0x4003;
		public const int GL_LIGHT4 = 0x4004;
		public const int GL_LIGHT5 = 0x4005;
		public const int GL_LIGHT6 = 0x4006;
		public const int GL_LIGHT7 = 0x4007;

		// data types
		public const int GL_UNSIGNED_BYTE = 0x1401;
		public const int GL_UNSIGNED_SHORT = 0x1403;
		public const int GL_UNSIGNED_INT = 0x1405;
		public const int GL_FLOAT = 0x1406;
		public const int GL_DOUBLE = 0x140A;

		// logic ops, stencil ops
		public const int GL_INVERT = 0x150A;
		public const int GL_XOR = 0x1506;
		public const int GL_KEEP = 0x1E00;
		public const int GL_REPLACE = 0x1E01;

		// matrix modes
		public const int GL_MODELVIEW = 0x1700;
		public const int GL_PROJECTION = 0x1701;
		public const int GL_TEXTURE = 0x1702;

		// pixel formats
		public const int GL_STENCIL_INDEX = 0x1901;
		public const int GL_DEPTH_COMPONENT = 0x1902;
		public const int GL_RGB = 0x1907;
		public const int GL_RGBA = 0x1908;
		public const int GL_RGB16 = 0x8054;
		public const int GL_RGBA8 = 0x8058;
		public const int GL_BGR_EXT = 0x80E0;
		public const int GL_BGRA = 0x80E1;
		public const int GL_DEPTH_COMPONENT24 = 0x81A6;

		// polygon modes, shading
		public const int GL_LINE = 0x1B01;
		public const int GL_FILL = 0x1B02;
		public const int GL_FLAT = 0x1D00;
		public const int GL_SMOOTH = 0x1D01;

		// strings
		public const int GL_VENDOR = 0x1F00;
		public const int GL_RENDERER = 0x1F01;
		public const int GL_VERSION = 0x1F02;
		public const int GL_EXTENSIONS = 0x1F03;

		// texturing
		public const int GL_S = 0x2000;
		public const int GL_T = 0x2001;
		public const int GL_R = 0x2002;
		public const int GL_MODULATE = 0x2100;
		public const int GL_DECAL = 0x2101;
		public const int GL_TEXTURE_ENV_MODE = 0x2200;
		public const int GL_TEXTURE_ENV = 0x2300;
		public const int GL_SPHERE_MAP = 0x2402;
		public const int GL_TEXTURE_GEN_MODE = 0x2500;
		public const int GL_NEAREST = 0x2600;
		public const int GL_LINEAR = 0x2601;
		public const int GL_TEXTURE_MAG_FILTER = 0x2800;
		public const int GL_TEXTURE_MIN_FILTER = 0x2801;
		public const int GL_TEXTURE_WRAP_S = 0x2802;
		public const int GL_TEXTURE_WRAP_T = 0x2803;
		public const int GL_CLAMP = 0x2900;
		public const int GL_REPEAT = 0x2901;
		public const int GL_TEXTURE_WRAP_R = 0x8072;
		public const int GL_CLAMP_TO_EDGE = 0x812F;
		public const int GL_TEXTURE_BASE_LEVEL = 0x813C;
		public const int GL_TEXTURE_MAX_LEVEL = 0x813D;
		public const int GL_TEXTURE0 = 0x84C0;
		public const int GL_TEXTURE1 = 0x84C1;
		public const int GL_NORMAL_MAP = 0x8511;
		public const int GL_REFLECTION_MAP = 0x8512;
		public const int GL_TEXTURE_CUBE_MAP = 0x8513;
		public const int GL_TEXTURE_CUBE_MAP_POSITIVE_X = 0x8515;
		public const int GL_TEXTURE_CUBE_MAP_NEGATIVE_X = 0x8516;
		public const int GL_TEXTURE_CUBE_MAP_POSITIVE_Y = 0x8517;
		public const int GL_TEXTURE_CUBE_MAP_NEGATIVE_Y = 0x8518;
		public const int GL_TEXTURE_CUBE_MAP_POSITIVE_Z = 0x8519;
		public const int GL_TEXTURE_CUBE_MAP_NEGATIVE_Z = 0x851A;
		public const int GL_TEXTURE_COMPARE_FUNC_ARB = 0x884D;

		// client arrays, buffer objects
		public const int GL_NORMAL_ARRAY = 0x8075;
		public const int GL_COLOR_ARRAY = 0x8076;
		public const int GL_VERTEX_ARRAY = 0x8074;
		public const int GL_TEXTURE_COORD_ARRAY = 0x8078;
		public const int GL_ARRAY_BUFFER = 0x8892;
		public const int GL_ARRAY_BUFFER_ARB = 0x8892;

		// framebuffer objects
		public const int GL_MAX_RENDERBUFFER_SIZE_EXT = 0x84E8;
		public const int GL_DEPTH_STENCIL_EXT = 0x84F9;
		public const int GL_DEPTH24_STENCIL8_EXT = 0x88F0;
		public const int GL_FRAMEBUFFER_COMPLETE_EXT = 0x8CD5;
		public const int GL_COLOR_ATTACHMENT0_EXT = 0x8CE0;
		public const int GL_DEPTH_ATTACHMENT_EXT = 0x8D00;
		public const int GL_STENCIL_ATTACHMENT_EXT = 0x8D20;
		public const int GL_FRAMEBUFFER_EXT = 0x8D40;
		public const int GL_RENDERBUFFER_EXT = 0x8D41;

		// shader objects
		public const int GL_FRAGMENT_SHADER_ARB = 0x8B30;
		public const int GL_VERTEX_SHADER_ARB = 0x8B31;
		public const int GL_OBJECT_COMPILE_STATUS_ARB = 0x8B81;
		public const int GL_OBJECT_LINK_STATUS_ARB = 0x8B82;

		// errors
		public const int GL_NO_ERROR = 0;
		public const int GL_INVALID_ENUM = 0x0500;
		public const int GL_INVALID_VALUE = 0x0501;
		public const int GL_INVALID_OPERATION = 0x0502;
		public const int GL_STACK_OVERFLOW = 0x0503;
		public const int GL_STACK_UNDERFLOW = 0x0504;
	}
}
