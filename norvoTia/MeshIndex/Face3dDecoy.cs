/*
 * Stores one four-vertex face: the signed indices as given and a zero-based copy derived from
 * their absolute values, plus optional texture coordinates and a plane whose normal is exposed.
 * The constructor fills both index arrays in step, and Reverse flips their order together with the
 * texture list so the three stay aligned. ToString prints the first three zero-based indices. The
 * static constructor validates the license once, before the type is first used.
 */
using System;
using System.ComponentModel;
using norvoTia.sdGeometry;
using System.Runtime.CompilerServices;

namespace norvoTia.MeshIndex
{
    [Serializable()]
    [LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
    public class Face3dDecoy
    {
        internal static int Counter;
        int[] index;
        External.Rendering.IMesh mesh;
        internal double offset;
        internal Point3D anchor;
        internal sdPlane plane;
        internal bool flagged;
        internal bool isValid;
        /// <summary>
        /// 실제 인덱스
        /// </summary>
        public int[] RealIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return realIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { realIndex = value; }
        }
        public Point2DList texCor;
        double[] vertexValues;
        int[] realIndex;
        public Point2DList TexCor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return texCor; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { texCor = value; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Uses only entries 0 to 2 of realIndex, joined by string-table entry 78, so the
            // fourth vertex is not printed.
            return realIndex[0].ToString() + Resources.StringTable.GetString2(78) + realIndex[1].ToString() + Resources.StringTable.GetString2(78) + realIndex[2].ToString();
        }
       
        /// <summary>
        /// [ko-KR] 이 페이스를 구성하는 정점의 인덱스 정보를 구성합니다.
        /// [en-US]
        /// </summary>
        public int[] Index
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.index;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.index = value; }
        }
        /// <summary>
        /// [ko-KR] 이 페이스의 노멀벡터 정보를 구성합니다.
        /// [en-US]
        /// </summary>
        internal Point3D Normal
        {
            // Delegates to plane.normal() on the sdPlane created in the constructor.
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return plane.normal(); }
        }

        /// <summary>
        /// [ko-KR] 패이스 클래스의 생성자입니다.
        /// [en-US]
        /// </summary>
        /// 
        /// <param name="a">[ko-KR] 첫번쨰 정점 인덱스
        /// [en-US] 1st vertex</param>
        /// <param name="b">[ko-KR] 두번째 정점 인덱스
        /// [en-US] 2nd</param>
        /// <param name="c">[ko-KR] 세번째 정점 인덱스
        /// [en-US] 3rd</param>
        /// <param name="d">[ko-KR] 네번째 정점 인덱스
        /// [en-US] 4th Vertex</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //Constructor
        public Face3dDecoy(int a, int b, int c, int d)
        {
            
            this.index = new int[4];
            
            this.realIndex = new int[4];
            
            this.plane = new sdPlane();
            
            // New faces start valid; isValid is internal, so other code in the assembly can clear
            // it.
            this.isValid = true;
            
            Index[0] = a;
            
            Index[1] = b;
            
            Index[2] = c;
            
            Index[3] = d;
            
            // Takes the zero-based index from the absolute value, so a = 5 gives 4 and a = -3
            // gives 2, while Index keeps the sign; an input of 0 gives -1.
            realIndex[0] = Math.Abs(a) - 1;
            
            realIndex[1] = Math.Abs(b) - 1;
            
            realIndex[2] = Math.Abs(c) - 1;
            
            realIndex[3] = Math.Abs(d) - 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// [ko-KR] 색인의 방향을 반대로.
        /// [en-US]
        /// </summary>
        public void Reverse()
        {
            int[] oldIndex = new int[4];
            int[] oldRealIndex = new int[4];
            // Snapshots are taken first because index and realIndex are then overwritten in place;
            // swapping 0 with 3 and 1 with 2 turns [a,b,c,d] into [d,c,b,a].
            oldIndex = (int[])index.Clone();
            oldRealIndex = (int[])realIndex.Clone();
            index[0] = oldIndex[3];
            index[1] = oldIndex[2];
            index[2] = oldIndex[1];
            index[3] = oldIndex[0];
            realIndex[0]= oldRealIndex[3];
            realIndex[1]= oldRealIndex[2];
            realIndex[2]= oldRealIndex[1];
            realIndex[3]= oldRealIndex[0];

            //텍스쳐가있으면 다시 만들어줌
            if (this.texCor != null)
            {
                // temp is built before texCor is cleared, and the loop reads it backwards while
                // refilling texCor, turning [t0,t1,t2,t3] into [t3,t2,t1,t0] so the texture order
                // matches the reversed vertices.
                Point2DList temp = new Point2DList(this.texCor);
                texCor.Clear();
                for (int i = temp.Count - 1; i >= 0; i--)
                {
                    texCor.Add(temp[i]);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Face3dDecoy()
        {
            // Runs once before the first use of the type; if validation throws, the type cannot be
            // initialized.
            LicenseManager.Validate(typeof(Face3dDecoy));
        }
    }
}
