/*
 * Exercises town items by entering a place with Place, often bringing its right half into view
 * with LookRight, then acting through taps, drags and raw pointer commands while Harness.Run lets
 * time pass. Assertions read sprite colours and names, local positions, colliders, parents and
 * createIndexs. They also search the text returned by Heard for sound commands and for
 * "Exception". Items of the place are fetched by id with Item, and items made during play are
 * fetched through Scene.Instance by script type or archive index.
 */
using System.Collections.Generic;
using Game.Component;
using Game.Main.View;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
	/// <summary>
	/// Items in town (places 4 to 6, and the scanner of place 3): cars, machines, shops, the beach
	/// and the sky, played with the mouse.
	/// </summary>
	public class TownItemTests
	{
		/// <summary>
		/// Drags the empty sky to the left: the camera goes to the right end (x 10.24 to 20.48 in view).
		/// </summary>
		private static void LookRight()
		{
			// Drags eight units to the left across the sky at y 1.
			Drag(9f, 1f, 1f, 1f, 0.3f, 1.5f);
		}

		private static Color32 ColorOf(BaseItem item, string path)
		{
			// Color32 has byte channels, so the tests compare colours exactly, as values from 0 to
			// 255.
			return item.transform.Find(path).GetComponent<SpriteRenderer>().color;
		}

		[Fact]
		public void DraggedCarRunsItsEngineAndTurnsItsWheels()
		{
			Place(4, true, 0.5f);
			Transform wheel = Item(700).transform.Find("Model/Front/Body/LeftTyre");
			float angle = 0;
			string heard = Heard(() =>
			{
				Harness.Command("down 1.15 -1.6");
				Harness.Command("move 2 -1.6");
				Harness.Command("move 3 -1.6");
				// The wheel's angle is read while the car is still held, after two moves.
				angle = wheel.eulerAngles.z;
				Harness.Command("up 3 -1.6");
			}, 0.2f);
			// Dragging starts a looped engine sound, and the release stops it.
			Assert.Contains("play looped audio sound_car_1", heard);
			Assert.Contains("stop audio sound_car_1", heard);
			Assert.NotEqual(0f, angle);
		}

		[Fact]
		public void SprayBlendsTheCarPartItIsHeldOverToItsColourInThreeSeconds()
		{
			Place(4, true, 0.5f);
			LookRight();
			BaseItem car = Item(701);
			// The spray's nozzle box (up and to its left) over the roof (Color2) only.
			Harness.Command("down 15 -1.35");
			Harness.Command("move 17 -1.6");
			Harness.Command("move 19 -1.6");
			// 1.5 s held is half of the three seconds, so the roof's green is part way to the
			// target's 30, between 100 and 140.
			Harness.Run(1.5f);
			Color32 half = ColorOf(car, "Model/Front/Color2/Roof");
			// At 3.5 s the blend is over and the roof is exactly (230, 30, 30), while the side
			// under Color1 must read (40, 90, 220).
			Harness.Run(2f);
			Color32 full = ColorOf(car, "Model/Front/Color2/Roof");
			Harness.Command("up 19 -1.6");
			Assert.InRange(half.g, 100, 140);
			Assert.Equal(new Color32(230, 30, 30, 255), full);
			Assert.Equal(new Color32(40, 90, 220, 255), ColorOf(car, "Model/Front/Color1/Side"));
		}

		[Fact]
		public void SprayOverTheThirdPartBlendsTheSecondPartFromItsOwnColour()
		{
			Place(4, true, 0.5f);
			LookRight();
			BaseItem car = Item(701);
			// Only the spoiler (Color3) under the nozzle box: it paints the roof (Color2).
			Harness.Command("down 15 -1.35");
			Harness.Command("move 16 -1.15");
			Harness.Command("move 16.95 -1.12");
			// After only 0.1 s the roof's blue must lie between 30 and 60.
			Harness.Run(0.1f);
			Color32 roof = ColorOf(car, "Model/Front/Color2/Roof");
			Harness.Command("up 16.95 -1.12");
			Assert.InRange(roof.b, 30, 60);
		}

		[Fact]
		public void TyreDroppedOnAWheelReplacesItAndTheOldTyrePopsOut()
		{
			Place(4, true, 0.5f);
			// The tyre at (9.85, -2.1) is dropped on the car's left wheel. The wheel then shows
			// tyre_2, Item(703) is gone and Item(702) exists.
			Drag(9.85f, -2.1f, 0.4f, -2.0f, 0.3f, 1.5f);
			BaseItem car = Item(700);
			Assert.Equal("tyre_2", car.transform.Find("Model/Front/Body/LeftTyre").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Null(Item(703));
			Assert.NotNull(Item(702));
		}

		[Fact]
		public void CarMopWobblesOnlyWhileDragged()
		{
			Place(4, true, 0.5f);
			LookRight();
			Transform tool = Item(708).transform.Find("Model/Tool");
			Harness.Command("down 15.6 -1");
			Harness.Command("move 14 0");
			float most = 0;
			for (int i = 0; i < 15; i++)
			{
				Harness.Run(Harness.STEP);
				// DeltaAngle maps an angle such as 350 to -10, so swings to either side count by
				// their size. The largest swing in 15 steps must be 10 to 15 degrees.
				most = Mathf.Max(most, Mathf.Abs(Mathf.DeltaAngle(0, tool.localEulerAngles.z)));
			}
			Harness.Command("up 14 0");
			Assert.InRange(most, 10f, 15f);
			// Straight after the release, the tool is back at exactly 0.
			Assert.Equal(0f, tool.localEulerAngles.z);
		}

		[Fact]
		public void LiftTapsCycleThroughThreeHeightsWithTheCarOnIt()
		{
			Place(4, true, 0.5f);
			LookRight();
			Transform car = Item(701).transform;
			float y0 = car.position.y;
			float[] heights = new float[3];
			for (int i = 0; i < 3; i++)
			{
				// Each tap on the lift, one second apart, goes to the next height: 0.3, then 0.6,
				// then back to the start.
				Tap(16.2f, -2.2f, 0);
				Harness.Run(1f);
				heights[i] = car.position.y - y0;
			}
			Assert.Equal(0.3f, heights[0], 3);
			Assert.Equal(0.6f, heights[1], 3);
			Assert.Equal(0f, heights[2], 3);
		}

		[Fact]
		public void KiddieRideBouncesTwiceWhenTappedEmptyAndRocksWhileRidden()
		{
			Place(4, true, 0.5f);
			LookRight();
			Transform seat = Item(709).transform.Find("Model/SitPoint");
			float rest = seat.localPosition.y;
			// Tapped with nobody on it, the ride starts its looped sound and lifts the seat.
			string heard = Heard(() => Tap(11.5f, -1.5f, 0), 0.2f);
			Assert.Contains("play looped audio sound_kiddie_ride", heard);
			Assert.True(seat.localPosition.y > rest);
			// After 1.2 s the bounces are over: the sound stops and the seat is back at rest.
			heard = Heard(() => Harness.Run(1.2f), 0.2f);
			Assert.Contains("stop audio sound_kiddie_ride", heard);
			Assert.Equal(rest, seat.localPosition.y, 3);
			// Item(104), dropped on the ride, becomes its child, and the seat then rocks over a
			// range of 0.1 in 60 steps.
			Drag(5f, -1.4f, 11.5f, 0f, 0.3f, 1.5f);
			Assert.Same(Item(709), Item(104).parentItem);
			float low = float.MaxValue, high = float.MinValue;
			for (int i = 0; i < 60; i++)
			{
				Harness.Run(Harness.STEP);
				low = Mathf.Min(low, seat.localPosition.y);
				high = Mathf.Max(high, seat.localPosition.y);
			}
			Assert.Equal(0.1f, high - low, 2);
		}

		[Fact]
		public void AtmPaysUpToItsLimitThenShowsEmpty()
		{
			Place(6, true, 0.5f);
			string heard = Heard(() =>
			{
				// Four taps against a limit of three give three created items, the atm_empty
				// sprite and the error sound.
				for (int i = 0; i < 4; i++)
				{
					Tap(0.8f, -1.5f, 0);
					Harness.Run(1f);
				}
			}, 0.2f);
			BaseItem atm = Item(740);
			Assert.Equal(3, atm.archiveData.createIndexs.Count);
			Assert.Equal("atm_empty", atm.transform.Find("Model").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Contains("play sound sound_atm_error", heard);
		}

		[Fact]
		public void GashaponMachineDropsACapsuleThatATapTurnsIntoItsToy()
		{
			Place(6, true, 0.5f);
			Tap(2.3f, -2f, 0);
			Harness.Run(1.5f);
			// The dropped capsule is the item of script type 34 with no parent. createIds[0] is
			// the id of the toy it holds.
			BaseItem capsule = Scene.Instance.GetItemsByScriptType(34).Find(c => c.parentItem == null);
			int toy = capsule.itemData.createIds[0];
			Vector3 at = capsule.transform.position;
			string heard = Heard(() =>
			{
				Tap(at.x, at.y + 0.15f, 0);
				Harness.Run(1f);
				// Another drop sorts the place again: the capsule left nothing behind in it.
				Drag(at.x, at.y + 0.2f, 4.5f, -1f, 0.3f, 1.5f);
			}, 0.2f);
			Assert.NotNull(Item(toy));
			Assert.Equal(2, Scene.Instance.GetItemsByScriptType(34).Count);
			Assert.DoesNotContain("Exception", heard);
		}

		[Fact]
		public void VendingButtonGivesColasAtTheMachinesPointAndHidesAtItsLimit()
		{
			Place(6, true, 0.5f);
			for (int i = 0; i < 3; i++)
			{
				Tap(3.6f, -0.7f, 0);
				Harness.Run(1f);
			}
			// Colas are script type 0 with id 757. Three taps give three of them, the first at the
			// button's x 3.6, and then the button's model is hidden.
			List<BaseItem> colas = Scene.Instance.GetItemsByScriptType(0).FindAll(c => c.itemData.id == 757);
			Assert.Equal(3, colas.Count);
			Assert.Equal(3.6f, colas[0].transform.position.x, 2);
			Assert.False(Item(756).transform.Find("Model").gameObject.activeSelf);
		}

		[Fact]
		public void CatHouseDoorSlidesOpenAndTheKittenCanBeTakenOnlyThen()
		{
			Place(6, true, 0.5f);
			Collider2D kitten = Item(762).transform.Find("Model").GetComponent<Collider2D>();
			// The kitten's collider is off while the door is shut.
			Assert.False(kitten.enabled);
			// A tap slides the door's model to local x 1.42 and turns the collider on. A second
			// tap one unit further right slides it back to 0 and turns the collider off.
			Tap(8.5f, -1.6f, 0);
			Harness.Run(1.2f);
			Assert.Equal(1.42f, Item(760).transform.Find("Model").localPosition.x, 3);
			Assert.True(kitten.enabled);
			Tap(9.5f, -1.6f, 0);
			Harness.Run(1.2f);
			Assert.Equal(0f, Item(760).transform.Find("Model").localPosition.x, 3);
			Assert.False(kitten.enabled);
		}

		[Fact]
		public void PackerBoxesWhatIsPutOnItAndATapBurstsTheBox()
		{
			Place(6, true, 0.5f);
			LookRight();
			BaseItem card = Item(771);
			Drag(13.5f, -1.7f, 15.45f, -0.8f, 0.3f, 1.5f);
			// The box is the first item of script type 32. The card becomes its child and is
			// hidden.
			BaseItem box = Scene.Instance.GetItemsByScriptType(32)[0];
			Assert.Same(box, card.parentItem);
			Assert.False(card.gameObject.activeSelf);
			Vector3 at = box.transform.position;
			// The card drops out shown, back onto the packer, which boxes it again 0.6 s later.
			string heard = Heard(() => Tap(at.x, at.y + 0.3f, 0), 0.3f);
			// After the tap, the box is no longer found by its archive index, and the card shows
			// again on the packer, Item(765).
			Assert.Null(Scene.Instance.GetItem(box.archiveData.index));
			Assert.True(card.gameObject.activeSelf);
			Assert.Same(Item(765), card.parentItem);
			Assert.Contains("play sound sound_explode", heard);
			Assert.DoesNotContain("Exception", heard);
		}

		[Fact]
		public void IdReaderTakesOnlyItsOwnCard()
		{
			Place(6, true, 0.5f);
			LookRight();
			// Item(790), dropped on the reader, is refused, while the card Item(771) becomes the
			// child of Item(770).
			Drag(14.37f, -1.6f, 11.85f, -0.6f, 0.3f, 1.5f);
			Assert.Null(Item(790).parentItem);
			Drag(13.5f, -1.7f, 11.85f, -0.6f, 0.3f, 1.5f);
			Assert.Same(Item(770), Item(771).parentItem);
		}

		[Fact]
		public void WaterFloatsTheBuoyAndTheSurfboardTakesOneLevelRider()
		{
			Place(5, true, 0.5f);
			LookRight();
			BaseItem buoy = Item(722);
			BaseItem board = Item(721);
			// The buoy starts as a child of the sea and moves more than 0.01 in 90 steps.
			Assert.Same(Item(720), buoy.parentItem);
			float low = float.MaxValue, high = float.MinValue;
			for (int i = 0; i < 90; i++)
			{
				Harness.Run(Harness.STEP);
				low = Mathf.Min(low, buoy.transform.position.y);
				high = Mathf.Max(high, buoy.transform.position.y);
			}
			Assert.True(high - low > 0.01f);
			// The buoy, dropped on the surfboard, becomes its child. A second rider dropped there
			// is refused, which leaves a single child.
			Drag(17.4f, -1.7f, 13.2f, -1f, 0.3f, 1.5f);
			Assert.Same(board, buoy.parentItem);
			Drag(11.05f, -1.3f, 13.2f, -1f, 0.3f, 1.5f);
			Assert.Single(board.childItems);
		}

		[Fact]
		public void OilBottleShowsItsSprayOnlyWhileHeld()
		{
			Place(5, true, 0.5f);
			Transform spray = Item(723).transform.Find("Model/DragEfc");
			Harness.Command("down 3.5 -1.1");
			Harness.Command("move 4 -0.5");
			// With no Harness.Run between the commands, the move itself shows the effect and the
			// release itself hides it.
			Assert.True(spray.gameObject.activeSelf);
			Harness.Command("up 4 -0.5");
			Assert.False(spray.gameObject.activeSelf);
		}

		[Fact]
		public void SunFollowsTheCameraAndATapTurnsDayToNightAndBack()
		{
			Place(4, true, 0.5f);
			SunItem sun = (SunItem)Item(712);
			Light light = Harness.Find("Light").GetComponent<Light>();
			SpriteRenderer sky = Harness.Find("Map/DistLayer/Texture/Sky").GetComponent<SpriteRenderer>();
			// The daytime light intensity, the sky's red and the sun's local x are kept for
			// comparison.
			float day = light.intensity, dayRed = sky.color.r;
			float left = sun.transform.localPosition.x;
			LookRight();
			Assert.True(sun.transform.localPosition.x > left);
			GameObject stars = Item(713).transform.Find("Model").gameObject;
			Vector3 at = sun.transform.position;
			// A tap and 4.5 s make the moon: the light and the sky's red drop by more than 0.1 and
			// the stars show. A second tap restores both to three decimals and hides the stars.
			Tap(at.x, at.y, 0);
			Harness.Run(4.5f);
			Assert.Equal(SunItem.State.Moon, sun.state);
			Assert.True(light.intensity < day - 0.1f);
			Assert.True(sky.color.r < dayRed - 0.1f);
			Assert.True(stars.activeSelf);
			Tap(at.x, at.y, 0);
			Harness.Run(4.5f);
			Assert.Equal(SunItem.State.Sun, sun.state);
			Assert.Equal(day, light.intensity, 3);
			Assert.Equal(dayRed, sky.color.r, 3);
			Assert.False(stars.activeSelf);
		}

		/// <summary>
		/// Each night the stars are scattered anew from a pool: every star placed this night shows
		/// and twinkles, every pooled star left over is hidden.
		/// </summary>
		[Fact]
		public void EachNightShowsTheStarsItPlacesAndHidesTheRestOfThePool()
		{
			Place(4, true, 0.5f);
			SunItem sun = (SunItem)Item(712);
			Transform stars = Item(713).transform.Find("Model");
			Transform star1 = stars.Find("Star1"), star2 = stars.Find("Star2");
			// Keeps each star's local position as last seen at night.
			Dictionary<Transform, Vector3> seen = new Dictionary<Transform, Vector3>();
			for (int night = 0; night < 4; night++)
			{
				// Each pass turns night on through PlayChangeAnim, checks the stars, then turns
				// day back on.
				sun.PlayChangeAnim();
				Harness.Run(4.5f);
				foreach (Transform star in stars)
				{
					if (star == star1 || star == star2)
					{
						continue;
					}
					// On the first night nothing has been seen, so every star must show. Later, a
					// star must show exactly when it has moved since the previous night.
					bool placed = !seen.TryGetValue(star, out Vector3 before) || before != star.localPosition;
					Assert.Equal(placed, star.gameObject.activeSelf);
					seen[star] = star.localPosition;
				}
				sun.PlayChangeAnim();
				Harness.Run(4.5f);
			}
			// A fifth night stays on for the twinkle check.
			sun.PlayChangeAnim();
			Harness.Run(4.5f);
			HashSet<Transform> twinkled = new HashSet<Transform>();
			// Over about 23 s of steps, a shown star that ever drops below alpha 0.5 counts as
			// having twinkled.
			for (float t = 0; t < 23f; t += Harness.STEP)
			{
				Harness.Run(Harness.STEP);
				foreach (Transform star in stars)
				{
					if (star.gameObject.activeSelf && star.GetComponent<SpriteRenderer>().color.a < 0.5f)
					{
						twinkled.Add(star);
					}
				}
			}
			foreach (Transform star in stars)
			{
				// Hidden stars are exempt, and the star's name labels a failure.
				Assert.True(!star.gameObject.activeSelf || twinkled.Contains(star), star.name);
			}
		}

		[Fact]
		public void ScannerMovesTheDisplaysPictureWhichLightsWhileTheVibratorIsUsed()
		{
			Place(3, true, 0.5f);
			Transform scanner = Item(173).transform.Find("Model");
			Transform screen = Item(174).transform.Find("Model/Displayer");
			Vector3 screen0 = screen.localPosition;
			Harness.Command("down 8.2 0.85");
			Harness.Command("move 8.7 0.85");
			// The scanner is dragged far past its reach, to (13, -3.95).
			Harness.Command("move 13 -3.95");
			Harness.Command("up 13 -3.95");
			// Held at its reach: the picture (0.9 x 0.6) at the edge of its screen (1.0 x 0.8).
			Assert.Equal(0.05f / 0.3f, scanner.localPosition.x, 3);
			Assert.Equal(-0.1f / 0.91f, scanner.localPosition.y, 3);
			Assert.Equal(screen0.x - 0.05f, screen.localPosition.x, 3);
			Assert.Equal(screen0.y + 0.1f, screen.localPosition.y, 3);
			// The screen is black while nothing uses the vibrator.
			Assert.Equal(Color.black, screen.GetComponent<SpriteRenderer>().color);
			LookRight();
			// Item(102), dropped on the vibrator Item(172), lights the screen to full red.
			Drag(3.1f, -1.4f, 14f, 0f, 0.3f, 1.5f);
			Assert.Same(Item(172), Item(102).parentItem);
			Assert.True(screen.GetComponent<SpriteRenderer>().color.r >= 1f);
			// After a reload, the scanner's y and the picture's x are as they were left.
			Leave(3);
			Assert.Equal(-0.1f / 0.91f, Item(173).transform.Find("Model").localPosition.y, 3);
			Assert.Equal(screen0.x - 0.05f, Item(174).transform.Find("Model/Displayer").localPosition.x, 3);
		}

		[Fact]
		public void CarDryerBlowsFromOpenUntilClosed()
		{
			Place(4, true, 0.5f);
			// The first tap opens the dryer and starts its looped sound. A tap 0.5 s later closes
			// it and stops the sound.
			string open = Heard(() => Tap(8f, -1.5f, 0), 0.2f);
			Transform model = Item(711).transform.Find("Model");
			Assert.Contains("play sound sound_dryer_open", open);
			Assert.Contains("play looped audio sound_car_dryer", open);
			Assert.True(model.Find("Open").gameObject.activeSelf);
			Harness.Run(0.5f);
			string close = Heard(() => Tap(8f, -1.5f, 0), 0.2f);
			Assert.Contains("play sound sound_dryer_close", close);
			Assert.Contains("stop audio sound_car_dryer", close);
			Assert.True(model.Find("Close").gameObject.activeSelf);
		}

		[Fact]
		public void SlotMachineSpinsThenPaysACoinOrLoses()
		{
			Place(6, true, 0.5f);
			LookRight();
			BaseItem slot = Item(775);
			int spins = 0;
			string heard = Heard(() =>
			{
				// A tap while the reels spin is ignored.
				Tap(18.65f, -1.5f, 0);
				Harness.Run(0.5f);
				Tap(18.65f, -1.5f, 0);
				Harness.Run(1.5f);
				// Each spin pays at even odds: spun again until one pays, 20 at most.
				for (spins = 1; spins < 20 && slot.archiveData.createIndexs.Count == 0; spins++)
				{
					Tap(18.65f, -1.5f, 0);
					Harness.Run(1.5f);
				}
			}, 0.2f);
			// spins counts the spins that ran, and Split(...).Length - 1 counts occurrences. For
			// example, a pay on the third spin leaves spins at 3, with three start sounds and two
			// failure sounds, so the ignored tap adds no start sound.
			Assert.Equal(spins, heard.Split("play sound sound_slot_machine_1").Length - 1);
			Assert.Contains("play looped audio sound_slot_machine_2", heard);
			Assert.Equal(spins - 1, heard.Split("sound_slot_machine_failure").Length - 1);
			Assert.Contains("sound_slot_machine_success", heard);
			Assert.Single(slot.archiveData.createIndexs);
			Assert.NotNull(Item(742));
		}

		/// <summary>
		/// A character stood in the elevator of place 4 comes out of the elevator of place 6 at the
		/// same spot, and the camera starts there; then back again.
		/// </summary>
		[Fact]
		public void ElevatorCarriesWhoStandsInItToTheNextPlacesElevator()
		{
			Place(4, true, 0.5f);
			LookRight();
			// Item(104), dropped in the elevator at (19.85, 0), becomes its child, and its local
			// spot is kept.
			Drag(5f, -1.4f, 19.85f, 0f, 0.3f, 1.5f);
			BaseItem rider = Item(104);
			Assert.Same(Item(780), rider.parentItem);
			Vector3 spot = rider.transform.localPosition;
			foreach (int place in new[] { 6, 4 })
			{
				// After Leave(6) and then Leave(4), the rider is fetched anew. It must stand at
				// the same local spot in Item(780), with the camera at the right border 15.36.
				Leave(place);
				rider = Item(104);
				Assert.Same(Item(780), rider.parentItem);
				Assert.Equal(spot, rider.transform.localPosition);
				Assert.Equal(15.36f, Camera.main.transform.position.x, 2);
			}
		}
	}
}
