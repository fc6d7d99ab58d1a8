/*
 * Block types for the world: LoadDefinitions reads one document of material and block elements,
 * makes each block through classFactory from its class name, and fills Block.list by id and the
 * name map, then links revert blocks and calls OnBlockLoaded on each. Until it runs, Block.list is
 * null and GetBlockByName returns null. Each block's form is a BlockShape chosen by the shape
 * attribute, and the solidity, step, slope and bounds queries defer to it. The remaining virtual
 * methods are world and entity hooks that a block class overrides; OnBlockAdded and OnBlockRemoved
 * make and destroy a model held as the chunk's block entity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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

	/// <summary>
	/// Indexed by blockID and sized to the highest id plus one, so ids with no definition, or whose
	/// class was unknown, stay null.
	/// </summary>
	public static Block[] list;

	/// <summary>
	/// The class that makes each definition's block from the name it gives.
	/// </summary>
	public static BlockTypeTable classFactory = new BlockTypeTable();

	/// <summary>
	/// One shared buffer that GetBounds clears and refills on each call.
	/// </summary>
	public static List<Bounds> staticList_IntersectRayWithBlockList = new List<Bounds>();

	/// <summary>
	/// Empty until LoadDefinitions replaces it whole with the map it built.
	/// </summary>
	private static Dictionary<string, Block> nameToBlock = new Dictionary<string, Block>();

	/// <summary>
	/// This block's type: its index in Block.list.
	/// </summary>
	public int blockID;

	public string blockName;

	public bool needsOnEntityWalk;

	/// <summary>
	/// Filled from the definition's property elements; OnBlockAdded reads Model and ModelLight from
	/// it.
	/// </summary>
	public BlockProperties properties = new BlockProperties();

	/// <summary>
	/// Made in LoadDefinitions from the type BlockShape plus the shape attribute; solidity, step,
	/// slope and bounds queries defer to it.
	/// </summary>
	public BlockShape shape;

	/// <summary>
	/// The block this one turns back into.
	/// </summary>
	public BlockValue revertBlock;

	public MaterialBlock blockMaterial;

	public Dictionary<EnumDropEvent, List<Block.ItemDrop>> itemsToDrop = new Dictionary<EnumDropEvent, List<Block.ItemDrop>>();

	public HashSet<BlockTags> tags = new HashSet<BlockTags>();

	public byte lightValue;

	/// <summary>
	/// BlockShape.Init copies this, so it must be set before the shape is made.
	/// </summary>
	public int meshIndex;

	public int textureId;

	public Color tintColor = Color.white;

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
		// Each material element becomes one MaterialBlock keyed by id, a repeated id keeping the
		// last; a missing boolean or integer attribute becomes false or 0 through the nullable
		// casts.
		foreach (XElement element in root.Elements("material"))
		{
			MaterialBlock material = new MaterialBlock();
			material.id = (string)element.Attribute("id");
			material.IsLiquid = (bool?)element.Attribute("liquid") ?? false;
			material.plantable = (bool?)element.Attribute("plantable") ?? false;
			material.mass = (int?)element.Attribute("mass") ?? 0;
			material.glue = (int?)element.Attribute("glue") ?? 0;
			material.isTerrain = (bool?)element.Attribute("terrain") ?? false;
			material.IsBlockTerrainSnapToMe = (bool?)element.Attribute("terrainsnap") ?? false;
			materials[material.id] = material;
		}
		// The block elements are kept in a list because they are walked three times: for the array
		// size, to build the blocks and to link revert blocks.
		List<XElement> definitions = new List<XElement>(root.Elements("block"));
		int count = 0;
		foreach (XElement element in definitions)
		{
			// The length is the largest id plus one, e.g. ids 0, 1 and 7 give length 8 with slots
			// 2 to 6 left null; an element without an id throws here, since the cast is to a plain
			// int.
			count = Math.Max(count, (int)element.Attribute("id") + 1);
		}
		Block.list = new Block[count];
		Dictionary<string, Block> byName = new Dictionary<string, Block>();
		foreach (XElement element in definitions)
		{
			string name = (string)element.Attribute("name");
			string className = (string)element.Attribute("class");
			// The as cast turns a made object that is not a Block into null, so it is skipped like
			// an unknown class.
			Block block = Block.classFactory.CreateByName(className) as Block;
			if (block == null)
			{
				Log.Warning("Block '" + name + "' skipped: unknown class '" + className + "'");
				continue;
			}
			block.blockID = (int)element.Attribute("id");
			block.blockName = name;
			// An absent or unknown material name throws at this lookup and stops the load.
			block.blockMaterial = materials[(string)element.Attribute("material")];
			// Read as an int and narrowed to a byte; 0 when absent.
			block.lightValue = (byte?)(int?)element.Attribute("light") ?? 0;
			// Id 0 lets all light through by default; every other block stops it fully.
			block.lightOpacity = (int?)element.Attribute("opacity") ?? ((block.blockID == 0) ? 0 : 255);
			block.meshIndex = (int?)element.Attribute("mesh") ?? 0;
			block.blockSpaceBelowRequired = (int?)element.Attribute("spacebelow") ?? 0;
			block.isMultiBlock = (bool?)element.Attribute("multiblock") ?? false;
			// With no texture attribute the block's own id serves as its texture.
			block.textureId = (int?)element.Attribute("texture") ?? block.blockID;
			// Three comma-separated floats read in the invariant culture, e.g. "1,0.5,0.5"; alpha
			// is always 1 and every face gets this tint.
			string[] color = ((string)element.Attribute("color") ?? "1,1,1").Split(',');
			block.tintColor = new Color(float.Parse(color[0], CultureInfo.InvariantCulture), float.Parse(color[1], CultureInfo.InvariantCulture), float.Parse(color[2], CultureInfo.InvariantCulture), 1f);
			// Tags are enum names; an unknown name throws in Enum.Parse.
			foreach (string tag in ((string)element.Attribute("tags") ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				block.tags.Add((BlockTags)Enum.Parse(typeof(BlockTags), tag.Trim()));
			}
			foreach (XElement property in element.Elements("property"))
			{
				// A later property with the same name replaces the earlier value.
				block.properties.Values[(string)property.Attribute("name")] = (string)property.Attribute("value");
			}
			foreach (XElement drop in element.Elements("drop"))
			{
				// An unknown event name throws in Enum.Parse.
				EnumDropEvent dropEvent = (EnumDropEvent)Enum.Parse(typeof(EnumDropEvent), (string)drop.Attribute("event"));
				// The list for an event is made at its first drop; a drop without a count counts
				// 1.
				if (!block.itemsToDrop.ContainsKey(dropEvent))
				{
					block.itemsToDrop[dropEvent] = new List<Block.ItemDrop>();
				}
				block.itemsToDrop[dropEvent].Add(new Block.ItemDrop { name = (string)drop.Attribute("name"), count = (int?)drop.Attribute("count") ?? 1 });
			}
			string shape = (string)element.Attribute("shape");
			// The shape type is found by name: no shape attribute gives the base BlockShape, shape
			// X gives the type BlockShapeX; a name with no such type gives a null type and the
			// creation throws.
			block.shape = (BlockShape)Activator.CreateInstance(Type.GetType("BlockShape" + (shape ?? string.Empty)));
			// Runs after meshIndex is set, because Init copies it from the block.
			block.shape.Init(block);
			// A later definition with the same id or name replaces the earlier one in the array or
			// the name map.
			Block.list[block.blockID] = block;
			byName[name] = block;
		}
		// Revert links get their own pass so a block may name one defined after it; a skipped
		// block gets no link, and a revert name that no loaded block has throws at the lookup.
		foreach (XElement element in definitions)
		{
			string revert = (string)element.Attribute("revert");
			Block block;
			if (revert != null && byName.TryGetValue((string)element.Attribute("name"), out block))
			{
				block.revertBlock = new BlockValue(byName[revert].blockID);
			}
		}
		// Runs only once every block and revert link exists, in id order, skipping empty slots.
		foreach (Block block in Block.list)
		{
			if (block != null)
			{
				block.OnBlockLoaded();
			}
		}
		// The name map is published only here, so GetBlockByName keeps seeing the previous map
		// until this step.
		Block.nameToBlock = byName;
		// Item definitions are read from the same document, after the blocks.
		ItemBase.LoadDefinitions(root);
		Log.Out("Loaded " + byName.Count + " block definitions");
	}

	/// <summary>
	/// Returns null for a name with no loaded block, including one skipped for an unknown class.
	/// </summary>
	public static Block GetBlockByName(string _name)
	{
		Block block;
		Block.nameToBlock.TryGetValue(_name, out block);
		return block;
	}

	public bool HasTag(BlockTags _tag)
	{
		return this.tags.Contains(_tag);
	}

	/// <summary>
	/// Set by a block that needs the world's block ticks.
	/// </summary>
	public void SetNeedsTicks(bool _needsTicks)
	{
		this.needsTicks = _needsTicks;
	}

	/// <summary>
	/// Every face gets the same tint, whatever the block value or side.
	/// </summary>
	public Color GetColorForFace(BlockValue _blockValue, BlockFace _side)
	{
		return this.tintColor;
	}

	/// <summary>
	/// The effect is named after the block and its material and placed at the block's centre, half
	/// a block in on each axis; nothing happens when the world has no game manager.
	/// </summary>
	public virtual void SpawnDestroyParticleEffect(World2 _world, BlockValue _blockValue, Vector3i _blockPos, float _lightValue, Color _color, int _entityIdThatCaused)
	{
		GameManager gameManager = _world.GetGameManager();
		if (gameManager != null)
		{
			gameManager.SpawnParticleEffect(0, "destroy_" + this.blockName, _blockPos.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f), _lightValue, _color.r, _color.g, _color.b, "destroy_" + this.blockMaterial.id, false, _entityIdThatCaused);
		}
	}

	public Rect GetUvForFace(int _meshIndex, BlockFace _face, Vector3[] _vertices, BlockValue _blockValue)
	{
		return TextureUtil.GetUvForFace(_meshIndex, _blockValue, _face);
	}

	/// <summary>
	/// Placing defers to RandomizeData, which by default returns the value unchanged.
	/// </summary>
	public BlockValue OnBlockPlaced(BlockValue _blockValue, System.Random _random)
	{
		return this.RandomizeData(_blockValue, _random);
	}

	/// <summary>
	/// Liquids are never solid, whatever their shape; otherwise the shape's isSolid decides, for
	/// every face alike.
	/// </summary>
	public bool IsSolid(BlockValue _blockValue, BlockFace _face)
	{
		return !this.blockMaterial.IsLiquid && this.shape.isSolid;
	}

	public BlockFaceFlag GetBlockedFaces(BlockValue _blockValue, float _rotation)
	{
		BlockFaceFlag faces = BlockFaceFlag.None;
		// Faces 0 to 5 run from Top to East; None is left out.
		for (int face = 0; face < 6; face++)
		{
			if (this.shape.IsMovementBlocked(_blockValue, (BlockFace)face))
			{
				faces |= BlockFaceFlags.FromBlockFace((BlockFace)face);
			}
		}
		return faces;
	}

	/// <summary>
	/// The step height for the face is worked out first and handed to the shape, which gives the
	/// offset.
	/// </summary>
	public Vector3 GetSlopeOffset(BlockValue _blockValue, BlockFace _face, BlockFace _otherFace, float _rotation)
	{
		return this.shape.StepMoveOffsetFromCenter(_blockValue, _face, _otherFace, this.GetStepHeight(_blockValue, _face));
	}

	public float GetStepHeight(BlockValue _blockValue, BlockFace _crossingFace)
	{
		return this.shape.GetStepHeight(_blockValue, _crossingFace);
	}

	public bool IsLadder()
	{
		return this.HasTag(BlockTags.Ladder);
	}

	/// <summary>
	/// A solid block blocks from every side. Otherwise the given sides are checked against the
	/// shape's blocked faces, and no sides means the four horizontal ones, so Top and Bottom count
	/// only when asked for; e.g. a non-solid shape that must be jumped from North is blocked for
	/// None but not for East alone.
	/// </summary>
	public bool IsMovementBlocked(BlockValue _blockValue, BlockFaceFlag _sides)
	{
		if (this.IsSolid(_blockValue, BlockFace.None))
		{
			return true;
		}
		if (_sides == BlockFaceFlag.None)
		{
			_sides = BlockFaceFlag.North | BlockFaceFlag.South | BlockFaceFlag.West | BlockFaceFlag.East;
		}
		return (this.GetBlockedFaces(_blockValue, 0f) & _sides) != BlockFaceFlag.None;
	}

	/// <summary>
	/// Each shape box is shifted by the integer cell position, e.g. a box from 0 to 1 high at y 5
	/// becomes 5 to 6.
	/// </summary>
	public virtual void AddBounds(BlockValue _blockValue, int _x, int _y, int _z, float _distortedY, List<Bounds> _result)
	{
		foreach (Bounds bounds in this.shape.GetBounds(_blockValue))
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			_result.Add(BoundsUtil.GetCube(_x + min.x, _y + min.y, _z + min.z, _x + max.x, _y + max.y, _z + max.z));
		}
	}

	/// <summary>
	/// The casts to int truncate toward zero, so x of -0.5 gives cell 0, not -1.
	/// </summary>
	public virtual IList<Bounds> GetBounds(BlockValue _blockValue, Vector3 _blockPos)
	{
		// The returned list is the shared buffer: the next GetBounds call on any block clears it,
		// so a caller that keeps the boxes must copy them first.
		Block.staticList_IntersectRayWithBlockList.Clear();
		this.AddBounds(_blockValue, (int)_blockPos.x, (int)_blockPos.y, (int)_blockPos.z, 0f, Block.staticList_IntersectRayWithBlockList);
		return Block.staticList_IntersectRayWithBlockList;
	}

	/// <summary>
	/// The entity and world hooks from here on do nothing or return false by default; a block class
	/// changes them by overriding.
	/// </summary>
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

	/// <summary>
	/// A block whose definition names a Model gets its model as a block entity in the chunk, with
	/// a light part with its LightLOD where the definition names one (ModelLight).
	/// </summary>
	public virtual void OnBlockAdded(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		string model;
		if (!this.properties.Values.TryGetValue("Model", out model))
		{
			return;
		}
		// The GameObject takes its name from the Model property's value.
		GameObject go = new GameObject(model);
		string light;
		if (this.properties.Values.TryGetValue("ModelLight", out light))
		{
			GameObject part = new GameObject(light);
			part.transform.parent = go.transform;
			// The light part is switched on only when the block gives off light, so lightValue 0
			// leaves it off.
			part.AddComponent<LightLOD>().SwitchOnOff(this.GetLightValue(_blockValue) > 0);
		}
		// The model sits at the block's corner, not its centre as the destroy effect does.
		go.transform.position = _blockPos.ToVector3();
		// The chunk keeps the transform so OnBlockRemoved can find and destroy it.
		_chunk.SetBlockEntity(_blockPos, new EntityBlockCreationData { bHasTransform = true, transform = go.transform });
	}

	/// <summary>
	/// Destroys the model that OnBlockAdded made and clears the chunk's entry; with no entry at the
	/// position it does nothing.
	/// </summary>
	public virtual void OnBlockRemoved(World2 _world, Chunk _chunk, Vector3i _blockPos, BlockValue _blockValue)
	{
		EntityBlockCreationData blockEntity = _chunk.GetBlockEntity(_blockPos);
		if (blockEntity != null)
		{
			UnityEngine.Object.Destroy(blockEntity.transform.gameObject);
			_chunk.SetBlockEntity(_blockPos, null);
		}
	}

	public virtual void OnBlockChanged(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _oldBlockValue, BlockValue _newBlockValue)
	{
	}

	public virtual void AssignOwner(World2 _world, int _clrIdx, Vector3i _blockPos, BlockValue _blockValue, Entity _ea)
	{
	}

	/// <summary>
	/// Null by default: the block shows no activation text.
	/// </summary>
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

	/// <summary>
	/// No commands by default, a new empty array on each call.
	/// </summary>
	public virtual BlockActivationCommand[] GetActivationCommands(World2 _world, BlockValue _blockValue, Vector3i _blockPos, Entity _entityFocusing)
	{
		return new BlockActivationCommand[0];
	}

	/// <summary>
	/// Unlike IsSolid, this does not look at whether the material is liquid.
	/// </summary>
	public virtual bool IsSolidTop()
	{
		return this.shape.isSolid;
	}

	public virtual BlockFace GetSupportFace()
	{
		return BlockFace.Bottom;
	}

	public virtual BlockValue RandomizeData(BlockValue _blockValue, System.Random _random)
	{
		return _blockValue;
	}

	/// <summary>
	/// A liquid can always be passed; anything else only when its shape has no boxes, as with the
	/// base BlockShape, which has no vertices.
	/// </summary>
	public virtual bool CanPassThrough(BlockValue _blockValue, BlockFace _crossingFace)
	{
		return this.blockMaterial.IsLiquid || this.shape.GetBounds(_blockValue).Length == 0;
	}

	public virtual int GetLightAttenuation()
	{
		return this.lightOpacity;
	}

	/// <summary>
	/// The same for every block value by default; OnBlockAdded uses it to switch a model's light.
	/// </summary>
	public virtual byte GetLightValue(BlockValue _blockValue)
	{
		return this.lightValue;
	}

	/// <summary>
	/// One drop: the item's name and how many.
	/// </summary>
	public struct ItemDrop
	{
		public string name;

		public int count;
	}
}
