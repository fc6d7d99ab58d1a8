using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A kind of block. Block.list holds one for each type, filled at start from the block definitions.
/// </summary>
public class Block
{
	public Block()
	{
	}

	public static Block[] list;

	public static Block[] fd0085 { get { return Block.list; } }

	/// <summary>
	/// The class that makes each definition's block from the name it gives.
	/// </summary>
	public static BlockTypeTable classFactory = new BlockTypeTable();

	public static List<Bounds> staticList_IntersectRayWithBlockList = new List<Bounds>();

	/// <summary>
	/// This block's type: its index in Block.list.
	/// </summary>
	public int fd0088;

	public string blockName;

	public bool fd0091;

	public BlockProperties fd0089 = new BlockProperties();

	public BlockShape fd008a;

	/// <summary>
	/// The block this one turns back into.
	/// </summary>
	public BlockValue fd008c;

	public MaterialBlock blockMaterial;

	public MaterialBlock fd00ae { get { return this.blockMaterial; } }

	public Dictionary<EnumDropEvent, List<Block.scl0000>> itemsToDrop = new Dictionary<EnumDropEvent, List<Block.scl0000>>();

	public HashSet<BlockTags> tags = new HashSet<BlockTags>();

	public byte lightValue;

	public int lightOpacity;

	public bool needsTicks;

	public bool isMultiBlock;

	public bool isOnlySlopeDeco;

	public bool noTerrainSnap;

	public int blockMaterialBasedHeightOffset;

	public int blockSpaceBelowRequired;

