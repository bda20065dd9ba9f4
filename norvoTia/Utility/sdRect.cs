using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.Utility
{
    /// <summary>
    /// [ko-KR]기본 사각형 정보 클래스입니다.
    /// [en-US]This class defines a basic rectangle.
    /// </summary>
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class sdRect
    {
        /// <summary>
        /// [ko-KR] 사각형의 X 좌표 [en-US]Rectangle X coordinate
        /// </summary>
        public double x;
        /// <summary>
        /// [ko-KR] 사각형의 Y 좌표 [en-US]Rectangle Y coordinate
        /// </summary>
        public double y;
        /// <summary>
        /// [ko-KR] 사각형의 가로 길이 [en-US]Rectangle Width
        /// </summary>
        public double width;
        /// <summary>
        /// [ko-KR] 사각형의 세로 길이 [en-US]Rectangle Height
        /// </summary>
        public double height;

        /// <summary>
        /// [ko-KR] 왼쪽 경계선 [en-US]Left Boundary
        /// </summary>
        public double left;
        /// <summary>
        /// [ko-KR] 오른쪽 경계선 [en-US]Right Boundary
        /// </summary>
        public double right;
        /// <summary>
        /// [ko-KR] 윗쪽 경계선 [en-US]Top Boundary
        /// </summary>
        public double top;
        /// <summary>
        /// [ko-KR] 아랫쪽 경계선  [en-US]Bottom Boundary
        /// </summary>
        public double bottom;
        
        /// <param name="left1">left of boundary</param>
        /// <param name="bottom1">bottom line coordinate</param>
        /// <param name="right1">right line coordinate</param>
        /// <param name="top1">top line coordinate</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdRect(double left1, double bottom1, double right1, double top1)//left,bottm,right,top
        {
            
            // Corners may be passed in either order. Equal values take the else branch and give
            // the same result.
            if (left1 < right1)
            {
                left = left1;
                right = right1;
            }
            else
            {
                left = right1;
                right = left1;
            }

            // Here "bottom" always keeps the larger value and "top" the smaller, so y grows
            // downward as in screen space.
            if (bottom1 > top1)
            {
                bottom = bottom1;
                top = top1;
            }
            else
            {
                bottom = top1;
                top = bottom1;
            }

            // y is the bottom, which is the larger value. For example, (0, 10, 5, 2) gives left 0,
            // right 5, bottom 10, top 2, x 0, y 10, width 5 and height 8.
            x = left;
            y = bottom;
            // Never negative, because left <= right after the swap above.
            width = right - left;
            height = Math.Abs(top - bottom);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdRect()
        {
            // Validated once, on the first use of sdRect.
            LicenseManager.Validate(typeof(sdRect));
        }
    }
}
