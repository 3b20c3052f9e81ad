/*
 * Drives the hero inventory screen: it builds the item and skill slot grids from arrays it is
 * handed, and keeps the equipped weapon and three skill slots in step with HeroInventory across
 * two sets of images, a full set and a mini set. Equip results arrive through HeroInventory's
 * static events. OnEnable subscribes OnEquipItem for as long as the screen is enabled, while
 * LoadEquippedItems, LoadEquippedSkills and the upgrade handler use one-shot handlers that
 * unsubscribe themselves. _selectedHeroItemList holds the items in the same order as the grid's
 * UIItemButtonGroup.itemButtons, so PopulateInventory must run before SetCurrentItemLevel or
 * EquipItemToChar. A hero model can also be turned into a spinning 3D preview shown through a
 * render camera.
 */
namespace GameUI
{
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine.UI;
    using UniExtensions;

    public class UIHeroInventory : MonoBehaviour
    {
        [SerializeField]
        private GameObject ItemSlotPrefab;
        [SerializeField]
        private Transform ItemGrid;
        public Text ItemlabelText;
        [SerializeField]
        private GameObject SkillSlotPrefab;
        public Transform SkillGrid;
        public Text SkilllabelText;
        [SerializeField]
        private GameObject ItemPreviewPrefab;
        [SerializeField]
        private Transform ItemPreviewGrid;
        [SerializeField]
        private Transform SkillPreviewGrid;
        [SerializeField]
        private UIDragIcon dragIcon;
        public GameObject equipmentPanel;
        public Sprite[] equipBgSprites;
        public Sprite emptySlotIcon;
        public Image equippedArmorBg;
        public Image equippedArmorIcon;
        public Image equippedWepBg;
        public Image equippedWepIcon;
        public Image[] equippedSkillBgs;
        public Image[] equippedSkillIcons;
        public Image miniEquippedArmorBg;
        public Image miniEquippedArmorIcon;
        public Image miniEquippedWepBg;
        public Image miniEquippedWepIcon;
        public Image[] miniEquippedSkillBgs;
        public Image[] miniEquippedSkillIcons;
        public UIDropTarget[] equippedSkillDropTargets;
        public int previewClassId = -1;
        [SerializeField]
        private UITabButtonGroup tabButtonGroup;
        public Text statusLbl;
        public Text PanelCreateTopText;
        public UIRTCamera previewCamera;
        public RawImage[] previewRawImages;
        public Transform previewHeroContainer;
        public Hero previewHero;
        public GameObject previewHeroWeapon;
        /// <summary>
        /// Backing field for Instance, which falls back to FindObjectOfType while this is null.
        /// </summary>
        private static UIHeroInventory instance;
        public static UIHeroInventory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UIHeroInventory>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The first instance to wake becomes the singleton. A later duplicate destroys only its
        /// own component, not its GameObject.
        /// </summary>
        public void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(this);
            }
        }
        /// <summary>
        /// Clears the static reference so that the next Instance access searches the scene again.
        /// </summary>
        public void OnDestroy()
        {
            if (instance == this)
            {
                Destroy(this);
                instance = null;
            }
        }
        /// <summary>
        /// The subscription follows the enabled state, so equip results raised while this screen is
        /// disabled are not drawn.
        /// </summary>
        public void OnEnable()
        {
            HeroInventory.OnEquipItem += OnEquipItem;
        }
        public void OnDisable()
        {
            HeroInventory.OnEquipItem -= OnEquipItem;
        }

        //ITEM METHODS
        private List<Item> _selectedHeroItemList = new List<Item>();
        /// <summary>
        /// Rebuilds the item grid by clearing old slots, giving the group a fresh button list and
        /// adding one slot per item in array order. It then copies the items into
        /// _selectedHeroItemList, so index i refers to the same item in both lists. An empty array
        /// leaves both the grid and the list empty.
        /// </summary>
        public void PopulateInventory(Item[] items)
        {
            ItemGrid.ClearChildren();
            // A new list keeps index lookups and ResetSelected from reaching slots that were just
            // cleared.
            ItemGrid.gameObject.GetComponent<UIItemButtonGroup>().itemButtons = new List<GameObject>();
            foreach(var itm in items)
            {
                GameObject go = Instantiate(ItemSlotPrefab);
                go.transform.SetParent(ItemGrid);
                go.transform.ResetLocal();
                SetupSlot(go, itm);
                ItemGrid.gameObject.GetComponent<UIItemButtonGroup>().itemButtons.Add(go);
            }
            _selectedHeroItemList.Clear();
            _selectedHeroItemList.AddRange(items);
        }
        /// <summary>
        /// Rewrites existing slots in place by index without creating any. The array must be no
        /// longer than the group's button list. _selectedHeroItemList is left unchanged.
        /// </summary>
        public void SetCurrentItemLevel(Item[] items)
        {
            List<GameObject> buttons = ItemGrid.gameObject.GetComponent<UIItemButtonGroup>().itemButtons;
            for(int i = 0, cnt = items.Length; i < cnt; i++)
            {
                var itemBTN = buttons[i];
                var itm = itemBTN.GetComponent<UIItemButton>();
                itm._item = items[i];
                itm.icon.sprite = items[i].merchandiseData.itemIcon;
                itm.slotNameText.text = items[i].gameData.itemName;
            }
        }
        
        public void LoadEquippedItems()
        {
            // The handler is attached before the request is sent, so an immediate reply is still
            // caught. The handler detaches itself.
            HeroInventory.OnGetEquippedItems += this.OnGetEquippedItems;
            HeroInventory.Instance().GetEquippedItems();
        }

        public void OnListsPopulated(Item[] itemList, Skill[] skillList)
        {
            this.PopulateInventory(itemList);
            this.PopulateSkills(skillList);
        }
        public void OnGetEquippedItems(bool isSuccess, Item[] items)
        {
            // One-shot: the handler removes itself before anything else. Only the first returned
            // item, the weapon, is shown.
            HeroInventory.OnGetEquippedItems -= this.OnGetEquippedItems;
            if (isSuccess && items != null && items[0] != null)
            {
                EquipItemToChar(items[0]);
            }
        }

        /// <summary>
        /// Draws a confirmed equip: the item goes into the weapon slots with background 1, and the
        /// preview model refreshes. It then rebuilds the skill grid from HeroInventory.skillList
        /// and redraws the three skill slots. A filled slot gets background 1 and the skill icon; a
        /// null entry gets background 2 and emptySlotIcon. EquippedSkills must hold at least three
        /// entries.
        /// </summary>
        public void OnEquipItemImpl(Item itm)
        {
            if (itm != null)
            {
                print("<<<<<<<<<<<<<<<<<<  Change Euip");
                equippedWepBg.sprite = equipBgSprites[1];
                equippedWepIcon.sprite = itm.merchandiseData.itemIcon;
                miniEquippedWepBg.sprite = equipBgSprites[1];
                miniEquippedWepIcon.sprite = itm.merchandiseData.itemIcon;

                previewHero.EquipPreviewItems();

                this.PopulateSkills(HeroInventory.Instance().skillList);

                Skill[] skills = HeroInventory.Instance().EquippedSkills.ToArray();
                for (int i = 0; i < 3; i++)
                {
                    if (skills[i] != null)
                    {
                        equippedSkillBgs[i].sprite = equipBgSprites[1];
                        equippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                        miniEquippedSkillBgs[i].sprite = equipBgSprites[1];
                        miniEquippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                    }
                    else
                    {
                        equippedSkillBgs[i].sprite = equipBgSprites[2];
                        equippedSkillIcons[i].sprite = emptySlotIcon;
                        miniEquippedSkillBgs[i].sprite = equipBgSprites[2];
                        miniEquippedSkillIcons[i].sprite = emptySlotIcon;
                    }
                }
            }
        }
        /// <summary>
        /// Runs when an equip request starts, before any reply. It blanks all three skill slots in
        /// both sets and switches to the skill tab, leaving only panel 2 active. It also hides the
        /// item details popup if one exists.
        /// </summary>
        public void OnEquipItemStart()
        {
            for (int i = 0; i < 3; i++)
            {
                equippedSkillBgs[i].sprite = equipBgSprites[2];
                equippedSkillIcons[i].sprite = emptySlotIcon;
                miniEquippedSkillBgs[i].sprite = equipBgSprites[2];
                miniEquippedSkillIcons[i].sprite = emptySlotIcon;
            }
            this.tabButtonGroup.ChangeTabButton(2 /* Skill */);
            this.tabButtonGroup.tabPanels[0].SetActive(false);
            this.tabButtonGroup.tabPanels[1].SetActive(false);
            this.tabButtonGroup.tabPanels[2].SetActive(true);
            if (UIItemDetails.Instance)
            {
                UIItemDetails.Instance.HideAll();
            }
        }

        public void OnEquipItem(bool isSuccess, Item itm)
        {
            // On failure or a null item the display is left as it was.
            if (isSuccess && itm != null)
            {
                print(">>>>>>>>>>>---------->>>>>>>>>>>>  Update Euip API");
                this.OnEquipItemImpl(itm);
            }
        }

        /// <summary>
        /// Clears the skill grid, resets the group's selected count and gives it a new three-entry
        /// button array. A slot is created only for skills whose id appears in classSkills of the
        /// class at HeroData.Instance.classId. For example, input ids {4, 7, 9} with class skills
        /// {4, 9} give two slots, for 4 and 9. The class skill list is fetched again for every
        /// input skill.
        /// </summary>
        public void PopulateSkills(Skill[] skills)
        {
            SkillGrid.ClearChildren();
            SkillGrid.gameObject.GetComponent<UISkillButtonGroup>().skillSelectedCount = 0;
            SkillGrid.gameObject.GetComponent<UISkillButtonGroup>().skillButtons = new GameObject[3];
            foreach(Skill s in skills)
            {
                bool found = false;
                Skill[] currentHeroSkills = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classSkills;
                foreach(Skill sk in currentHeroSkills)
                {
                    if (sk.skillData.id == s.skillData.id) { found = true; break; }
                }
                if (!found) { continue; }
                GameObject go = Instantiate(SkillSlotPrefab);
                go.transform.SetParent(SkillGrid);
                go.transform.ResetLocal();
                UISkillButton sbtn = go.GetComponent<UISkillButton>();
                // The shared drag icon is assigned lazily on the first slot created, as SetupSlot
                // does for item slots.
                if (UISkillButton.iconDragged == null)
                {
                    UISkillButton.iconDragged = dragIcon;
                }
                if (UIEquipIcon.iconDragged == null)
                {
                    UIEquipIcon.iconDragged = dragIcon;
                }
                sbtn._item = s;
                sbtn.icon.sprite = s.skillData.skillIcon;
                sbtn.slotNameText.text = s.skillData.name;
                sbtn.Reset();
            }
        }

        public void LoadEquippedSkills()
        {
            // Only attaches the handler and sends no request, so the handler runs on the next
            // OnGetEquippedSkills raised by other code.
            HeroInventory.OnGetEquippedSkills += this.OnGetEquippedSkills;
        }
        public void OnGetEquippedSkills(bool isSuccess, Skill[] skills)
        {
            HeroInventory.OnGetEquippedSkills -= this.OnGetEquippedSkills;
            if (isSuccess)
            {
                // The coroutine runs on HeroInventory's object, so it is not stopped when this
                // screen's object is deactivated.
                HeroInventory.Instance().StartCoroutine(this.CoRtnGetEquip(skills));
            }
        }
        private IEnumerator CoRtnGetEquip(Skill[] skills)
        {
            // A fixed two-second delay before the equipped skills are redrawn.
            yield return new WaitForSeconds(2f);
            this.RefreshEquippedSkillsUI(skills);
        }
        public void OnEquipUpgradedItem(bool success, Item item)
        {
            // One-shot: this handler is attached to OnEquipItem elsewhere and removes itself here.
            HeroInventory.OnEquipItem -= this.OnEquipUpgradedItem;
            if (success)
            {
                this.RefreshEquippedSkillsUI(HeroInventory.Instance().EquippedSkills);
            }
        }

        /// <summary>
        /// Works in two passes. The first draws the weapon from EquippedItems[0] and the three
        /// skill slots from HeroInventory.EquippedSkills, using background 1 or 2, and clears the
        /// drop target of every empty slot. If skills is not null, the second pass blanks all three
        /// slots again. It then refills them with those skills that match a button in the skill
        /// grid, using background 0, and links each slot's drop target to its button. The second
        /// pass therefore overrides the first.
        /// </summary>
        public void RefreshEquippedSkillsUI(Skill[] skills)
        {
            Item itm = HeroInventory.Instance().EquippedItems[0];
            if (itm != null)
            {
                equippedWepBg.sprite = equipBgSprites[1];
                equippedWepIcon.sprite = itm.merchandiseData.itemIcon;
                miniEquippedWepBg.sprite = equipBgSprites[1];
                miniEquippedWepIcon.sprite = itm.merchandiseData.itemIcon;
                previewHero.EquipPreviewItems();
            }

            Skill[] equippedSkills = HeroInventory.Instance().EquippedSkills.ToArray();
            for (int i = 0; i < 3; i++)
            {
                if (equippedSkills[i] != null)
                {
                    equippedSkillBgs[i].sprite = equipBgSprites[1];
                    equippedSkillIcons[i].sprite = equippedSkills[i].skillData.skillIcon;
                    miniEquippedSkillBgs[i].sprite = equipBgSprites[1];
                    miniEquippedSkillIcons[i].sprite = equippedSkills[i].skillData.skillIcon;
                }
                else
                {
                    equippedSkillBgs[i].sprite = equipBgSprites[2];
                    equippedSkillIcons[i].sprite = emptySlotIcon;
                    miniEquippedSkillBgs[i].sprite = equipBgSprites[2];
                    miniEquippedSkillIcons[i].sprite = emptySlotIcon;
                    equippedSkillDropTargets[i].equippedSkill = null;
                }
            }

            if (skills != null)
            {
                UISkillButton[] skillbtns = SkillGrid.GetComponentsInChildren<UISkillButton>();
                // ctrEquip packs matches into consecutive slots. With skills {null, A, B} and both
                // in the grid, A fills slot 0, B fills slot 1 and slot 2 stays empty.
                int ctrEquip = 0;
                equippedSkillBgs[0].sprite = equippedSkillBgs[1].sprite = equippedSkillBgs[2].sprite = equipBgSprites[2];
                equippedSkillIcons[0].sprite = equippedSkillIcons[1].sprite = equippedSkillIcons[2].sprite = emptySlotIcon;
                miniEquippedSkillBgs[0].sprite = miniEquippedSkillBgs[1].sprite = miniEquippedSkillBgs[2].sprite = equipBgSprites[2];
                miniEquippedSkillIcons[0].sprite = miniEquippedSkillIcons[1].sprite = miniEquippedSkillIcons[2].sprite = emptySlotIcon;
                for (int i = 0; i < skills.Length; i++)
                {
                    if (skills[i] != null)
                    {
                        for (int j = 0; j < skillbtns.Length; j++)
                        {
                            if (skills[i].skillData.id == skillbtns[j]._item.skillData.id)
                            {
                                skillbtns[j].OnEquip(false, false);
                                equippedSkillBgs[ctrEquip].sprite = equipBgSprites[0];
                                equippedSkillIcons[ctrEquip].sprite = skills[i].skillData.skillIcon;
                                miniEquippedSkillBgs[ctrEquip].sprite = equipBgSprites[0];
                                miniEquippedSkillIcons[ctrEquip].sprite = skills[i].skillData.skillIcon;
                                equippedSkillDropTargets[ctrEquip].equippedSkill = skillbtns[j];
                                ctrEquip++;
                            }
                        }
                    }
                }
            }
        }

        //Hero PREVIEW
        public void InitPreviewHero(GameObject go)
        {
            // Turns a spawned hero into a display-only model. It disables root motion, network
            // sync, the hero view and the character controller, and hides the Telecast and
            // PlayerScreenCanvas children.
            previewHero = go.GetComponent<Hero>();
            go.GetComponent<Animator>().applyRootMotion = false;
            go.GetComponent<PhotonView>().enabled = false;
            go.GetComponent<PhotonAnimatorView>().enabled = false;
            go.GetComponent<HeroView>().enabled = false;
            go.GetComponent<CharacterController>().enabled = false;
            go.FindChild("Telecast").SetActive(false);
            go.FindChild("PlayerScreenCanvas").SetActive(false);
            previewHeroContainer.ClearChildren();
            // Reparenting, local reset and scaling run after the current frame. The scale is 120
            // when the object's name contains "Mage" and 50 otherwise.
            StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
            {
                previewHero.transform.SetParent(previewHeroContainer);
                previewHero.transform.ResetLocal();
                previewHero.transform.localScale = Vector3.one * (previewHero.gameObject.name.Contains("Mage") ? 120 : 50);
            }));
        }
        /// <summary>
        /// Toggles the render camera and both raw images together. When showing, an endless linear
        /// spin of one full turn every 10 seconds starts only if no iTween is already running on
        /// the container, so repeated calls do not stack rotations.
        /// </summary>
        public void SetCam(bool show = true)
        {
            previewCamera.gameObject.SetActive(show);
            previewRawImages[0].enabled = previewRawImages[1].enabled = show;
            if (show && iTween.Count(previewHeroContainer.gameObject) == 0)
            {
                iTween.RotateBy(previewHeroContainer.gameObject, iTween.Hash("y", -1, "time", 10f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
            }
        }

        public void ClearInventory()
        {
            // Only destroys the slot objects; the group's itemButtons and _selectedHeroItemList
            // keep their entries.
            ItemGrid.ClearChildren();
        }
        /// <summary>
        /// Fills one slot's item reference, icon and name, and first sets the shared static drag
        /// icons if they are still unset.
        /// </summary>
        private void SetupSlot(GameObject slot, Item item)
        {
            if (UIItemButton.iconDragged == null)
            {
                UIItemButton.iconDragged = dragIcon;
            }
            if (UIEquipIcon.iconDragged == null)
            {
                UIEquipIcon.iconDragged = dragIcon;
            }

            UIItemButton itemBTN = slot.GetComponent<UIItemButton>();
            itemBTN._item = item;
            itemBTN.icon.sprite = item.merchandiseData.itemIcon;
            itemBTN.slotNameText.text = item.gameData.itemName;
        }

        /// <summary>
        /// Finds the slot whose item has the same base-zero itemId as nItem, so any level of the
        /// same base item matches. That index is used in the group's button list. OnEquip(false)
        /// sends no request; it unmarks the previously equipped slot and marks this one. The weapon
        /// slots then get background 0 and the item icon, and the preview model refreshes.
        /// </summary>
        public void EquipItemToChar(Item nItem)
        {
            int equippedIdx = _selectedHeroItemList.FindIndex(itm =>
            {
                return itm.GetBaseZeroItem().gameData.itemId == nItem.GetBaseZeroItem().gameData.itemId;
            });
            UIItemButtonGroup group = ItemGrid.gameObject.GetComponent<UIItemButtonGroup>();
            if(group != null)
            {
                UIItemButton itm = group.itemButtons[equippedIdx].GetComponent<UIItemButton>();
                itm.OnEquip(false);
                equippedWepBg.sprite = equipBgSprites[0];
                equippedWepIcon.sprite = nItem.merchandiseData.itemIcon;
                miniEquippedWepBg.sprite = equipBgSprites[0];
                miniEquippedWepIcon.sprite = nItem.merchandiseData.itemIcon;
                previewHero.EquipPreviewItems();
            }
        }



    }
}
