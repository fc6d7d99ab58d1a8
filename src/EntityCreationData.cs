/*
 * read must take the fields in the order write puts them: class, id, position and rotation as
 * three floats each, name, item stack, lifetime. A change to one method needs the same change to
 * the other.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// What it takes to make an entity, here or on the other side of a connection.
/// </summary>
public class EntityCreationData
{
	/// <summary>
	/// Defaults to the plain Entity class; EntityFactory resolves this name with Type.GetType.
	/// </summary>
	public string entityClass = typeof(Entity).Name;

	public int id;

	public Vector3 pos;

	public Vector3 rot;

	public string entityName = string.Empty;

	public InventoryField itemStack;

	/// <summary>
	/// Seconds an item stays in the world; EntityFactory copies it only onto an EntityItem.
	/// </summary>
	public float lifetime;

	public EntityCreationData()
	{
	}

	public void read(BinaryReader _br)
	{
		this.entityClass = _br.ReadString();
		this.id = _br.ReadInt32();
		this.pos = new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
		this.rot = new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
		this.entityName = _br.ReadString();
		this.itemStack.Read(_br);
		this.lifetime = _br.ReadSingle();
	}

	public void write(BinaryWriter _bw)
	{
		_bw.Write(this.entityClass);
		_bw.Write(this.id);
		_bw.Write(this.pos.x);
		_bw.Write(this.pos.y);
		_bw.Write(this.pos.z);
		_bw.Write(this.rot.x);
		_bw.Write(this.rot.y);
		_bw.Write(this.rot.z);
		_bw.Write(this.entityName);
		this.itemStack.Write(_bw);
		_bw.Write(this.lifetime);
	}
}
