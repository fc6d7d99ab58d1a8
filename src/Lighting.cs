using UnityEngine;

/// <summary>
/// The light of one cell: from the sky and from blocks, 0 to 15 each.
/// </summary>
public struct Lighting
{
	public byte sun;

	public byte block;

	public Lighting(byte _sun, byte _block)
	{
		this.sun = _sun;
		this.block = _block;
	}

	/// <summary>
	/// A grey as bright as the stronger of the two lights.
	/// </summary>
	public Color ToColor()
	{
		float v = (float)Mathf.Max(this.sun, this.block) / 15f;
		return new Color(v, v, v, 1f);
	}
}
