public class Constants
{
	/// <summary>
	/// Seconds a dropped item lies in the world before it is removed.
	/// </summary>
	public static float DroppedItemLifetime = 300f;
}
