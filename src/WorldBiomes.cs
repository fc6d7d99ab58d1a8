using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// The world data the game ships (Data/world.xml): the size of the biome cells, the biome
/// definitions, the POI map by colour, the loot placeholders and the prefabs.
/// </summary>
public class WorldBiomes
{
	private static WorldBiomes instance;

	public int CellSize;

	public Dictionary<byte, BiomeDefinition> BiomeDefinitions = new Dictionary<byte, BiomeDefinition>();

	public Dictionary<string, Prefab> Prefabs = new Dictionary<string, Prefab>();

	private Dictionary<uint, PoiMapElement> pois = new Dictionary<uint, PoiMapElement>();

	public static WorldBiomes Instance
	{
		get
		{
			// Loaded on first use from the program's base directory. XElement.Load throws if the
			// file is missing.
			if (WorldBiomes.instance == null)
			{
				WorldBiomes.instance = new WorldBiomes(XElement.Load(Path.Combine(AppContext.BaseDirectory, "Data", "world.xml")));
			}
			return WorldBiomes.instance;
		}
	}

	public WorldBiomes(XElement _root)
	{
		// Required: the explicit int conversion of a missing attribute throws. The nullable
		// conversions below give null instead, and the default is used.
		this.CellSize = (int)_root.Attribute("cellsize");
		foreach (XElement element in _root.Elements("biome"))
		{
			BiomeDefinition biome = WorldBiomes.readBiome(element);
			// A repeated id replaces the earlier biome.
			this.BiomeDefinitions[biome.BiomeID] = biome;
		}
		foreach (XElement element in _root.Elements("poi"))
		{
			PoiMapElement poi = new PoiMapElement();
			// Block names are looked up while the file is read, so blocks have to be loaded before
			// this runs.
			poi.m_BlockValue = WorldBiomes.block((string)element.Attribute("block"));
			poi.m_YPosFill = (int?)element.Attribute("yfill") ?? 0;
			poi.m_sModelName = (string)element.Attribute("model");
			foreach (XElement decal in element.Elements("decal"))
			{
				// The face name must match a BlockFace member exactly, including case, or
				// Enum.Parse throws.
				poi.decals.Add(new PoiMapDecal { face = (BlockFace)Enum.Parse(typeof(BlockFace), (string)decal.Attribute("face")), textureIndex = (int)decal.Attribute("texture"), prob = (float?)decal.Attribute("prob") ?? 0f });
			}
			foreach (XElement onTop in element.Elements("ontop"))
			{
				poi.blocksOnTop.Add(new PoiMapBlock { blockValue = WorldBiomes.block((string)onTop.Attribute("name")), prob = (float)onTop.Attribute("prob") });
			}
			// The colour key is hexadecimal: "FF0000" gives 16711680. A repeated colour replaces
			// the earlier POI.
			this.pois[Convert.ToUInt32((string)element.Attribute("color"), 16)] = poi;
		}
		// This map is replaced on every construction, so building a second WorldBiomes drops the
		// loot entries of the first.
		LootContainer.lootPlaceholderMap = new LootPlaceholderMap();
		foreach (XElement element in _root.Elements("loot"))
		{
			int placeholder = WorldBiomes.block((string)element.Attribute("placeholder")).type;
			foreach (XElement candidate in element.Elements("candidate"))
			{
				LootContainer.lootPlaceholderMap.Add(placeholder, WorldBiomes.block((string)candidate.Attribute("name")), (float)candidate.Attribute("weight"));
			}
		}
		foreach (XElement element in _root.Elements("prefab"))
		{
			Prefab prefab = new Prefab();
			prefab.name = (string)element.Attribute("name");
			prefab.size = WorldBiomes.position((string)element.Attribute("size"));
			foreach (XElement block in element.Elements("block"))
			{
				prefab.blocks[WorldBiomes.position((string)block.Attribute("pos"))] = WorldBiomes.block((string)block.Attribute("name"));
			}
			// A repeated prefab name replaces the earlier prefab.
			this.Prefabs[prefab.name] = prefab;
		}
	}

	public PoiMapElement getPoiForColor(uint _color)
	{
		PoiMapElement poi;
		// An unknown colour gives null.
		this.pois.TryGetValue(_color, out poi);
		return poi;
	}

	private static BiomeDefinition readBiome(XElement _element)
	{
		BiomeDefinition biome = new BiomeDefinition();
		// Ids above 255 wrap in the byte cast, so 256 becomes 0.
		biome.BiomeID = (byte)(int)_element.Attribute("id");
		biome.m_sBiomeName = (string)_element.Attribute("name");
		biome.freq = (float?)_element.Attribute("freq") ?? 0f;
		biome.prob = (float?)_element.Attribute("prob") ?? 0f;
		// Only "Default" gives a terrain model; any other value, or none, gives null.
		biome.m_Terrain = ((string)_element.Attribute("terrain") == "Default") ? new DefaultTGM() : null;
		biome.m_SurfaceBlock = WorldBiomes.block((string)_element.Attribute("surface"));
		biome.m_SubSurfaceBlock = WorldBiomes.block((string)_element.Attribute("subsurface"));
		biome.m_StoneBlock = WorldBiomes.block((string)_element.Attribute("stone"));
		biome.m_WaterLevel = (int?)_element.Attribute("waterlevel") ?? -1;
		biome.m_WaterBlock = WorldBiomes.block((string)_element.Attribute("water") ?? "air");
		foreach (XElement deco in _element.Elements("decoblock"))
		{
			biome.m_DecoBlocks.Add(new BiomeBlockDecoration { m_BlockValue = WorldBiomes.block((string)deco.Attribute("name")), m_Prob = (float)deco.Attribute("prob"), randomRotateMax = (int?)deco.Attribute("rotatemax") ?? 0 });
		}
		foreach (XElement deco in _element.Elements("decoprefab"))
		{
			biome.m_DecoPrefabs.Add(new BiomePrefabDecoration { m_sPrefabName = (string)deco.Attribute("name"), m_Prob = (float)deco.Attribute("prob") });
		}
		// Sub-biomes are read by the same rules, nested to any depth, and are not added to
		// BiomeDefinitions.
		foreach (XElement sub in _element.Elements("subbiome"))
		{
			biome.subbiomes.Add(WorldBiomes.readBiome(sub));
		}
		return biome;
	}

	private static BlockValue block(string _name)
	{
		return new BlockValue(Block.GetBlockByName(_name).blockID);
	}

	private static Vector3i position(string _xyz)
	{
		// Expects "x,y,z" in invariant culture: "1,-2,3" gives (1, -2, 3). Fewer than three parts
		// throw; extra parts are ignored.
		string[] parts = _xyz.Split(',');
		return new Vector3i(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture), int.Parse(parts[2], CultureInfo.InvariantCulture));
	}
}
