using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// The outcome of a landing-point search: whether a point was found, and where.
	/// </summary>
	public struct PlacePointData
	{
		public bool result;
		public Vector2 position;

		public PlacePointData(bool result, Vector2 position)
		{
			this.result = result;
			this.position = position;
		}
	}
}
