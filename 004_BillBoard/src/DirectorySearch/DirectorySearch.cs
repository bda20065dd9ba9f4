/*
 * Holds the data for a selectable floor area, namely a 2D outline, its scene objects and a colour,
 * plus helpers for naming and colouring areas. DirBase takes its colour from DirColor when
 * constructed, adds its objects to a draw area in Draw, and keeps outline and objects together in
 * Move.
 */
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using System;
using System.Collections.Generic;
namespace DirectorySearch
{
    public class Utils
    {
        /// <summary>
        /// Pads with one leading zero below 10: 1 gives "01", and 12 gives "12".
        /// </summary>
        public static String Make2Digits(int num)
        {
            string ret = (num < 10 ? "0" : "") + num;
            return ret;
        }
    }
    public sealed class DirColor
    {
        public static List<norvoTia.External.Rendering.ColorValue> colors = new List<norvoTia.External.Rendering.ColorValue>();
        /// <summary>
        /// Chooses by the current size of colors: 0 gives blue, 5 red, and 8 or more white. The
        /// method does not add to colors, so the choice changes only when entries are added
        /// elsewhere.
        /// </summary>
        public static norvoTia.External.Rendering.ColorValue GenerateNextColor()
        {
            int i = colors.Count;
            norvoTia.External.Rendering.ColorValue c = null;
            switch (i)
            {
                case 0:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Blue);
                        break;
                    }
                case 1:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Green);
                        break;
                    }
                case 2:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Cyan);
                        break;
                    }
                case 3:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Orange);
                        break;
                    }
                case 4:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Yellow);
                        break;
                    }
                case 5:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Red);
                        break;
                    }
                case 6:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.PaleGreen);
                        break;
                    }
                case 7:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.Salmon);
                        break;
                    }
                default:
                    {
                        c = new norvoTia.External.Rendering.ColorValue(System.Drawing.Color.White);
                        break;
                    }
            }
            return c;
        }
    }
    public sealed class DirBase
    {
        
        private string name;
        /// <summary>
        /// Outline of the area; SelectDir removes its collinear points and extrudes a shrunk copy.
        /// </summary>
        public Polygon poly = new Polygon();
        public sdBase deco;
        public System.Drawing.Color color = System.Drawing.Color.White;
        /// <summary>
        /// Scene objects that make up the area; a click selects the area when the picked object is
        /// in this list.
        /// </summary>
        public List<sdBase> objs = new List<sdBase>();
       
        /// <summary>
        /// Each new area takes its colour from DirColor, including one made by Dup before Dup
        /// overwrites its colour.
        /// </summary>
        public DirBase()
        {
            color = DirColor.GenerateNextColor().ToSystemColor();
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// Sets the line colour of every object in objs; the outline is untouched.
        /// </summary>
        public void ApplyColor(System.Drawing.Color c)
        {
            foreach (var w in objs)
            {
                {
                    w.LineColor.FromSystemColor(c);
                }
            }
        }
        /// <summary>
        /// Copies the name, colour and outline points; objs and deco are not copied, so the copy
        /// has nothing to draw or pick until objects are added.
        /// </summary>
        public DirBase Dup()
        {
            DirBase ret = new DirBase();
            ret.name = this.name;
            ret.color = this.color;
            foreach (var w in poly.profile)
            {
                ret.poly.Add(w);
            }
            return ret;
        }
        /// <summary>
        /// Adds every non-text object to draw's entities; text objects are not added but
        /// repositioned, with an offset of 0.2 in z and an angle built from a, which Form1 passes
        /// as 0.
        /// </summary>
        public void Draw(norvoTia.Main.sdDrawArea draw, double a)
        {
            foreach (var w in this.objs)
            {
             
                if (w is sdText)
                {
                    Point3D ses = new Point3D(0, 0, 0.2);
                    norvoTia.sdGeometry.Angle3D rotate = new Angle3D(true,0, a, 0);
                    sdText td = w as sdText;
                    td.SetPosition(rotate, ses);
                }
                else
                    draw.Entities.Add(w);
            }
        }
        /// <summary>
        /// Each object gets SetPosition with the default angle and p, and the outline is moved by
        /// p's 2D part, so the extrusion SelectDir builds from poly stays over the moved face.
        /// </summary>
        public void Move(Point3D p)
        {
            foreach (var w in this.objs)
            {
                w.SetPosition(new Angle3D(true), p);
            }
            poly.Move(new Point2D(p));
        }
    }
}
