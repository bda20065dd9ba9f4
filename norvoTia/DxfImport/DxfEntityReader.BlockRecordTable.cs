	/*
	 * Writes a DXF block record table and a multiline style dictionary through a DxfWriter as
	 * group-code/value pairs, with the fixed strings taken from the resource string table.
	 * WriteBlockRecordTable writes a table header, then a record for each viewport, a record for
	 * each block not reserved in the area, and a record for each label, and finally a closing
	 * marker. IsSupportedVersion decides whether entity ids are drawn and whether subclass markers
	 * are written. WriteMlineStyleDictionary reads styles from the reader's own drawArea field,
	 * not from a parameter.
	 */
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using Export;
	using norvoTia.Main;
	using norvoTia.Objects;
	using norvoTia.View;

	namespace DxfImport
	{
		internal partial class DxfEntityReader
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void WriteBlockRecordTable(DxfWriter writer, sdDrawArea area)
			{
				writer.WriteStringValue(0, Resources.StringTable.GetString2(10342));
				writer.WriteStringValue(2, Resources.StringTable.GetString2(13846));
				if (this.IsSupportedVersion())
				{
					writer.NextEntityId();
				}
				if (this.IsSupportedVersion())
				{
					writer.WriteStringValue(100, Resources.StringTable.GetString2(10380));
				}
				writer.WriteIntValue(70, 1);
				List<sdViewport> viewports = area.GetAllViewports();
				// Viewport record names depend on position: index 0 gets its own name, index 1
				// uses the base name unchanged, and later indices append i - 2, so index 3 gives
				// the base name followed by 1.
				for (int i = 0; i < viewports.Count; i++)
				{
					string blockName = Resources.StringTable.GetString2(11090);
					if (i == 0)
					{
						blockName = Resources.StringTable.GetString2(14620);
					}
					else
					{
						if (i > 1 && i > 0)
						{
							blockName += (i - 2).ToString();
						}
					}
					viewports[i].WriteBlockBegin(this, writer, blockName);
				}
				IDictionaryEnumerator enumerator = area.Blocks.m_blocks.GetEnumerator();
				while (enumerator.MoveNext())
				{
					sdBlock block = enumerator.Value as sdBlock;
					// Blocks for which IsNameReserved returns true for this area get no record.
					if (!this.IsNameReserved(block.Name, area))
					{
						writer.WriteStringValue(0, Resources.StringTable.GetString2(13846));
						if (this.IsSupportedVersion())
						{
							int entityId = writer.NextEntityId();
							// The block's OwnerHandle becomes one less than the id just returned,
							// formatted with a format string from the resource table.
							block.OwnerHandle = (entityId - 1).ToString(Resources.StringTable.GetString2(14870));
						}
						if (this.IsSupportedVersion())
						{
							writer.WriteStringValue(100, Resources.StringTable.GetString2(10530));
							writer.WriteStringValue(100, Resources.StringTable.GetString2(14876));
						}
						writer.WriteStringValue(2, block.BlockName);
						writer.WriteIntegerCode(340, 0);
						writer.WriteStringValue(102, Resources.StringTable.GetString2(14920));
						writer.WriteStringValue(331, Resources.StringTable.GetString2(14940));
						writer.WriteStringValue(102, Resources.StringTable.GetString2(10852));
					}
				}
				// Label records hold only the label text as the name and a zero 340 value, without
				// the 102/331 groups that block records carry.
				for (int j = 0; j < area.LabelManager.Labels.Count; j++)
				{
					writer.WriteStringValue(0, Resources.StringTable.GetString2(13846));
					if (this.IsSupportedVersion())
					{
						writer.NextEntityId();
					}
					if (this.IsSupportedVersion())
					{
						writer.WriteStringValue(100, Resources.StringTable.GetString2(10530));
						writer.WriteStringValue(100, Resources.StringTable.GetString2(14876));
					}
					writer.WriteStringValue(2, area.LabelManager.Labels[j].Label);
					writer.WriteIntegerCode(340, 0);
				}
				writer.WriteStringValue(0, Resources.StringTable.GetString2(10422));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void WriteMlineStyleDictionary(DxfWriter writer)
			{
				writer.WriteStringValue(0, Resources.StringTable.GetString2(10790));
				writer.WriteStringValue(5, Resources.StringTable.GetString2(12016));
				writer.WriteStringValue(102, Resources.StringTable.GetString2(10814));
				writer.WriteStringValue(330, Resources.StringTable.GetString2(10846));
				writer.WriteStringValue(102, Resources.StringTable.GetString2(10852));
				writer.WriteStringValue(330, Resources.StringTable.GetString2(10846));
				writer.WriteStringValue(100, Resources.StringTable.GetString2(10858));
				writer.WriteStringValue(281, Resources.StringTable.GetString2(4816));
				// Each style name (code 3) is paired with that style's handle (code 350), in list
				// order; with no styles, only the header groups are written.
				for (int i = 0; i < this.drawArea.MlineStyles.MLineStyles.Count; i++)
				{
					writer.WriteStringValue(3, this.drawArea.MlineStyles.MLineStyles[i].Style);
					writer.WriteIntegerCode(350, this.drawArea.MlineStyles.MLineStyles[i].handle);
				}
			}
		}
	}
