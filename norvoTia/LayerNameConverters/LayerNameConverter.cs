using System.Collections.Generic;
using System.ComponentModel;
using LayerStyling;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.SymbolTable;

namespace LayerNameConverters
{
	/// <summary>
	/// Offers the layer names of the drawing in the Properties window drop-down of a layer name.
	/// </summary>
	internal class LayerNameConverter : TypeConverter
	{
		/// <summary>
		/// Drawing of the object being edited: an entity, a layer style, the drawing area itself,
		/// or the first object of a multiple selection.
		/// </summary>
		internal static sdDrawArea GetDrawArea(ITypeDescriptorContext context)
		{
			if (context == null)
			{
				return null;
			}
			object instance = context.Instance;
			object[] many = instance as object[];
			if (many != null && many.Length > 0)
			{
				instance = many[0];
			}
			if (instance is sdBase)
			{
				return (instance as sdBase).document;
			}
			if (instance is LayerStyle)
			{
				return (instance as LayerStyle).DrawArea;
			}
			return instance as sdDrawArea;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> names = new List<string>();
			sdDrawArea draw = GetDrawArea(context);
			if (draw != null && draw.Layers != null)
			{
				List<sdLayer> layers = draw.Layers.GetSortLayer();
				for (int i = 0; i < layers.Count; i++)
				{
					names.Add(layers[i].Name);
				}
			}
			return new StandardValuesCollection(names.ToArray());
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
