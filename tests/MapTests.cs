/*
 * Drives the game through a test harness from splash and title to the town map, and checks the
 * map's behaviour: the start and back transitions under the loading view, horizontal scrolling and
 * its kept position, the clock-driven sky, the moving town figures, the lamp and reset buttons,
 * and the age gate. Each test begins through OpenMap, which resets the harness and rebuilds the
 * scene, so tests share no scene state. MAP, AREA, GATE and LOADING are the scene paths that every
 * lookup builds on.
 */
using System;
using System.Globalization;
using System.IO;
using Game.Core;
using Game.Main.Controller;
using Game.Main.Model;
using Game.Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MapTests
	{
		private const string MAP = "Canvas/UILayer/MapView";
		private const string AREA = MAP + "/ScrollView/Area";
		private const string GATE = "Canvas/UILayer/ValidationView";
		private const string LOADING = "Canvas/UILayer/LoadingView";

		/// <summary>
		/// Starts the game (on the given save folder, if any), skips the splash and goes from the
		/// title to the town map.
		/// </summary>
		private static void OpenMap(string saves = null)
		{
			Harness.Reset();
			// The save folder is set only after Reset; the lamp test passes its earlier folder
			// here so the restart reads the same saves.
			if (saves != null)
			{
				Application.persistentDataPath = saves;
			}
			Example.Program.BuildScene();
			// The splash's close mask must exist before it can be tapped.
			Harness.RunUntil(() => Harness.Find("Canvas/UILayer/SplashView/CloseMask") != null);
			Harness.Command("tap Canvas/UILayer/SplashView/CloseMask");
			StartFromTitle();
		}

		private static void StartFromTitle()
		{
			// Both conditions are needed: the title must be present and no loading view may still
			// cover it before BtnStart is tapped.
			Harness.RunUntil(() => Harness.Find("Canvas/UILayer/MainView") != null && Harness.Find(LOADING) == null);
			Harness.Command("tap Canvas/UILayer/MainView/BtnStart");
			// The button zooms, then the loading view covers the title while the map opens.
			Harness.RunUntil(() => Harness.Find(LOADING) != null, 1f);
			// Right after the loading view appears, the title is still in the scene; it is removed
			// only once the map is up and the loading view has gone.
			Assert.NotNull(Harness.Find("Canvas/UILayer/MainView"));
			Harness.RunUntil(() => Harness.Find(MAP) != null && Harness.Find(LOADING) == null);
			Assert.Null(Harness.Find("Canvas/UILayer/MainView"));
		}

		private static void Type(string keys)
		{
			// Each character names a key button under the gate's Nums node, so "19X" taps 1, then
			// 9, then X, the key the gate test uses to delete.
			foreach (char key in keys)
			{
				Harness.Command("tap " + GATE + "/Nums/" + key);
			}
		}

		/// <summary>
		/// Concatenates each year slot's text in brackets, so four slots holding one digit read
		/// "[1][][][]".
		/// </summary>
		private static string Slots()
		{
			string slots = "";
			foreach (Transform slot in Harness.Find(GATE + "/Year").transform)
			{
				slots += "[" + slot.GetComponent<Text>().text + "]";
			}
			return slots;
		}

		[Fact]
		public void StartLeadsToTheMapUnderTheLoadingViewAndBackToTheTitle()
		{
			OpenMap();
			// Going back mirrors the start: the map stays under the loading view until the title
			// is back and the loading view is gone.
			Harness.Command("tap " + MAP + "/BtnBack");
			Harness.RunUntil(() => Harness.Find(LOADING) != null, 1f);
			Assert.NotNull(Harness.Find(MAP));
			Harness.RunUntil(() => Harness.Find("Canvas/UILayer/MainView") != null && Harness.Find(LOADING) == null);
			Assert.Null(Harness.Find(MAP));
		}

		[Fact]
		public void MapScrollsWithinItsBordersAndKeepsItsPlace()
		{
			OpenMap();
			ScrollRect scroll = Harness.Find(MAP + "/ScrollView").GetComponent<ScrollRect>();
			// The map opens centred, at 0.5.
			Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 3);
			Harness.Command("down 0 0");
			Harness.Command("move -30 0");
			Harness.Command("up -30 0");
			// The 30-unit drag to the left must end at this exact value. Traced: 1024/768/1.33 ≈
			// 1.0025, times 0.095 ≈ 0.0952, so right ≈ 1.0952, a little past 1.
			float right = 1f + 0.095f * (1024f / 768f / 1.33f);
			Assert.Equal(right, scroll.horizontalNormalizedPosition, 3);
			Harness.Command("down 0 0");
			Harness.Command("move 5 0");
			Harness.Command("up 5 0");
			float kept = scroll.horizontalNormalizedPosition;
			// The 5-unit drag to the right moves the position back by 500/2048 ≈ 0.2441, to about
			// 0.8511. That position must survive a trip to the title and back.
			Assert.Equal(right - 500f / 2048f, kept, 3);
			Harness.Command("tap " + MAP + "/BtnBack");
			StartFromTitle();
			// The kept position is stored in SceneModel.mapViewScrollX, and the reopened map's
			// ScrollRect starts from it.
			Assert.Equal(kept, SceneModel.Instance.mapViewScrollX);
			Assert.Equal(kept, Harness.Find(MAP + "/ScrollView").GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
		}

		[Fact]
		public void SkyAndSunOrMoonFollowTheClock()
		{
			OpenMap();
			// Day is hours 7 to 18 inclusive, so 18:59 counts as day and 19:00 as night. The sky
			// colour and which of Sun or Moon is active both follow this.
			bool day = DateTime.Now.Hour >= 7 && DateTime.Now.Hour <= 18;
			Color32 sky = Harness.Find(MAP + "/Sky").GetComponent<Image>().color;
			Assert.Equal(day ? new Color32(125, 174, 244, 255) : new Color32(34, 37, 91, 255), sky);
			GameObject shown = Harness.Find(AREA + (day ? "/Sun" : "/Moon"));
			Assert.True(shown.activeSelf);
			Assert.NotNull(shown.GetComponent<MapViewSunMoon>());
			Assert.False(Harness.Find(AREA + (day ? "/Moon" : "/Sun")).activeSelf);
		}

		[Fact]
		public void TownFiguresGetTheirScriptsAndMove()
		{
			OpenMap();
			Transform area = Harness.Find(AREA).transform;
			// Each kind of town figure must have at least one component under the scroll area.
			Assert.NotEmpty(area.GetComponentsInChildren<MapViewCharacter>());
			Assert.NotEmpty(area.GetComponentsInChildren<MapViewCarManager>());
			Assert.NotEmpty(area.GetComponentsInChildren<MapViewCat>());
			Assert.NotEmpty(area.GetComponentsInChildren<MapViewClound>());
			Transform cloud = area.Find("CloudLayer/Clound1");
			// The car of each lane that is farthest from the edge it leaves by.
			Transform top = area.Find("Cars/Top").GetChild(0);
			// Top-lane cars are expected to move right and bottom-lane cars left, so the top car
			// with the smallest x and the bottom car with the largest x are picked.
			foreach (Transform car in area.Find("Cars/Top"))
			{
				top = car.position.x < top.position.x ? car : top;
			}
			Transform bottom = area.Find("Cars/Bottom").GetChild(0);
			foreach (Transform car in area.Find("Cars/Bottom"))
			{
				bottom = car.position.x > bottom.position.x ? car : bottom;
			}
			Transform hand = area.Find("Character1/RightHand");
			Transform tyre = top.Find("LeftTyre");
			Transform cat = area.Find("Cat1/Eye");
			// Positions and angles are captured before running 0.3 s, so each later assertion only
			// checks the direction of change: the cloud and the bottom car move left, the top car
			// moves right, and the hand and the tyre rotate.
			float cloudX = cloud.position.x, topX = top.position.x, bottomX = bottom.position.x;
			float handZ = hand.localEulerAngles.z, tyreZ = tyre.eulerAngles.z;
			Harness.Run(0.3f);
			Assert.True(cloud.position.x < cloudX);
			Assert.True(top.position.x > topX);
			Assert.True(bottom.position.x < bottomX);
			Assert.NotEqual(handZ, hand.localEulerAngles.z);
			Assert.NotEqual(tyreZ, tyre.eulerAngles.z);
			// The cat's eye only has to drop below full vertical scale at some point in the wait,
			// not at a set moment.
			Harness.RunUntil(() => cat.localScale.y < 1f, 5f);
		}

		[Fact]
		public void RandomStartCarsSpreadOverTheWholeLane()
		{
			OpenMap();
			MapViewCarManager manager = Harness.Find(AREA + "/Cars").GetComponent<MapViewCarManager>();
			Transform lane = Harness.Find(AREA + "/Cars/Top").transform;
			// Sixty copies of Car1 are placed on the top lane. After one harness step every car
			// must lie between -2400 and 2410, and at least one must lie past 612 (602 plus 10),
			// so starts bunched at one end fail.
			RectTransform[] cars = new RectTransform[60];
			for (int i = 0; i < cars.Length; i++)
			{
				GameObject car = UnityEngine.Object.Instantiate(Harness.Find(AREA + "/Cars/Car1"));
				car.AddComponent<MapViewCar>().InitCar(manager, true, true, lane);
				cars[i] = (RectTransform)car.transform;
			}
			Harness.Run(Harness.STEP);
			float rightmost = float.MinValue;
			foreach (RectTransform car in cars)
			{
				Assert.InRange(car.anchoredPosition.x, -2400f, 2410f);
				rightmost = Math.Max(rightmost, car.anchoredPosition.x);
			}
			Assert.True(rightmost > 602f + 10f);
		}

		[Fact]
		public void LampTogglesAndIsRememberedAfterARestart()
		{
			OpenMap();
			// This run's save folder is kept so that the second OpenMap restarts on the same saved
			// lamp state.
			string saves = Application.persistentDataPath;
			Harness.Command("tap " + AREA + "/BtnLight");
			Assert.True(Harness.Find(AREA + "/BtnLight/Image").activeSelf);
			OpenMap(saves);
			Assert.True(Harness.Find(AREA + "/BtnLight/Image").activeSelf);
			// Turning the lamp off again is checked both on screen and in SaveManager.
			Harness.Command("tap " + AREA + "/BtnLight");
			Assert.False(Harness.Find(AREA + "/BtnLight/Image").activeSelf);
			Assert.False(SaveManager.Instance.IsMapViewLampOpen);
		}

		/// <summary>
		/// Saves a place, the drawer and the redundant data, then holds the reset button for the
		/// given time and lets go.
		/// </summary>
		private static Image HoldReset(float seconds)
		{
			OpenMap();
			// Sets four saved states that the reset tests see cleared or kept: a map-3 archive, a
			// storage box archive, the lamp flag and one redundant entry. The scene is also marked
			// as non-empty.
			SaveManager.Instance.SetMapBasicData(3, "{}");
			SaveManager.Instance.SetStorageBoxArchive("Null");
			SaveManager.Instance.IsMapViewLampOpen = true;
			SceneModel.Instance.redundantData.Add(new RedundantData());
			SceneModel.Instance.isEmptyScene = false;
			Image fill = Harness.Find(MAP + "/BtnReset/FillBG").GetComponent<Image>();
			// The button is pressed but not released; the caller decides when to let go.
			Harness.Command("press " + MAP + "/BtnReset");
			Harness.Run(seconds);
			return fill;
		}

		[Fact]
		public void HoldingResetFillsItsRingAndClearsEverySavedPlace()
		{
			Image fill = HoldReset(1.2f);
			// A full 1.2 s hold deletes the map-3 and storage box keys, empties the redundant data
			// and marks the scene empty. It leaves the lamp on and shows the mask while the button
			// is still held.
			Assert.False(PlayerPrefs.HasKey("mapBasicData3"));
			Assert.False(PlayerPrefs.HasKey("storageBox"));
			Assert.True(SaveManager.Instance.IsMapViewLampOpen);
			Assert.Empty(SceneModel.Instance.redundantData);
			Assert.True(SceneModel.Instance.isEmptyScene);
			Assert.True(Harness.Find(MAP + "/Mask").activeSelf);
			Harness.Command("release " + MAP + "/BtnReset");
			// After release, the mask must hide and the ring must drain back to 0.
			Harness.RunUntil(() => !Harness.Find(MAP + "/Mask").activeSelf && fill.fillAmount == 0f, 4f);
		}

		[Fact]
		public void LettingGoOfResetSoonerUnfillsItAndClearsNothing()
		{
			Image fill = HoldReset(0.5f);
			// Half a second of holding fills the ring partway. Released, it drains to 0 within 0.6
			// s, and a second later nothing has been cleared and the mask is hidden.
			Assert.InRange(fill.fillAmount, 0.3f, 0.7f);
			Harness.Command("release " + MAP + "/BtnReset");
			Harness.Run(0.6f);
			Assert.Equal(0f, fill.fillAmount);
			Harness.Run(1f);
			Assert.True(PlayerPrefs.HasKey("mapBasicData3"));
			Assert.True(PlayerPrefs.HasKey("storageBox"));
			Assert.NotEmpty(SceneModel.Instance.redundantData);
			Assert.False(Harness.Find(MAP + "/Mask").activeSelf);
		}

		[Fact]
		public void GateTakesDigitsDeletesAndCloses()
		{
			OpenMap();
			Harness.Command("tap " + MAP + "/BtnValidation");
			Harness.RunUntil(() => Harness.Find(GATE) != null, 2f);
			// Traced: 1, then 9, then X leaves only the 1 in the first slot, so X deletes the last
			// digit. X then 9 deletes that 1 and puts 9 in the first slot.
			Type("19X");
			Assert.Equal("[1][][][]", Slots());
			Type("X9");
			Assert.Equal("[9][][][]", Slots());
			Harness.Command("tap " + GATE + "/BtnClose");
			// BtnClose removes the gate at once, with no wait.
			Assert.Null(Harness.Find(GATE));
		}

		/// <summary>
		/// Four digits of an age from 14 to 120 pass (the icon shakes, then the gate closes), any
		/// other year closes it at once; the year is read whatever the culture.
		/// </summary>
		[Theory]
		[InlineData(13, false, "")]
		[InlineData(14, true, "")]
		[InlineData(120, true, "")]
		[InlineData(121, false, "")]
		[InlineData(-1, false, "")]
		[InlineData(30, true, "fi-FI")]
		public void GatePassesAgesFrom14To120(int age, bool passes, string culture)
		{
			OpenMap();
			CultureInfo before = CultureInfo.CurrentCulture;
			// The culture is set after OpenMap and restored in finally, so only the gate's reading
			// of the year runs under it and later tests keep their culture.
			CultureInfo.CurrentCulture = new CultureInfo(culture);
			try
			{
				Harness.Command("tap " + MAP + "/BtnValidation");
				Harness.RunUntil(() => Harness.Find(GATE) != null, 2f);
				Vector2 icon = ((RectTransform)Harness.Find(GATE + "/Icon").transform).anchoredPosition;
				// The typed year is the current year minus the age, as four invariant digits. Age
				// -1 gives next year, which fails like 13 and 121.
				Type((DateTime.Now.Year - age).ToString("0000", CultureInfo.InvariantCulture));
				// A failing year closes the gate at once. A passing one keeps the gate open, with
				// its mask shown, until the shake has run.
				Assert.Equal(passes, Harness.Find(GATE) != null);
				if (passes)
				{
					Assert.True(Harness.Find(GATE + "/Mask").activeSelf);
					float shake = 0f;
					// The map's gate leads to nothing more: the store is not asked.
					Assert.DoesNotContain("store:", Harness.Heard(() => Harness.RunUntil(() =>
					{
						GameObject gate = Harness.Find(GATE);
						if (gate != null)
						{
							shake = Math.Max(shake, Math.Abs(((RectTransform)gate.transform.Find("Icon")).anchoredPosition.x - icon.x));
						}
						return gate == null;
					}, 2f), 0.1f));
					Assert.True(shake > 5f);
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = before;
			}
		}
	}
}
