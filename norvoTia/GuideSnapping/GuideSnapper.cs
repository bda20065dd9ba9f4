/*
 * Keeps a list of guide anchors and decides on each cursor update whether the cursor is close
 * enough to one of their guide lines to snap. AddGuide wraps each new anchor in its own
 * RubberBandTool holding exactly one GuideLine, which is why the other methods read element 0 of
 * XorObjects as that guide. UpdateSnapState sets IsSnapped and LastSnapPoint and moves or
 * refreshes each tool. DeactivateGuides hides the tools but keeps them, and ClearGuides refreshes
 * the tools, then discards them and resets the snap flag.
 */
using Licensing3;
using System.Collections.Generic;
using System.ComponentModel;
using norvoTia.Main;
using GuideLineRendering;
using norvoTia.sdGeometry;
using norvoTia.External.Rendering;
using NorvoTia.RubberBand;

namespace GuideSnapping {
[LicenseProvider(typeof(LicenseKeyProvider))]
    internal class GuideSnapper
    {
        /// <summary>
        /// 水平垂直极轴悬浮点
        /// </summary>
        internal List<RubberBandTool> GuideGroups;
        public sdDrawArea DrawArea;
        /// <summary>
        /// 是否开启水平垂直极轴，这个应该是在内部计算完成
        /// </summary>
        public bool IsSnapped;
        /// <summary>
        /// 绘制时的位置，缓存
        /// </summary>
        public Point3D LastSnapPoint;

        static GuideSnapper()
        {
            // Runs once per type before first use; a failed license check makes the type
            // initializer throw.
            LicenseManager.Validate(typeof(GuideSnapper));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="drawArea"></param>
        public GuideSnapper(sdDrawArea drawArea)
        {
            GuideGroups = new List<RubberBandTool>();
            LastSnapPoint = new Point3D(0, 0, 0);
            DrawArea = drawArea;
        }
        /// <summary>
        /// 增加水平垂直极轴线悬浮点
        /// </summary>
        /// <param name="pt"></param>
        public void AddGuide(Point3D pt)
        {
            // An anchor within 0.0001 of an existing one counts as a duplicate and is ignored,
            // e.g. adding (1,2,0) after (1,2,0.00005) does nothing.
            for (int i = 0; i < GuideGroups.Count; i++)
            {
                var guide = GuideGroups[i].XorObjects[0] as GuideLine;
                if (guide.AnchorPoint.Distance(pt) < 0.0001)
                {
                    return;
                }
            }
            RubberBandTool xor = new RubberBandTool(DrawArea);
            GuideLine obj = new GuideLine(DrawArea, pt);
            xor.XorObjects.Add(obj);
            GuideGroups.Add(xor);
        }
        /// <summary>
        /// 重置绘制刷新
        /// </summary>
        public void DeactivateGuides()
        {
            for (int i = 0; i < GuideGroups.Count; i++)
            {
                var guide = GuideGroups[i].XorObjects[0] as GuideLine;
                // Only hides each tool; the guides stay in the list and can still snap on the next
                // update.
                GuideGroups[i].IsXorShown = false;
            }
        }
        /// <summary>
        /// 清除所有两状态监控到的水平垂直极轴线悬浮点
        /// </summary>
        public void ClearGuides()
        {
            for (int i = 0; i < GuideGroups.Count; i++)
            {
    GuideGroups[i].RefreshXor();
            }
            GuideGroups.Clear();
            IsSnapped = false;
        }
        /// <summary>
        /// 绘制水平垂直极轴线悬浮点到的水平垂直极轴线
        /// </summary>
        /// <param name="renderer"></param>
        /// <param name="pt"></param>
        public void UpdateSnapState(IRenderer renderer, Point3D pt)
        {

            // With no guides, IsSnapped and LastSnapPoint keep whatever values they had before.
            if (GuideGroups.Count == 0)
            {
                return;
            }
            bool found = false;
            for (int i = 0; i < GuideGroups.Count; i++)
            {
                var guide = GuideGroups[i].XorObjects[0] as GuideLine;
                double distance = guide.DistanceTo(pt);
       // The tolerance is ten pixels in world units, so with PixelSize 0.5 a point within 5 of a
       // guide snaps. Only the first qualifying guide in list order wins, and later guides are
       // refreshed even if they are closer.
       if (!found &&  distance < 10 * DrawArea.GlobalVisualProperty.PixelSize)
                {
                    //交点就是绘图平面的水平垂直极轴悬浮点，这句不能少
                    LastSnapPoint = guide.ProjectedPoint;//鼠标转成水平垂直极轴
                    // MoveTo gets the raw cursor, while LastSnapPoint takes the projection cached
                    // by this guide's last Draw, which may come from an earlier cursor position.
                    GuideGroups[i].MoveTo(pt);
                    found = true;
                    IsSnapped = true;
                }
                else
                {
                    GuideGroups[i].RefreshXor();
                }
            }
            // When nothing qualifies, only the flag is cleared; LastSnapPoint still holds the last
            // snapped position.
            if (!found)
            {
                IsSnapped = false;
            }

        }

    }
}
