/*
 * Writes a byte count and then each slot's stack, so Read makes as many slots as were written.
 * Apply gives this equipment a clone of the other's slot array rather than sharing that array.
 */
using System.IO;

/// <summary>
/// What an entity wears, one stack a slot.
/// </summary>
public class Equipment
{
	public InventoryField[] slots = new InventoryField[8];

	public static Equipment Read(BinaryReader _br)
	{
		Equipment equipment = new Equipment();
		equipment.slots = new InventoryField[_br.ReadByte()];
		for (int i = 0; i < equipment.slots.Length; i++)
		{
			equipment.slots[i].Read(_br);
		}
		return equipment;
	}

	public void Write(BinaryWriter _bw)
	{
		// The cast to byte keeps only the low 8 bits of the slot count.
		_bw.Write((byte)this.slots.Length);
		foreach (InventoryField slot in this.slots)
		{
			slot.Write(_bw);
		}
	}

	public void Apply(Equipment _eq)
	{
		this.slots = (InventoryField[])_eq.slots.Clone();
	}

	public Equipment CloneForSerialize()
	{
		Equipment copy = new Equipment();
		copy.Apply(this);
		return copy;
	}
}
