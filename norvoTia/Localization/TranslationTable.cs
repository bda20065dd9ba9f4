/*
 * Keeps a lookup from lower-case English command and setting names to display strings, held in one
 * Hashtable that every method reads or writes. A caller creates the table, fills it with either
 * the built-in pairs from AddDefaultEntries or the pairs in a comma-separated text file through
 * LoadFromFile, then calls Translate for each name to show. LoadFromFile clears the table first,
 * so it replaces whatever was there. It also writes the pairs it loaded back out as C# Add
 * statements, in file order. Any use of the type first runs a licence check in the static
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Localization
{
    /// <summary>
    /// LicenseManager.Validate in the static constructor reads this attribute to find the provider
    /// that decides whether the type may be used.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class TranslationTable
    {
        /// <summary>
        /// Maps lower-case names to display strings, with keys and values stored as object, so
        /// Translate reads a value back with an as-string cast. Being public, the table can be
        /// changed by outside code between calls.
        /// </summary>
        public Hashtable translations;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TranslationTable()
        {
            // The table starts empty, and until a fill method runs, Translate returns every key
            // just lower-cased.
            translations = new Hashtable();
        }

        /// <summary>
        /// Runs once, before the first instance or static member is used. If Validate throws
        /// LicenseException, the type initializer fails and each later use of the type raises
        /// TypeInitializationException.
        /// </summary>
        static TranslationTable()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(TranslationTable));
        }

        #region Function
        /// <summary>
        /// 初始化
        /// </summary>
        public void AddDefaultEntries()
        {
            // Each Add throws ArgumentException if its key is already present. This method can
            // therefore run only once per table, and not after LoadFromFile has loaded any of
            // these names. Every key here is lower-case, which Translate relies on because it
            // lower-cases the name it looks up. Several keys share one value; for example,
            // linepat, linepattern, lweight and lineweight all map to the same string.
            translations.Add("byslayer", "图层");
            translations.Add("byblock", "随块");
            translations.Add("bylayer", "随层");
            translations.Add("area", "面积");
            translations.Add("angle", "角度");
            translations.Add("archtag", "标注");
            translations.Add("arc", "圆弧");
            translations.Add("line", "线形");
            translations.Add("linepat", "线型");
            translations.Add("linepattern", "线型");
            translations.Add("bound", "界限");
            translations.Add("color", "颜色");
            translations.Add("circle", "圆周");
            translations.Add("cleanscreenon", "全屏显示");
            translations.Add("cleanscreenoff", "清除屏幕");
            // Many values, as here, are only the name with a capital first letter, so Translate
            // shows that capitalized form in place of the lower-case name.
            translations.Add("copyclip", "Copyclip");
            translations.Add("columns", "列数");
            translations.Add("distance", "距离");
            translations.Add("dimady", "尺寸");
            translations.Add("dimstyle", "标注样式");
            translations.Add("difference", "差集");
            translations.Add("directdistance", "直接距离");
            translations.Add("donut", "Donut");
            translations.Add("dview", "Dview");
            translations.Add("divide", "等分");
            translations.Add("donuts", "Donuts");
            translations.Add("dsviewer", "Dsviewer");
            translations.Add("donutod", "内径");
            translations.Add("donutid", "外径");
            translations.Add("doviewer", "Doviewer");
            translations.Add("dsettings", "Dsettings");
            translations.Add("doubleline", "双线");
            translations.Add("doublelinefn", "双线功能");
            translations.Add("dimlinear", "线性尺寸");
            translations.Add("elevation", "高度");
            translations.Add("erase", "清除");
            translations.Add("extrude", "拉伸");
            translations.Add("ellipse", "椭圆");
            translations.Add("explode", "分解");
            translations.Add("extend", "延伸");
            translations.Add("elliptical", "Elliptical");
            translations.Add("index", "索引");
            translations.Add("install", "安装");
            translations.Add("indexctl", "Indexctl");
            translations.Add("intersec", "交集");
            translations.Add("join", "Join");
            translations.Add("layer", "图层");
            translations.Add("layers", "Layers");
            translations.Add("load", "加载");
            translations.Add("layout", "布局");
            translations.Add("limits", "图限");
            translations.Add("locate", "定位");
            translations.Add("lweight", "线型");
            translations.Add("lengthen", "拉长");
            translations.Add("limit", "极限值");
            translations.Add("lineweight", "线型");
            translations.Add("lisp", "括号程序");
            translations.Add("measure", "测量");
            translations.Add("move", "移动");
            translations.Add("mirror", "镜像");
            translations.Add("multiple", "复制");
            translations.Add("multline", "多重线");
            translations.Add("mview", "View");
            translations.Add("mtext", "多行文字");
            translations.Add("minsert", "Minsert");
            translations.Add("measuregeom", "量测几何");
            translations.Add("new", "新建");
            translations.Add("number", "数");
            translations.Add("ortho", "正交");
            translations.Add("offset", "偏移");
            translations.Add("ucsicon", "Ucs");
            translations.Add("ddunits", "对话框单位");
            translations.Add("osmode", "Osmode");
            translations.Add("undefine", "Undefine");
            translations.Add("osnap", "Osnap");
            translations.Add("preview", "打印预览");
            translations.Add("pline", "多段线");
            translations.Add("ploteter", "Plot");
            translations.Add("point", "点");
            translations.Add("plot", "打印");
            translations.Add("polygon", "正多边形");
            translations.Add("polar", "极坐标");
            translations.Add("paper", "图纸");
            translations.Add("rectang", "矩形");
            translations.Add("recover", "恢复");
            translations.Add("rotate", "旋转");
            translations.Add("redefine", "Redefine");
            translations.Add("regen", "Regen");
            translations.Add("region", "Region");
            translations.Add("regenauto", "Regenauto");
            translations.Add("ray", "Ray");
            translations.Add("regenall", "全部重生成");
            translations.Add("scale", "比例");
            translations.Add("spline", "样条曲线");
            translations.Add("style", "样式");
            translations.Add("setup", "安装");
            translations.Add("snap", "捕捉");
            translations.Add("scriptloop", "脚本循环");
            translations.Add("stretch", "伸展");
            translations.Add("scriptend", "脚本结束");
            translations.Add("shell", "Shell");
            translations.Add("scscr", "Scscr");
            translations.Add("string", "String");
            translations.Add("shape", "Shape");
            translations.Add("scsps", "Scsps");
            translations.Add("scsso", "Scsso");
            translations.Add("shadedge", "Shadedge");
            translations.Add("systscreenon", "出现屏幕菜单");
            translations.Add("systscreenoff", "取消屏幕菜单");
            translations.Add("subtract", "差集");
            translations.Add("space", "Space");
            translations.Add("toolbar", "工具条");
            translations.Add("text", "文字");
            translations.Add("title", "标题");
            translations.Add("tilemode", "模式平铺");
            translations.Add("thickness", "厚度");
            translations.Add("thaw", "融化");
            translations.Add("trim", "裁剪");
            translations.Add("undo", "撤销");
            translations.Add("ucsdetect", "Ucs");
            translations.Add("union", "Union");
            translations.Add("ucsfollow", "Ucsicon");
            translations.Add("ucs", "Ucs");
            translations.Add("views", "View");
            translations.Add("view", "视图");
            translations.Add("vscurrent", "Vscur");
            translations.Add("viewres", "View");
            translations.Add("wblock", "Wblock");
            translations.Add("window", "窗口");
            translations.Add("width", "宽度");
            translations.Add("xref", "XRef");
            translations.Add("xform", "Xform");
            translations.Add("xdata", "Xdata");
            translations.Add("xbind", "Xbind");
            translations.Add("xline", "Xline");
            translations.Add("zoombase", "缩放确定");
            translations.Add("hatchedit", "图案编辑");
            translations.Add("snaptol", "捕捉间距");
            translations.Add("snaptype", "捕捉类型");
            translations.Add("snapmode", "捕捉");
            translations.Add("hatchurn", "图案转向");
            translations.Add("length", "长度");
            translations.Add("lenghting", "加长");
            translations.Add("label", "标注");
            translations.Add("suredit", "曲面编辑");
            translations.Add("surface", "曲面");
            translations.Add("surftab1", "曲面网格");
            translations.Add("surftab2", "");
            translations.Add("simpread", "简单读");
            translations.Add("simpwrite", "简单写");
            translations.Add("hatchgenerated", "生成图案");
            translations.Add("helix", "圆卫");
            translations.Add("hvacductdia", "导管直径");
            translations.Add("hidedialogs", "隐藏对话");
            translations.Add("hhip", "Hhip");
            translations.Add("help", "Help");
            translations.Add("hpang", "图案角度");
            translations.Add("hspace", "水平间距");
            translations.Add("header", "座标头部");
            translations.Add("header3d", "前视图座标头部");
            translations.Add("hpbond", "Hpbond");
            translations.Add("eltype", "Eltype");
            translations.Add("hpdouble", "Hpdouble");
            translations.Add("hpname", "Hpname");
            translations.Add("hpisland", "Hpisland");
            translations.Add("iarrow", "Iarrow");
            translations.Add("isoclines", "Isoclines");
            translations.Add("hpscale", "比例样式");
            translations.Add("isolines", "模式等高线");
            translations.Add("hpspace", "图案间距");
            translations.Add("hpassoc", "图案相关");
            translations.Add("insert", "插入");
            translations.Add("hideobj", "隐藏物体");
            translations.Add("isoplane", "轴测面");
            translations.Add("insertobj", "插入物体");
            translations.Add("incluu", "包括");
            translations.Add("dtext", "文字");
            translations.Add("item", "项目");
            translations.Add("items", "项目");
            translations.Add("kwl", "关键字");
            translations.Add("donuttr", "环型器");
            translations.Add("lindis", "线性尺寸");
            translations.Add("lindim", "线性尺径");
            translations.Add("laydel", "Laydel");
            translations.Add("laywlck", "Laywlck");
            translations.Add("layoff", "Layoff");
            translations.Add("leng", "Leng");
            translations.Add("linedxf", "Linedxf");
            translations.Add("layiso", "分层等值");
            translations.Add("layon", "接通电源层");
            translations.Add("lengtop", "拉伸");
            translations.Add("lencmb", "拉伸");
            translations.Add("ltsc", "线型比例");
            translations.Add("ltscale", "线型比例");
            translations.Add("linemode", "线形模式");
            translations.Add("lwd", "线宽");
            translations.Add("linetype", "线型");
            translations.Add("list", "列表");
            translations.Add("leader", "引线");
            translations.Add("momentofinertia", "惯安");
            translations.Add("meas", "测重");
            translations.Add("totlen", "总长");
            translations.Add("mleaderalign", "多引线对正");
            translations.Add("mleader", "多引线");
            translations.Add("mleaderedit", "多引线编辑");
            translations.Add("mline", "多线");
            translations.Add("mlstyle", "多线样式");
            translations.Add("msh", "Msh");
            translations.Add("mslide", "Mslide");
            translations.Add("mspace", "Mspace");
            translations.Add("mstream", "");
            translations.Add("mtw", "");
        }

        /// <summary>
        /// Lower-cases the key with the current culture and returns its stored value, or the
        /// lower-cased key itself when there is no entry. For example, Translate("Circle") looks up
        /// "circle" and returns its stored string, while Translate("Foo") returns "foo". A null key
        /// throws NullReferenceException at ToLower.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Translate(string key)
        {
            key = key.ToLower();
            // The Hashtable indexer gives null for a missing key instead of throwing, and this
            // test relies on that.
            if(translations[key] != null)
            {
                return translations[key] as string;
            }
            // Unknown names fall back to their lower-cased form, so a caller never gets null back
            // for a non-null key.
            return key;
        }

        /// <summary>
        /// 利用文件中内容，初始化哈希表
        /// </summary>
        /// <param name="path"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void LoadFromFile(String path)
        {
            // Clearing first makes the file the only source of entries, so defaults added earlier
            // are dropped. A later AddDefaultEntries call then throws on any name the file also
            // loaded.
            translations.Clear();
            // Comma is the only field separator, and there is no quoting or escaping of it.
            String aaa = ",";
            char[] sss = aaa.ToCharArray();
            String[] strArr = null;

            // StreamReader reads UTF-8 unless the file starts with a byte-order mark for another
            // encoding. A missing file throws FileNotFoundException after the table has already
            // been cleared.
            System.IO.StreamReader sr = new System.IO.StreamReader(path);
            String line = "";
            List<String> strList = new List<String>();
            List<String> translationList = new List<String>();
            String translation;
            // ReadLine returns null only at end of file, which ends the loop.
            while ((line = sr.ReadLine()) != null)
            {
                // A line whose first character is # counts as a comment, but one with leading
                // spaces before the # does not.
                if (!line.StartsWith("#"))
                {
                    // The split returns at most 20 parts, and only a split into exactly two is
                    // used. "Circle,'Round'" gives two parts, while a line with no comma gives one
                    // and "a,b,c" gives three, so both of those are ignored.
                    strArr = line.Split(sss, 20);
                    if (strArr.Length == 2)
                    {
                        // Removes every $eoln$ marker and then every single quote, and key and
                        // value are both lower-cased. "Circle,'Round$eoln$'" is stored under key
                        // circle with value round.
                        translation = strArr[1].Replace("$eoln$", "");
                        translation = translation.Replace("'", "");       // 替换掉单引号
                        // Hashtable.Add throws on a duplicate key, so a name the file repeats
                        // (after lower-casing) is skipped and its first entry is kept.
                        if (!translations.ContainsKey(strArr[0].ToLower()))
                        {
                            translations.Add(strArr[0].ToLower(), translation.ToLower());
                            // strList and translationList grow in step, so index i in both names
                            // one stored pair, in the order the file gave them. The Hashtable
                            // itself keeps no order.
                            strList.Add(strArr[0].ToLower());
                            translationList.Add(translation.ToLower());
                        }
                    }
                }

            }
            // The reader is closed before the dump file is opened.
            sr.Close();

            // The file name is relative, so the dump lands in the current working directory.
            // StreamWriter with a path overwrites any earlier dump and writes UTF-8.
            System.IO.StreamWriter sw = new System.IO.StreamWriter("AutoLISP命令及英文全名.txt");
            for (int i = 0; i < strList.Count; i++)
            {
                // Writes each pair as an Add statement with verbatim string literals, in the same
                // form AddDefaultEntries uses. For example, the pair above becomes
                // translations.Add(@"circle",@"round");
                sw.WriteLine("translations.Add(@" + "\"" + strList[i] + "\"" + "," + "@" + "\"" + translationList[i] + "\"" + ");");
            }
            sw.Close();
        }
        #endregion
    }
}
