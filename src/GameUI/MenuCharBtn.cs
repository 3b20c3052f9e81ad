/*
 * One cell in the hero list: it copies a hero's row data into its labels and reports itself to the
 * shared button group when its page is selected. A click while it is selected loads that hero.
 * Loading subscribes three handlers to HeroData and HeroInventory, sets the hero, starts chat
 * listeners and a reward reload, and builds a 3D preview. The handlers later fill the details
 * view, items and skills when their data arrives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class MenuCharBtn : ScrollerButton
	{
		public int type;
		public Text CharName;
		public Text CharClass;
		public Text CharLevel;
		public Image CharImage;
		public RawImage CharAvatar;
		public Transform CharPreviewPos;
		public Image buttonImage;

		public int char_id;
		public Text statusLbl;
		public int group_id;


		public void SetData(DataCharList data)
		{
			type = data.type;
			CharName.text = data.CharName;
			CharClass.text = data.CharClass;
			// Shows, for example, "Level 12" for a level of 12.
			CharLevel.text = "Level " + data.CharLevel;
			CharImage.sprite = data.CharSprite;
			CharAvatar.texture = data.CharAvatar1;
			CharAvatar.gameObject.SetActive(true);
			CharPreviewPos.position = data.CharPreviewPos;
			char_id = data.char_id;
			statusLbl = data.statusLbl;
			group_id = data.group_id;
			transform.localPosition = Vector3.zero;
		}

		public override void OnPageSelected()
		{
			UIHeroCustomizeMenu.Instance.charBtnGroup.ChangeButton(this);
		}

		public void Selected()
		{
			UIHeroCustomizeMenu.Instance.charBtnGroup.ChangeButton(this);
		}

		public void OnClick()
		{
			// Acts only when the group already has this button selected, so a click on an
			// unselected cell does nothing here.
			if(UIHeroCustomizeMenu.Instance.charBtnGroup.selectedButton == group_id)
				InputAction();

		}

		public void InputAction()
		{
			// The handlers are added before HeroData.Instance.SetData is called below, and each
			// removes itself when it fires, so one subscription serves one response.
			HeroData.OnGetInfoData += OnGetInfoData;
			HeroInventory.OnGetBoughtItems += OnGetBoughtItems;
			HeroInventory.OnGetBoughtSkills += OnGetBoughtSkills;


			Mixpanel.SendEvent("HeroSelected");

			HeroData.Instance.SetData(char_id, CharName.text, type);
			MenuController.Instance.ChangeHeroAvatar(type);
			MainLobbyView.Instance().EnableAllButtons();
			FirebaseGW.ListenToMessages();
			FirebaseGW.SetGlobalChannel();
			FirebaseGW.ListenToGlobalMessages();

			RewardManager.Instance.Reload();
			// The preview is rebuilt only when none exists or it belongs to another char_id, so
			// reselecting the same hero keeps the current preview.
			if(UIHeroInventory.Instance.previewHero == null || UIHeroInventory.Instance.previewClassId != char_id)
			{
				if(UIHeroInventory.Instance.previewHero != null)
				{
					Object.DestroyImmediate(UIHeroInventory.Instance.previewHero);
				}

				UIHeroInventory.Instance.previewClassId = char_id;
				// Offline mode is on only while the prefab is loaded and instantiated, and it is
				// turned off right after.
				PhotonNetwork.offlineMode = true;
				// The prefab is loaded from Resources by the class label's text, so that text must
				// match a prefab name.
				GameObject currentGenericCharPrefab = (GameObject)Resources.Load(CharClass.text, typeof(GameObject));
				// Spawned at (-5000, -5000, -5000), far from the menu scene.
				GameObject newPreview = (Instantiate(currentGenericCharPrefab, Vector3.one * -5000, Quaternion.identity) as GameObject);
				UIHeroInventory.Instance.InitPreviewHero(newPreview);
				PhotonNetwork.offlineMode = false;
			}
		}

		public void DeleteChar()
		{
			// Marks this button as selected before the confirm panel opens, with
			// UIHeroCustomizeMenu.DeleteChar as its confirm action.
			UIHeroCustomizeMenu.Instance.charBtnGroup.selectedButton = group_id;
			MenuController.Instance.confirmPanel.ShowConfirm(true, UIHeroCustomizeMenu.Instance.DeleteChar);
		}

		/// <summary>
		/// Runs when HeroData reports the hero's info after InputAction. It switches to the details
		/// view and fills it from the HeroData instance, not from the data argument.
		/// </summary>
		public void OnGetInfoData(CharacterDataInfo data)
		{
			HeroData.OnGetInfoData -= OnGetInfoData;

			MenuController.Instance.HeroListToDetails();
			UIHeroCustomizeMenu.Instance.SelectChar(type,
				CharName.text,
				CharClass.text,
				HeroData.Instance.level,
				HeroData.Instance.expCarry,
				HeroData.Instance.expToNext,
				HeroData.Instance.kills,HeroData.Instance.deaths,HeroData.Instance.wins,HeroData.Instance.losses,HeroData.Instance.medals);

			UIHeroInventory.Instance.ItemlabelText.text = CharName.text + "'s Items";
			UIHeroInventory.Instance.SkilllabelText.text = CharName.text + "'s Abilities";
			EraDB.GameDatabase.GetAnnouncement();
			TopPanel.Instance.Show(true);
		}

		void OnGetBoughtItems(bool successful, Item[] items)
		{
			HeroInventory.OnGetBoughtItems -= OnGetBoughtItems;

			// Reads the list from the HeroInventory instance rather than from the items argument.
			UIHeroInventory.Instance.PopulateInventory(HeroInventory.Instance().itemList);
			UIHeroInventory.Instance.SetCurrentItemLevel(HeroInventory.Instance().itemList);
			UIHeroInventory.Instance.LoadEquippedItems();
		}

		void OnGetBoughtSkills(bool successful, Skill[] skills)
		{
			HeroInventory.OnGetBoughtSkills -= OnGetBoughtSkills;

			UIHeroInventory.Instance.PopulateSkills(HeroInventory.Instance().skillList);
			UIHeroInventory.Instance.LoadEquippedSkills();
		}
	}
}
