/*
 * Contract letting an object be assigned an sdDimStyle through SetDimStyle.
 */
using norvoTia.SymbolTable;

namespace norvoTia.Interface
{
    public interface IDimension
    {
        void SetDimStyle(sdDimStyle ds);
    }
}
