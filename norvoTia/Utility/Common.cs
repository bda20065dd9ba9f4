/*
 * Builds and applies object filters for a drawing's selection set. sdFilterObject collects
 * criteria: the allowed class names, text-value sub-filters and name lists for labels, layers,
 * blocks, dimension styles, text styles, pen colours and pen styles. Its ApplyFilter accepts an
 * object only if every non-empty criterion matches. sdSelect keeps the current selection in a
 * Hashtable for membership tests and a List for order, and both must be changed together. Objects
 * enter the selection by list, single object, rectangle or point pick, and sdSelect.ApplyFilter
 * narrows the existing selection through an sdFilterObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using norvoTia.Objects;
using norvoTia.Main;
using norvoTia.Constants;
using norvoTia.Time;
using norvoTia.sdGeometry;
using FilterData;
using wf = System.Windows.Forms;
using SelectionMode = norvoTia.Constants.SelectionMode;

namespace norvoTia.Utility
{
    /// <summary>
    /// FilterObject 用于包装一个 Filter 设置对象
    /// </summary>
    public class sdFilterObject
    {
        //Types
        List<string> _blocks = null;
        List<string> _dimStyles = null;
        List<string> _labels = null;
        List<string> _txtStyles = null;
        List<string> _types = null;
        List<string> _layers = null;
        List<string> _penStyles = null;
        List<int> _penColors = null;
        /// <summary>
        /// Mixed list of sub-filter entries, holding sdFilterSubFilterValue and CirclePosEntry
        /// objects; ApplyFilter only acts on the sdFilterSubFilterValue ones.
        /// </summary>
        public ArrayList _multipleObj;

        public List<string> Blocks
        {
            get { return _blocks; }
            set { _blocks = value; }
        }
        public List<string> DimStyles
        {
            get { return _dimStyles; }
            set { _dimStyles = value; }
        }
        public List<string> Labels
        {
            get { return _labels; }
            set { _labels = value; }
        }
        public List<string> TextStyles
        {
            get { return _txtStyles; }
            set { _txtStyles = value; }
        }
        public List<string> Types
        {
            get { return _types; }
            set { _types = value; }
        }
        public List<string> Layers
        {
            get { return _layers; }
            set { _layers = value; }
        }
        public List<string> PenStyles
        {
            get { return _penStyles; }
            set { _penStyles = value; }
        }
        public List<int> PenColors
        {
            get { return _penColors; }
            set { _penColors = value; }
        }

        /// <summary>
        /// Every list starts empty rather than null, so ApplyFilter can read Count without null
        /// checks. For every list except _types, empty means no restriction.
        /// </summary>
        public sdFilterObject()
        {
            _blocks = new List<string>();
            _dimStyles = new List<string>();
            _labels = new List<string>();
            _txtStyles = new List<string>();
            _types = new List<string>();
            _layers = new List<string>();
            _penStyles = new List<string>();
            _penColors = new List<int>();
            _multipleObj = new ArrayList();
        }
        /// <summary>
        /// Keeps _types free of duplicates; each entry is matched against the exact runtime class
        /// name of an object.
        /// </summary>
        public void AddTypes(string type)
        {
            if (_types.Contains(type))
                return;
            _types.Add(type);
        }
        /// <summary>
        /// Besides recording the position under the tag, registers "sdCircle" as an accepted type
        /// so circles can pass the type check.
        /// </summary>
        public void AddCirclePos(Point3D pos)
        {
            CirclePosEntry entry = new CirclePosEntry();
            entry.Tag = "圆心坐标";
            entry.Position = pos;
            _multipleObj.Add(entry);
            if (!_types.Contains("sdCircle"))
            {
                _types.Add("sdCircle");
            }
        }
        /// <summary>
        /// Adds a text-equality sub-filter and registers "sdText" as an accepted type, so plain
        /// text objects are let through the type check.
        /// </summary>
        public void AddTextValue(string value)
        {
            sdFilterSubFilterValue subFilter = new sdFilterSubFilterValue();
            subFilter.type =sdFilterSubFilterValue.TextValue;
            subFilter.value = value;
            _multipleObj.Add(subFilter);
            if (!_types.Contains("sdText"))
            {
                _types.Add("sdText");
            }

        }

        /// <summary>
        /// Checks are run in a fixed order and the first failing one returns false. The type check
        /// always applies: with an empty _types list nothing passes. Each later name list is
        /// skipped when empty, and the block, dimension-style and text-style checks apply only to
        /// objects of those kinds.
        /// </summary>
        public bool ApplyFilter(sdBase pObj)
        {
            //过滤类型
            bool bFind = false;
            foreach (string type in _types)
            {
                // Compares GetType().Name exactly, so a subclass does not match its base class's
                // name; an sdText subclass is rejected by a "sdText" entry.
                if (pObj.GetType().Name == type)
                {
                    bFind = true;
                    break;
                }
            }
            //is not the type 2 filt
            if (!bFind)
            {
                return false;
            }
            //过滤子过滤器
            for (int i = 0; i < _multipleObj.Count; i++)
            {
                // CirclePosEntry items fail this cast and are passed over, so circle positions
                // play no part in filtering here.
                sdFilterSubFilterValue subFilter = _multipleObj[i] as sdFilterSubFilterValue;
                if (subFilter != null)
                {
                    if (subFilter.type == sdFilterSubFilterValue.TextValue)
                    {
                        sdText textObj = pObj as sdText;
                        // Only text objects are tested; any other type passes this sub-filter.
                        // Every text-value entry must match. Two entries "A" and "B" therefore
                        // reject every text, since its Text cannot equal both.
                        if (textObj != null && textObj.Text != subFilter.value)
                        {
                            return false;
                        }
                    }
                }
            }
            //过滤标签
            if (_labels.Count > 0)
            {
                // Label filter, for example _labels = {"L1","L2"} accepts an object whose Label is
                // "L2" and rejects one labelled "L3".
                bool labelFind = false;
                foreach (string label in _labels)
                {
                    if (pObj.Label == label)
                    {
                        labelFind = true;
                        break;
                    }
                }
                if (!labelFind)
                {
                    return false;
                }
            }
            //过滤图层
            if (_layers.Count > 0)
            {
                bool layerFind = false;
                foreach (string layer in _layers)
                {
                    if (pObj.LayerName == layer)
                    {
                        layerFind = true;
                        break;
                    }
                }
                if (!layerFind)
                {
                    return false;
                }
            }

            //过滤块
            if (pObj is sdBlock && _blocks.Count > 0)
            {
                // Block names are only checked when the object is an sdBlock, so a non-empty
                // _blocks list does not exclude lines, text or other kinds.
                bool blockFind = false;
                sdBlock block = pObj as sdBlock;
                foreach (string blockName in _blocks)
                {
                    if (block.Name == blockName)
                    {
                        blockFind = true;
                        break;
                    }
                }
                if (!blockFind)
                {
                    return false;
                }
            }
            //过滤标注
            if (pObj is sdDimBase && _dimStyles.Count > 0)
            {
                // Matches on the name held in the dimension's dimStyleData.
                sdDimBase dim = pObj as sdDimBase;
                bool dimFind = false;
                foreach (string dimStyle in _dimStyles)
                {
                    if (dim.dimStyleData.Name == dimStyle)
                    {
                        dimFind = true;
                        break;
                    }
                }
                if (!dimFind)
                {
                    return false;
                }
            }
            //过滤文字样式
            if (pObj is sdText && _txtStyles.Count > 0)
            {
                // Matches the text object's Style string against each allowed text style name.
                sdText text = pObj as sdText;
                bool txtStyleFind = false;
                foreach (string txtStyle in _txtStyles)
                {
                    if (text.Style == txtStyle)
                    {
                        txtStyleFind = true;
                        break;
                    }
                }
                if (!txtStyleFind)
                {
                    return false;
                }
            }

            //过滤颜色
            if (_penColors.Count > 0)
            {
                // Colours are compared by ColorIndex, so the list holds palette indices rather
                // than RGB values.
                bool colorFind = false;
                foreach (int color in _penColors)
                {
                    if (pObj.LineColor.ColorIndex == color)
                    {
                        colorFind = true;
                        break;
                    }
                }
                if (!colorFind)
                {
                    return false;
                }
            }
            //过滤线型
            if (_penStyles.Count > 0)
            {
                bool lineTypeFind = false;
                foreach (string lineStyle in _penStyles)
                {
                    if (pObj.LineType == lineStyle)
                    {
                        lineTypeFind = true;
                        break;
                    }
                }
                if (!lineTypeFind)
                {
                    return false;
                }
            }
            // Reached only when every applicable check found a match.
            return true;
        }
    }
}
namespace FilterData
{
    /// <summary>
    /// Pairs a position with a tag string; AddCirclePos creates these with the circle-centre tag.
    /// </summary>
    class CirclePosEntry
    {
        public string Tag;
        public Point3D Position;

        public CirclePosEntry()
        {
            Tag = "";
            Position = default(Point3D);
        }
    }
}
namespace norvoTia.Utility
{
    /// <summary>
    /// One sub-filter condition: type names the kind of test and value holds the text it compares
    /// against.
    /// </summary>
    public class sdFilterSubFilterValue
    {
        /// <summary>
        /// Tag value for text-equality sub-filters, compared by string value in ApplyFilter.
        /// </summary>
        public static string TextValue = "文本值";
        public string type;
        public string value;

        public sdFilterSubFilterValue()
        {
            type = "";
            value = "";
        }
    }
    public class sdSelect
    {
        /// <summary>
        /// Maps each selected object to itself, so ContainsKey gives quick duplicate checks. Kept
        /// in step with selectedList.
        /// </summary>
        internal Hashtable selectionMap;
        /// <summary>
        /// Holds the selected objects in the order they were added.
        /// </summary>
        internal List<sdBase> selectedList;
        sdDrawArea dc;

        public List<sdBase> SelectedObjs
        {
            // GetRange returns a new list, so callers can change it without altering the
            // selection.
            get { return selectedList.GetRange(0,selectedList.Count); }
        }
        public sdSelect(sdDrawArea d)
        {
            selectionMap = new Hashtable();
            selectedList = new List<sdBase>();
            dc = d;
        }

        /// <summary>
        /// Empties both the map and the list together, so they stay consistent.
        /// </summary>
        public void ClearAll()
        {
            selectionMap.Clear();
            selectedList.Clear();
        }
        /// <summary>
        /// 添加一个对象列表到选择集中
        /// </summary>
        public void Add(List<sdBase> pList)
        {
            for(int i=0;i<pList.Count;i++)
            {
                //如果不存在则添加
                if (!pList[i].Locked && !selectionMap.ContainsKey(pList[i]))
                {
                    // Locked objects and objects already selected are skipped here, unlike the
                    // single-object Add, which does not check Locked.
                    selectionMap.Add(pList[i], pList[i]);
                    selectedList.Add(pList[i]);
                }
            }
        }
        /// <summary>
        /// 添加一个对象到选择集中
        /// 如果不存在则添加
        /// </summary>
        public void Add(sdBase pObj)
        {
            //如果不存在则添加
            if (!selectionMap.ContainsKey(pObj))
            {
                // Adds the object even if it is locked; only duplicates are skipped.
                selectionMap.Add(pObj, pObj);
                selectedList.Add(pObj);
            }
        }
        /// <summary>
        /// 根据过滤器进行过滤
        /// ONCE ONLY
        /// </summary>
        /// <param name="filter"></param>
        public void ApplyFilter(sdFilterObject filter)
        {
            // Copies the selection first, because ClearSelection empties selectedList before the
            // loop reads from it.
            List<sdBase> objList = new List<sdBase>(selectedList);
            ClearSelection();
            foreach (sdBase pObj in objList)
            {
                if (pObj.Locked) continue;
                if (filter.ApplyFilter(pObj))
                {
                    // Uses the indexer rather than Add, so a repeated object in the copy does not
                    // throw; locked objects have already been dropped.
                    selectionMap[pObj] = pObj;
                    selectedList.Add(pObj);
                }
            }
        }

        /// <summary>
        /// 使用一个矩形选择一批对象
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        public void SelectRect(SelectionMode mode, Point2D begin, Point2D end)
        {
            // Auto picks the mode from drag direction: begin (10,0) to end (2,5) has begin.x >
            // end.x and becomes CrossWindow, while equal or rising x becomes AllInWindow.
            if (SelectionMode.Auto == mode)
            {
                if (begin.x > end.x)
                    mode = SelectionMode.CrossWindow;
                else
                    mode = SelectionMode.AllInWindow;
            }
           
            if (SelectionMode.All == mode)
            {
                //清空
                ClearAll();
                // Replaces the selection with every object in dc.Objects2. Objects2 must not hold
                // the same object twice, since Hashtable.Add throws on a repeated key.
                for (int i = 0; i < dc.Objects2.Count; i++)
                {
                    selectionMap.Add(dc.Objects2[i], dc.Objects2[i]);
                }
                selectedList.AddRange(dc.Objects2);
            }
            else if (SelectionMode.AllInWindow == mode)
            {
                // Window modes add the objects dc.GetObjectsInRect finds to the current selection
                // without clearing it first, skipping any already present.
                sdRect rect = new sdRect(begin.x, begin.y, end.x, end.y);
                List<sdBase> selectList = dc.GetObjectsInRect(rect,dc.Objects2);
                for (int i = 0; i < selectList.Count; i++)
                {
                    //如果不存在则添加
                    if (!selectionMap.ContainsKey(selectList[i]))
                    {
                        selectionMap.Add(selectList[i], selectList[i]);
                        selectedList.Add(selectList[i]);
                    }
                }
            }
            else if (SelectionMode.CrossWindow == mode)
            {
                sdRect rect = new sdRect(begin.x, begin.y, end.x, end.y);
                TimeGetTime.GetBeginTime();
                // The query itself is bracketed by TimeGetTime begin and end calls; the results
                // are merged the same way as in AllInWindow.
                List<sdBase> selectList = dc.GetObjectsInRect(rect, dc.Objects2);
                TimeGetTime.GetEndTime();
                for (int i = 0; i < selectList.Count; i++)
                {
                    //如果不存在则添加
                    if (!selectionMap.ContainsKey(selectList[i]))
                    {
                        selectionMap.Add(selectList[i], selectList[i]);
                        selectedList.Add(selectList[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 选择坐标点处的对象
        /// </summary>
        /// <param name="point">坐标</param>
        /// <param name="regionSize">距离</param>
        public void SelectAt(Point2D point, double regionSize)
        {
            // SelectTopObject returns null when nothing is found within regionSize of the point,
            // and then the selection is left unchanged.
            sdBase pObj = dc.SelectTopObject(point, regionSize);
            if (pObj != null)
            {
                //如果不存在则添加
                if (!selectionMap.ContainsKey(pObj))
                {
                    selectionMap.Add(pObj, pObj);
                    selectedList.Add(pObj);
                }
            }
        }
        /// <summary>
        /// 选择多个对象
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        public void SelectRect(SelectionMode mode, Point2D begin, Point2D end, List<sdBase> m_objects)
        {
            // Works on the caller's m_objects instead of dc.Objects2. Auto is not resolved in this
            // overload, so a call with Auto changes nothing.
            if (SelectionMode.All == mode)
            {
                //清空
                ClearAll();
                for (int i = 0; i < m_objects.Count; i++)
                {
                    // As in the other overload, a repeated object in m_objects would make
                    // Hashtable.Add throw.
                    selectionMap.Add( m_objects[i],  m_objects[i]);
                }
                selectedList.AddRange(m_objects);
            }
            else if (SelectionMode.AllInWindow == mode)
            {
                sdRect rect = new sdRect(begin.x, begin.y, end.x, end.y);
                List<sdBase> selectList = dc.GetObjectsInRect(rect,  m_objects);
                for (int i = 0; i < selectList.Count; i++)
                {
                    //如果不存在则添加
                    if (!selectionMap.ContainsKey(selectList[i]))
                    {
                        selectionMap.Add(selectList[i], selectList[i]);
                        selectedList.Add(selectList[i]);
                    }
                }
            }
            else if (SelectionMode.CrossWindow == mode)
            {
                sdRect rect = new sdRect(begin.x, begin.y, end.x, end.y);
                List<sdBase> selectList = dc.GetObjectsInRect(rect, m_objects);
                for (int i = 0; i < selectList.Count; i++)
                {
                    //如果不存在则添加
                    if (!selectionMap.ContainsKey(selectList[i]))
                    {
                        selectionMap.Add(selectList[i], selectList[i]);
                        selectedList.Add(selectList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Same effect as ClearAll; used by ApplyFilter before it rebuilds the selection.
        /// </summary>
        internal void ClearSelection()// 清空选择集
        {
            selectedList.Clear();
            selectionMap.Clear();
        }
    }
}
