namespace Game.Component
{
	/// <summary>
	/// Scanner whose model slides. (scriptType 71)
	/// </summary>
	public class ScannerItem : BaseItem
	{
	}
}
