namespace Game.Main.Controller
{
	/// <summary>
	/// The screens the controller changes between: the title, the town map and the six places.
	/// </summary>
	public enum SceneType
	{
		MAIN_VIEW,
		MAP_VIEW,
		SCENE_1,
		SCENE_2,
		SCENE_3,
		SCENE_4,
		SCENE_5,
		SCENE_6,
	}
}
