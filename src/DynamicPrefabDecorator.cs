using System.Collections.Generic;

/// <summary>
/// The prefabs the world data holds, by name.
/// </summary>
public class DynamicPrefabDecorator
{
	private Dictionary<string, Prefab> prefabs;

	public DynamicPrefabDecorator(WorldBiomes _biomes)
	{
		this.prefabs = _biomes.Prefabs;
	}

	public Prefab GetPrefab(string _name)
	{
		Prefab prefab;
		this.prefabs.TryGetValue(_name, out prefab);
		return prefab;
	}
}
