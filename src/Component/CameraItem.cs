namespace Game.Component
{
	/// <summary>
	/// Camera that takes photos. (scriptType 12)
	/// </summary>
	public class CameraItem : BaseItem
	{
	}
}
