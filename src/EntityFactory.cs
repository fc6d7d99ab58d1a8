using System;

public class EntityFactory
{
	public static EntityView CreateEntity(EntityCreationData _ecd)
	{
		throw new NotImplementedException("issue 6");
	}
}
