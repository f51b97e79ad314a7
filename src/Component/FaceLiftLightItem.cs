namespace Game.Component
{
	/// <summary>
	/// Light of the face lift machine. (scriptType 69)
	/// </summary>
	public class FaceLiftLightItem : BaseItem
	{
	}
}
