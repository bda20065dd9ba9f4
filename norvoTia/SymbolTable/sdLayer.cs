/*
 * Holds one drawing layer: its name, frozen and locked flags, line weight, line type, color, and a
 * hashtable of the entities placed on it, keyed by the entity itself. The setters for weight, line
 * type, frozen and locked push the layer's value down to its member entities, with weight and line
 * type going only to entities set ByLayer. The layer reaches the drawing through parent and its
 * drawArea, which Name, LineTypeStr, Frozen, Purged and deserialization all depend on. Serialize
 * and Deserialize write and read a versioned binary record, ExportDxf writes a DXF layer table
 * entry, and Release detaches the layer.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

using norvoTia.Constants;
using norvoTia.Professional.Misc;
using norvoTia.Objects;
using norvoTia.SymbolTable.Collections;
using norvoTia.External.Rendering;
using norvoTia.Main;

namespace norvoTia.SymbolTable
{
	/// <summary>
	/// 圖層
	/// </summary>	
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]  
	[TypeConverter(typeof(ExpandableObjectConverter))]  
	public class sdLayer
	{		
		private bool purged;
		/// <summary>
		/// 圖層的集合物件
		/// </summary>
		public sdLayers parent;		
		
		/// <summary>
		/// Entity membership table; each entity is stored as both key and value, so the table works
		/// as a set.
		/// </summary>
		internal System.Collections.Hashtable objects;
		
		private System.Drawing.Color backColor;

		private bool frozen;
		internal float[] colorComponents;
		internal string layerName;
		internal bool locked;
		internal LineWeightEnum lineWeight;
		internal sdLineType lineType;
		private string lineTypeName;		
		private sdColor lineColor;
		internal bool isPlottable;


		/// <summary>
		/// 線寬
		/// </summary>
		[Category("\t\t\t\t\t\t\t\t\t\tGeneral")]
		public LineWeightEnum LineWeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return this.lineWeight;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				//這一行是圖形圖層圖素共用
				this.lineWeight = value;
				// The pen width is the ratio times the enum's integer value; with a ratio r and a
				// weight whose value is 50, each ByLayer entity gets 50·r.
				this.ApplyLayerWeight(LineWeightManipulate.LineWeightRatio * (int)this.lineWeight);
			}
		}

		/// <summary>
		/// 圖層名稱
		/// </summary>		
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return layerName;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				if(this.parent == null) return;

				// The rename only goes ahead when the parent collection holds no layer under the
				// new name; otherwise, or with no parent, the name stays as it was. The string-table
				// entry 3172 layer keeps its name, since the DXF export looks it up by that name.
				// The collection is keyed by name, so the layer moves to its new key, and the
				// drawing's active layer name follows when this is the active layer.
				sdLayer existing = this.parent.Layers[value] as sdLayer;
				if(existing != null || layerName == Resources.StringTable.GetString2(3172))
				{
					return;
				}
				this.parent.Layers.Remove(layerName);
				layerName = value;
				this.parent.Layers.Add(layerName, this);
				if(this.parent.drawArea.ActiveLayer == this) this.parent.drawArea.ActiveLayerStr = layerName;
			}
		}

		/// <summary>
		/// 線顏色 
		/// </summary>
		public virtual sdColor LineColor
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return lineColor;
			}	
	
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				
			}
		}

		/// <summary>
		/// 線型 
		/// </summary>
		[TypeConverter(typeof(Converters.PropertyValue.PropertyValueConverter))]	
		public sdLineType LineType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return lineType;
			}	
	
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				this.lineType = value;
			}
		}	
		/// <summary>
		/// 線型的字串  
		/// </summary>	
		public string LineTypeStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return this.lineType.DisplayName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				// Two string-table names are ignored outright, so they never replace the current
				// line type.
				if(value == Resources.StringTable.GetString2(10662)) return;
				if(value == Resources.StringTable.GetString2(10626)) return;
				sdDrawArea drawArea = this.parent.drawArea;
				// Without a draw area there is no line-type table to resolve against, so only the
				// name is remembered.
				if(drawArea == null)
				{
					this.lineTypeName = value;
					return;
				}
				if(this.lineType != null)
				{
					if(this.lineTypeName == value) return;	//速度考量

					// A name absent from the drawing's line-type table leaves both the name and
					// the line type unchanged.
					int index = drawArea.LineTypes.IndexOfName(value);
					if(index >= 0)
					{
						this.lineTypeName = value;

						//	變動在其範圍內所有此圖形
						sdLineType found = drawArea.LineTypes.LineTypeList[index];
						// The found definition is copied into the layer's own instance rather than
						// replacing the reference, and then ByLayer entities are notified.
						this.lineType.CopyFrom(found);
						this.ApplyLayerLineType(this.lineType);
					}	
				}
				else
				{
					// On first assignment the layer gets its own line type. An unknown name falls
					// back to the drawing's entry matching that new instance's default name.
					this.lineType = new sdLineType(this);
					this.lineTypeName = value;
					int index = drawArea.LineTypes.IndexOfName(value);

					if(index >= 0)
					{
						this.lineTypeName = value;						
						sdLineType found = drawArea.LineTypes.LineTypeList[index];
						this.lineType.CopyFrom(found);
					}
					else
					{
						this.lineTypeName = this.lineType.Name;
						sdLineType found = drawArea.LineTypes.Find(this.lineTypeName);
						this.lineType.CopyFrom(found);
					}
					this.ApplyLayerLineType(this.lineType);
				}
			}
		}

		/// <summary>
		/// 設置圖素的某個屬性是否凍結
		/// </summary>
		public bool Frozen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return frozen;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				// The flag is stored before the entities are updated. The redraw afterwards
				// requires parent and its drawArea to be set.
				this.frozen = value;				
							
				IDictionaryEnumerator enumerator = this.objects.GetEnumerator();
				while(enumerator.MoveNext())
				{
					sdBase ent = enumerator.Value as sdBase;
					ent.Frozen = value;
				}
				this.parent.drawArea.Regen();
			}
		}

		/// <summary>
		/// 設置圖素的某個屬性是否鎖定
		/// </summary>
		public bool Locked
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return locked;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]set
			{
				this.locked = value;
				// Locking has no redraw, unlike Frozen; it only copies the flag to every member
				// entity.
				IDictionaryEnumerator enumerator = this.objects.GetEnumerator();
				while(enumerator.MoveNext())
				{
					sdBase ent = enumerator.Value as sdBase;				
					ent.Locked = value;
				}
			}
		}	
		
		/// <summary>
		/// 屬於此變數的所有物件的內部變數
		/// </summary>
		public Hashtable ObjList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				// Returns a shallow copy of the table, so adding to or removing from the result
				// does not change the layer's membership.
				return new System.Collections.Hashtable(this.objects);
			}
		}

		/// <summary>
		/// 傳回此圖層的字串表示式
		/// </summary>
		/// <returns>圖層名稱</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return this.Name;
		}
		
        /// <summary>
        /// 清除圖層的定義
        /// </summary>
		public bool Purged
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get
			{
				return this.purged;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]set
			{					
				// The line type's IsEnabled follows the value, and so does that of the drawing's
				// line type with the same name, when the drawing has one.
				this.purged = value;								

				//設為使用中
				this.lineType.IsEnabled = value;

				sdLineType found = this.parent.drawArea.LineTypes.Find(this.lineType.Name);
				if(found != null)
				{
					found.IsEnabled = value;
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdLayer(sdLayers pa)
		{
			this.objects = new System.Collections.Hashtable();
			backColor = new System.Drawing.Color();
			// Red, green, blue and alpha of the background, each scaled to the range 0 to 1; white
			// gives {1, 1, 1, 1}.
			colorComponents = new float[4];
			lineType = new sdLineType(this);

			this.parent = pa;			

			this.backColor = System.Drawing.Color.FromArgb(255, 255, 255, 255);
			this.colorComponents[0] = backColor.R / 255.0f;
			this.colorComponents[1] = backColor.G / 255.0f;
			this.colorComponents[2] = backColor.B / 255.0f;
			this.colorComponents[3] = backColor.A / 255.0f;

			this.frozen = false;
			this.lineColor = new sdColor(this);
			// New layers start with color index 7 and default to not frozen.
			this.lineColor.ColorIndex = 7;
		}	

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sdLayer()
		{
			// Runs once, before the first use of the type, so creating any layer first requires a
			// valid license.
			LicenseManager.Validate(typeof(sdLayer));
		}
	
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyLayerWeight(float inRatio)
		{			
			System.Collections.IDictionaryEnumerator enumerator = this.objects.GetEnumerator();
			while(enumerator.MoveNext())
			{
				sdBase ent = enumerator.Value as sdBase;
				// Entities with an explicit weight keep their own pen width; only ByLayer ones
				// follow the layer.
				if(ent.LineWeight == LineWeightEnum.ByLayer)
				{
					ent.PenWidth = inRatio;
					ent.NotifyFrozenChanged();
				}
			}	
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyLayerLineType(sdLineType inLineType)
		{			
			System.Collections.IDictionaryEnumerator enumerator = this.objects.GetEnumerator();
			while(enumerator.MoveNext())
			{
				sdBase ent = enumerator.Value as sdBase;
				// Only entities whose line type is ByLayer are notified of the change, both as
				// changed and as frozen-changed.
				if(ent.LineTypePtr.ByLineType == ByType.ByLayer)
				{
					ent.LineTypePtr.ByLineType =ByType.ByLayer;
					ent.NotifyChanged();
					ent.NotifyFrozenChanged();
				}
			}	
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddObject(sdBase inEnt)
		{
			// A ByLayer entity takes the layer's current RGB color when it joins. Later layer
			// color changes are not pushed from here.
			if(inEnt.LineColor.ByColor == ByType.ByLayer)
			{
				inEnt.LineColor.RGBColor = this.LineColor.RGBColor;
			}
						
			// Hashtable.Add throws ArgumentException if the same entity is added twice.
			this.objects.Add(inEnt, inEnt);
			// New members inherit the layer's current frozen and locked state.
			inEnt.Frozen = this.Frozen;
			inEnt.Locked = this.Locked;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearObjects()
		{
			this.objects.Clear();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RemoveObject(sdBase inEnt)
		{							
			// Returns true whether or not the entity was in the table.
			if(this.objects != null) 
					this.objects.Remove(inEnt);	
			return true;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Render(IRenderer render)
		{
		}


		/// <summary>
		/// 序列化圖層
		/// </summary>
		/// <param name="br">序列化的串流</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Serialize(System.IO.BinaryWriter br) 
		{
			//版本號
			int version = 1;
			// The write order is version, name, frozen, color, line type, plottable flag, and must
			// match what DeserializeVersion1 reads.
			br.Write(version);
			br.Write(this.Name);
			br.Write(Frozen);
			this.LineColor.Serialize(br);
			this.LineType.Serialize(br);
			br.Write(this.isPlottable);
		}

		/// <summary>
		/// 還原調整過的圖素 辦理版本控制
		/// </summary>
		/// <param name="reader">序列化原串流</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void Deserialize(System.IO.BinaryReader reader)
		{
			//版本號
			int version = reader.ReadInt32();

			// Only version 1 is understood. Any other number throws, leaving the layer partly
			// read.
			switch(version)
				{
				case 1:													
					this.DeserializeVersion1(reader);
					break;
								
				default:
					throw new Exception(Resources.StringTable.GetString2(16));
				}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion1(System.IO.BinaryReader reader)
	    {						
			//名稱
			this.layerName = reader.ReadString();
			
			//凍結
			this.Frozen = reader.ReadBoolean();
		
			//色彩
			LineColor.Deserialize(reader);

			//線型
			LineType.Deserialize(reader);
			// The drawing's own line type of the same name is copied into the layer's own line
			// type, as LineTypeStr does. A name not in the drawing keeps the line type just read.
			LineType.CopyFrom(parent.drawArea.LineTypes.Find(LineType.Name));

			this.isPlottable = reader.ReadBoolean();
		}
		
		/// <summary>
		/// 匯出圖層至 DXF
		/// </summary>
		/// <param name="sw">輸出的串流</param>
		/// <param name="writer">DXF 寫入器</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ExportDxf(StreamWriter sw, Export.DxfWriter writer) 
		{		
			// A layer whose lower-cased name matches this string-table entry is left out of the
			// export.
			if(this.Name.ToLower() == Resources.StringTable.GetString2(19934))
			{
				return;
			}
			
			// Group code 0 starts the table record, followed by a new handle from the writer and
			// two subclass markers with group code 100.
			writer.WriteStringValue(0, Resources.StringTable.GetString2(10502));
			writer.NextEntityId();

			writer.WriteStringValue(100, Resources.StringTable.GetString2(10530));
			writer.WriteStringValue(100, Resources.StringTable.GetString2(19956));

			//Name + 名稱
			writer.WriteStringValue(2, this.Name);
			
			// Group code 70 holds the layer flags; bit 1 marks the layer as frozen.
			if(this.Frozen)
			{
				//凍結
				writer.WriteIntValue(70, 1);
			}
			else
			{
				//未凍結
				writer.WriteIntValue(70, 0);
			}

			//Write layer color
			sw.WriteLine(Resources.StringTable.GetString2(11242)); //color
			// The color and line-type pairs go straight to the stream as a code line and then a
			// value line. The RGB color is mapped back to an index against the drawing.
			int value = DxfImport.DxfEntityReader.GetColorIndex(this.LineColor.RGBColor, this.parent.drawArea);
			sw.WriteLine(value.ToString());				

			//Write layer line type
			sw.WriteLine(Resources.StringTable.GetString2(11002));
			sw.WriteLine(this.lineType.Name);

			// For one particular layer name, a group 290 value is also written.
			if(this.Name == Resources.StringTable.GetString2(20000))
			{
				writer.WriteStringValue(290, Resources.StringTable.GetString2(3172));
			}

			//線寬
			writer.WriteIntValue(370, (int)this.LineWeight);

			writer.WriteStringValue(390, Resources.StringTable.GetString2(15490));		

		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Release()
		{
			// After release, members that use parent, objects or lineType can no longer be used.
			this.parent = null;
			if(this.objects != null)
			{
				this.objects.Clear();
			}
			this.objects = null;
			this.lineType = null;
			this.colorComponents = null;
			this.layerName = Resources.StringTable.GetString2(1750);
		}
	}
}
