using System;

public class DynamicPrefabDecorator
{
	public Prefab GetPrefab(string _name)
	{
		throw new NotImplementedException("issue 5");
	}
}
