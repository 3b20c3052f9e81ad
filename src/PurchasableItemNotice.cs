/*
 * Each notice badge adds itself to a shared static list on Awake and removes itself on destroy, so
 * SetPurchasableCount pushes one count to every live badge. The setter shows "9+" above 9 and
 * hides the badge at zero or below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchasableItemNotice : MonoBehaviour 
{
	private static List<PurchasableItemNotice> noticeList = new List<PurchasableItemNotice>();

	[SerializeField]
	private Text _noticeText;
    
	private int _purchasableCount;
	public int PurchasableCount
	{
		get
		{
			return _purchasableCount;
		}
		set
		{
			// Example: 12 shows "9+"; 0 writes "0" but also hides the badge.
			if (value > 9)
				_noticeText.text = "9+";
			else
				_noticeText.text = value.ToString();

			if (value <= 0)
				gameObject.SetActive(false);
			else
				gameObject.SetActive(true);

			_purchasableCount = value;
		}
	}

	public void Awake()
	{
		noticeList.Add(this);
		// Every badge starts hidden until a positive count is pushed.
		PurchasableCount = 0;
	}

	public void Start()
	{
	}

	public void Update()
	{
	}

	void OnDestroy()
	{
		noticeList.Remove(this);
	}

	public static void SetPurchasableCount(int value)
	{
		for (int i = 0; i < noticeList.Count; i++)
		{
			noticeList[i].PurchasableCount = value;
		}
	}
}
