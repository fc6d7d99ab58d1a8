/// <summary>
/// What a block is made of, as the block definitions give it.
/// </summary>
public class MaterialBlock
{
	public string id;

	public bool IsLiquid;

	/// <summary>
	/// A block of this material may stand on farmland.
	/// </summary>
	public bool plantable;

	/// <summary>
	/// The mass of one block.
	/// </summary>
	public int mass;

	/// <summary>
	/// How strongly a block of this material holds on to its neighbours.
	/// </summary>
	public int glue;

	public bool IsBlockTerrainSnapToMe;

	public bool isTerrain;

	public bool IsTerrain()
	{
		return this.isTerrain;
	}
}
