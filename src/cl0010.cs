public class cl0010
{
	/// <summary>
	/// Seconds a dropped item lies in the world before it is removed.
	/// </summary>
	public static float fd0067 = 300f;
}
