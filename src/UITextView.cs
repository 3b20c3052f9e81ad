/*
 * Keeps a fixed pool of hit-text objects, created in Awake as children of this transform, and
 * gives each pushed number to the first object that is not playing.
 */
using UnityEngine;

using System.Collections.Generic;


public class UITextView : MonoBehaviour
{
	[SerializeField]
	private GameObject textPrefab;
	[SerializeField]
	private int maxActiveText = 5;

	private List<HitTextObject> hitTextPool = new List<HitTextObject>();


	void Awake()
	{
		LoadTextView();
	}

	public void PushText(int message)
	{
		// When every pooled object is busy, the number is dropped. No extra objects are created.
		for (int i = 0; i < hitTextPool.Count; i++)
		{
			if (!hitTextPool[i].IsPlaying())
			{
				hitTextPool[i].PlayHitText(message);
				break;
			}
		}
	}

	void LoadTextView()
	{
		for (int i = 0; i < maxActiveText; i++)
		{
			GameObject textInstance = GameObject.Instantiate(textPrefab) as GameObject;

			textInstance.transform.SetParent(transform);
			textInstance.transform.ResetLocal(false, true);
			// Doubles whatever scale the instance has after ResetLocal, so the prefab's own scale
			// still matters.
			textInstance.transform.localScale *= 2.0f;

			hitTextPool.Add(textInstance.GetComponent<HitTextObject>());
		}
	}
}
