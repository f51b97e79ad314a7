namespace Game.Component
{
	/// <summary>
	/// Speaker. (scriptType 86)
	/// </summary>
	public class SpeakerItem : BaseItem
	{
	}
}
