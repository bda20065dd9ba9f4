/*
 * Represents an elliptical arc edge by its center, an absolute point at the end of the major axis,
 * a Ratio that scales the major length into the second axis length, start and end angles, and a
 * direction flag. RebuildPoints passes these values to a temporary sdEllipse rotated to the
 * major-axis direction, then copies the points it produces into the base list, reversing them for
 * clockwise edges. Transform moves both stored points and rebuilds. Serialization and DXF output
 * write only the defining values, so a deserialized ellipse has no points until RebuildPoints
 * runs.
 */
namespace norvoTia.Hatch {
	[System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	public class HatchEllipse : Hatch
	{
		internal int SegmentCount;
		public norvoTia.sdGeometry.Point3D center;
		private double startAngle;
		private double endAngle;
		private bool counterClockWise;
		/// <summary>
		/// This is stored as an absolute point, not an offset; the length and direction of the
		/// major axis come from majorAxis minus center.
		/// </summary>
		public norvoTia.sdGeometry.Point3D majorAxis;
		public double Ratio;

		public double StartAngle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return startAngle;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				startAngle = value;
			}
		}

		public double EndAngle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return endAngle;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				endAngle = value;
			}
		}

		public bool counterClockWiseFlag
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return counterClockWise;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				counterClockWise = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HatchEllipse()
		{
			SegmentCount = 30;
			// A ratio of 1 gives both axes the same length.
			Ratio = 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override Hatch Clone()
		{
			HatchEllipse h = new HatchEllipse();
			h.center = center;
			h.majorAxis = majorAxis;
			h.Ratio = Ratio;
			h.StartAngle = StartAngle;
			h.EndAngle = EndAngle;
			h.counterClockWiseFlag = counterClockWiseFlag;
			h.pList.AddRange(pList);

			return h;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void Transform(norvoTia.sdGeometry.sdMatrix matrix)
		{
			norvoTia.sdGeometry.Point3D scale = new norvoTia.sdGeometry.Point3D(0, 0, 0);
			norvoTia.sdGeometry.sdMath.MatrixColumnMagnitudes(matrix.mat, ref scale);

			// Both stored points are transformed like any other point, so rotation and scale reach
			// the ellipse through the center-to-majorAxis vector, while Ratio and the angles stay
			// as stored.
			matrix.TransFormPts(ref center);
			matrix.TransFormPts(ref majorAxis);

			RebuildPoints();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RebuildPoints()
		{
			// The major length is the center-to-majorAxis distance; for example, center (0,0) and
			// majorAxis (3,4) give 5, and with Ratio 0.5 the second axis passed to
			// UpdateEllipsePoints is 2.5.
			double ma = majorAxis.Distance(center);

			// dup keeps only the XY direction of the major axis, and FindAngle on it sets the
			// rotation applied below.
			norvoTia.sdGeometry.Point3D dup = new norvoTia.sdGeometry.Point3D(
					majorAxis.x - center.x,
					majorAxis.y - center.y, 0);

			norvoTia.Objects.sdEllipse ellipse = new norvoTia.Objects.sdEllipse();

			ellipse.ResetAxes();

			// The four ocsPoints set by ResetAxes are shifted to sit around the center.
			for (int i = 0; i < 4; i++)
			{
				ellipse.ocsPoints[i].x += center.x;
				ellipse.ocsPoints[i].y += center.y;
				ellipse.ocsPoints[i].z += center.z;
			}

			if (counterClockWiseFlag)
			{
				ellipse.startAngleRaw = StartAngle;
				ellipse.endAngleRaw = EndAngle;
			}
			else
			{
				// Clockwise edges use mirrored, swapped angles as in HatchArc, and the generated
				// list is reversed further down.
				ellipse.startAngleRaw = 360 - EndAngle;
				ellipse.endAngleRaw = 360 - StartAngle;
			}
			double angle = norvoTia.sdGeometry.sdMath.FindAngle(dup);
			norvoTia.sdGeometry.sdMatrix rotMat = new norvoTia.sdGeometry.sdMatrix();
			rotMat.SetIdentity();
			// The rotation by the negated direction angle is built from ocsPoints[3] and
			// ocsPoints[2], then applied to all four ocsPoints.
			rotMat.Rotate(ellipse.ocsPoints[3], ellipse.ocsPoints[2], -angle);
			norvoTia.sdGeometry.sdMatrix.TransFormPts(ellipse.ocsPoints, rotMat.mat, 4);

			ellipse.VertexList[0] = center;

			ellipse.UpdateEllipsePoints(ma, ma * Ratio);

			norvoTia.sdGeometry.Point3DList vList = new norvoTia.sdGeometry.Point3DList();
			ellipse.GetAllPoint(vList);

			if (!counterClockWiseFlag)
			{
				norvoTia.sdGeometry.Point3DList dList = new norvoTia.sdGeometry.Point3DList(vList);
				vList.Clear();
				for (int i = dList.Count - 1; i >= 0; i--)
					vList.Add(dList[i]);
			}
			// Unlike HatchArc, the same pList object is cleared and refilled, so a list obtained
			// earlier from GetPoints still reflects the edge.
			pList.Clear();
			pList.AddRange(vList);

			// The temporary sdEllipse is disposed once its points have been added to pList.
			ellipse.Dispose();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void WriteDxf(System.IO.StreamWriter sw, Export.DxfWriter dw)
		{
			dw.WriteIntValue(72, 3);

			dw.WriteDoubleValue(10, center.x);
			dw.WriteDoubleValue(20, center.y);

			// The major axis is written as an offset from the center under codes 11 and 21, and
			// code 40 receives Ratio rather than a length.
			norvoTia.sdGeometry.Point3D dup = new norvoTia.sdGeometry.Point3D(majorAxis.x - center.x, majorAxis.y - center.y);

			dw.WriteDoubleValue(11, dup.x);
			dw.WriteDoubleValue(21, dup.y);

			dw.WriteDoubleValue(40, Ratio);

			dw.WriteDoubleValue(50, StartAngle);

			dw.WriteDoubleValue(51, EndAngle);

			if (counterClockWiseFlag)
			{
				dw.WriteIntValue(73, 1);
			}
			else
			{
				dw.WriteIntValue(73, 0);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Serialize(System.IO.BinaryWriter writer)
		{
			// As with the arc, the caller must read this leading string before calling
			// Deserialize, which begins at the version.
			writer.Write(Resources.StringTable.GetString2(20602));
			int version = 1;
			writer.Write(version);

			center.Serialize(writer);
			majorAxis.Serialize(writer);
			// The field order must match ReadVersion1: center, majorAxis, Ratio, start, end, flag.
			writer.Write(Ratio);
			writer.Write(StartAngle);
			writer.Write(EndAngle);
			writer.Write(counterClockWiseFlag);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Deserialize(System.IO.BinaryReader reader)
		{
			int version = reader.ReadInt32();
			switch (version)
			{
				case 1:
					{
						ReadVersion1(reader);
						return;
					}
				default:
					{
						throw new System.Exception(Resources.StringTable.GetString2(16));
					}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReadVersion1(System.IO.BinaryReader reader)
		{
			// Points are cleared but not rebuilt; RebuildPoints is needed before the ellipse can
			// be drawn or measured.
			pList.Clear();
			center.Deserialize(reader); majorAxis.Deserialize(reader);
			Ratio = reader.ReadDouble();
			StartAngle = reader.ReadDouble();
			EndAngle = reader.ReadDouble();
			counterClockWiseFlag = reader.ReadBoolean();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static HatchEllipse() {
			System.ComponentModel.LicenseManager.Validate(typeof(HatchEllipse));
		}
	}
}
