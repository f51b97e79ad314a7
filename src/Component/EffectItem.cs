namespace Game.Component
{
	/// <summary>
	/// Item that shows an effect. (scriptType 78)
	/// </summary>
	public class EffectItem : BaseItem
	{
	}
}
