/*
 * Drives places through text pointer commands ("down", "move" and "up" at world coordinates) sent
 * to Harness.Command, lets simulated time pass with Harness.Run, then asserts on items'
 * transforms, parents, child lists and archive data, on objects found by path, and on the sound
 * text that Heard returns. Each test enters a place with Place, and Pan moves the camera so a
 * gesture's coordinates lie on screen. Tests that call Leave fetch their items again, by id or
 * archive index, before checking them.
 */
using Game.Component;
using Game.Core;
using Game.Main.View;
using UnityEngine;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
	/// <summary>
	/// Play in a place through the mouse: tap, drag, drop, place, combine, throw away, water, the
	/// drawer, the camera, and save.
	/// </summary>
	public class PlayTests
	{
		/// <summary>
		/// Sends each line to Harness.Command in order without calling Harness.Run between them, so
		/// a "down" and "up" pair in one call is a tap of zero length.
		/// </summary>
		private static void Do(params string[] lines)
		{
			foreach (string line in lines)
			{
				Harness.Command(line);
			}
		}

		/// <summary>
		/// Drags the empty sky by dx world units at the screen's middle and lets go at rest.
		/// </summary>
		private static void Pan(float dx)
		{
			// The camera's x at the press, used both for the press point and to correct the
			// release point once the camera has moved.
			float x = Camera.main.transform.position.x;
			// Moving the pointer left by dx in the sky at y 3.5 drags the view.
			Do("down " + At(x, 3.5f), "move " + At(x - dx, 3.5f));
			// One second held lets the camera catch up with the drag before the release.
			Harness.Run(1f);
			// The release point is x - dx shifted by how far the camera has moved since the press,
			// so it is the same screen point as the last move and nothing is flung. For example, x
			// 5.12, dx 6 and a camera now at 11.12 give a release at world x 5.12.
			Do("up " + At(x - dx + Camera.main.transform.position.x - x, 3.5f));
			// Half a second for the camera to come to rest.
			Harness.Run(0.5f);
		}

		[Fact]
		public void TapPlaysTheClickSoundAndOnlyAQuickTapReachesQuicklyTouch()
		{
			Place(1);
			Assert.Contains("play sound sound_cabinet_open", Heard(() => Do("down 9 -2.2", "up 9 -2.2"), 0.2f));
			// A zero-length tap on the teddy at (14, -1.9), whose sound text is compared with that
			// of a held press.
			string quick = Heard(() => Do("down 14 -1.9", "up 14 -1.9"), 0.2f);
			// Picked up and let go where it was, the teddy is put back on its table.
			Assert.Equal(21, Item(3).parentItem.itemData.id);
			// The same point is pressed for 0.5 s before release; held this long, it must not
			// produce sound_paper.
			string slow = Heard(() =>
			{
				Harness.Command("down 14 -1.9");
				Harness.Run(0.5f);
				Harness.Command("up 14 -1.9");
			}, 0.2f);
			Assert.Contains("play sound sound_paper", quick);
			Assert.DoesNotContain("sound_paper", slow);
		}

		[Fact]
		public void DraggedItemFollowsTiltedFlippedAndZoomedInFrontThenFallsAndBounces()
		{
			Place(1);
			Pan(6);
			BaseItem teddy = Item(3);
			// Off the table it stood on, which would take it back.
			Do("down 14 -1.7", "move 12 -1.2", "move 10.5 -0.7");
			// Held for half a second so the scale, tilt and depth have settled before they are
			// read.
			Harness.Run(0.5f);
			Transform t = teddy.transform;
			// While held, it has no parent, an x scale of -1.12 against -1 at rest, a 10 degree
			// tilt and z -5 in front. Its x is on the pointer and its y is 0.5 below the pointer's
			// -0.7.
			Assert.Null(teddy.parentItem);
			Assert.Equal(-1.12f, t.localScale.x, 3);
			Assert.Equal(10f, t.localEulerAngles.z, 1);
			Assert.Equal(-5f, t.position.z, 2);
			Assert.Equal(10.5f, t.position.x, 1);
			Assert.Equal(-1.2f, t.position.y, 1);
			Do("up 10.5 -0.7");
			// landed turns true at the first step at or below -2.39. bounced takes heights only
			// from the step after that, so it holds the highest point after first touching ground.
			bool landed = false;
			float bounced = float.MinValue;
			for (int i = 0; i < 60; i++)
			{
				Harness.Run(Harness.STEP);
				if (landed)
				{
					bounced = Mathf.Max(bounced, t.position.y);
				}
				landed |= t.position.y <= -2.39f;
			}
			// A peak above -2.3 shows it rose again; then it must rest at -2.4 with tilt and scale
			// back to rest.
			Assert.True(bounced > -2.3f);
			Assert.Equal(-2.4f, t.position.y, 3);
			Assert.Equal(0f, t.localEulerAngles.z, 1);
			Assert.Equal(-1f, t.localScale.x, 3);
		}

		/// <summary>
		/// A drop at x 0.05 ends at 0.3 and a drop at 20.4 ends at 20.18, so the ground keeps items
		/// 0.3 inside 0 and 20.48.
		/// </summary>
		[Theory]
		[InlineData(0.05f, 0.3f)]
		[InlineData(20.4f, 20.18f)]
		public void GroundNamedLRKeepsADroppedItemInsideBothEdges(float dropX, float expectedX)
		{
			Place(1);
			if (dropX > 10)
			{
				// The camera shows the right end first, so the finger stays over the place.
				Pan(12);
			}
			Drag(10.65f, -2.2f, dropX, 3.3f);
			Harness.Run(2f);
			Transform ball = Item(1).transform;
			Assert.Equal(expectedX, ball.position.x, 2);
			Assert.Equal(-2.4f, ball.position.y, 3);
		}

		[Fact]
		public void DropOnAPlatformPlacesWithinItsWidthWhileThereIsRoomAndTheParentCarriesIt()
		{
			Place(4, true);
			Pan(6);
			BaseItem stool = Item(27), ball = Item(1), crate = Item(13);
			// The ball, dropped at x 10.3 over the stool, is placed at 10.5 and y -1.8.
			Drag(12.5f, -2.2f, 10.3f, -1.2f);
			Harness.Run(1.5f);
			Assert.Same(stool, ball.parentItem);
			Assert.Equal(10.5f, ball.transform.position.x, 2);
			Assert.Equal(-1.8f, ball.transform.position.y, 2);
			// The crate, dropped while the ball is on the stool, finds no room: it stays
			// unparented and falls to -2.4.
			Drag(9, -2.2f, 10.5f, -0.6f);
			Harness.Run(1.5f);
			Assert.Null(crate.parentItem);
			Assert.Equal(-2.4f, crate.transform.position.y, 2);
			// When the stool itself is moved, the ball rides on it, at the stool's x and 0.6 above
			// it.
			Drag(10.5f, -2.2f, 13.5f, -2.2f);
			Harness.Run(1.5f);
			Assert.Equal(stool.transform.position.x, ball.transform.position.x, 2);
			Assert.Equal(stool.transform.position.y + 0.6f, ball.transform.position.y, 2);
		}

		[Fact]
		public void DragOnEmptyGroundPansWithinTheBorderAndCoastsAndAnItemNearTheEdgeScrolls()
		{
			Place(1);
			Transform camera = Camera.main.transform;
			// Holding the block at x 9.5, near the screen's right edge, scrolls the camera from
			// 5.12 to between 9 and 12 within a second.
			Do("down 7 -2.3", "move 9.5 -2.5");
			Harness.Run(1f);
			Assert.InRange(camera.position.x, 9f, 12f);
			Do("up " + At(9.5f + camera.position.x - 5.12f, -2.5f));
			// Pan(-10) overshoots, and the camera stops at the left border 5.12.
			Pan(-10);
			Assert.Equal(5.12f, camera.position.x, 3);
			// A two-unit sky drag let go at once makes the camera coast more than 0.5 past its
			// release spot in 0.3 s.
			Do("down 6 3.5", "move 4 3.5", "up 4 3.5");
			float released = camera.position.x;
			Harness.Run(0.3f);
			Assert.True(camera.position.x > released + 0.5f);
			// Pan(20) overshoots the right border at 15.36, which is 10.24 beyond the left one.
			Pan(20);
			Assert.Equal(15.36f, camera.position.x, 3);
		}

		[Fact]
		public void DroppingAnItemOnItsPairMakesTheResultWithItsEffect()
		{
			Place(1);
			// Dropping the block on its pair at 7.7 removes ids 4 and 5 and makes id 6 at the
			// drop's x.
			Drag(7, -2.3f, 7.7f, -2.1f);
			Assert.Null(Item(4));
			Assert.Null(Item(5));
			BaseItem tower = Item(6);
			Assert.Equal(7.7f, tower.transform.position.x, 2);
			Assert.True(Harness.Find("GamePool/efc_explode_1").activeSelf);
			Assert.True(Harness.Find("GamePool/efc_blink_1").activeSelf);
		}

		[Fact]
		public void ThrownAwayItemJumpsIntoTheTrashcanShrinksAndIsRemovedWhileTheCanShakes()
		{
			Place(1);
			BaseItem block = Item(4);
			Transform can = Item(406).transform;
			Drag(7, -2.3f, 5.2f, -1.8f);
			Assert.Same(Item(406), block.parentItem);
			// Both start at 1. least follows the block's y scale and widest follows the can's x
			// scale.
			float least = 1f, widest = 1f;
			for (int i = 0; i < 20; i++)
			{
				Harness.Run(Harness.STEP);
				// Unity's overloaded equality makes a destroyed object equal null, so the block is
				// read only while it exists.
				if (block != null)
				{
					least = Mathf.Min(least, block.transform.localScale.y);
				}
				widest = Mathf.Max(widest, can.localScale.x);
			}
			Assert.True(least < 0.3f);
			Assert.True(widest > 1.05f);
			Assert.Null(Item(4));
			Assert.True(block == null);
			Assert.Equal(Vector3.one, can.localScale);
		}

		[Fact]
		public void ItemDroppedInWaterFloatsAndBobsAtTheWaterLine()
		{
			Place(5, true);
			Pan(6);
			BaseItem ball = Item(10);
			Assert.Contains("play sound sound_fall_into_water", Heard(() => Drag(8.6f, -2.1f, 14f, 0f), 3f));
			Assert.Same(Item(720), ball.parentItem);
			// A wave line of its own at the ball, beside those of the sea's other floating items.
			Assert.Contains(Harness.Find("GamePool").GetComponentsInChildren<Transform>(), t => t.name == "efc_water_wave" && Mathf.Abs(t.position.x - ball.transform.position.x) < 0.01f);
			// Over 200 steps the bob must span more than 0.05 and stay between the water line -1.9
			// and 0.7 below it.
			float low = float.MaxValue, high = float.MinValue;
			for (int i = 0; i < 200; i++)
			{
				Harness.Run(Harness.STEP);
				low = Mathf.Min(low, ball.transform.position.y);
				high = Mathf.Max(high, ball.transform.position.y);
			}
			Assert.True(high - low > 0.05f);
			Assert.InRange(low, -1.9f - 0.7f, high);
			Assert.InRange(high, low, -1.9f);
		}

		[Fact]
		public void FloatPhaseGoesOnWhereItWasAfterAReload()
		{
			Place(5, true);
			Pan(6);
			Drag(8.6f, -2.1f, 14f, 0f);
			// A deterministic wait that leaves the bob in its lower half when the place is saved.
			Harness.Run(4f);
			Transform ball = Item(10).transform;
			float saved = 0;
			Harness.Command("tap Canvas/UILayer/GameView/BtnBack");
			// saved is updated each step until leaving destroys the ball, so it ends with the
			// ball's last height in this visit.
			while (ball != null)
			{
				saved = ball.position.y;
				Harness.Run(Harness.STEP);
			}
			// Waits for the map without a loading view, enters scene A again and waits for the
			// ball.
			Harness.RunUntil(() => Harness.Find("Canvas/UILayer/MapView") != null && Harness.Find("Canvas/UILayer/LoadingView") == null);
			Harness.Command("tap Canvas/UILayer/MapView/ScrollView/Area/BtnSceneA/Image");
			Harness.RunUntil(() => Item(10) != null);
			Harness.Run(2 * Harness.STEP);
			// Saved in the bob's lower half, where a phase kept modulo pi comes back mirrored.
			Assert.True(saved < -2.2f);
			Assert.Equal(saved, Item(10).transform.position.y, 2);
		}

		[Fact]
		public void DrawerOpensTakesACharacterScrollsAndGivesItBackOnlyOnceUnlocked()
		{
			Place(1);
			Transform box = Harness.Find("StorageBox/Floor/Anchor/Box").transform;
			// A tap at (9.84, 2.6) opens the drawer and shows its close button.
			Do("down 9.84 2.6", "up 9.84 2.6");
			Harness.Run(1f);
			Assert.NotNull(Harness.Find("StorageBox/Btn/Close"));
			BaseItem boy = Item(101), kid = Item(103);
			Drag(4.4f, -1.5f, 9.3f, 0f);
			Harness.Run(1f);
			Assert.Equal(9, boy.archiveData.layer);
			Assert.Same(box.Find("Item"), boy.transform.parent);
			Vector3 k = kid.transform.position;
			// While locked, the kid cannot be taken out: it stays on layer 9.
			Drag(k.x, k.y + 1, 5, 0);
			Harness.Run(1f);
			Assert.Equal(9, kid.archiveData.layer);
			Assert.Equal(1.68f, box.localPosition.y, 2);
			// A two-unit drag down inside the box scrolls it from 1.68 to -0.32.
			Drag(9.3f, 1, 9.3f, -1);
			Harness.Run(1f);
			Assert.Equal(-0.32f, box.localPosition.y, 1);
			Harness.Unlock();
			k = kid.transform.position;
			// After Unlock the same drag gives the kid back, on layer 0 and down on the ground.
			Drag(k.x, k.y + 1, 5, 0);
			Harness.Run(1.5f);
			Assert.Equal(0, kid.archiveData.layer);
			Assert.Equal(-2.4f, kid.transform.position.y, 2);
			Vector3 close = Harness.Find("StorageBox/Btn/Close").transform.position;
			Do("down " + At(close.x, close.y), "up " + At(close.x, close.y));
			Harness.Run(1f);
			Assert.False(Harness.Find("StorageBox/Floor").activeSelf);
		}

		[Fact]
		public void PositionsParentsChildrenStatesAndMachineLinksSurviveLeavingAndEnteringAgain()
		{
			Place(1);
			Drag(0.5f, -0.3f, 7.3f, 2f);
			Drag(7, -2.3f, 1.6f, -1f);
			Pan(12);
			Do("down 18.7 -0.2", "up 18.7 -0.2");
			BaseItem holder = Item(401), tissue = holder.childItems[0];
			// The tissue was made during play, so it is found again by archive index.
			int made = tissue.archiveData.index;
			Drag(20, -0.3f, 15, 2.5f);
			Harness.Run(2f);
			Vector2 hat = Item(140).transform.position, block = Item(4).transform.position;
			// After the reload, positions within 0.001, parents, child counts, the lamp's state
			// and the link between holder and tissue must all come back.
			Leave(1);
			Assert.True((hat - (Vector2)Item(140).transform.position).magnitude < 0.001f);
			Assert.Null(Item(140).parentItem);
			Assert.True((block - (Vector2)Item(4).transform.position).magnitude < 0.001f);
			Assert.Same(Item(20), Item(4).parentItem);
			Assert.Equal(6, Item(20).childItems.Count);
			Assert.Equal(LampItem.State.Open, ((LampItem)Item(425)).state);
			holder = Item(401);
			tissue = Scene.Instance.GetItem(made);
			Assert.Equal(holder.archiveData.index, tissue.archiveData.createParentIndex);
			Assert.Contains(made, holder.archiveData.createIndexs);
			Assert.Equal(15, tissue.transform.position.x, 2);
		}

		[Fact]
		public void RemovingAnItemWithTwoChildrenRemovesBothAndThePlaceStillSaves()
		{
			Place(1);
			Pan(6);
			BaseItem table = Item(21);
			Drag(10.65f, -2.2f, 14.5f, -1.2f);
			Harness.Run(1.5f);
			Assert.Equal(2, table.childItems.Count);
			// Removes the table by archive index through the event; both children go with it and
			// stay gone after a reload.
			GlobalEventSystem.Fire(new BaseEvent("game.remove_item", table.archiveData.index));
			Harness.Run(0.1f);
			Assert.Null(Item(21));
			Assert.Null(Item(3));
			Assert.Null(Item(1));
			Leave(1);
			Assert.Null(Item(21));
			Assert.Null(Item(1));
		}

		[Fact]
		public void ChildrenMadeHereAndThrownAwayInAnotherPlaceAreUnlinkedWhenThisPlaceLoads()
		{
			Place(1, true);
			Pan(12);
			BaseItem holder = Item(401), boy = Item(101);
			// a and b are the holder's first child at two moments. left is the index of the one
			// still on the holder.
			BaseItem a = holder.childItems[0];
			Drag(20, -0.25f, 15, 2.5f);
			BaseItem b = holder.childItems[0];
			Drag(20, -0.25f, 15.8f, 2.5f);
			int left = holder.childItems[0].archiveData.index;
			Pan(-12);
			// The boy is carried to the right end by scrolling at the screen's edge.
			Do("down 4.4 -1.5", "move 9.9 -1");
			Harness.Run(2f);
			Do("move 18.3 1", "up 18.3 1");
			Harness.Run(1.5f);
			foreach (BaseItem t in new[] { a, b })
			{
				// a goes to the left upper arm and b to the right, each grabbed 0.15 above itself
				// and dropped 0.3 below the arm.
				Vector3 arm = boy.transform.Find(t == a ? "Model/Body/LeftHand/UpperArm" : "Model/Body/RightHand/UpperArm").position;
				Drag(t.transform.position.x, t.transform.position.y + 0.15f, arm.x, arm.y - 0.3f);
				Harness.Run(1f);
				Assert.Same(boy, t.parentItem);
			}
			// Characters of other places wait in the drawer: the boy brings both tissues along.
			Leave(2);
			Pan(12);
			boy = Item(101);
			Vector3 open = Harness.Find("StorageBox/Btn/Open").transform.position;
			Do("down " + At(open.x, open.y), "up " + At(open.x, open.y));
			Harness.Run(1f);
			Drag(boy.transform.position.x, boy.transform.position.y + 1.5f, 17, 0);
			Harness.Run(1.5f);
			Vector3 close = Harness.Find("StorageBox/Btn/Close").transform.position;
			Do("down " + At(close.x, close.y), "up " + At(close.x, close.y));
			Harness.Run(1f);
			// Iterates over a copy, since each drag takes a child off the boy's list.
			foreach (BaseItem t in boy.childItems.ToArray())
			{
				Drag(t.transform.position.x, t.transform.position.y + 0.15f, 20, -1.6f);
				Harness.Run(1f);
			}
			Assert.Null(Item(402));
			Leave(1);
			// The holder must keep only left: the indexes of a and b, thrown away elsewhere, are
			// unlinked.
			Assert.Equal(new[] { left }, Item(401).archiveData.createIndexs);
		}
	}
}
