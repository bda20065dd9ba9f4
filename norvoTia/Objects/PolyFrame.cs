using norvoTia.Utility;

namespace norvoTia.Objects
{
    /// <summary>
    /// A closed outline: a polyline whose last vertex joins the first, so its points (VertexList)
    /// frame an area.
    /// </summary>
    public class PolyFrame : sdPolyline
    {
        public PolyFrame()
        {
            Closed = true;
        }

        /// <summary>
        /// Adds a level named name below the frame's place in the name tree its Label holds (see
        /// ObjectConstruction): "Exit Type" becomes "Exit Type/C4"; an unlabelled frame gets name.
        /// </summary>
        public void CreateChild(string name)
        {
            Label = string.IsNullOrEmpty(Label) ? name : Label + ObjectConstruction<sdBase>.PathSeparator + name;
        }
    }
}
