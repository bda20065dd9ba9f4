/*
 * Helpers for angles in radians: a truncating remainder, a tolerance equality test, and a
 * normalizer that maps an angle into 0 to 2π and snaps values within Epsilon of a quarter turn to
 * the exact constant.
 */
using System;

namespace AngleMath
{
    class AngleMath2
    {
        internal static double Epsilon = 1E-12;
        /// <summary>
        /// The quotient is truncated toward zero, and so is the remainder. Modulo(7.5, 2) is 7.5 -
        /// 3*2 = 1.5, returned as 1, and a negative index gives a result of zero or below.
        /// </summary>
        internal static int Modulo(double index, double length)
        {
            return (int)(index - (int)(index / length) * length);
        }

        internal static bool IsNearlyEqual(double a, double b, double epsilon)
        {
            //计算两个双精度浮点型较为准确的"==""，"<"，">"等关系
            //只要满足两个数的差小于一个极小值就认为两个数是相等的
            return (Math.Abs(a - b) < epsilon);
        }

        internal static double NormalizeAngle(double angle)
        {
            double epsilon = Epsilon;
            if (IsNearlyEqual(angle, 2 * Math.PI, epsilon))//因为角度是周期函数，但为了方便计算，如果等于360度就代替0度用
            {
                return 2 * Math.PI;
            }
            double temp = angle;
            // % keeps the sign of the dividend, so -π/2 stays -π/2 here. The step below then lifts
            // it by 2π to 3π/2.
            temp = temp % (2 * Math.PI);
            if (temp > (2 * Math.PI) + epsilon)
            {
                temp = temp - 2 * Math.PI;
            }
            if ((temp + epsilon) < 0)
            {
                temp = temp + 2 * Math.PI;
            }


            if (IsNearlyEqual(temp, 0, epsilon))
            {
                return 0;
            }
            if (IsNearlyEqual(temp, Math.PI / 2.0, epsilon))
            {
                return Math.PI / 2.0;
            }
            if (IsNearlyEqual(temp, Math.PI, epsilon))
            {
                return Math.PI;
            }
            if (IsNearlyEqual(temp, 3 * Math.PI / 2.0, epsilon))
            {
                return 3 * Math.PI / 2.0;
            }
            if (IsNearlyEqual(temp, 2 * Math.PI, epsilon))
            {
                return 2 * Math.PI;
            }
            return temp;
        }
    }
}
