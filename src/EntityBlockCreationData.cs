/*
 * An optional transform for a block entity, flagged by bHasTransform.
 */
using UnityEngine;

public class EntityBlockCreationData
{
	public bool bHasTransform;

	public Transform transform;
}
