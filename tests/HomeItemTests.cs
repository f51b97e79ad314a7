/*
 * Each test starts a fresh game through the harness's Place, enters home (1) or the kitchen (2)
 * and plays it only through world-point taps and drags. It then checks sprites, shown children,
 * colliders, parent links and the sound lines that Heard captures. The local Item and Drag hide
 * the harness's versions: Item skips the drawer's copies, and Drag recentres the camera and waits
 * 1.5 s after letting go. Leave(1) passes through the town map, which saves the place, and enters
 * it again, so asserts after it check what was kept. Engine and singletons are static, which is
 * why the assembly turns off parallel test runs.
 */
using System;
using System.Globalization;
using Game.Component;
using Game.Core;
using Game.Main.View;
using Game.Manager;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
	/// <summary>
	/// Items at home (place 1) and in the kitchen (place 2), through the mouse as a player uses
	/// them.
	/// </summary>
	public class HomeItemTests
	{
		/// <summary>
		/// The first item of the place (not of the drawer) with the given id.
		/// </summary>
		private static BaseItem Item(int id)
		{
			// GetItemById only serves to learn the id's scriptType; that type's items are then
			// searched for the same id outside layer 9, the drawer's layer. An unknown id gives
			// null before any search.
			BaseItem any = Scene.Instance.GetItemById(id);
			return any == null ? null : Scene.Instance.GetItemsByScriptType(any.itemData.scriptType)
				.Find(item => item.itemData.id == id && item.archiveData.layer != 9);
		}

		/// <summary>
		/// Harness.Drag, waiting 1.5 s after; the camera is first put where both points are out of
		/// its edge bands, which would pan it.
		/// </summary>
		private static void Drag(float x0, float y0, float x1, float y1, float hold = 0.4f)
		{
			// Both ends must lie within 3 units of the camera's x, the middle of the view. For
			// example, with the camera at 10, a drag from 16 to 12 has 6 > 3, so the camera moves
			// to 14 first.
			float x = Camera.main.transform.position.x;
			if (Mathf.Abs(x0 - x) > 3f || Mathf.Abs(x1 - x) > 3f)
			{
				Singleton<CameraManager>.Instance.SetPositionX((x0 + x1) / 2);
			}
			// The 1.5 s after letting go gives falling, attaching and their sounds time to finish,
			// so asserts and Heard around this call see the settled result.
			Harness.Drag(x0, y0, x1, y1, hold, 1.5f);
		}

		/// <summary>
		/// Runs the action with the number format of a culture that writes a decimal comma.
		/// </summary>
		private static void InGerman(Action action)
		{
			// The culture is restored in finally, so a failing assert inside the action cannot
			// leave the comma format active for later tests.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				action();
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// A null path reads the model's own renderer; otherwise Transform.Find takes a path
		/// relative to the model, and a missing child ends in an exception.
		/// </summary>
		private static string SpriteOf(BaseItem item, string path)
		{
			Transform t = path == null ? item.model : item.model.Find(path);
			return t.GetComponent<SpriteRenderer>().sprite.name;
		}

		/// <summary>
		/// Unlike SpriteOf, a missing child counts as not shown, and activeInHierarchy is also
		/// false when any parent is inactive.
		/// </summary>
		private static bool Shown(BaseItem item, string path)
		{
			Transform t = item.model.Find(path);
			return t != null && t.gameObject.activeInHierarchy;
		}

		[Fact]
		public void ContainerOpensOnTapAndOnlyThenLetsItsContentsBeTouched()
		{
			Place(1);
			BaseItem suitcase = Item(429);
			// The first tap at the suitcase's point opens the cabinet around it, and the suitcase
			// stays shut with its 0.6-high collider. Only the second tap, with the cabinet open,
			// reaches the suitcase itself.
			Assert.Contains("sound_cabinet_open", Heard(() => Tap(5.95f, -2f)));
			Assert.False(Shown(suitcase, "Open"));
			Assert.Equal(0.6f, suitcase.model.GetComponent<BoxCollider2D>().size.y, 2);
			Assert.Contains("sound_drag", Heard(() => Tap(5.95f, -2f)));
			Assert.True(Shown(suitcase, "Open"));
			Assert.Same(Item(407), suitcase.parentItem);
			Tap(6.3f, -0.6f);
			// After the tap at 6.3, -0.6 the suitcase's collider is off, so it can no longer be
			// touched.
			Assert.False(suitcase.model.GetComponent<BoxCollider2D>().enabled);
		}
		[Fact]
		public void SlidingCabinetDoorSlidesAcrossAndOpensItsCompartment()
		{
			Place(1);
			BaseItem cabinet = Item(426);
			Transform left = cabinet.model.Find("Front/LeftDoor");
			Assert.Contains("sound_push_pull_door", Heard(() => Tap(10.5f, 0.3f)));
			Harness.Run(1f);
			// After a second of sliding, the left door has moved to 11.5, where the next tap finds
			// it, and the compartment's Platform1 collider is on.
			Assert.Equal(11.5f, left.position.x, 2);
			Assert.True(cabinet.model.Find("Platform1").GetComponent<Collider2D>().enabled);
			Tap(11.5f, 0.3f);
			Harness.Run(1f);
			Assert.False(cabinet.model.Find("Platform1").GetComponent<Collider2D>().enabled);
		}

		[Fact]
		public void TapChangersToggleTheirTwoLooks()
		{
			Place(1);
			BaseItem window = Item(420), jack = Item(433), music = Item(432);
			Assert.Contains("sound_curtain_open", Heard(() => Tap(13.3f, 1.1f)));
			Harness.Run(1f);
			// The window flips between its third and first sprite, one look per tap, after one
			// second of animation each time.
			Assert.Equal("home_window_3", SpriteOf(window, null));
			Tap(13.3f, 1.1f);
			Harness.Run(1f);
			Assert.Equal("home_window_1", SpriteOf(window, null));
			Tap(6.3f, -0.6f);
			Tap(6.65f, -2.05f);
			Harness.Run(1f);
			Assert.Equal("home_jackbox_4", SpriteOf(jack, null));
			Tap(6.65f, -2.05f);
			Harness.Run(1f);
			Assert.Equal("home_jackbox_1", SpriteOf(jack, null));
			Assert.False(Shown(music, "Dancer"));
			Tap(6.3f, -1.2f);
			// The dancer shows at once after the settle of the tap, with no extra run.
			Assert.True(Shown(music, "Dancer"));
		}

		[Fact]
		public void UmbrellaOpensInAHandAndClosesWhenPutDown()
		{
			Place(1);
			BaseItem umbrella = Item(430);
			// The umbrella is first brought near character 101. Its x is read again afterwards
			// because it may not land exactly at 7.
			Drag(9.8f, -1.9f, 7f, -1.9f);
			Assert.False(Shown(umbrella, "Open"));
			Vector3 arm = Item(101).model.Find("Body/LeftHand/UpperArm").position;
			float x = umbrella.transform.position.x;
			Assert.Contains("sound_umberlla", Heard(() => Drag(x, -1.9f, arm.x, arm.y)));
			Assert.Equal(BaseItem.AttachType.LeftHandTake, umbrella.attachType);
			Assert.True(Shown(umbrella, "Open"));
			// This picks the umbrella up at the model's y, not the root's, since the held model
			// can sit away from the item's own position.
			Drag(umbrella.transform.position.x, umbrella.model.position.y, 8f, -1.5f);
			Assert.Null(umbrella.parentItem);
			Assert.True(Shown(umbrella, "Close"));
		}

		[Fact]
		public void CurtainRopeBringsTheNextPatternDown()
		{
			Place(1);
			BaseItem curtain = Item(423);
			Assert.Contains("sound_curtain", Heard(() => Tap(17.4f, 0.9f)));
			Harness.Run(2f);
			Assert.Equal("home_curtain_1", SpriteOf(curtain, null));
			// After 2 s the old pattern is still shown while the Curtain child has dropped below
			// local y 8; the new sprite appears only by 4.5 s.
			Assert.True(curtain.model.Find("Curtain").localPosition.y < 8f);
			Harness.Run(2.5f);
			Assert.Equal("home_curtain_2", SpriteOf(curtain, null));
		}

		[Fact]
		public void RollerBlindAndHoseStayWhereDraggedAcrossARestartInAnyCulture()
		{
			InGerman(() =>
			{
				Place(1);
				// The blind is pulled in two drags, 1.9 to 1.6 and 1.6 to 0.5; its model ends at
				// local y 0.8.
				Drag(1.7f, 1.9f, 1.7f, 1.6f);
				Drag(1.7f, 1.6f, 1.7f, 0.5f);
				Drag(16f, -0.9f, 12f, 1f);
				Assert.Equal(0.8f, Item(427).model.localPosition.y, 3);
				Assert.Equal(-2.4f, Item(428).model.localPosition.x, 3);
				Assert.Equal(9f, Item(428).model.localPosition.y, 3);
				Leave(1);
				// The items are read again through Item because re-entering builds the place anew.
				// The values must match even though the save was written with the comma culture
				// active.
				Assert.Equal(0.8f, Item(427).model.localPosition.y, 3);
				Assert.Equal(-2.4f, Item(428).model.localPosition.x, 3);
			});
		}

		[Fact]
		public void LampLightsTheRoomByItsParameterInAnyCulture()
		{
			InGerman(() =>
			{
				Place(1);
				Light light = Harness.Find("Light").GetComponent<Light>();
				float before = light.intensity;
				Assert.Contains("sound_lamp_open_close", Heard(() => Tap(18.7f, -0.2f)));
				// Lighting adds exactly 0.3 to the scene light's intensity, and the second tap
				// takes it off again. The comma culture must not change how the 0.3 is read.
				Assert.Equal(before + 0.3f, light.intensity, 3);
				Tap(18.7f, -0.2f);
				Assert.Equal(before, light.intensity, 3);
			});
		}

		[Fact]
		public void FanSpinsUpOnATapAndCoastsToAStopOnTheNext()
		{
			Place(1);
			Transform fan = Item(422).model.Find("Fan");
			Assert.Contains("looped audio sound_fan", Heard(() => Tap(14.7f, -0.2f)));
			Harness.Run(2f);
			float a = fan.eulerAngles.z;
			Harness.Run(0.5f);
			// DeltaAngle wraps the difference into -180 to 180, so an absolute 180 means the blade
			// turned half a turn (plus any whole turns) in 0.5 s. For example, 360 degrees per
			// second gives 180.
			Assert.Equal(180f, Mathf.Abs(Mathf.DeltaAngle(a, fan.eulerAngles.z)), 0);
			Assert.Contains("stop audio sound_fan", Heard(() => Tap(14.7f, -0.2f)));
			Harness.Run(2.5f);
			a = fan.eulerAngles.z;
			Harness.Run(0.5f);
			// After 2.5 s of coasting, the angle must be exactly unchanged over the next half
			// second.
			Assert.Equal(a, fan.eulerAngles.z);
		}

		[Fact]
		public void FaucetTurnsTheWaterAndItsOutletOnAndOff()
		{
			Place(1);
			BaseItem sink = Item(403);
			Assert.Contains("looped audio sound_water_2", Heard(() => Tap(19.2f, -1.03f)));
			Assert.True(Shown(sink, "Water"));
			Assert.True(Shown(sink, "WaterOutlet"));
			Harness.Run(1f);
			// DeltaAngle turns the stored euler z, 270, into -90, so either form passes.
			Assert.Equal(-90f, Mathf.DeltaAngle(0f, sink.model.Find("Faucet").eulerAngles.z), 1);
			Tap(19.2f, -1.03f);
			Assert.False(Shown(sink, "Water"));
			Assert.False(Shown(sink, "WaterOutlet"));
		}

		[Fact]
		public void ClockShowsTheTime()
		{
			Place(1);
			BaseItem clock = Item(415);
			DateTime now = DateTime.Now;
			// At 3:15 the minute hand is at -90 and the hour hand at -(3 + 0.25) * 30 = -97.5
			// degrees.
			float minute = -360f * now.Minute / 60f;
			float hour = -360f * (now.Hour % 12 + now.Minute / 60f) / 12f;
			// A minute is 6 degrees, and the hour hand moves 0.5 degrees per minute. The
			// tolerances 6.1 and 0.6 allow one minute's difference, since seconds are ignored and
			// the minute may change while the place loads.
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(minute, clock.model.Find("Minute").localEulerAngles.z)) <= 6.1f);
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(hour, clock.model.Find("Hour").localEulerAngles.z)) <= 0.6f);
		}

		[Fact]
		public void TvTurnsToTheNextChannelAndTheWindBellChimes()
		{
			Place(1);
			BaseItem tv = Item(416), bell = Item(421);
			Assert.Contains("sound_tv_change", Heard(() => Tap(8.6f, -0.1f)));
			Assert.Equal("home_tv_channel_2", SpriteOf(tv, "Light"));
			Assert.Contains("sound_wind_bell", Heard(() => Tap(12.2f, 1.4f)));
			// The bell only has to leave its rest sprite; which chime frame shows is not fixed.
			Assert.NotEqual("home_windbell", SpriteOf(bell, null));
		}

		[Fact]
		public void PhotoKeepsItsRandomPicture()
		{
			Place(1);
			string photo = SpriteOf(Item(409), null);
			// The picture is random among four, so only its form is checked here, then that the
			// same one comes back after the save.
			Assert.Matches("^photo_[1-4]$", photo);
			Leave(1);
			Assert.Equal(photo, SpriteOf(Item(409), null));
		}

		[Fact]
		public void ClosestoolTakesThrownItemsOnlyWithTheLidOpenAndTheTissueBoxRefillsToItsLimit()
		{
			Place(1);
			BaseItem holder = Item(401), tissue = Item(402);
			Assert.Contains("sound_paper", Heard(() => Drag(20f, -0.35f, 20f, -1.5f)));
			// Unity's == also reports a destroyed object as null, so this shows the first tissue
			// still exists while the lid is shut.
			Assert.False(tissue == null);
			// The holder's first child is now the refill that replaced the taken tissue.
			BaseItem refill = holder.childItems[0];
			Assert.Contains("sound_closestool_open_close", Heard(() => Tap(20f, -1.6f)));
			Drag(20f, -0.35f, 20f, -1.5f);
			// With the lid open, the refill dropped in at 20, -1.5 is destroyed.
			Assert.True(refill == null);
			Drag(20f, -0.35f, 17.6f, -1.5f);
			Assert.Single(holder.childItems);
			Drag(20f, -0.35f, 17.6f, -1.5f);
			// Two more tissues taken to 17.6 leave one child and then none, so refills stop at the
			// holder's limit.
			Assert.Empty(holder.childItems);
		}

		/// <summary>
		/// The board's colour at a world point (the board texture is 200 x 140 at 100 pixels per
		/// unit, its model's centre at 5.9, 1.3).
		/// </summary>
		private static Color32 BoardAt(float x, float y)
		{
			BaseItem board = Item(410);
			byte[] data = board.model.GetComponent<SpriteRenderer>().sprite.texture.GetRawTextureData();
			// Row and column are pixels from the texture's corner: 0.7 and 1 are half the board's
			// 1.4 by 2 units. At the centre 5.9, 1.3, row 70 and column 100 give (70 * 200 + 100)
			// * 3 = 42300, three bytes per pixel. Points off the board give no meaningful index.
			int i = ((int)((y - board.model.position.y + 0.7f) * 100) * 200 + (int)((x - board.model.position.x + 1f) * 100)) * 3;
			return new Color32(data[i], data[i + 1], data[i + 2], 255);
		}

		[Fact]
		public void ChosenBrushRisesAndThePictureItPaintsIsKeptAcrossARestart()
		{
			Place(1);
			BaseItem red = Item(411), blue = Item(412);
			float y = blue.model.position.y;
			Assert.Contains("sound_select_paint", Heard(() => Tap(5.45f, 0.2f)));
			// Choosing a brush raises it by 0.2; choosing the other lowers it back, as checked
			// below.
			Assert.Equal(y + 0.2f, blue.model.position.y, 3);
			Drag(5.5f, 1.3f, 6.3f, 1.3f, 0.1f);
			Assert.Equal(new Color32(40, 80, 220, 255), BoardAt(5.9f, 1.3f));
			// 0.3 above the stroke is still white, so the blue line is thinner than that.
			Assert.Equal(new Color32(255, 255, 255, 255), BoardAt(5.9f, 1.6f));
			Tap(5.2f, 0.2f);
			Assert.Equal(y, blue.model.position.y, 3);
			Assert.Equal(y + 0.2f, red.model.position.y, 3);
			Drag(5.9f, 1.0f, 5.9f, 1.8f, 0.1f);
			Leave(1);
			// Both strokes survive the save, red drawn over blue where they cross at 5.9, 1.3.
			Assert.Equal(new Color32(40, 80, 220, 255), BoardAt(5.6f, 1.3f));
			Assert.Equal(new Color32(220, 40, 40, 255), BoardAt(5.9f, 1.6f));
			Drag(6.5f, 1.6f, 6.7f, 1.6f, 0.1f);
			// A stroke after re-entering paints red, so the chosen brush is kept too.
			Assert.Equal(new Color32(220, 40, 40, 255), BoardAt(6.6f, 1.6f));
		}

		[Fact]
		public void BoardEraserRubsOutWhatItIsDraggedOver()
		{
			Place(1);
			Tap(5.45f, 0.2f);
			Drag(5.3f, 1.3f, 6.5f, 1.3f, 0.1f);
			Assert.Equal(new Color32(40, 80, 220, 255), BoardAt(5.9f, 1.3f));
			// The eraser is picked from below the board and held over 5.9, 1.2; 5.4 lies outside
			// the rubbed area and stays blue.
			Drag(6.5f, -0.15f, 5.9f, 1.2f, 0.3f);
			Assert.Equal(new Color32(255, 255, 255, 255), BoardAt(5.9f, 1.3f));
			Assert.Equal(new Color32(40, 80, 220, 255), BoardAt(5.4f, 1.3f));
		}

		[Fact]
		public void SlidingDoorSlidesUnderTheFingerBetweenItsEndsAndKeepsItsPlace()
		{
			Place(1);
			BaseItem door = Item(405);
			Assert.Contains("sound_sliding_door", Heard(() => Drag(17.6f, -1f, 17.2f, -1f, 0.1f)));
			// The door follows the finger one to one: a 0.4 drag to the left moves it to -0.4.
			Assert.Equal(-0.4f, door.model.localPosition.x, 3);
			Drag(17.2f, -1f, 15f, -1f, 0.1f);
			// A further 2.2 to the left stops at -1.1, the door's end.
			Assert.Equal(-1.1f, door.model.localPosition.x, 3);
			Drag(16.6f, -1f, 16.9f, -1f, 0.1f);
			Assert.Equal(-0.8f, door.model.localPosition.x, 3);
			Leave(1);
			Assert.Equal(-0.8f, Item(405).model.localPosition.x, 3);
		}

		[Fact]
		public void FireplaceShowsItsFireAndTheShowerItsWaterAsTheirDataSays()
		{
			Place(1);
			Transform efc = Item(419).model.Find("Efc");
			Assert.Equal("efc_fire_1", efc.GetChild(0).name);
			Assert.True(efc.GetChild(0).GetComponent<ParticleSystem>().main.loop);
			string water = Heard(() =>
			{
				// The shower is pressed with raw commands after placing the camera directly, so
				// the press stays held while its sound and DragEfc child are checked.
				Singleton<CameraManager>.Instance.SetPositionX(15.36f);
				Harness.Command("down 19.45 0.25");
				Harness.Command("move 19 0.3");
				Harness.Run(0.2f);
			});
			Assert.Contains("looped audio sound_water", water);
			Assert.Equal("efc_water_1", Item(404).model.Find("DragEfc").GetChild(0).name);
			// The press held since the down command is let go only after the checks.
			Harness.Command("up 19 0.3");
		}
		[Fact]
		public void FoodStacksOnFoodTurningIntoItsChangedFormAtTheStackPoint()
		{
			Place(2);
			BaseItem bread = Item(520);
			Drag(2.2f, -1.3f, 8f, -2.2f);
			Tap(9.9f, -1.84f);
			Harness.Run(1f);
			// Item 522 is dropped on the bread. It is replaced by 523, stacked up at the bread's
			// StackPoint height.
			Assert.Contains("sound_explode", Heard(() => Drag(10.2f, -2.14f, bread.transform.position.x, -2.25f)));
			Assert.Null(Item(522));
			BaseItem slices = Item(523);
			Assert.Same(bread, slices.parentItem);
			Assert.Equal(BaseItem.AttachType.StackUp, slices.attachType);
			Assert.Equal(bread.model.Find("StackPoint").position.y, slices.transform.position.y, 2);
		}
		[Fact]
		public void FoodHeldInAHandTurnsIntoItsChangedFormInThatHand()
		{
			Place(2);
			Tap(9.9f, -1.84f);
			Harness.Run(1f);
			Drag(10.2f, -2.14f, 7f, -2.3f);
			BaseItem dad = Item(106);
			Vector3 arm = dad.model.Find("Body/LeftHand/UpperArm").position;
			// The drop point is offset from the upper arm so the hand takes the food.
			Drag(Item(522).transform.position.x, -2.2f, arm.x + 0.1f, arm.y - 0.3f);
			Assert.Same(dad, Item(522).parentItem);
			Transform take = dad.model.Find("Body/LeftHand/UpperArm/LowerArm/TakePoint");
			Vector3 held = Item(522).transform.position;
			// The bread is dropped just above the held food. The changed form 523 stays in the
			// same hand at the TakePoint, holdY higher, and the bread stacks onto it.
			Drag(2.2f, -1.3f, held.x, held.y + 0.05f);
			BaseItem slices = Item(523);
			Assert.Same(dad, slices.parentItem);
			Assert.Equal(BaseItem.AttachType.LeftHandTake, slices.attachType);
			Assert.Equal(take.position.x, slices.transform.position.x, 1);
			Assert.Equal(take.position.y + slices.itemData.holdY, slices.transform.position.y, 1);
			Assert.Same(slices, Item(520).parentItem);
		}
		[Fact]
		public void EggDroppedFromHighBreaksIntoAFriedEggAndTheCartonRefillsToItsLimit()
		{
			Place(2);
			BaseItem carton = Item(511);
			BaseItem egg = carton.childItems[0];
			Drag(1.6f, -0.97f, 4.5f, 1.2f, 0.1f);
			// Dropped from high, the egg is destroyed, and the fried egg 525 lies at y -2.4.
			Assert.True(egg == null);
			Assert.Equal(-2.4f, Item(525).transform.position.y, 2);
			for (int i = 0; i < 3; i++)
			{
				Assert.Single(carton.childItems);
				// Each pass takes the carton's single egg to a different floor point, 4.5, 4.0 and
				// 3.5. After the third the carton stays empty: it refills only up to its limit.
				Drag(1.6f, -0.97f, 4.5f - i * 0.5f, -2f, 0.1f);
			}
			Assert.Empty(carton.childItems);
		}

		[Fact]
		public void GrillBurnsWhatLiesOnItWithSmokeOverEachTakenSlot()
		{
			Place(2);
			BaseItem grill = Item(503);
			Tap(11.9f, -1.84f);
			Harness.Run(1f);
			string heard = Heard(() => Drag(11.13f, -2.2f, 14.5f, -1.2f));
			Assert.Contains("looped audio sound_grilling", heard);
			BaseItem steak = Item(527);
			Assert.Same(grill, steak.parentItem);
			Transform left = grill.model.Find("Efc1"), right = grill.model.Find("Efc2");
			Assert.True(left.GetChild(0).GetComponent<ParticleSystem>().main.loop);
			// Only the taken slot's smoke, Efc1, loops; Efc2 stays off.
			Assert.False(right.GetChild(0).GetComponent<ParticleSystem>().main.loop);
			Harness.Run(7f);
			// After 7 s on the grill the steak is tinted to the burnt colour.
			Assert.Equal(new Color32(255, 190, 160, 255), (Color32)steak.model.GetComponent<SpriteRenderer>().color);
			Assert.Contains("stop audio sound_grilling", Heard(() => Drag(steak.model.position.x, steak.model.position.y, 12.5f, -2.3f)));
			// Taking the steak off stops the grilling sound and the slot's smoke loop.
			Assert.False(left.GetChild(0).GetComponent<ParticleSystem>().main.loop);
		}

		[Fact]
		public void OvenGrillsWhatItHoldsWithSmoke()
		{
			Place(2);
			BaseItem oven = Item(501);
			Assert.Contains("sound_oven_open", Heard(() => Tap(7.2f, -1.5f)));
			Harness.Run(1f);
			Tap(9.9f, -1.84f);
			Harness.Run(1f);
			Assert.Contains("looped audio sound_grilling", Heard(() => Drag(10.67f, -2.2f, 7.2f, -2.1f)));
			BaseItem sausage = Item(526);
			Assert.Same(oven, sausage.parentItem);
			Assert.True(oven.model.Find("Efc").GetChild(0).GetComponent<ParticleSystem>().main.loop);
			Harness.Run(2f);
			// A green channel below 1 shows the oven has started tinting the sausage within 2 s.
			Assert.True(sausage.model.GetComponent<SpriteRenderer>().color.g < 1f);
		}

		[Fact]
		public void FridgeOpensEachDoorAndGasStoveLightsItsFlame()
		{
			Place(2);
			BaseItem fridge = Item(500), stove = Item(502);
			Assert.Contains("sound_refrigerator_open", Heard(() => Tap(11.9f, -1.84f)));
			Harness.Run(1f);
			Assert.True(fridge.model.Find("Front/Anim/RightAnim").gameObject.activeSelf);
			Assert.False(fridge.model.Find("Front/Anim/LeftAnim").gameObject.activeSelf);
			// Opening the right door enables item 531's collider, so it can be taken out.
			Assert.True(Item(531).model.GetComponent<Collider2D>().enabled);
			Assert.Contains("sound_refrigerator_close", Heard(() => Tap(9.9f, -1.84f)));
			Harness.Run(1f);
			Assert.Contains("sound_refrigerator_open", Heard(() => Tap(9.9f, -1.84f)));
			Harness.Run(1f);
			Assert.True(fridge.model.Find("Front/Anim/LeftAnim").gameObject.activeSelf);
			Assert.Contains("looped audio sound_gas_stove", Heard(() => Tap(13.5f, -1.9f)));
			Assert.True(Shown(stove, "Fire"));
			Tap(13.5f, -1.9f);
			Assert.False(Shown(stove, "Fire"));
		}

		[Fact]
		public void CupFillsAtTheDispenserInItsColourAndEmptiesIntoAMouth()
		{
			Place(2);
			BaseItem cup = Item(505), dispenser = Item(504);
			SpriteRenderer fill = cup.model.Find("WaterFill").GetComponent<SpriteRenderer>();
			Vector3 outlet = dispenser.model.Find("WaterOutlet").position;
			Harness.Command("down 0.4 -1.2");
			Harness.Command("move 2 -1.4");
			// The three moves run with no frames between them; only the 0.5 s run lets the cup
			// reach the outlet.
			Harness.Command("move " + At(outlet.x, outlet.y));
			Harness.Run(0.5f);
			Assert.True(Shown(dispenser, "Water"));
			Harness.Run(2f);
			// Two seconds at the outlet fill the cup completely, in the dispenser's colour.
			Assert.Equal(1f, fill.material.GetFloat("_Fill"));
			Assert.Equal(new Color32(110, 180, 255, 255), (Color32)fill.color);
			Vector3 mouth = Item(106).model.Find("Body/Head/Face/Mouth").position;
			Harness.Command("move " + At(mouth.x, mouth.y));
			Harness.Run(1f);
			Assert.False(Shown(dispenser, "Water"));
			// At the mouth the dispenser's water stops and the cup tips 30 degrees. Over 1.5 s the
			// fill drains to 0.
			Assert.Equal(30f, cup.transform.eulerAngles.z, 0);
			Harness.Run(1.5f);
			Assert.Equal(0f, fill.material.GetFloat("_Fill"));
			Harness.Command("up " + At(mouth.x, mouth.y));
		}
		[Fact]
		public void DishWasherOpensLikeTheOvenAndItsTubFillsAtTheIceCreamMachine()
		{
			Place(2);
			BaseItem tub = Item(513);
			// The tub cannot be touched until the washer is opened.
			Assert.False(tub.model.GetComponent<Collider2D>().enabled);
			Assert.Contains("sound_oven_open", Heard(() => Tap(19.1f, -1.7f)));
			Assert.True(tub.model.GetComponent<Collider2D>().enabled);
			Assert.False(Shown(tub, "IceCream"));
			Drag(18.8f, -2f, 16.2f, -1.6f);
			Assert.True(Shown(tub, "IceCream"));
			Assert.Contains("sound_oven_close", Heard(() => Tap(19.1f, -1.7f)));
			// After closing, item 516's collider is off as well.
			Assert.False(Item(516).model.GetComponent<Collider2D>().enabled);
		}

		[Fact]
		public void PopcornFillsTheCupOnThePopperAndOnlyAFullCupIsEdible()
		{
			Place(2);
			PopcornCupItem cup = (PopcornCupItem)Item(515);
			Assert.Same(Item(514), cup.parentItem);
			Assert.Equal(BaseItem.AttachType.PlacePoint, cup.attachType);
			// The cup starts on the popper at its PlacePoint, and while empty it cannot be eaten.
			Assert.False(cup.CanEat());
			Tap(19.1f, -1.7f);
			Drag(17.2f, -2.1f, 19.1f, -2.1f);
			// The popcorn dragged to the cup is used up: no item 516 remains, and the cup shows
			// its Popcorn child and becomes edible.
			Assert.Null(Item(516));
			Assert.True(Shown(cup, "Popcorn"));
			Assert.True(cup.CanEat());
		}

		[Fact]
		public void PopperShakesOnATapThenPopsOnePopcornBesideItIgnoringTapsWhileShaking()
		{
			Place(2);
			BaseItem popper = Item(514);
			Tap(17.2f, -1f);
			Harness.Run(0.5f);
			// This second tap comes while the popper is still shaking and is ignored.
			Tap(17.2f, -1f);
			Harness.Run(0.5f);
			BaseItem popcorn = Assert.Single(popper.childItems, item => item.itemData.id == 516);
			// The popcorn lands within 0.4 of the popper, and the shake leaves the popper back at
			// 17.2.
			Assert.InRange(popcorn.transform.position.x, 16.8f, 17.6f);
			Assert.Equal(17.2f, popper.transform.position.x, 3);
			Harness.Run(1f);
			// A second later there is still only one popcorn, so the ignored tap queued no second
			// pop.
			Assert.Single(popper.childItems, item => item.itemData.id == 516);
		}

		[Fact]
		public void CharcoalOnTheGrillBurnsWithSmoke()
		{
			Place(2);
			Tap(19.1f, -1.7f);
			Assert.Contains("looped audio sound_grilling", Heard(() => Drag(19.4f, -2.1f, 15.2f, -1.3f)));
			// The charcoal ends as the grill's child, the same grill as in the steak test.
			Assert.Same(Item(503), Item(532).parentItem);
		}

		[Fact]
		public void BreadMakerBakesTheDoughPutInItIntoBread()
		{
			Place(2);
			Tap(9.9f, -1.84f);
			Harness.Run(1f);
			// The dough is first set down at 12.5, clear of the fridge, before going to the maker.
			Drag(9.26f, -2.17f, 12.5f, -2.3f);
			BaseItem maker = Item(517), dough = Item(518);
			Assert.Contains("looped audio sound_break_maker_1", Heard(() => Drag(12.5f, -2.2f, 18.15f, -1.9f)));
			Assert.Same(maker, dough.parentItem);
			Assert.Contains("sound_break_maker_2", Heard(() => Harness.Run(2f)));
			Assert.Null(Item(518));
			BaseItem bread = maker.childItems[0];
			Assert.Equal(520, bread.itemData.id);
			// Within 2 s the dough is replaced by bread 520, which sits at the maker's
			// Platform/Point height.
			Assert.Equal(maker.model.Find("Platform/Point").position.y, bread.transform.position.y, 3);
		}

		[Fact]
		public void JuiceIsDrunkAtAMouthAndTheStationTvPausesAndGoesOn()
		{
			Place(2);
			Tap(11.9f, -1.84f);
			Harness.Run(1f);
			Drag(12.54f, -2.07f, 8.3f, -2.3f);
			Vector3 mouth = Item(106).model.Find("Body/Head/Face/Mouth").position;
			// Dropping the item just below the mouth plays the eating sound and removes item 531.
			Assert.Contains("sound_eat", Heard(() => Drag(8.3f, -2.2f, mouth.x, mouth.y - 0.2f)));
			Assert.Null(Item(531));
			SpriteRenderer screen = Item(533).model.Find("Light").GetComponent<SpriteRenderer>();
			Tap(5.3f, 0.4f);
			string paused = screen.sprite.name;
			Harness.Run(1f);
			// While paused, the station TV keeps the same frame for a full second; a second tap
			// lets it change within 0.5 s.
			Assert.Equal(paused, screen.sprite.name);
			Tap(5.3f, 0.4f);
			Harness.Run(0.5f);
			Assert.NotEqual(paused, screen.sprite.name);
		}
	}
}
