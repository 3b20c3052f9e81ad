/*
 * Base for timed effects; subclasses implement Effect as a coroutine on a target.
 */
using UnityEngine;
using System.Collections;

public abstract class StatusEffect
{
	public bool isStackable;
	public GameObject effectPrefab;
	public float duration;

	public abstract IEnumerator Effect(Character target, Hero caster);
}
