using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using LayerNameConverters;
using norvoTia.Main;

namespace ArrowConverters
{
	/// <summary>
	/// Offers the block names of the drawing, sorted, in the Properties window drop-down of a
	/// dimension arrow block.
	/// </summary>
	internal class ArrowBlockConverter : TypeConverter
	{
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> names = new List<string>();
			sdDrawArea draw = LayerNameConverter.GetDrawArea(context);
			if (draw != null && draw.Blocks != null)
			{
				foreach (DictionaryEntry entry in draw.Blocks.m_blocks)
				{
					names.Add(entry.Key.ToString());
				}
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);
			return new StandardValuesCollection(names.ToArray());
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
