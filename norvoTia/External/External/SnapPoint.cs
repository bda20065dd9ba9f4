using System;
using System.ComponentModel;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using System.Runtime.CompilerServices;

namespace norvoTia.External.External
{
    /// <summary>
    /// [ko-KR]스냅포인트정보를 제공하는 클래스입니다.
    /// [en-US]
    /// </summary>
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class SnapPoint
    {
        /// <summary>
        /// [ko-KR] 포인트
        /// [en-US]
        /// </summary>
        public Point3D point;

        /// <summary>
        /// [ko-KR] OSnapZ타입
        /// [en-US]
        /// </summary>
        public OSnapType type;
        /// <summary>
        /// [ko-KR] 매개변수가 있는 생성자입니다.
        /// [en-US]
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="Type"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SnapPoint(Point3D pt, OSnapType Type)
        {
            
            // The placeholder point is replaced by pt, so the caller's Point3D is stored as given.
            point = new Point3D(0, 0, 0);
            type = Type;
            point = pt;
        }
        /// <summary>
        /// [ko-KR] 기본 생성자입니다.
        /// [en-US]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SnapPoint()
        {
            // The parameterless form starts at the origin, with type left at its default.
            point = new Point3D(0, 0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SnapPoint()
        {
            // Validated once, on the first use of SnapPoint.
            LicenseManager.Validate(typeof(SnapPoint));
        }
    }
}
