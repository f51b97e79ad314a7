namespace Game.Main.Model
{
	/// <summary>
	/// Fixed data of one map: its id, the range of item indexes it issues, and its light.
	/// </summary>
	public class MapData
	{
		public int id;
		/// <summary>First item index of the map: id * 1000.</summary>
		public int startIndex;
		/// <summary>Last item index of the map: id * 1000 + 999.</summary>
		public int endIndex;
		/// <summary>Light the sun adds at full day (0 for maps with no daylight).</summary>
		public float sunLight;
		/// <summary>Light the map always has.</summary>
		public float basicLight;

		public MapData(int id, float sunLight, float basicLight)
		{
			this.id = id;
			this.sunLight = sunLight;
			this.basicLight = basicLight;
			startIndex = id * 1000;
			endIndex = startIndex + 999;
		}
	}
}
