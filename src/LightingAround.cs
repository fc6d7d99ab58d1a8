/// <summary>
/// The light of a cell and of its six neighbours.
/// </summary>
public class LightingAround
{
	/// <summary>
	/// The cell, then its neighbours in BlockFace's order.
	/// </summary>
	public enum Pos
	{
		Middle,
		Top,
		Bottom,
		North,
		South,
		West,
		East
	}

	private Lighting[] lights = new Lighting[7];

	public Lighting this[LightingAround.Pos _pos]
	{
		get
		{
			return this.lights[(int)_pos];
		}
		set
		{
			this.lights[(int)_pos] = value;
		}
	}
}
