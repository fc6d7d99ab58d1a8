/// <summary>
/// One cell of the world: the block's type (an index into Block.list, 0 is air) and its data.
/// </summary>
public struct BlockValue
{
	public static BlockValue Air = default(BlockValue);

	public int type { get; set; }

	public byte meta { get; set; }

	/// <summary>
	/// A second data byte; farmland sets it to 1 while watered.
	/// </summary>
	public byte meta2 { get; set; }

	public byte rotation { get; set; }

	public bool ischild { get; set; }

	public BlockFace parentoffset { get; set; }

	public byte cost { get; set; }

	/// <summary>
	/// The block as one number: type in the low 16 bits, then meta, rotation and the second data
	/// byte's low four bits.
	/// </summary>
	public int rawData
	{
		get
		{
			return (this.type & 0xFFFF) | (this.meta << 16) | ((this.rotation & 15) << 24) | ((this.meta2 & 15) << 28);
		}
		set
		{
			this = default(BlockValue);
			this.type = value & 0xFFFF;
			this.meta = (byte)((value >> 16) & 0xFF);
			this.rotation = (byte)((value >> 24) & 15);
			this.meta2 = (byte)((value >> 28) & 15);
		}
	}

	public BlockValue(int _type)
	{
		this = default(BlockValue);
		this.type = _type;
	}

	/// <summary>
	/// How strongly this block holds the other one: the weaker glue of their two materials.
	/// </summary>
	public int GetConnectionStrength(BlockValue _other)
	{
		return System.Math.Min(Block.list[this.type].blockMaterial.glue, Block.list[_other.type].blockMaterial.glue);
	}

	public bool Equals(BlockValue _other)
	{
		return this.type == _other.type && this.meta == _other.meta && this.meta2 == _other.meta2 && this.rotation == _other.rotation && this.ischild == _other.ischild && this.parentoffset == _other.parentoffset && this.cost == _other.cost;
	}

	public override string ToString()
	{
		return string.Format("type={0} meta={1} rotation={2}", this.type, this.meta, this.rotation);
	}
}
