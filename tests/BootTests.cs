/*
 * Checks startup and the event plumbing under it. The splash view animates and then gives way to
 * the main view. A tap on the splash's close mask skips it. Two ResourceLoaders asked for the same
 * bundle path while loading both complete with one shared resource. An EventObject handler that
 * unbinds itself during Fire does not stop the handler bound after it.
 */
using Game.Core;
using Game.Core.Loader;
using Game.Main.Event;
using Game.Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		private const string MAIN_VIEW = "Canvas/UILayer/MainView";

		[Fact]
		public void SplashLeadsToTheTitleScreen()
		{
			Harness.Start();
			Harness.Run(1f);
			GameObject icon = Harness.Find("Canvas/UILayer/SplashView/Icon");
			float x = icon.transform.position.x;
			Harness.Run(0.5f);
			// The icon must still be active and further right after another half second, so the
			// splash is still animating at that point.
			Assert.True(icon.activeInHierarchy && icon.transform.position.x > x);
			Assert.Null(Harness.Find(MAIN_VIEW));
			// The main view only counts once the loading view is also gone, with a 12 second limit
			// for the splash and the loading together.
			Harness.RunUntil(() => Harness.Find(MAIN_VIEW) != null && Harness.Find("Canvas/UILayer/LoadingView") == null, 12f);
			Assert.Null(Harness.Find("Canvas/UILayer/SplashView"));
			Transform start = Harness.Find(MAIN_VIEW + "/BtnStart").transform;
			Vector3 scale = start.localScale;
			Harness.Run(0.3f);
			// Assert.NotEqual goes through Equals, which compares each component exactly, so any
			// change of the start button's scale over 0.3 s passes.
			Assert.NotEqual(scale, start.localScale);
		}

		[Fact]
		public void TappingTheSplashSkipsIt()
		{
			Harness.Start();
			Harness.RunUntil(() => Harness.Find("Canvas/UILayer/SplashView/CloseMask") != null);
			Harness.Command("tap Canvas/UILayer/SplashView/CloseMask");
			Harness.RunUntil(() => Harness.Find(MAIN_VIEW) != null, 3f);
		}

		[Fact]
		public void BundleAskedForTwiceWhileLoadingLoadsOnceForBoth()
		{
			Harness.Start();
			Harness.Run(0.2f);
			int heard = 0;
			ResourceLoader first = new ResourceLoader("prefabs/ui/scene/gameview", "GameView");
			ResourceLoader second = new ResourceLoader("prefabs/ui/scene/gameview", "GameView");
			EventObjectHandler onComplete = evt =>
			{
				heard++;
				Assert.NotNull(((ResourceLoader)evt.sender).resource);
			};
			first.Bind(LoadEvent.LOAD_COMPLETE, onComplete);
			second.Bind(LoadEvent.LOAD_COMPLETE, onComplete);
			first.Load();
			second.Load();
			Harness.Run(0.2f);
			// Both handlers run and each sees a non-null resource, and Assert.Same shows the
			// second loader holds the very object the first one got.
			Assert.Equal(2, heard);
			Assert.Same(first.resource, second.resource);
		}

		[Fact]
		public void HandlerUnbindingItselfDuringFireLeavesTheOthers()
		{
			EventObject source = new EventObject();
			int calls = 0;
			object sender = null;
			EventObjectHandler once = null;
			once = evt =>
			{
				calls++;
				source.UnBind("e", once);
			};
			source.Bind("e", once);
			source.Bind("e", evt => sender = evt.sender);
			source.Fire(new BaseEvent("e"));
			// On this second Fire only the handler bound second is left, so calls stays at 1,
			// while sender shows Fire hands the source itself to the handler as evt.sender.
			source.Fire(new BaseEvent("e"));
			Assert.Equal(1, calls);
			Assert.Same(source, sender);
		}
	}
}
