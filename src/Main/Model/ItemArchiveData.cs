using System.Collections.Generic;
using UnityEngine;

namespace Game.Main.Model
{
	/// <summary>
	/// The saved state of one placed item. BaseItem.CreateBasicData builds it for a new item,
	/// BaseItem.UnpackData from a saved record (the JSON keys are noted per field), and the items
	/// write it back in PackData.
	/// </summary>
	public class ItemArchiveData
	{
		public ItemData itemData;
		/// <summary>Unique index of the item ("0"); -1 until Scene issues one.</summary>
		public int index;
		/// <summary>The map the item belongs to ("54"); 0 in the storage box.</summary>
		public int mapId;
		/// <summary>World position ("2", "3").</summary>
		public float x;
		public float y;
		/// <summary>0 scene layer, 1 distant layer, 9 storage box ("4").</summary>
		public int layer;
		/// <summary>Facing: 1 or -1 ("5").</summary>
		public int dirX;
		/// <summary>Index of the item that produced this one, 0 if none ("6").</summary>
		public int createParentIndex;
		/// <summary>Indexes of the items this one produced ("7").</summary>
		public List<int> createIndexs = new List<int>();
		public bool forceStand;
		/// <summary>Children by depth ("9" to "12"); null when there are none.</summary>
		public List<ChildNodeData> frontNodes;
		public List<ChildNodeData> aheadNodes;
		public List<ChildNodeData> behindNodes;
		public List<ChildNodeData> backNodes;
		/// <summary>Script state ("33").</summary>
		public int state;
		/// <summary>Model offset of sliding items ("34", "39").</summary>
		public float modelX;
		public float modelY;
		/// <summary>Script values ("35" to "38", "40", "41").</summary>
		public int intParam1;
		public int intParam2;
		/// <summary>Script list ("48"); null when empty.</summary>
		public List<int> intList;
		/// <summary>Floating in water ("49" to "53").</summary>
		public float floatValue;
		public float floatY;
		public float floatRange;
		public float waterHeight;
		public float waterY;
		/// <summary>Non-zero when the item rides an elevator ("56"), at elevatorX/Y ("57", "58").</summary>
		public byte inElevator;
		public float elevatorX;
		public float elevatorY;
		/// <summary>The item was placed on a platform at the local placeX/placeY ("61" to "63").</summary>
		public bool resetPlace;
		public float placeX;
		public float placeY;
		/// <summary>Character looks ("13" to "23", "55").</summary>
		public int headId;
		public int hairId;
		public int bodyId;
		public int topsId;
		public int topsIconId;
		public int pantsId;
		public int shoesId;
		public int browId;
		public int eyeId;
		public int noseId;
		public int mouthId;
		public int featureId;
		public int tyreId;
		public Color32 hairColor;
		public Color32 bodyColor;
		public Color32 paintColor;
		/// <summary>Paint board pixels, kept apart in SaveManager.paintBoard.</summary>
		public byte[] pixels;
		/// <summary>A character's position on the map ("59", "60").</summary>
		public float mapX;
		public float mapY;
		public int colorR;
		public int colorG;
		public int colorB;
	}
}