	/// <summary>
	/// Reads the block definitions: materials first, then each block, made from the class its
	/// definition names. A block whose class is unknown is skipped with a message.
	/// </summary>
	public static void LoadDefinitions(string _path)
	{
		XElement root = XElement.Load(_path);
		Dictionary<string, MaterialBlock> materials = new Dictionary<string, MaterialBlock>();
		foreach (XElement element in root.Elements("material"))
		{
			MaterialBlock material = new MaterialBlock();
			material.id = (string)element.Attribute("id");
			material.IsLiquid = (bool?)element.Attribute("liquid") ?? false;
			material.fd0019 = (bool?)element.Attribute("plantable") ?? false;
			material.fd001c = (int?)element.Attribute("mass") ?? 0;
			material.isTerrain = (bool?)element.Attribute("terrain") ?? false;
			material.IsBlockTerrainSnapToMe = (bool?)element.Attribute("terrainsnap") ?? false;
			materials[material.id] = material;
		}
		List<XElement> definitions = new List<XElement>(root.Elements("block"));
		int count = 0;
		foreach (XElement element in definitions)
		{
			count = Math.Max(count, (int)element.Attribute("id") + 1);
		}
		Block.list = new Block[count];
		Dictionary<string, Block> byName = new Dictionary<string, Block>();
		foreach (XElement element in definitions)
		{
			string name = (string)element.Attribute("name");
			string className = (string)element.Attribute("class");
			Block block = Block.classFactory.CreateByName(className) as Block;
			if (block == null)
			{
				Log.Warning("Block '" + name + "' skipped: unknown class '" + className + "'");
				continue;
			}
			block.fd0088 = (int)element.Attribute("id");
			block.blockName = name;
			block.blockMaterial = materials[(string)element.Attribute("material")];
			block.lightValue = (byte?)(int?)element.Attribute("light") ?? 0;
			block.lightOpacity = (int?)element.Attribute("opacity") ?? ((block.fd0088 == 0) ? 0 : 255);
			foreach (string tag in ((string)element.Attribute("tags") ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				block.tags.Add((BlockTags)Enum.Parse(typeof(BlockTags), tag.Trim()));
			}
			foreach (XElement property in element.Elements("property"))
			{
				block.fd0089.Values[(string)property.Attribute("name")] = (string)property.Attribute("value");
			}
			foreach (XElement drop in element.Elements("drop"))
			{
				EnumDropEvent dropEvent = (EnumDropEvent)Enum.Parse(typeof(EnumDropEvent), (string)drop.Attribute("event"));
				if (!block.itemsToDrop.ContainsKey(dropEvent))
				{
					block.itemsToDrop[dropEvent] = new List<Block.scl0000>();
				}
				block.itemsToDrop[dropEvent].Add(new Block.scl0000 { fd0001 = (string)drop.Attribute("name"), fd0002 = (int?)drop.Attribute("count") ?? 1 });
			}
			string shape = (string)element.Attribute("shape");
			block.fd008a = (BlockShape)Activator.CreateInstance(Type.GetType("BlockShape" + (shape ?? string.Empty)));
			block.fd008a.Init(block);
			Block.list[block.fd0088] = block;
			byName[name] = block;
		}
		foreach (XElement element in definitions)
		{
			string revert = (string)element.Attribute("revert");
			Block block;
			if (revert != null && byName.TryGetValue((string)element.Attribute("name"), out block))
			{
				block.fd008c = new BlockValue(byName[revert].fd0088);
			}
		}
		foreach (Block block in Block.list)
		{
			if (block != null)
			{
				block.OnBlockLoaded();
			}
		}
		Log.Out("Loaded " + byName.Count + " block definitions");
	}

	public bool HasTag(BlockTags _tag)
	{
		return this.tags.Contains(_tag);
	}

	public bool md0052(BlockTags _tag)
	{
		return this.HasTag(_tag);
	}

	/// <summary>
	/// Set by a block that needs the world's block ticks.
	/// </summary>
	public void md001e(bool _b)
	{
		this.needsTicks = _b;
	}

	public Color md004c(BlockValue _blockValue, BlockFace _side)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual void mdv0031(World2 _world, BlockValue _blockValue, Vector3i _blockPos, float _lightValue, Color _color, int _entityIdThatCaused)
	{
		throw new NotImplementedException("issue 3");
	}

	public Rect GetUvForFace(int _meshIndex, BlockFace _face, Vector3[] _vertices, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 3");
	}

	public BlockValue OnBlockPlaced(BlockValue _blockValue, System.Random _random)
	{
		throw new NotImplementedException("issue 3");
	}

	public bool IsSolid(BlockValue _blockValue, BlockFace _face)
	{
		throw new NotImplementedException("issue 3");
	}

	public BlockFaceFlag GetBlockedFaces(BlockValue _blockValue, float _rotation)
	{
		throw new NotImplementedException("issue 3");
	}

	public Vector3 GetSlopeOffset(BlockValue _blockValue, BlockFace _face, BlockFace _otherFace, float _rotation)
	{
		throw new NotImplementedException("issue 3");
	}

	public float GetStepHeight(BlockValue _blockValue, BlockFace _crossingFace)
	{
		throw new NotImplementedException("issue 3");
	}

	public bool IsLadder()
	{
		throw new NotImplementedException("issue 3");
	}

	public bool IsMovementBlocked(BlockValue _blockValue, BlockFaceFlag _sides)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual void AddBounds(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual IList<Bounds> GetBounds(BlockValue _blockValue, Vector3 _blockPos)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual bool OnEntityWalk(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView _e)
	{
		return false;
	}

	public virtual void OnEntityUpdate(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView _e)
	{
	}

	public virtual bool SlowEntity(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView _e)
	{
		return false;
	}

	public virtual void BounceEntity(World2 _world, int _x, int _y, int _z, BlockValue _blockValue, EntityView _e)
	{
	}

	public virtual void OnNeighborChanged(World2 _world, int _clrIdx, Vector3i _myBlockPos, BlockValue _myBlockValue, Vector3i _blockPosThatChanged, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue)
	{
	}

	public virtual void OnBlockTick(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, bool _bSchUp)
	{
	}

	public virtual void OnBlockLoaded()
	{
	}

	public virtual void OnBlockAdded(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
	}

	public virtual void OnBlockRemoved(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
	}

	public virtual void OnBlockChanged(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _oldBlockValue, BlockValue _newBlockValue)
	{
	}

	public virtual void AssignOwner(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _ea)
	{
	}

	public virtual string GetActivationText(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		return null;
	}

	public virtual bool OnBlockActivated(World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		return false;
	}

	public virtual bool OnBlockActivated(int _indexInBlockActivationCommands, World2 _world, int _cIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _player)
	{
		return false;
	}

	public virtual BlockActivationCommand[] GetActivationCommands(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		return new BlockActivationCommand[0];
	}

	public virtual bool IsSolidTop()
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual BlockFace GetSupportFace()
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual BlockValue RandomizeData(BlockValue _blockValue, System.Random _random)
	{
		return _blockValue;
	}

	public virtual bool CanPassThrough(BlockValue _blockValue, BlockFace _crossingFace)
	{
		throw new NotImplementedException("issue 3");
	}

	public virtual int GetLightAttenuation()
	{
		return this.lightOpacity;
	}

	public virtual byte GetLightValue(BlockValue _blockValue)
	{
		return this.lightValue;
	}

	/// <summary>
	/// One drop: the item's name and how many.
	/// </summary>
	public struct scl0000
	{
		public string fd0001;

		public int fd0002;
	}
}
