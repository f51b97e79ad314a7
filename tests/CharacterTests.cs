/*
 * Drives the game through pointer commands in world coordinates, then checks the state that items
 * and characters end in. Do formats each command for Harness.Command. Hold presses, pans the
 * camera when the target is off screen and steps the pointer there, but leaves it pressed, so each
 * caller must later send up itself, as Drag does. DragTo, Walk and HoldAt grip an item at the
 * collider centre of its model and offset the drop point so the item's middle or its transform
 * lands on the target. Every test begins with Place and then looks up items by id through Item and
 * Chr.
 */
using System.Globalization;
using System.Linq;
using Game.Component;
using Game.Component.Character;
using Game.Main.Model;
using Game.Main.View;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
	/// <summary>
	/// Characters through the mouse: dress, hold, wear, sit, lie, eat, faces and limbs, and the
	/// grooming machines of the salon (place 3); then the rules they rest on.
	/// </summary>
	public class CharacterTests
	{
		/// <summary>
		/// Item ids of the characters; 104 appears unnamed in one sit case.
		/// </summary>
		private const int GIRL = 100, BOY = 101, MOM = 102, KID = 103, SURFER = 105, DAD = 106;

		/// <summary>
		/// A plain cast of whatever Item returns: an id with no item gives null, and an item that
		/// is not a CharacterItem throws InvalidCastException.
		/// </summary>
		private static CharacterItem Chr(int id)
		{
			return (CharacterItem)Item(id);
		}

		/// <summary>
		/// Counts every item of script type 14 whose data id matches, so loose copies of one
		/// clothing id each count; the dress test goes from 1 to 2.
		/// </summary>
		private static int Clothes(int id)
		{
			return Scene.Instance.GetItemsByScriptType(14).Count(i => i.itemData.id == id);
		}

		/// <summary>
		/// The world centre of the collider on t.
		/// </summary>
		private static Vector2 Mid(Transform t)
		{
			// Takes bounds.center of the Collider2D on t, and the return drops its z through the
			// implicit Vector3 to Vector2 conversion.
			return t.GetComponent<Collider2D>().bounds.center;
		}

		private static void Do(string command, Vector2 p)
		{
			// The invariant culture keeps a dot as the decimal mark, so a move to (7.35, -1)
			// becomes the text "move 7.35 -1" on any machine.
			Harness.Command(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, p.x, p.y));
		}

		/// <summary>
		/// Pans the view by dragging the empty sky until x is in its middle (as far as the place's
		/// ends let it).
		/// </summary>
		private static void View(float x)
		{
			// The target is clamped to 5.12 and 15.36, the furthest the camera's x is taken to
			// reach, and the loop ends within 0.05 of it or after five drags.
			for (int i = 0; i < 5 && Mathf.Abs(Mathf.Clamp(x, 5.12f, 15.36f) - CameraX()) > 0.05f; i++)
			{
				// Each drag pans at most 4.5 units, and the pointer moves by -d so that the view
				// moves by +d. E.g. target 12 with the camera at 6: d is 4.5, so the press is at 6
				// and the move goes to 1.5.
				float d = Mathf.Clamp(Mathf.Clamp(x, 5.12f, 15.36f) - CameraX(), -4.5f, 4.5f);
				// Pressing at height 3.75 is meant to hit empty sky rather than an item.
				Do("down", new Vector2(CameraX(), 3.75f));
				Do("move", new Vector2(CameraX() - d, 3.75f));
				// A pause before the release and another after it let the pan finish before
				// CameraX is read for the next round.
				Harness.Run(0.5f);
				Do("up", new Vector2(CameraX() - d, 3.75f));
				Harness.Run(0.5f);
			}
		}

		/// <summary>
		/// Presses at one world point and moves to another in steps, holding the item at the
		/// screen's edge (which scrolls the view) while the point is far off; stays pressed.
		/// </summary>
		private static void Hold(Vector2 from, Vector2 to, float hold = 0.4f)
		{
			// Pans first only when the press point is more than 3 units from the camera, so that
			// the press lands on screen.
			if (Mathf.Abs(from.x - CameraX()) > 3f)
			{
				View(from.x);
			}
			Do("down", from);
			// goal is the nearest the camera can get to the target's x.
			float goal = Mathf.Clamp(to.x, 5.12f, 15.36f);
			// Each move puts the pointer 4.9 units from the camera centre on goal's side, at the
			// target's height, to scroll the view. The loop stops once to.x is within 2.5 of the
			// camera, or the camera is within 0.2 of goal, or after 300 moves.
			for (int i = 0; i < 300 && Mathf.Abs(to.x - CameraX()) > 2.5f && Mathf.Abs(goal - CameraX()) > 0.2f; i++)
			{
				from = new Vector2(CameraX() + Mathf.Sign(goal - CameraX()) * 4.9f, to.y);
				Do("move", from);
			}
			// Brings the start back within 3 units of the camera, so the final steps begin on
			// screen even when the scroll loop left it at the edge.
			from.x = Mathf.Clamp(from.x, CameraX() - 3f, CameraX() + 3f);
			// Steps at t = 1/4, 2/4, 3/4 and 1 end exactly on to, and Vector2.Lerp clamps t, so no
			// step overshoots.
			for (int i = 1; i <= 4; i++)
			{
				Do("move", Vector2.Lerp(from, to, i / 4f));
			}
			// Time passes with the pointer still down; nothing here releases it.
			Harness.Run(hold);
		}

		private static void Drag(Vector2 from, Vector2 to, float hold = 0.4f)
		{
			// After the release, 0.8 s lets the dropped item settle onto whatever it landed on
			// before the caller checks it.
			Hold(from, to, hold);
			Do("up", to);
			Harness.Run(0.8f);
		}

		/// <summary>
		/// Drags an item by the middle of its model so that its middle ends at the given point.
		/// </summary>
		private static void DragTo(BaseItem item, Vector2 to, float hold = 0.4f)
		{
			Drag(Mid(item.model), to, hold);
		}

		/// <summary>
		/// Drags a character by its middle so that its feet end at the given point.
		/// </summary>
		private static void Walk(CharacterItem character, Vector2 feet)
		{
			Vector2 grip = Mid(character.model);
			// Adding grip minus the transform position puts the transform, taken as the feet, on
			// feet. E.g. grip (8, 0), position (8, -1.5) and feet (10, -2) give a drop point of
			// (10, -0.5).
			DragTo(character, feet + grip - (Vector2)character.transform.position);
		}

		/// <summary>
		/// Holds an item by the middle of its model with its foot at the given point.
		/// </summary>
		private static void HoldAt(BaseItem item, Vector2 foot, float hold)
		{
			Vector2 grip = Mid(item.model);
			// Uses the same offset as Walk but never releases, for tools that must stay held for
			// some seconds.
			Hold(grip, foot + grip - (Vector2)item.transform.position, hold);
		}

		private static void Tap(Transform t)
		{
			// No time runs between down and up, so the press is as short as the harness allows.
			Do("down", t.position);
			Do("up", t.position);
		}

		private static Sprite Shown(Transform t)
		{
			// Needs a child named Sprite: Transform.Find gives null without one, and the
			// GetComponent call on it then throws.
			return t.Find("Sprite").GetComponent<SpriteRenderer>().sprite;
		}

		private static string Name(Transform t)
		{
			Sprite sprite = Shown(t);
			// Gives null when no sprite is set, so an Assert.Equal against a name fails rather
			// than throwing.
			return sprite == null ? null : sprite.name;
		}

		// 1. Dress

		[Fact]
		public void ATopShowsItsIconWhenPickedUpAndOnABodyIsWornWhileTheOldOneDropsOut()
		{
			Place(1);
			ClothingItem shirt = (ClothingItem)Item(110);
			CharacterItem girl = Chr(GIRL);
			Assert.Equal(1, Clothes(112));

			// The pointer is still down over her body here, so the shirt's own icon is checked
			// mid-drag before the release.
			Hold(Mid(shirt.model), Mid(girl.body.transform));
			Assert.Equal("tops_icon_3", Name(shirt.body.Find("Tops/Icon")));
			Do("up", Mid(girl.body.transform));
			Harness.Run(1f);

			// After the release her body takes top id 1 and the same icon, and the shirt becomes
			// her hidden child rather than leaving the scene.
			Assert.Equal(1, girl.body.topsId);
			Assert.Equal("tops_icon_3", Name(girl.body.topsIcon));
			Assert.Same(girl, shirt.parentItem);
			Assert.False(shirt.gameObject.activeSelf);
			// Her dress had no item of its own: one comes out.
			Assert.Equal(2, Clothes(112));
		}

		[Fact]
		public void ClothesUnfoldWhenPickedUpAndOnABedAndFoldElsewhere()
		{
			Place(1);
			ClothingItem dress = (ClothingItem)Item(112);
			Assert.Equal(ClothingItem.State.Unfold, dress.state);

			// 12.6, -1.8 is taken as open floor, where the dress folds once dropped.
			DragTo(dress, new Vector2(12.6f, -1.8f));
			Assert.Equal(ClothingItem.State.Fold, dress.state);
			// 15.5, -1.2 lies over bed 153, where the dress unfolds while held and stays unfolded
			// after the drop, with the bed as its parent.
			Hold(Mid(dress.model), new Vector2(15.5f, -1.2f));
			Assert.Equal(ClothingItem.State.Unfold, dress.state);
			Do("up", new Vector2(15.5f, -1.2f));
			Harness.Run(1f);
			Assert.Equal(153, dress.parentItem.itemData.id);
			Assert.Equal(ClothingItem.State.Unfold, dress.state);
		}

		[Fact]
		public void ShoesOnALegAreTakenAndTheOldPairDropsOut()
		{
			Place(1);
			CharacterItem girl = Chr(GIRL);
			// Pair 131 must not exist yet; it only appears when the worn shoes come off.
			Assert.Null(Item(131));

			DragTo(Item(130), Mid(girl.leftLeg.transform));

			// One drop on the left leg sets shoesId on both legs; item 130 is used up and pair 131
			// lands loose with no parent.
			Assert.Equal(1, girl.leftLeg.shoesId);
			Assert.Equal(1, girl.rightLeg.shoesId);
			Assert.Null(Item(130));
			Assert.Null(Item(131).parentItem);
		}

		/// <summary>
		/// On Mom (pants 2, shoes 2): the swimsuit (top 34) strips pants and shoes, the long skirt
		/// (pants 16) the shoes; a jacket and jeans keep them.
		/// </summary>
		[Theory]
		[InlineData(113, 0, 0)]
		[InlineData(111, 2, 2)]
		[InlineData(122, 16, 0)]
		[InlineData(120, 1, 2)]
		public void WhichClothesStripThePantsOrTheShoes(int id, int pants, int shoes)
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			BaseItem item = Item(id);
			// Items of type 4 are dropped on her body, all others on her left leg.
			DragTo(item, Mid(item.itemData.type == 4 ? mom.body.transform : mom.leftLeg.transform));

			// E.g. jeans 120 set pants to 1 and keep shoes 2; as pants is no longer 2, shorts item
			// 121 must exist.
			Assert.Equal(pants, mom.body.pantsId);
			Assert.Equal(shoes, mom.leftLeg.shoesId);
			// The pants taken off (2, shorts) come out as an item.
			Assert.Equal(pants != 2, Item(121) != null);
		}

		// 2. Hold, 3. wear

		[Theory]
		[InlineData(BOY, true)]
		[InlineData(GIRL, false)]
		public void AnItemDraggedToAHandIsHeldAtItsTakePointAndLetGoWhenDraggedAway(int id, bool left)
		{
			Place(1);
			// The boy's case uses his left hand and the girl's her right, as left says.
			Hand hand = left ? Chr(id).leftHand : Chr(id).rightHand;
			BaseItem bag = Item(145);
			// Dropped on the upper arm rather than the hand, the bag still ends at the hand's take
			// point.
			DragTo(bag, Mid(hand.transform.Find("UpperArm")));

			Assert.Same(bag, hand.takeItem);
			Assert.Same(hand.takePoint, bag.transform.parent);
			Assert.Equal(0f, ((Vector2)bag.transform.localPosition).magnitude, 2);
			// DeltaAngle maps the 0 to 360 local angle into -180 to 180, so a local z of 340 reads
			// as -20.
			Assert.Equal(-20f, Mathf.DeltaAngle(0f, bag.transform.localEulerAngles.z), 1);
			// It is turned round in the right hand.
			Assert.Equal(left ? 1 : -1, bag.archiveData.dirX);
			float tilt = Mathf.DeltaAngle(0f, bag.transform.eulerAngles.z);

			// Pressing the bag alone takes it from the hand and resets dirX to 1.
			Do("down", Mid(bag.model));
			Assert.Null(hand.takeItem);
			Assert.Equal(1, bag.archiveData.dirX);
			// It leaves the hand at its tilt and turns upright from there.
			Assert.InRange(Mathf.DeltaAngle(0f, bag.transform.eulerAngles.z) / tilt, 0.5f, 0.8f);
			Do("up", Mid(bag.model));
		}

		[Fact]
		public void AHatGoesOnTheHeadHidingTheHairGlassesOnTheFaceANecklaceOnTheBody()
		{
			Place(1);
			CharacterItem girl = Chr(GIRL);
			BaseItem hat = Item(140), glasses = Item(142), necklace = Item(144);
			DragTo(hat, Mid(girl.head.transform));
			DragTo(glasses, Mid(girl.face.transform));
			DragTo(necklace, Mid(girl.body.transform));

			Assert.Equal(BaseItem.AttachType.PutHead, hat.attachType);
			Assert.Equal(BaseItem.AttachType.PutFace, glasses.attachType);
			Assert.Equal(BaseItem.AttachType.PutBody, necklace.attachType);
			Assert.All(new[] { hat, glasses, necklace }, i => Assert.Same(girl, i.parentItem));
			// A hat on the head hides her front hair, and taking it off shows the hair again.
			Assert.False(girl.frontHair.IsVisibled());

			// 7.35, -1 serves in these tests as a drop point clear of any character.
			DragTo(hat, new Vector2(7.35f, -1f));
			Assert.NotSame(girl, hat.parentItem);
			Assert.True(girl.frontHair.IsVisibled());
		}

		// 4. Sit, lie

		[Theory]
		[InlineData(3, KID, 151)]
		[InlineData(4, 104, 156)]
		[InlineData(5, SURFER, 150)]
		public void ACharacterSitsOnASeatOfEachSitType(int place, int id, int seatId)
		{
			Place(place);
			CharacterItem character = Chr(id);
			BaseItem seat = Item(seatId);
			// A character already on the seat is first walked 5.6 to the seat's right and checked
			// to be idle, so the sit that follows is a fresh one.
			if (character.parentItem == seat)
			{
				Walk(character, new Vector2(seat.transform.position.x + 5.6f, -2.4f));
				Assert.Equal(CharacterAnimator.AnimName.Idle, character.animator.animName);
			}

			// The feet aim at the seat's x and 0.5 above its model.
			Walk(character, new Vector2(seat.transform.position.x, seat.model.position.y + 0.5f));

			Assert.Same(seat, character.parentItem);
			Assert.Equal(BaseItem.AttachType.Sit, character.attachType);
			Assert.Equal(CharacterAnimator.AnimName.Sit, character.animator.animName);
			Assert.Equal(Leg.State.Sit, character.leftLeg.state);
		}

		[Theory]
		[InlineData(1, GIRL, 153, BaseItem.AttachType.LieLeft, 90f)]
		[InlineData(5, SURFER, 155, BaseItem.AttachType.LieRight, -90f)]
		[InlineData(3, MOM, 169, BaseItem.AttachType.LieCenter, 0f)]
		public void ACharacterLiesOnABedAsleepAndWakesWhenTouched(int place, int id, int bedId, BaseItem.AttachType lie, float angle)
		{
			Place(place);
			CharacterItem character = Chr(id);
			BaseItem bed = Item(bedId);
			// The feet aim 0.1 above the bed model, and the extra second lets the lying and the
			// sleep settle.
			Walk(character, new Vector2(bed.model.position.x, bed.model.position.y + 0.1f));
			Harness.Run(1f);

			Assert.Same(bed, character.parentItem);
			Assert.Equal(lie, character.attachType);
			// Each side of lying gives its own angle: LieLeft 90, LieRight -90 and LieCenter 0,
			// compared to one decimal after DeltaAngle.
			Assert.Equal(angle, Mathf.DeltaAngle(0f, character.transform.eulerAngles.z), 1);
			Assert.Equal(Face.State.Sleep, character.face.state);
			// Sleep shows eyeSprites[1], and a press on the model wakes the face back to Default
			// with eyeSprites[0].
			Assert.Same(character.face.eyeSprites[1].sprite, Shown(character.face.eye));

			Do("down", Mid(character.model));
			Assert.Equal(Face.State.Default, character.face.state);
			Assert.Same(character.face.eyeSprites[0].sprite, Shown(character.face.eye));
			Do("up", Mid(character.model));
		}

		[Fact]
		public void ABedTakesOneCharacterLyingInItsCentre()
		{
			Place(3);
			BaseItem bed = Item(169);
			Vector2 top = new Vector2(bed.model.position.x, bed.model.position.y + 0.1f);
			Walk(Chr(MOM), top);
			// Both walk to the same point; the kid goes second and must stay off, since bed 169
			// already holds mom.
			Walk(Chr(KID), top);
			Harness.Run(1f);

			Assert.Same(bed, Chr(MOM).parentItem);
			Assert.NotSame(bed, Chr(KID).parentItem);
		}

		// 5. Eat

		[Fact]
		public void FoodAtTheMouthOpensItAndIsEatenWithAChew()
		{
			Place(2);
			CharacterItem dad = Chr(DAD);
			// Food 520 held at the mouth shows mouthSprites[1] before it is released.
			Hold(Mid(Item(520).model), Mid(dad.face.mouth));
			Assert.Same(dad.face.mouthSprites[1].sprite, Shown(dad.face.mouth));
			Do("up", Mid(dad.face.mouth));

			Assert.Null(Item(520));
			Assert.Equal(Face.State.Eat, dad.face.state);
			Assert.Same(dad.face.eyeSprites[2].sprite, Shown(dad.face.eye));
			// The mouth chews between its size and four fifths of it.
			float min = 1f, max = 0f;
			for (int i = 0; i < 60; i++)
			{
				Harness.Run(Harness.STEP);
				min = Mathf.Min(min, dad.face.mouth.localScale.x);
				max = Mathf.Max(max, dad.face.mouth.localScale.x);
			}
			// The chew dips to about 0.8 and comes back to 1, and by the end of the 60 steps the
			// face is back to Default.
			Assert.InRange(min, 0.79f, 0.85f);
			Assert.InRange(max, 0.99f, 1.01f);
			Assert.Equal(Face.State.Default, dad.face.state);
		}

		[Fact]
		public void ACupFilledAtTheDispenserIsDrunkFromAtTheMouthOpen()
		{
			Place(2);
			CharacterItem dad = Chr(DAD);
			BaseItem cup = Item(505);
			Material water = cup.model.Find("WaterFill").GetComponent<SpriteRenderer>().material;
			// Held for 1 s at the water outlet of dispenser 504, the cup fills, read as the _Fill
			// float of its WaterFill material.
			Hold(Mid(cup.model), Mid(Item(504).model.Find("WaterOutlet")), 1f);
			float full = water.GetFloat("_Fill");
			// Moving while still pressed brings the cup to the mouth, where within half a second
			// the fill must drop and the mouth open.
			Do("move", Mid(dad.face.mouth));
			Harness.Run(0.5f);

			Assert.True(full > 0f);
			Assert.True(water.GetFloat("_Fill") < full);
			Assert.Same(dad.face.mouthSprites[1].sprite, Shown(dad.face.mouth));
			// Moving away closes the mouth again within 0.2 s.
			Do("move", new Vector2(6f, -1f));
			Harness.Run(0.2f);
			Assert.Same(dad.face.mouthSprites[0].sprite, Shown(dad.face.mouth));
			Do("up", new Vector2(6f, -1f));
		}

		/// <summary>
		/// Three meals within a few seconds make a character ill (the ill eyes) for 30 s; meals
		/// more than 5 s apart don't add up.
		/// </summary>
		[Theory]
		[InlineData(2, 0f, false)]
		[InlineData(3, 0f, true)]
		[InlineData(3, 5.5f, false)]
		public void ThreeQuickMealsMakeACharacterIllForHalfAMinute(int meals, float gap, bool ill)
		{
			Place(1);
			Face face = Chr(GIRL).face;
			for (int i = 0; i < meals; i++)
			{
				// Meals come straight from EatThings rather than from a drag, gap seconds apart.
				Chr(GIRL).EatThings();
				Harness.Run(gap);
			}
			// E.g. 3 meals with gap 0 show the ill eyes, eyeSprites[3], 2 s on; with gap 5.5 they
			// are more than 5 s apart and do not add up.
			Harness.Run(2f);
			Assert.Equal(ill, Shown(face.eye) == face.eyeSprites[3].sprite);
			// At least 31 s after the last meal, past the 30 s, the ill eyes must be gone.
			Harness.Run(29f);
			Assert.NotSame(face.eyeSprites[3].sprite, Shown(face.eye));
		}

		// 7. Grooming machines

		[Fact]
		public void ABrushAtTheMouthOpensItAndAwayClosesIt()
		{
			Place(1);
			Face face = Chr(GIRL).face;
			// Brush 167 opens the mouth while held there, and moving it to the clear point closes
			// the mouth within 0.3 s.
			Hold(Mid(Item(167).model), Mid(face.mouth));
			Assert.Same(face.mouthSprites[1].sprite, Shown(face.mouth));
			Do("move", new Vector2(7.35f, -1f));
			Harness.Run(0.3f);
			Assert.Same(face.mouthSprites[0].sprite, Shown(face.mouth));
			Do("up", new Vector2(7.35f, -1f));
		}

		private static BaseItem[] Chairs()
		{
			// Children of machine 160 that can be sat on, in childItems order; the tests use the
			// first two.
			return Item(160).childItems.Where(i => i.itemData.canSit).ToArray();
		}

		private static void Seat(CharacterItem character, BaseItem chair)
		{
			// Aims like the sit test, and fails at once if the character does not end up on that
			// chair.
			Walk(character, new Vector2(chair.transform.position.x, chair.model.position.y + 0.5f));
			Assert.Same(chair, character.parentItem);
		}

		[Fact]
		public void TheHairDressingMachineGivesTheSeatedCharacterTheChosenStyle()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			Transform machine = Item(160).model;
			Seat(mom, Chairs()[0]);
			// In view, clear of the drawer's button at the screen's top right.
			View(machine.position.x);
			// RightBtn steps the preview to front hair 2 before ConfirmBtn applies it.
			Tap(machine.Find("Display/RightBtn"));
			Assert.Equal("hair_front_2", Name(machine.Find("Display/Head/FrontHair")));
			Tap(machine.Find("HeadCover/ConfirmBtn"));
			Harness.Run(1f);
			// Mom's hair is still 4, as it is at the start of the razor test, one second after
			// confirming, and becomes 2 within 3 more.
			Assert.Equal(4, mom.GetHairId());
			Harness.Run(3f);
			Assert.Equal(2, mom.GetHairId());
			Assert.Equal("hair_front_2", Name(mom.frontHair.transform));
		}

		[Fact]
		public void WithTwoCharactersInTheHairDressingMachineOneIsStyledAndBothCanBeDraggedAfter()
		{
			Place(3);
			CharacterItem[] both = { Chr(MOM), Chr(KID) };
			Seat(both[0], Chairs()[0]);
			Seat(both[1], Chairs()[1]);
			View(Item(160).transform.position.x);
			// Confirm without stepping the preview. Exactly one of the two must end with hair 1,
			// and both colliders must be enabled again so that each can be dragged.
			Tap(Item(160).model.Find("HeadCover/ConfirmBtn"));
			Harness.Run(4f);

			Assert.Single(both, c => c.GetHairId() == 1);
			Assert.All(both, c => Assert.True(c.model.GetComponent<Collider2D>().enabled));
		}

		[Fact]
		public void HairDyeHeldBesideTheHeadColoursTheHairOverThreeSeconds()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			BaseItem dye = Item(162);
			// The dye is held 0.4 right of and 0.95 below the head transform, taken as beside the
			// head, and the colour is sampled after 1.5 s, mid-change.
			HoldAt(dye, (Vector2)mom.head.transform.position + new Vector2(0.4f, -0.95f), 1.5f);
			Color32 half = mom.GetHairColor();
			Harness.Run(2f);
			// After 3.5 s in all, the hair must match the dye's colour exactly, while the 1.5 s
			// sample must still differ from it.
			Do("up", Mid(dye.model));

			Assert.NotEqual(dye.itemData.color, half);
			Assert.Equal(dye.itemData.color, mom.GetHairColor());
		}

		[Fact]
		public void TheHairDryerBlowsTheHairWhileHeldBesideTheHead()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			BaseItem dryer = Item(164);
			Transform hair = mom.frontHair.transform;
			Vector3 scale = hair.localScale;
			HoldAt(dryer, (Vector2)mom.head.transform.position + new Vector2(0.5f, -0.75f), 0.2f);
			bool blown = false;
			for (int i = 0; i < 10; i++)
			{
				Harness.Run(Harness.STEP);
				// The != here counts any difference under 1e-5 in length as equal, while the
				// Assert.Equal after the release compares exactly.
				blown |= hair.localScale != scale || hair.localEulerAngles.z != 0f;
				// However the hair moves, its x scale stays within 2 percent of rest at every
				// step.
				Assert.InRange(hair.localScale.x / scale.x, 0.98f, 1.02f);
			}
			Do("up", Mid(dryer.model));

			Assert.True(blown);
			Assert.Equal(scale, hair.localScale);
			Assert.Equal(0f, hair.localEulerAngles.z);
		}

		[Fact]
		public void TheRazorShavesAHeadAfterAMomentButLeavesTheJewelryHoldersHead()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			BaseItem razor = Item(165);
			// The razor is first dragged onto jewelry holder 175's head, and the text Heard
			// returns for that drag must hold no Exception.
			string heard = Heard(() => Drag(Mid(razor.model), Mid(Item(175).model.Find("Head")), 1f));
			Assert.DoesNotContain("Exception", heard);

			Hold(Mid(razor.model), Mid(mom.head.transform), 0.4f);
			// Mom's hair is still 4 after 0.4 s held and is 0 after 0.4 s more, so the shave takes
			// between 0.4 and 0.8 s.
			Assert.Equal(4, mom.GetHairId());
			Harness.Run(0.4f);
			Assert.Equal(0, mom.GetHairId());
			Do("up", Mid(mom.head.transform));
		}

		[Fact]
		public void LipstickAtTheMouthChangesIt()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			// Held 0.8 s and released at the mouth, the lipstick sets mouth id 12.
			Drag(Mid(Item(166).model), Mid(mom.face.mouth), 0.8f);
			Assert.Equal(12, mom.GetMouthId());
		}

		[Fact]
		public void TheFaceLiftMachineGivesTheCharacterOnItsBedTheChosenFaceAndSkin()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			Transform btns = Item(168).model.Find("Btns"), head = Item(168).model.Find("Head");
			// Mom is laid on bed 169, the bed this machine works on.
			Walk(mom, new Vector2(Item(169).model.position.x, Item(169).model.position.y + 0.1f));
			// Btn6 is tapped twice. After all the taps the preview on the machine's Head must
			// differ from mom, and after confirming and 4 s she must match it in skin, eyes,
			// brows, mouth, nose and feature.
			foreach (string name in new[] { "Btn1", "Btn2", "Btn3", "Btn4", "Btn5", "Btn6", "Btn6" })
			{
				Tap(btns.Find(name));
			}
			Color32 skin = head.Find("Sprite").GetComponent<SpriteRenderer>().color;
			Assert.NotEqual(skin, mom.GetBodyColor());
			Assert.NotEqual(Name(head.Find("Face/Eye")), mom.face.eyeSprites[0].sprite.name);
			Tap(btns.Find("BtnConfirm"));
			Harness.Run(4f);

			Assert.Equal(skin, mom.GetBodyColor());
			Assert.Equal(Name(head.Find("Face/Eye")), mom.face.eyeSprites[0].sprite.name);
			Assert.Equal(Name(head.Find("Face/Brow")), mom.face.browSprites[0].sprite.name);
			Assert.Equal(Name(head.Find("Face/Mouth")), mom.face.mouthSprites[0].sprite.name);
			Assert.Equal(Name(head.Find("Face/Nose")), Name(mom.face.nose));
			Assert.Equal(Name(head.Find("Face/Feature")), Name(mom.face.feature));
		}

		[Fact]
		public void TheWaxingMachineShakesWhileHeld()
		{
			Place(3);
			BaseItem wax = Item(171);
			Vector3 rest = wax.model.localPosition;
			// Wax 171 is held over mom's body; over five steps its model must move off rest, but
			// never more than 0.04 on x, and it must be back exactly at rest after the release.
			Hold(Mid(wax.model), Mid(Chr(MOM).body.transform), 0.2f);
			bool shook = false;
			for (int i = 0; i < 5; i++)
			{
				Harness.Run(Harness.STEP);
				shook |= wax.model.localPosition != rest;
				Assert.InRange(wax.model.localPosition.x - rest.x, -0.04f, 0.04f);
			}
			Do("up", Mid(Chr(MOM).body.transform));
			Assert.True(shook);
			Assert.Equal(rest, wax.model.localPosition);
		}

		[Fact]
		public void TheVibratorShakesACharacterOnItAndLightsTheScannerDisplay()
		{
			Place(3);
			CharacterItem mom = Chr(MOM);
			BaseItem vibrator = Item(172);
			SpriteRenderer display = Item(174).model.Find("Displayer").GetComponent<SpriteRenderer>();
			Transform plate = vibrator.model.Find("Platform");
			Vector3 rest = plate.localPosition;
			// Standing her 0.2 above the platform puts her on vibrator 172, which must light
			// scanner 174's display, shown as red above 0.
			Walk(mom, new Vector2(vibrator.transform.position.x, plate.position.y + 0.2f));

			Assert.Same(vibrator, mom.parentItem);
			Assert.True(display.color.r > 0f);
			bool shook = false;
			for (int i = 0; i < 5; i++)
			{
				Harness.Run(Harness.STEP);
				shook |= plate.localPosition != rest;
			}
			Assert.True(shook);

			// Walking her away to 12.5, -2.4 returns the platform exactly to rest and sets the
			// display's red to 0.
			Walk(mom, new Vector2(12.5f, -2.4f));
			Assert.Equal(rest, plate.localPosition);
			Assert.Equal(0f, display.color.r);
		}

		[Fact]
		public void TheJewelryHolderWearsAHatOnItsHead()
		{
			Place(3);
			BaseItem holder = Item(175), hat = Item(140);
			DragTo(hat, Mid(holder.model.Find("Head")));
			Assert.Same(holder, hat.parentItem);
			Assert.Equal(BaseItem.AttachType.PutHead, hat.attachType);
			// The hat hangs from the holder's Head child itself rather than from the item root.
			Assert.Same(holder.model.Find("Head"), hat.transform.parent);
		}

		[Fact]
		public void TheClothingMachineMakesTheChosenTopWithTheShownIconUpToItsLimit()
		{
			Place(3);
			BaseItem machine = Item(176);
			Transform front = machine.model.Find("Front");
			// RightBtn picks the icon that the Display then shows, and every top made must carry
			// that icon.
			Tap(front.Find("Display/RightBtn"));
			string icon = front.Find("Display").GetComponent<SpriteRenderer>().sprite.name;
			// Tops are made one at a time, createAmount times. Each must be the machine's only
			// child after 3.5 s and is then dragged off to 18, -1 before the next tap; one tap
			// past the limit makes nothing.
			for (int n = 0; n < machine.itemData.createAmount; n++)
			{
				Tap(front.Find("ClothingSelector/110"));
				Harness.Run(3.5f);
				ClothingItem top = (ClothingItem)Assert.Single(machine.childItems);
				Assert.Equal(110, top.itemData.id);
				Assert.Equal(icon, Name(top.body.Find("Tops/Icon")));
				DragTo(top, new Vector2(18f, -1f));
				Assert.NotSame(machine, top.parentItem);
			}
			Tap(front.Find("ClothingSelector/110"));
			Harness.Run(3.5f);
			Assert.Empty(machine.childItems);
		}

		// 6. Faces and limbs

		[Fact]
		public void EyesBlinkEveryFewSeconds()
		{
			Place(1);
			Face face = Chr(GIRL).face;
			// Closed eyes, eyeSprites[1], must show within 12.5 s and open again within 0.5 s.
			Harness.RunUntil(() => Shown(face.eye) == face.eyeSprites[1].sprite, 12.5f);
			Harness.RunUntil(() => Shown(face.eye) == face.eyeSprites[0].sprite, 0.5f);
		}

		[Fact]
		public void LimbsSwingAlikeWhenACharacterIsDraggedLeftOrRight()
		{
			Place(1);
			CharacterItem girl = Chr(GIRL);
			// Dragging left watches the right leg and dragging right the left one; each peak must
			// pass 5 degrees, and the two must be equal when rounded to one decimal.
			float left = Swing(girl, -0.9f, girl.rightLeg);
			float right = Swing(girl, 0.9f, girl.leftLeg);
			Assert.True(left > 5f);
			Assert.Equal(left, right, 1);
		}

		/// <summary>
		/// Drags a character sideways in one move and returns how far the given leg swings up.
		/// </summary>
		private static float Swing(CharacterItem character, float dx, Leg leg)
		{
			Transform upper = leg.transform.Find("UpperLeg");
			Vector2 grip = Mid(character.model);
			// Presses and waits half a second before the single move of dx.
			Do("down", grip);
			Harness.Run(0.5f);
			Do("move", grip + new Vector2(dx, 0f));
			float peak = 0f;
			for (int i = 0; i < 20; i++)
			{
				Harness.Run(Harness.STEP);
				// The upper leg's local z, read as -180 to 180, is tracked over 20 steps; peak
				// starts at 0, so only positive swings count.
				peak = Mathf.Max(peak, Mathf.DeltaAngle(0f, upper.localEulerAngles.z));
			}
			Do("up", grip + new Vector2(dx, 0f));
			// The release and a further second let the character come to rest before the next
			// Swing.
			Harness.Run(1f);
			return peak;
		}
	}
}
