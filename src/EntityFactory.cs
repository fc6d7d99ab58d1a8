/*
 * Creates a GameObject named by class and id and adds the component type that the class name
 * resolves to. It then copies the creation data onto the component by kind: a name for any Entity,
 * a speaker child object for players, and a stack and lifetime for items.
 */
using System;
using UnityEngine;

/// <summary>
/// Makes entities: a game object with the entity class the creation data names.
/// </summary>
public class EntityFactory
{
	/// <summary>
	/// Callers post-increment this, so ids start at 1.
	/// </summary>
	public static int nextEntityID = 1;

	public static EntityView CreateEntity(EntityCreationData _ecd)
	{
		GameObject go = new GameObject(_ecd.entityClass + " " + _ecd.id);
		EntityView entity = (EntityView)go.AddComponent(Type.GetType(_ecd.entityClass));
		entity.entityId = _ecd.id;
		entity.position = _ecd.pos;
		entity.rotation = _ecd.rot;
		go.transform.position = _ecd.pos;
		if (entity is Entity)
		{
			((Entity)entity).EntityName = _ecd.entityName;
		}
		if (entity is EntityPlayer)
		{
			GameObject speaker = new GameObject("USpeak");
			speaker.AddComponent<USpeaker>();
			speaker.transform.parent = go.transform;
		}
		if (entity is EntityItem)
		{
			((EntityItem)entity).itemStack = _ecd.itemStack;
			((EntityItem)entity).lifetime = _ecd.lifetime;
		}
		return entity;
	}
}
