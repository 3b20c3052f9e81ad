/*
 * Fills an EnhancedScroller with the hero's shop merchandise and sends item buttons to a buy or
 * upgrade confirmation panel. Awake registers this section as the scroller's delegate and links
 * both panels back to it. Each OnEnable calls Reload, which refetches the items array that the
 * delegate methods read. For each visible row, GetCellView fills a recycled ShopWeaponItem and
 * lays it out one frame later. The prev and next buttons step the scroll by one fixed-size cell.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class ShopWeaponSection : MonoBehaviour, IEnhancedScrollerDelegate {

	public EnhancedScroller scroller;

	[SerializeField] ShopWeaponItem _weaponItemPrefab;
	[SerializeField] Transform _contentArea;

	public ShopWeaponBuyConfirm buyConfirm;
	public ShopWeaponUpgradeConfirm upgradeConfirm;

	[SerializeField] Button _prevButton;
	[SerializeField] Button _nextButton;
	[SerializeField]ShopItemDetails _details;

	[SerializeField] List<ShopWeaponItem> _viewList = new List<ShopWeaponItem>();
	RectTransform _container;
	public Item[] items;
	bool _isInit;

	//----------------------------------------------------------
	// Unity functions
	//----------------------------------------------------------
	public void OnEnable()
	{
		Reload();
	}
	void Awake()
	{
		// This lets the ReloadData call in Reload reach GetNumberOfCells, GetCellViewSize and
		// GetCellView.
		scroller.Delegate = this;
		gameObject.SetActive (false);
		buyConfirm.weaponSection = this;
		upgradeConfirm.weaponSection = this;

	}
	// Use this for initialization
	void Start () {
		_prevButton.onClick.AddListener(OnPrevButton);
		_nextButton.onClick.AddListener(OnNextButton);

	}
	
	// Update is called once per frame
	void Update () {
	}
	public void Reload()
	{
		items = HeroInventory.Instance().GetItemMerchandises();
		_viewList.Clear();
		// Rebuilds the rows from the items array fetched just above.
		scroller.ReloadData();
	}

	//----------------------------------------------------------
	// coroutine funcitons
	//----------------------------------------------------------
	IEnumerator CoRtnSetItem(ShopWeaponItem item)
	{
		// Waiting one frame lets the scroller finish placing the view before its scale and depth
		// are reset and it is shown.
		yield return 0;

		var pos = item.transform.localPosition;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = new Vector3(pos.x,pos.y,0f);
		item.gameObject.SetActive(true);
		yield break;
	}
	IEnumerator CoRtnSetItems()
	{
		yield return 0;
		for (int i=0;i<_viewList.Count;++i)
		{
			var pos = _viewList[i].transform.localPosition;
			_viewList[i].transform.localScale = Vector3.one;
			_viewList[i].transform.localPosition = new Vector3(pos.x,pos.y,0f);
			_viewList[i].gameObject.SetActive(true);
		}
		yield break;
	}
	public void OnBuyButton (Item item)
	{
		upgradeConfirm.gameObject.SetActive(false);
		buyConfirm.gameObject.SetActive(true);
		buyConfirm.item = item;
	}
	public void OnUpgradeButton(Item item)
	{
		upgradeConfirm.gameObject.SetActive(true);
		buyConfirm.gameObject.SetActive(false);
		upgradeConfirm.item = item;

	}
	public void OnPrevButton()
	{
		// Probes 2 units short of one cell past the scroll position to find the leading cell. For
		// example, ScrollPosition 848 probes 1270, which lies in cell 2 of 424-unit cells, so the
		// jump targets cell 1.
		int indexAt = scroller.GetCellViewIndexAtPosition(scroller.ScrollPosition + this.GetCellViewSize(this.scroller, 0) - 2f);
		// Stepping is skipped with two or fewer cells, and at the first cell.
		if (this.GetNumberOfCells(this.scroller) > 2 && indexAt > 0) {
			this.scroller.JumpToDataIndex (indexAt - 1, 0f, 0f, false, EnhancedScroller.TweenType.easeInExpo, 1f, null);
		}
	}
	public void OnNextButton()
	{
		int indexAt = scroller.GetCellViewIndexAtPosition(scroller.ScrollPosition + this.GetCellViewSize(this.scroller, 0) - 2f);
		// Stops at the last cell, index Length minus one.
		if (this.GetNumberOfCells(this.scroller) > 2 && indexAt < this.GetNumberOfCells(this.scroller) - 1) {
			this.scroller.JumpToDataIndex (indexAt + 1, 0f, 0f, false, EnhancedScroller.TweenType.easeInExpo, 1f, null);
		}

	}
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return items.Length;
	}
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// Every row is a fixed 424 units, which the prev and next probes rely on.
		return 424f;
	}
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// The scroller hands back a view of this prefab, so every field is reassigned here.
		ShopWeaponItem item = scroller.GetCellView (this._weaponItemPrefab) as ShopWeaponItem;
		item.item = this.items [dataIndex];
		var pos = item.transform.position;
		item.transform.position = new Vector3 (pos.x, pos.y, 0f);
		item.buyConfirm = buyConfirm;
		item.upgradeConfirm = upgradeConfirm;
		item.details = _details;


		StartCoroutine (CoRtnSetItem (item));


		return item;
	}


}
