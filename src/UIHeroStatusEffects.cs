/*
 * Spawns status-effect icons under this object and tracks each by an integer id that AddEffectIcon
 * returns and RemoveEffectIcon uses to destroy it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIHeroStatusEffects : MonoBehaviour 
{
	[SerializeField]private GameObject IconPrefab;
	public Dictionary<int, GameObject> icons;
	private int nextIconId;

	void Start()
	{
		// Created in Start, so AddEffectIcon can be used only after Start has run.
		icons = new Dictionary<int, GameObject>();
	}
	
	public int AddEffectIcon()
	{
		var obj = Instantiate(IconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent(transform);
		obj.transform.rectTransform().anchoredPosition3D = Vector3.zero;
		obj.transform.rectTransform().localRotation = Quaternion.identity;

		icons.Add(nextIconId, obj);
		// Returns the current id and then advances it, so ids go 0, 1, 2 and are never reused.
		return nextIconId++;
	}
	
	public void RemoveEffectIcon(int id)
	{
		// Unknown or already removed ids are ignored.
		if(icons.ContainsKey(id))
		{
			GameObject.Destroy(icons[id]);
			icons.Remove(id);
		}
	}
}
