/*
 * Keeps one line type on behalf of an owner object, which may be a block, a drawing entity or a
 * layer, and fills it in from a ByType mode. SetByType stores the mode first. For by-block or
 * by-layer modes it then copies the line type from the owning block, from an entity's parent
 * block, or from an entity's layer. GetLineType fills in the first line type of the owner's
 * drawing when none has been stored, and caches that choice. The static constructor runs a license
 * check before the type can be used.
 */
using norvoTia.Constants;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

namespace Helpers2
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class LineTypeResolver
    {
        /// <summary>
        /// Set only by the constructor here. Its runtime type decides which branch SetByType and
        /// GetLineType take, and an owner of any other type leaves the line type untouched.
        /// </summary>
        internal object Owner;
        private sdLineType lineType;
        private ByType byType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ByType GetByType()
        {
            return this.byType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetByType(ByType value)
        {
            // Stored before any branch, so the mode is kept even when a branch below returns early
            // or finds nothing to copy.
            byType = value;
            if (value == ByType.ByBlock)
            {
                // Block owners are tested before sdBase, so a block owner always takes this
                // branch.
                if (Owner is sdBlock)
                {
                    sdBlock block = Owner as sdBlock;
                    sdLineType blockLineType = block.LineTypePtr;
                    block.SetLineTypeAndRefresh(blockLineType);
                    this.lineType = block.LineTypePtr;
                }
                else if (Owner is sdBase)
                {
                    sdBase entity = Owner as sdBase;
                    // Only a parent that is an sdBlock counts; any other parent leaves both the
                    // entity and the cached line type unchanged.
                    sdBlock parentBlock = (object)entity.parentObject as sdBlock;
                    if (parentBlock != null)
                    {
                        entity.LineTypePtr = parentBlock.LineTypePtr;
                        this.lineType = parentBlock.LineTypePtr;
                    }
                }
            }
            else if (value == ByType.ByLayer)
            {
                if (Owner is sdBlock)
                {
                    sdBlock block = Owner as sdBlock;
                    block.SetLineTypeAndRefresh(block.LineTypePtr);
                    this.lineType = block.LineTypePtr;
                }
                else if (Owner is sdBase)
                {
                    sdBase entity = Owner as sdBase;
                    // Without a layer the method returns with the new mode stored but the previous
                    // line type kept.
                    if (entity.LayerPtr == null)
                    {
                        return;
                    }
                    this.lineType = entity.LayerPtr.LineType;
                }
            }
            else if (value == 0 && this.lineType == null)
            {
                // A mode whose numeric value is zero only seeds a default when no line type exists
                // yet, taking entry 0 of the document's list.
                sdBase entity = Owner as sdBase;
                if (entity != null && entity.document != null)
                {
                    this.lineType = entity.document.LineTypes.LineTypeList[0];
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public sdLineType GetLineType()
        {
            if (this.lineType == null)
            {
                norvoTia.Main.sdDrawArea drawArea = null;
                if (Owner is sdBase)
                {
                    drawArea = (Owner as sdBase).document;
                }
                if (Owner is sdLayer)
                {
                    // A layer owner reaches its draw area through its parent.
                    drawArea = (Owner as sdLayer).parent.drawArea;
                }
                // When neither owner kind applies or the list is missing, null is returned and the
                // next call tries the lookup again.
                if (drawArea != null && drawArea.LineTypes != null)
                {
                    this.lineType = drawArea.LineTypes.LineTypeList[0];
                }
            }
            return this.lineType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetLineType(sdLineType value)
        {
            // Replaces the cached line type directly and leaves the stored mode as it is.
            this.lineType = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LineTypeResolver(object ptr)
        {
            this.Owner = ptr;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LineTypeResolver()
        {
            // LicenseManager.Validate throws when no valid license is found, which makes the type
            // initializer fail and every later use of the class throw.
            LicenseManager.Validate(typeof(LineTypeResolver));
        }
    }
}
