/*
 * Acts as the EnhancedScroller delegate that lists the skill merchandise from the hero inventory.
 * Awake wires the delegate, gives the buy dialog a back reference to this section, and hides the
 * section; every later enable reloads the list and rebuilds the cells. Each cell is a recycled
 * ShopSkillItem that receives its skill and the shared details and confirmation panels, and a
 * frame later its scale and z are reset. The prev and next buttons jump one cell away from the
 * cell found near the current scroll position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class ShopSkillSection : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    [SerializeField] private ShopSkillItem _skillItemPrefab;
    [SerializeField] private Transform _contentArea;
    [SerializeField] private ShopSkillBuyConfirm _buyConfirm;
    [SerializeField] private Button _prevButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private ShopSkillDetails _details;
    public Skill[] skills;
    private RectTransform _container;

    [SerializeField] private List<ShopSkillItem> _viewList = new List<ShopSkillItem>();

    public void OnEnable()
    {
        this.Reload();
    }

    void Awake()
    {
        this.scroller.Delegate = this;
        this._buyConfirm.skillSection = this;
        // Starts hidden; OnEnable then refreshes the data each time the section is shown.
        this.gameObject.SetActive(false);
    }

    public void Reload()
    {
        // The list is fetched again on each reload, so purchases made since the last showing
        // appear. ReloadData then calls GetNumberOfCells and GetCellView for each visible row.
        this.skills = HeroInventory.Instance().GetSkillMerchandises();
        this._viewList.Clear();
        this.scroller.ReloadData();
    }

    void Start()
    {
        this._prevButton.onClick.AddListener(this.OnPrevButton);
        this._nextButton.onClick.AddListener(this.OnNextButton);
    }

    void Update()
    {

    }

    private void GetSkills()
    {
        this.skills = HeroInventory.Instance().skillList;
    }

    private void ChangeData()
    {
        for (int i = 0; i < this._viewList.Count; i++)
        {
            this._viewList[i].skill = this.skills[i];
        }
    }

    private void Populate()
    {
        for (int i = 0; i < this.skills.Length; i++)
        {
            GameObject go = (GameObject)Instantiate(this._skillItemPrefab.gameObject);
            ShopSkillItem component = go.GetComponent<ShopSkillItem>();
            component.skill = this.skills[i];
            component.transform.SetParent(this._contentArea);
            this._viewList.Add(component);
        }

        this.StartCoroutine(this.CoRtnSetItems());
    }

    IEnumerator CoRtnSetItem(ShopSkillItem item)
    {
        // Waits one frame before resetting the scale to one and the local z to zero and activating
        // the cell.
        yield return 0;
        Vector3 pos = item.transform.localPosition;
        item.rectTransform().localScale = Vector3.one;
        item.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        item.gameObject.SetActive(true);
    }

    IEnumerator CoRtnSetItems()
    {
        yield return 0;

        for(int i = 0; i < this._viewList.Count; i++)
        {
            Vector3 pos = this._viewList[i].transform.localPosition;
            this._viewList[i].rectTransform().localScale = Vector3.one;
            this._viewList[i].transform.localPosition = new Vector3(pos.x, pos.y, 0);
            this._viewList[i].gameObject.SetActive(true);
        }
    }


    public void OnBuyButton(Skill skill)
    {
        this._buyConfirm.gameObject.SetActive(true);
    }

    public void OnPrevButton()
    {
        // Probes 2 units before the end of the first visible cell's span. For example, with
        // 424-unit cells, no spacing and ScrollPosition 848, the probe at 1270 lands in index 2.
        int i = this.scroller.GetCellViewIndexAtPosition(this.scroller.ScrollPosition + GetCellViewSize(scroller, 0) - 2.0f);

        // With two or fewer skills the buttons do nothing; i > 0 stops at the first cell.
        if ( GetNumberOfCells(scroller) > 2 && i > 0)
        {
            // Scrolls to the neighbour with zero offsets, using an easeInExpo tween over one
            // second.
            scroller.JumpToDataIndex(i - 1, 0.0f, 0.0f, false, EnhancedScroller.TweenType.easeInExpo, 1.0f);
        }
    }

    public void OnNextButton()
    {
        int i = this.scroller.GetCellViewIndexAtPosition(this.scroller.ScrollPosition + GetCellViewSize(scroller, 0) - 2.0f);

        // Stops at the last index; for example, with 5 skills, i = 4 does not move.
        if (GetNumberOfCells(scroller) > 2 && i < GetNumberOfCells(scroller) - 1)
        {
            scroller.JumpToDataIndex(i + 1, 0.0f, 0.0f, false, EnhancedScroller.TweenType.easeInExpo, 1.0f);
        }
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Reads skills directly, so Reload must have filled it before the scroller asks for the
        // count.
        return this.skills.Length;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every cell is a fixed 424 units, which the prev and next probes rely on.
        return 424.0f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // first, we get a cell from the scroller by passing a prefab.
        // if the scroller finds one it can recycle it will do so, otherwise
        // it will create a new cell.
        ShopSkillItem cellView = scroller.GetCellView(this._skillItemPrefab) as ShopSkillItem;

        // pass in data to the cell.
        cellView.skill = this.skills[dataIndex];

        // Flattens the world z to zero straight away; the coroutine later zeroes the local z.
        Vector3 pos = cellView.transform.position;
        cellView.transform.position = new Vector3(pos.x, pos.y, 0.0f);

        // Shared panels are reassigned on every fetch because recycled cells may come from any
        // row.
        cellView.details = this._details;

        cellView.buyConfirm = this._buyConfirm;

        this.StartCoroutine(this.CoRtnSetItem(cellView));

        // return the cell to the scroller
        return cellView;
    }
}
