/*
 * A class choice page in hero creation. SetData fills its name and image and rebuilds mini icon
 * lists of that class's items and skills. Selecting or confirming the page forwards to
 * UIHeroCustomizeMenu and UIHeroCreationWindow.
 */
using UnityEngine;
using UnityEngine.UI;


namespace GameUI
{
	public class MenuClassBtn : ScrollerButton
	{
		public int ClassId;
		public Text CharClass;
		public Image CharImage;
		public GameObject charPreview;

		[SerializeField] Transform itemsList;
		[SerializeField] Transform skillsList;
		[SerializeField] GameObject itemMiniPrefab;
		[SerializeField] GameObject skillMiniPrefab;


		public void SetData(DataClassList data)
		{
			ClassId = data.ClassId;
			CharClass.text = data.CharClass;
			CharImage.sprite = data.CharSprite;
			this.transform.localPosition = Vector3.zero;

			// Old icons are cleared first, so repeated SetData calls rebuild the lists rather than
			// add to them.
			itemsList.ClearChildren();
			// Items are looked up by the class name text, and skills below by ClassId.
			Item[] items = DatabaseContainer.Instance.ItemDB.GetItemsByClass(data.CharClass);
			for (int i = 0; i < items.Length; i++)
			{
				UIItemButtonMini item = Instantiate(itemMiniPrefab).GetComponent<UIItemButtonMini>();
				item.transform.parent = itemsList;
				item.transform.position = Vector3.zero;
				item._item = items[i];
				item.icon.sprite = items[i].merchandiseData.itemIcon;
			}

			skillsList.ClearChildren();
	
			Skill[] skills = DatabaseContainer.Instance.ClassDB.GetPlayableClass(data.ClassId).classSkills;
			for(int i = 0; i < skills.Length; i++)
			{
				UISkillButtonMini skill = Instantiate(skillMiniPrefab).GetComponent<UISkillButtonMini>();
				skill.transform.parent = skillsList;
				skill.transform.position = Vector3.zero;
				skill._item = skills[i];
				skill.icon.sprite = skills[i].skillData.skillIcon;
			}
		}

		public void InputAction(int activeClass)
		{
			// activeIndex is set before CreateCharacter runs.
			UIHeroCustomizeMenu.Instance.activeIndex = activeClass;
			UIHeroCustomizeMenu.Instance.CreateCharacter();
		}

		public override void OnPageSelected()
		{
			UIHeroCreationWindow.Instance.UpdateButtonsOnPageChanged();
		}

		public void ShowPreview()
		{
			// Toggles, so a second call hides the preview again.
			charPreview.SetActive(!charPreview.activeSelf);
		}

		public void HidePreview()
		{
			charPreview.SetActive(false);
		}

		public void SelectClass()
		{
			// Only the page the scroller currently shows goes on to naming; taps on other pages
			// are ignored.
			if(UIHeroCreationWindow.Instance.heroClassesScroller.pages[UIHeroCreationWindow.Instance.heroClassesScroller.currentPage] == this)
			{
				UIHeroCreationWindow.Instance.ChooseClassAndName();
			}
		}
	}
}
