public class DoorHelper
{
	/// <summary>
	/// Bit 0 of a door's meta is set while it is open.
	/// </summary>
	public static bool IsDoorOpen(byte _meta)
	{
		return (_meta & 1) != 0;
	}
}
