using System.Collections.Generic;
using UnityEngine;

namespace Game.Main.Model
{
	/// <summary>
	/// The config row of one item id. The fields stand in the order SceneModel.ParseItemConfig
	/// reads them from the binary item config, each with the type its reader returns.
	/// </summary>
	public class ItemData
	{
		public int id;
		/// <summary>Item category (ItemTypeConst): 1 character, 3 coat hanger, 4 tops, 5 pants...</summary>
		public byte type;
		/// <summary>0 scene layer, 1 distant layer.</summary>
		public byte layer;
		public string name;
		/// <summary>Model prefab name, loaded from PathConst.MODEL + model.</summary>
		public string model;
		public float scale;
		/// <summary>Picks the item script that Scene.InitItem adds.</summary>
		public byte scriptType;
		public bool canEat;
		public bool canSit;
		/// <summary>1 sits on SitPoint, 2 takes any number of sitters, otherwise one.</summary>
		public byte sitType;
		/// <summary>Non-zero when characters can lie on the item.</summary>
		public byte lieType;
		/// <summary>The place type that platforms match against canPlaceTypes; 0 cannot be placed.</summary>
		public int placeType;
		/// <summary>0 places children on the Platform surfaces, 1 on the single Platform/Point.</summary>
		public int placeAttachType;
		/// <summary>The DepthType given to children placed on this item.</summary>
		public int placeSortType;
		public int[] canPlaceTypes;
		public int placeAmount;
		public byte checkDirType;
		public bool canDrag;
		public float dragX;
		public float dragY;
		public int dragAngle;
		public string dragEfc;
		public string[] dragSound;
		public string effect;
		public string[] clickSound;
		public string[] quicklyClickSound;
		public bool canHold;
		public float holdX;
		public float holdY;
		public int holdAngle;
		public bool holdFlip;
		public bool canPutHead;
		public float putHeadX;
		public float putHeadY;
		public int putHeadAngle;
		public bool hideHair;
		public bool canPutFace;
		public float putFaceX;
		public float putFaceY;
		public int putFaceAngle;
		public bool canPutBody;
		public float putBodyX;
		public float putBodyY;
		public int putBodyAngle;
		public bool canDestroy;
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
		public int normalAngle;
		/// <summary>Place types of parents that give the item another angle (spelled as in the config).</summary>
		public int[] parentAngleTyes;
		/// <summary>The angle for each entry of parentAngleTyes, by index.</summary>
		public int[] parentAngles;
		public Color32 hairColor;
		public Color32 bodyColor;
		public Color32 color;
		public string scriptParams;
		public int[] createIds;
		public int createAmount;
		public int changeId;
		public byte tyreId;
		public int state;
		public bool canFlip;
		public bool canBurn;
		public bool forceStand;
		public bool collForceFront;
		/// <summary>0 floats, 1 sinks under the water, 2 starts afloat (GameConst).</summary>
		public byte floatType;
		public float floatWaterHeight;

		/// <summary>
		/// The recipes this item takes part in. Not in the config: Scene sets it while loading the
		/// models, from SceneModel.GetComposeData.
		/// </summary>
		public List<ComposeData> composeData;
	}
}
