/*
 * Holds the start and end arrow block names read for one dimension, and later copies them onto
 * that dimension once the drawing's block table can be searched. ResolveArrowBlocks looks each
 * name up with drawArea.Blocks.Find. Only a name that finds a block sets ArrowBlock1 or
 * ArrowBlock2, and a missing block leaves that arrow as it was.
 */
namespace DxfImport
{

    using LicenseKeyProvider = Licensing3.LicenseKeyProvider;
    using sdDimBase = norvoTia.Objects.sdDimBase;

    [global::System.ComponentModel.LicenseProviderAttribute(typeof(LicenseKeyProvider))]
    internal class DimensionArrowBlocks
    {

        public string StartBlockName = "";
        public string EndBlockName = "";
        public sdDimBase Dimension;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DimensionArrowBlocks(string startBlockName, string endBlockName, sdDimBase dimension)
        {
            this.StartBlockName = startBlockName;
            this.EndBlockName = endBlockName;
            this.Dimension = dimension;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static DimensionArrowBlocks()
        {
            // Validate throws when no license is granted, which makes the type unusable from then
            // on.
            global::System.ComponentModel.LicenseManager.Validate(typeof(DimensionArrowBlocks));
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ResolveArrowBlocks(norvoTia.Main.sdDrawArea drawArea)
        {
            norvoTia.Objects.sdBlock block;
            block = drawArea.Blocks.Find(StartBlockName);
            if (block != null)
            {
                // Stores the found block's own Name rather than the stored StartBlockName string.
                Dimension.ArrowBlock1 = block.Name;
            }
            // The second lookup runs whether or not the first one found a block.
            block = drawArea.Blocks.Find(EndBlockName);
            if (block != null)
            {
                Dimension.ArrowBlock2 = block.Name;
            }
        }
    }
}
