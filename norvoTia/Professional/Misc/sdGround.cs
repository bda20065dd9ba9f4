/*
 * Describes a rectangular ground floor centred on the origin and draws it through an IRenderer.
 * The XDimension, YDimension and Height setters call UpdateGeometry, which rebuilds the plane and
 * the four floor corners together, so both always match the latest values. The drawing methods
 * share that plane and corner list: DrawOutline draws the floor lit, DrawBlendingFloor draws it
 * blended and possibly textured, and DrawStencilFloor writes it into the stencil buffer.
 * RenderStencilShadows draws object shadows through the stencil buffer, and RenderShadow fills
 * shadowMatrix from the plane and the first light. The static constructor validates the license
 * the first time the type is used.
 */
#pragma warning disable 0169
#pragma warning disable 0168

using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.ComponentModel;
using norvoTia.sdGeometry;
using norvoTia.Main;

using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.External.Rendering;
using Drawing2;

namespace norvoTia.Professional.Misc
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class sdGround
	{
		/// <summary>
		/// Rebuilt by UpdateGeometry whenever a dimension or the height changes; its normal lights
		/// the floor and decides whether stencil shadows are drawn.
		/// </summary>
		internal sdPlane plane;
		private bool show;
		private double height;
		private Point3D corner1;
		private Point3D corner2;
		private Point3D corner3;
		private System.Double xdim;
		private System.Double ydim;
		
		private bool showTexture;
		private Color penColor;

		/// <summary>
		/// Floor polygon drawn by every floor method: four corners from UpdateGeometry, or the
		/// caller's points from the list constructor.
		/// </summary>
		private Point3DList floorPoints;
		private System.Double textureSize;
		public sdTextureItem textureItem;

		private float opacity;

		public float Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				opacity = value;
			}
		}

		/// <summary>
		/// 4x4 matrix that RenderShadow refills on every call from the plane and the light
		/// position.
		/// </summary>
		internal double[,] shadowMatrix;

		/// <summary>
		/// The shadow quad uses ambient as its grey level and diffuse times alpha as its opacity.
		/// </summary>
		private float ambient;
		private float diffuse;

		public System.Double TextureSize
		{
			get
			{
				return textureSize;
			}
			set
			{
				textureSize=value;
			}
		}

		public bool ShowTexture
		{
			get
			{
				return showTexture;
			}
			set
			{
				showTexture = value;
			}
		}

		public Color PenColor
		{
			get
			{
				return penColor;
			}
			set
			{
				penColor = value;
			}
		}


		
		
		/// <summary>
		/// Half the floor width, because corners are placed at plus and minus this value; the
		/// default 1000 spans x from -1000 to 1000.
		/// </summary>
		public double XDimension
		{
			get
			{
				return xdim;
			}
			set
			{
				xdim = value;
				UpdateGeometry();
			}
		}

		public double YDimension
		{
			get
			{
				return ydim;
			}
			set
			{
				ydim = value;
				UpdateGeometry();
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
				UpdateGeometry();
			}
		}
		
		public bool Show
		{
			get
			{
				return show;
			}
			set
			{
				show = value;
			}
		}

		static sdGround()
		{
			LicenseManager.Validate(typeof(sdGround));
		}

		/// <summary>
		/// UpdateGeometry runs last because it uses plane and floorPoints, which must already
		/// exist.
		/// </summary>
		public sdGround()
		{
			plane = new sdPlane();

			xdim = 1000.0;
			ydim = 1000.0;
			PenColor=Color.White;

			floorPoints = new Point3DList();

			textureSize = 10.0;

			opacity = 1.0f;

			shadowMatrix = new double[4,4];

			ambient = 0.2f;
			diffuse = 0.4f;

			UpdateGeometry();
		}

		public sdGround(Point3DList pList) : this()
		{
			// The Height setter rebuilds the default rectangle, and the next two steps then
			// replace it; pList needs at least three points.
			Height = pList[0].z;
			plane.Set(pList[0],pList[1],pList[2]);

			floorPoints.Clear();

			// The custom outline stays only until a dimension or the height changes, because
			// UpdateGeometry then restores the rectangle.
			for(int i=0;i<pList.Count;i++)
				floorPoints.Add(pList[i]);
		}

		

		internal void RenderShadow(sdDrawArea drawArea)
		{
			// Plane as normal x, y, z plus distance, converted to float for the shared helper.
			float[] planeValues={(float)plane.NormalX,(float)plane.NormalY,(float)plane.NormalZ,(float)plane.Distance};
			// The fourth element is left at its default of 0.
			float[] lightPosition = new float[4];
			lightPosition[0] = (float)drawArea.Light1.PPosition.x;
			lightPosition[1] = (float)drawArea.Light1.PPosition.y;
			lightPosition[2] = (float)drawArea.Light1.PPosition.z;
			norvoTia.Objects.sdBase.BuildPlaneReflection(shadowMatrix, planeValues, lightPosition);

		}
		internal void RenderStencilShadows(norvoTia.Main.sdDrawArea drawArea,
			System.Single  alpha,
			System.Collections.Generic.List<GouraudObject> objects,
		System.Collections.Generic.List<sdInsert> inserts)
		{
			IRenderer render = drawArea.Renderer;
			// Unprojects one screen point at near depth 0.01 and far depth 0.99; the difference
			// gives the viewing direction.
			Point2D location = new Point2D(drawArea.ScaleX / 2, drawArea.ClientHeight / 2);
			Point3D[] points = new Point3D[2];
			points[0] = new Point3D(location.X, location.Y, 0.01);
			points[0] = render.GetWorldPointEx(points[0], drawArea.ActiveView);
			points[1] = new Point3D(location.X, location.Y, 0.99);
			points[1] = render.GetWorldPointEx(points[1], drawArea.ActiveView);
			System.Double dot = sdMath.Dot(points[1] - points[0], drawArea.Ground.plane.normal());
			// Shadows are drawn only when the view direction is against the ground normal;
			// otherwise the method changes no render state.
			if (dot < 0.0)
			{
				render.EnableStencil();
				render.DisableLight();
				render.EnablePolygonOffsetFill();
				render.EnableCulling();
				render.CullFace(false);
				// Between StartStencil and EndStencil, every object and insert draws its shadow
				// into the stencil buffer around orbitCenter.
				render.StartStencil();
				Point3D[] ray = new Point3D[2];
				ray[0] = Point3D.Zero;
				ray[1] = drawArea.Light1.PPosition;
				Point3D center = plane.intersectPoint(ray[0], ray[1]);
				center = new Point3D(100.0, 100.0, 100.0);
				sdMatrix matrix = new sdMatrix();
				matrix.SetIdentity();
				matrix.Scale(drawArea.DefaultLineWidth, drawArea.DefaultLineWidth, drawArea.DefaultLineWidth, center);
				render.PushMatrix();
				render.Translate(drawArea.orbitCenter.x, drawArea.orbitCenter.y, drawArea.orbitCenter.z);
				for (int i = 0; i < objects.Count; i++)
					objects[i].DrawShadow(render);
				for (int j = 0; j < inserts.Count; j++)
					((GouraudObject)inserts[j]).DrawShadow(render);
				render.PopMatrix();
				render.EndStencil();
				render.EnablePolygonOffsetFill();
				// With the ground hidden, a quad of half size 1,000,000 covers the scene; with it
				// shown, the quad matches the floor's extent.
				double halfX = 1000000;
				double halfY = 1000000;
				double z = height;
				if (Show)
				{
					halfX = drawArea.Ground.XDimension;
					halfY = drawArea.Ground.YDimension;
				}
				Point3DList pip = new Point3DList();
				pip.Add(new Point3D(-halfX, -halfY, z));
				pip.Add(new Point3D(halfX, -halfY, z));
				pip.Add(new Point3D(halfX, halfY, z));
				pip.Add(new Point3D(-halfX, halfY, z));
				// The colour is (ambient, ambient, ambient, diffuse*alpha), so with the defaults
				// and alpha 1 the shadow is grey 0.2 at opacity 0.4.
				float shade = ambient;
				render.DrawOpaqePolygon(pip, new float[]{shade,shade,shade,
					diffuse * alpha}
				);
				// Turns off the states enabled above and clears the stencil, so later drawing
				// starts clean.
				render.DisableCulling();
				render.DisablePolygonOffset();
				render.DisableStencil();
				render.ClearStencil();
			}
		}
	
		
		internal void UpdateGeometry()
		{
			corner1 = new Point3D(-XDimension, -YDimension, height);
			corner2 = new Point3D(XDimension, YDimension, height);
			corner3 = new Point3D(XDimension, -YDimension, height);
			plane.Set(corner1,corner2,corner3);
			floorPoints.Clear();
			// Floor corners sit 0.1 below the plane height, so the drawn floor lies just under the
			// plane used for shadows.
			floorPoints.Add(new Point3D(-XDimension, -YDimension, height - 0.1));
			floorPoints.Add(new Point3D(XDimension, -YDimension, height - 0.1));
			floorPoints.Add(new Point3D(XDimension, YDimension, height - 0.1));
			floorPoints.Add(new Point3D(-XDimension, YDimension, height - 0.1));
		}

		internal void DrawOutline(IRenderer render)
		{
			if(Show)
			{
				// Depth testing is off while the floor draws, so it is not hidden by earlier
				// geometry; it is turned back on afterwards.
				render.DisableDepthTest();
				render.EnableLight();
				render.SetPolygonMode(false);
				// Dividing each channel by 255.0 maps 0–255 to 0–1; Opacity becomes the alpha.
				render.DrawPolygon(floorPoints,plane.normal(),
					new float[] {(float)(PenColor.R/255.0),(float)(PenColor.G/255.0),(float)(PenColor.B/255.0),opacity});

				render.DisableLight();
				render.EnableDepthTest();
			}
		}

		public void DrawBlendingFloor(IRenderer render)
		{
			if(!Show)
				return ;

			render.SetPolygonMode(false);

			render.EnableBlending();

			float[] color = new float[] { (float)(PenColor.R / 255.0), (float)(PenColor.G / 255.0), (float)(PenColor.B / 255.0), opacity };
			render.NoLightColor(color);

			// Uses a texture only when ShowTexture is set and a texture item exists, and then only
			// its first id; otherwise it draws a plain polygon.
			if(ShowTexture && textureItem!=null)
				render.DrawTexture(textureItem.Ids[0],floorPoints,TextureSize);
			else
				render.DrawPolygon(floorPoints);
		
			render.DisableBlending();
			// Depth writes are left enabled on exit, whatever their state was on entry.
			render.glDepthMask(true);
		}

		public void DrawStencilFloor(IRenderer render)
		{
			if(!Show)
				return;
			// Writes only the floor's area into the stencil buffer; no colour is set here.
			render.StartStencil();
			render.SetPolygonMode(false);
			render.DrawPolygon(floorPoints);
			render.EndStencil();
		}
	}
}
