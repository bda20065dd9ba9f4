using System.Collections.Generic;
using norvoTia.Objects;

namespace norvoTia.Utility
{
    /// <summary>
    /// Builds a name tree over a list of entities through their Label, which holds the entity's
    /// tag or path: levels are joined by PathSeparator, parent first, e.g. "Exit Type/C4".
    /// </summary>
    public class ObjectConstruction<T> where T : sdBase
    {
        internal const char PathSeparator = '/';

        List<T> objects;

        public ObjectConstruction(List<T> objects)
        {
            this.objects = objects;
        }

        /// <summary>
        /// Puts every entity of the list under one parent: each label becomes the parent's name,
        /// dropping any levels it had, so calling it again with the same name gives the same tree.
        /// </summary>
        public void CreateParent(string name)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Label = name;
            }
        }
    }
}
