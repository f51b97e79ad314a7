namespace Game.Component
{
	/// <summary>
	/// Light of the face lift machine. (scriptType 69) Its sound (FACE_LIFT_LIGHT) is its config's
	/// click sound; nothing in the code asks more of it than BaseItem gives.
	/// </summary>
	public class FaceLiftLightItem : BaseItem
	{
	}
}
