#pragma warning disable 618, 612, 414, 168, 1591

using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using GameUI;
using HTTP;
using Newtonsoft.Json;
using UnityEngine;

public class HeroInventory : MonoBehaviour
{
	static EraDB GameDatabase { get { return EraDB.GameDatabase; } }
	private bool _isInit;
	public bool isPopulated;
	
	[SerializeField]
	private List<Item> _itemList = new List<Item>();

	[SerializeField]
	private List<Skill> _skillList = new List<Skill>();

	[SerializeField]
	private Item[] _equippedItems = new Item[System.Enum.GetNames(typeof(ItemType)).Length];

	[SerializeField]
	private List<Skill> _equippedSkills = new List<Skill>();

	[SerializeField]
	private List<Skill> _rearrangeEquippedSkills = new List<Skill>();

	public static Action<bool, Item[]> OnGetBoughtItems = delegate { };

	public static Action<bool, InventoryItemDataResponse[]> OnGetAllItemData = delegate { };

	public static Action<bool, Item[]> OnGetEquippedItems = delegate { };

	public static Action<bool, Item> OnEquipItem = delegate { };

	public static Action<bool, Skill[]> OnGetBoughtSkills = delegate { };

	public static Action<bool, InventorySkillDataResponse[]> OnGetAllSkillData = delegate { };

	public static Action<bool, Skill[]> OnGetEquippedSkills = delegate { };

	public static Action<bool, Skill> OnEquipSkill = delegate { };
	
	public static Action<bool, Skill> OnUnequipSkill = delegate { };

	public Item[] itemList => _itemList.ToArray();

	public Skill[] skillList => _skillList.ToArray();

	public void EquipItem(Item itemToEquip)
	{
		// The slot index comes from the item's itemType, so equipping an item replaces whatever
		// was in that slot. The array has one slot per ItemType name.
		_equippedItems[(int)itemToEquip.itemType] = itemToEquip;
	}

	public int[] GetItemsAsIntArray()
	{
		int[] array = new int[_equippedItems.Length];
		for (int i = 0; i < _equippedItems.Length; i++)
		{
			if (_equippedItems[i] != null)
			{
				// Slots with nothing equipped stay 0 in the returned array.
				array[i] = _equippedItems[i].gameData.itemId;
			}
		}
		return array;
	}

	public int[] GetSkillsAsArray()
	{
		int[] array = new int[EquippedSkills.Length];
		for (int i = 0; i < EquippedSkills.Length; i++)
		{
			if (EquippedSkills[i] != null)
			{
				// Null skill slots become 0, so the result always has one entry per equipped slot,
				// including the padded ones.
				array[i] = EquippedSkills[i].skillData.id;
			}
		}
		return array;
	}

	public Item[] EquippedItems => _equippedItems;

	public void SetRefreshEquippedSkillPostAPI(Skill skill1, Skill skill2, Skill skill3)
	{
		print(string.Format("New Skill Order Set-------------------->> {0}, {1}, {2} ", skill1, skill2, skill3));
		_rearrangeEquippedSkills.Clear();
		_rearrangeEquippedSkills.Add(skill1);
		_rearrangeEquippedSkills.Add(skill2);
		_rearrangeEquippedSkills.Add(skill3);
	}

	public void RefreshEquippedSkillPostAPI()
	{
		print("New Skill Order Updated-------------------->>");
		// This expects SetRefreshEquippedSkillPostAPI to have run first. Otherwise the list has
		// fewer than three entries and the index throws.
		RefreshEquippedSkill(_rearrangeEquippedSkills[0], _rearrangeEquippedSkills[1], _rearrangeEquippedSkills[2]);
	}

	public void RefreshEquippedSkill(Skill skill1, Skill skill2, Skill skill3)
	{
		// Replaces the equipped skills with exactly these three, nulls included.
		_equippedSkills.Clear();
		_equippedSkills.Add(skill1);
		_equippedSkills.Add(skill2);
		_equippedSkills.Add(skill3);
	}

	public void EquipSkill(Skill skill)
	{
		bool isClassSkill = false;

		// Skills are matched to the class by id, not by reference.
		Skill[] classSkills = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classSkills;

		for (int i = 0; i < classSkills.Length; i++)
		{
			if (classSkills[i].skillData.id == skill.skillData.id)
			{
				isClassSkill = true;
				break;
			}
		}

		// At most three skills are kept. A skill is added only while fewer than three are equipped
		// and it belongs to the hero's class. Any other skill triggers an unequip request to the
		// server.
		if ((_equippedSkills.Count < 3) && isClassSkill == true)
		{
			_equippedSkills.Add(skill);
		}
		else
		{
			Instance().SetUnequippedSkill(skill);
		}
	}

	public void UnequipSkill(Skill skill)
	{
		// Only the first matching entry is removed, and the list shrinks instead of leaving a null
		// slot.
		_equippedSkills.Remove(skill);
	}

	public Skill[] EquippedSkills => _equippedSkills.ToArray();

	public Skill[] RearrangeEquippedSkills => _rearrangeEquippedSkills.ToArray();

	public bool IsSkillsEquipped()
	{
		// Fewer than three entries, or any null slot, counts as not fully equipped.
		if (_equippedSkills.Count < 3)
		{
			return false;
		}
		for (int i = 0; i < _equippedSkills.Count; i++)
		{
			if (_equippedSkills[i] == null)
			{
				return false;
			}
		}
		return true;
	}

	private static HeroInventory _instance = null;

	private void Awake()
	{
		// Keeps a single instance that survives scene loads. A second copy destroys itself before
		// it is marked initialised.
		if (!_isInit)
		{
			if (_instance == null)
			{
				_instance = this;
				UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
				// Registers the object with the lobby controller, which needs to already exist
				// when the first instance wakes.
				UILobbyController.Instance.dontDestroyObjects.Add(base.gameObject); 
				// Capacity three matches the three skill slots. Capacity does not limit the count.
				_equippedSkills = new List<Skill>(3);
				
			}
			else if (_instance != this)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}

			_isInit = true;
		}
	}

	private void OnDestroy()
	{
		// Only the live instance clears the static reference, so a duplicate being destroyed
		// leaves the singleton alone.
		if (_instance == this)
		{
			_instance = null;
			_isInit = false;			
		}
	}

	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

	public static bool Exists()
	{
		// True when either the cached instance or any HeroInventory in the scene exists. When only
		// a scene object is found, Instance() still returns the cached field, which can be null.
		return !(_instance == null && UnityEngine.Object.FindObjectOfType<HeroInventory>() == null);
	}

	public static HeroInventory Instance()
	{
		if (!Exists())
		{
			// Adding the component runs Awake, which registers the new object as the singleton.
			return Instantiate();
		}
		return _instance;
	}

	private static HeroInventory Instantiate()
	{
		GameObject gameObject = new GameObject("HeroInventory");
		return gameObject.AddComponent<HeroInventory>();
	}

	public void GetBoughtSkills(bool isRefreshMerchandisesStatus)
	{
		string url = "https://api.game-backend.example/character/skill/" + HeroData.Instance.charId;

		// isPopulated stays false until a successful response, and a failed request never sets it
		// back to true.
		isPopulated = false;

		GameDatabase.Get(url, delegate (Request resp)
		{
			if (resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					SkillGetResponse skillGetResponse = JsonConvert.DeserializeObject<SkillGetResponse>(resp.response.Text);
					// The list is cleared only after a successful response, so a failure keeps the
					// previous skills, and those are passed to the callback with false.
					_skillList.Clear();

					for (int i = 0; i < skillGetResponse.ids.Length; i++)
					{
						Skill skill = DatabaseContainer.Instance.SkillDB.GetSkill(skillGetResponse.ids[i]);
						_skillList.Add(skill);
					}
					Debug.Log("GetBoughtSkills Successful!");
					
					// Listeners receive a copy of the list, because skillList returns a new array.
					OnGetBoughtSkills(true, skillList);

					isPopulated = true; 

					if (isRefreshMerchandisesStatus == true)
					{
						GetItemMerchandises();
					}
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
					if (!string.IsNullOrEmpty(response.errorMessage))
					{
						Debug.LogWarning("Get bought skill failed! " + response.errorMessage);
					}	
					OnGetBoughtSkills(false, skillList);
				}
			}
			else
			{
				OnGetBoughtSkills(false, skillList);
			}
		}, false);
	}
	
	/// <summary>
	/// Gets the bought items.
	/// </summary>
	public void GetBoughtItems(bool isRefreshMerchandisesStatus)
	{
		string url = "https://api.game-backend.example/character/getinventory/" + HeroData.Instance.charId;
		isPopulated = false;
		
		GameDatabase.Get(url, delegate(Request resp)
		{
			if (resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					InventoryGetResponse[] inventoryGetResponses = JsonConvert.DeserializeObject<InventoryGetResponse[]>(resp.response.Text);
					// As with skills, a failed request keeps the old item list and reports it with
					// false.
					_itemList.Clear();
					for (int i = 0; i < inventoryGetResponses.Length; i++)
					{
						Item item = DatabaseContainer.Instance.ItemDB.GetItem(inventoryGetResponses[i].itemId);
						_itemList.Add(item);
					}
					Debug.Log("GetBoughtItems Successful!");
					
					OnGetBoughtItems(true, itemList);
					isPopulated = true;

					if (isRefreshMerchandisesStatus == true)
					{
						GetItemMerchandises();
					}
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
					if (!string.IsNullOrEmpty(response.errorMessage))
					{
						Debug.LogWarning("Get bought item failed! " + response.errorMessage);
					}	
					OnGetBoughtItems(false, itemList);
				}
			}
			else
			{
				OnGetBoughtItems(false, itemList);
			}
			
		}, false);
	}
	public void GetInventoryTest(bool isRefreshMerchandisesStatus)
	{
		
			_itemList.Clear();
			Item item = DatabaseContainer.Instance.ItemDB.GetItem(2);
			_itemList.Add(item);
		Item item2 = DatabaseContainer.Instance.ItemDB.GetItem(9);
		_itemList.Add(item2);
		if (isRefreshMerchandisesStatus == true)
		{
			GetItemMerchandises();
		}
		Debug.Log("GetBoughtItems Successful!");

		OnGetBoughtItems(true, itemList);
		// After one call, every subscriber to OnGetBoughtItems is dropped.
		OnGetBoughtItems = delegate { };
		
		
	}
	
	/// <summary>
	/// Gets all items.
	/// </summary>
	public void GetAllItems()
	{
		string url = "https://api.game-backend.example/data/item/all/";
		
		GameDatabase.Get(url, delegate(Request resp)
		{
			if (resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					InventoryItemDataResponse[] inventoryGetAllItemsResponses =
						JsonConvert.DeserializeObject<InventoryItemDataResponse[]>(resp.response.Text);
				
					Debug.Log("GetAllItems Successful!");
					
					OnGetAllItemData(true, inventoryGetAllItemsResponses);
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);

					// Listeners get a null array whenever the request fails.
					OnGetAllItemData(false, null);

					if (!string.IsNullOrEmpty(response.errorMessage))
					{
						var message = "Get All Items Failed! " + response.errorMessage;
						UINotification.Add(message, Color.red);
					}
				}
			}
			else
			{
				OnGetAllItemData(false, null);

				if (!string.IsNullOrEmpty(resp.exception.Message))
				{
					var errorMessage = "Get All Items Failed! " + resp.exception.Message;
					UINotification.Add(errorMessage, Color.red);
				}
			}
		}, false);
	}

	public void SetItems(InventoryGetResponse[] items)
	{
		for (int i = 0; i < items.Length; i++)
		{

		}
	}

	/// <summary>
	/// Gets the equipped items.
	/// </summary>
	public void GetEquippedItems()
	{
		string url = "https://api.game-backend.example/character/equipeditems/" + HeroData.Instance.charId;

		GameDatabase.Get(url, delegate (Request hResp)
		{
			if (hResp.exception == null)
			{
				if (hResp.response.message == "OK")
				{
					var message = "Get equipped item successful..." + hResp.response.Text;

					//If no equip item, set it to default.
					//No equip item might happen when logging in the first time.
					if (string.IsNullOrEmpty(hResp.response.Text))
					{
						// When the response is empty, the first owned item becomes the default
						// weapon. This needs itemList to hold at least one item, so the bought
						// items must be loaded first.
						SetEquippedItems(Instance().itemList[0]);
						// Equips the item locally right away. SetEquippedItems equips it again
						// only once the server confirms.
						EquipItem(Instance().itemList[0]);
						Debug.Log("The character has no equipped item! Load default Weapon.");
						// Listeners get true with a null array on the default path.
						OnGetEquippedItems(true, null);
						return;
					}

					//Equipped itm found.
					InventoryGetEquipResponse[] invEqResponse =
						JsonConvert.DeserializeObject<InventoryGetEquipResponse[]>(hResp.response.Text);

					//loop through them
					for (int i = 0; i < invEqResponse.Length; i++)
					{
						// Each returned item goes into the slot for its own itemType. Slots not
						// listed in the response keep their earlier contents.
						Item item = DatabaseContainer.Instance.ItemDB.GetItem(invEqResponse[i].itemId);
						EquipItem(item);
					}
					Debug.Log("GetEquippedItems Successful!");
					OnGetEquippedItems(true, _equippedItems);
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);

					var errorMessage = "Get equipped item failed..." + response.errorMessage;
					UINotification.Add(errorMessage, Color.red);
					OnGetEquippedItems(false, null);
				}
			}
			else
			{
				var errorMessage = "Get equipped item failed..." + hResp.exception.Message;
				UINotification.Add(errorMessage, Color.red);
				OnGetEquippedItems(false, null);
			}
		}, false);

	}
	
	/// <summary>
	/// Gets the equipped skills.
	/// </summary>
	public void GetEquippedSkills()
	{
		string url = "https://api.game-backend.example/character/skill/worn/" + HeroData.Instance.charId;

		GameDatabase.Get(url, delegate (Request hResp)
		{
			if (hResp.exception == null)
			{
				if (hResp.response.message == "OK")
				{
					var message = "Get equipped skills successful..." + hResp.response.Text;

					//If no equipped skill, leave the three slots empty.
					//No equip item might happen when logging in the first time.
					if (string.IsNullOrEmpty(hResp.response.Text))
					{
						// The default weapon is GetEquippedItems' part, not this reply's.
						_equippedSkills.Clear();
						_equippedSkills.AddRange(new Skill[3]);
						Debug.Log("The character has no equipped skill!");
						OnGetEquippedSkills(true, null);
						return;
					}

					SkillGetResponse skillGetResponse = 
						JsonConvert.DeserializeObject<SkillGetResponse>(hResp.response.Text);
					// Cleared before the ids are replayed, so the three-skill limit in EquipSkill
					// counts only the skills from this response.
					_equippedSkills.Clear ();
					for (int i = 0; i < skillGetResponse.ids.Length; i++)
					{
						// Each id goes through EquipSkill, so a skill outside the hero's class, or
						// any skill past the third, is sent back to the server as unequipped
						// instead of being kept.
						EquipSkill(DatabaseContainer.Instance.SkillDB.GetSkill(skillGetResponse.ids[i]));
					}

					// Pads the equipped list with nulls up to three, so IsSkillsEquipped and
					// GetSkillsAsArray always see three slots after a successful load, with empty
					// slots left null.
					while (_equippedSkills.Count < 3)
					{
						_equippedSkills.Add(null);
					}
					OnGetEquippedSkills(true, EquippedSkills);
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					var errorMessage = "Get equipped skill failed..." + response.errorMessage;
					UINotification.Add(errorMessage, Color.red);
					OnGetEquippedSkills(false, null);
				}
			}
			else
			{
				var errorMessage = "Get equipped skill failed..." + hResp.exception.Message;
				UINotification.Add(errorMessage, Color.red);
				OnGetEquippedSkills(false, null);
			}
		}, false);
	}

	/// <summary>
	/// Gets all skills.
	/// </summary>
	public void GetAllSkills()
	{
		string url = "https://api.game-backend.example/data/skill/all";

		GameDatabase.Get(url, delegate (Request hResp)
		{
			if (hResp.exception == null)
			{
				if (hResp.response.message == "OK")
				{
					var message = "Get all skills successful..." + hResp.response.Text;

					//No item to pass in this request, make OnGetAllSkillData(false)
					if (string.IsNullOrEmpty(hResp.response.Text))
					{
						OnGetAllSkillData(false, null);
						return;
					}

					InventorySkillDataResponse[] invEqResponse =
						JsonConvert.DeserializeObject<InventorySkillDataResponse[]>(hResp.response.Text);


					OnGetAllSkillData(true, invEqResponse);

				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					var errorMessage = "Get all skills failed..." + response.errorMessage;
					UINotification.Add(errorMessage, Color.red);
					OnGetAllSkillData(false, null);
				}
			}
			else
			{
				var errorMessage = "Get all skills failed..." + hResp.exception.Message;
				UINotification.Add(errorMessage, Color.red);
				OnGetAllSkillData(false, null);
			}
		}, false);
	}

	/// <summary>
	/// Equips an item.
	/// </summary>
	public void SetEquippedItems(Item item)
	{
		int playerId = HeroData.Instance.charId;
		// The request sends the item's own itemSlot, while the local slot comes from itemType.
		int gameItemId = item.gameData.itemId;
		int itemSlot = item.gameData.itemSlot;

		InventorySetEquipRequest bodyRequest = new InventorySetEquipRequest(playerId, gameItemId, itemSlot);
		string jsonBodyRequest = JsonConvert.SerializeObject(bodyRequest);

		string url = "https://api.game-backend.example/character/wearitem";

		GameDatabase.Post(url, jsonBodyRequest, delegate (Request hResp)
		{
			if (hResp.exception == null)
			{
				if (hResp.response.message == "OK")
				{
					var message = "Set equipped item successful..." + hResp.response.Text;
					// Local state changes only after the server accepts. Changing the weapon then
					// unequips every equipped skill through SetDefaultSkills.
					EquipItem(item);
					SetDefaultSkills(item);
					Debug.Log("SetEquippedItems Successful!");

					OnEquipItem(true, item);

					// Party data is synced only after a successful change.
					PartyManager.Instance.UpdateAndSync();
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					var errorMessage = "Set equipped item failed! " + response.errorMessage;
					UINotification.Add(errorMessage, Color.red);
					OnEquipItem(false, null);
				}
			}
			else
			{
				var errorMessage = "Set equipped item failed..." + hResp.exception.Message;
				UINotification.Add(errorMessage, Color.red);
				OnEquipItem(false, null);
			}
		}, false, false);
	}

	/// <summary>
	/// Equips a skill.
	/// </summary>
	public void SetEquippedSkill(Skill skill)
	{
		int skillId = skill.skillData.id;

		SkillBuyEquipUnequipRequest bodyRequest = new SkillBuyEquipUnequipRequest(skillId, HeroData.Instance.charId);
		string jsonBodyRequest = JsonConvert.SerializeObject(bodyRequest);

		string url = "https://api.game-backend.example/character/skill/equip";

		GameDatabase.Post(url, jsonBodyRequest, delegate (Request hResp)
		{
			if (hResp.exception == null)
			{
				if (hResp.response.message == "OK")
				{
					var message = "Set equipped skill successful... Skill name : " + skill.skillData.name;

					// Only the callback runs on success. The local equipped list is not changed
					// here.
					OnEquipSkill(true, skill);

					PartyManager.Instance.UpdateAndSync();
				}
				else
				{
					ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					var errorMessage = "Set equipped skill failed! Skill name : " + skill.skillData.name;
					UINotification.Add(errorMessage, Color.red);
					Debug.LogWarning(errorMessage);

					OnEquipSkill(false, null);
				}
			}
			else
			{
				var errorMessage = "Set equipped skill failed... Skill name : " + skill.skillData.name;
				UINotification.Add(errorMessage, Color.red);
				Debug.LogWarning(errorMessage);

				OnEquipSkill(false, null);
			}
		}, false, false);
	}

	public void SetUnequippedSkill(Skill skill)
	{
		int skillId = skill.skillData.id;
		SkillBuyEquipUnequipRequest bodyRequest = new SkillBuyEquipUnequipRequest (skillId, HeroData.Instance.charId);
		string jsonBodyRequest = JsonConvert.SerializeObject(bodyRequest);

		string url = "https://api.game-backend.example/character/skill/unequip";

		GameDatabase.Post(url, jsonBodyRequest, delegate (Request hResp)
			{
				if (hResp.exception == null)
				{
					if (hResp.response.message == "OK")
					{
						var message = "Set unequipped skill successful... Skill name : " + skill.skillData.name;

						// Only the callback runs on success. The local list is left to the caller.
						OnUnequipSkill(true, skill);

						PartyManager.Instance.UpdateAndSync();
					}
					else
					{
						ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
						var errorMessage = "Set unequipped skill failed! Skill name : " + skill.skillData.name;
						UINotification.Add(errorMessage, Color.red);
						Debug.LogWarning(errorMessage);
						OnUnequipSkill(false, null);
					}
				}
				else
				{
					var errorMessage = "Set unequipped skill failed... Skill name : " + skill.skillData.name;
					UINotification.Add(errorMessage, Color.red);
					OnUnequipSkill(false, null);
				}
			}, false, false);
	}

	/// <summary>
	/// Populates the item list.
	/// </summary>
	/// <param name="itemEntries">Item entries.</param>
	public void PopulateItemList(Item[] itemEntries)
	{
		// Replaces the whole list and keeps the order of the entries.
		_itemList.Clear();

		for (int i = 0; i < itemEntries.Length; i++)
		{
			Item r  = itemEntries[i];
			_itemList.Add(r);
		}
	}

	/// <summary>
	/// Populates the skill list.
	/// </summary>
	/// <param name="skillEntries">Skill entries.</param>
	public void PopulateSkillList(Skill[] skillEntries)
	{
		_skillList.Clear();

		for (int i = 0; i < skillEntries.Length; i++)
		{
			Skill r  = skillEntries[i];
			_skillList.Add(r);
		}
	}

	/// <summary>
	/// Parses the item list for item index.
	/// </summary>
	/// <returns>The item list for item index.</returns>
	/// <param name="idx">Index of Item in table</param>
	public Item ParseItemListForItemIndex(int idx)
	{
		for (int i = 0; i < _itemList.Count; i++)
		{
			Item c = _itemList[i];
			// Despite the parameter name, this matches on itemId, not on a list position. It
			// returns null when nothing matches.
			if (c.gameData.itemId == idx)
			{
				return _itemList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Checks the item category in inventory.
	/// If player has other upgraded items as currently equipped item
	/// Check if the weapon binded to the skill that they are viewing is of the same category
	/// </summary>
	/// <returns><c>true</c>, if item category in inventory was checked, <c>false</c> otherwise.</returns>
	/// <param name="catIdx">Cat index.</param>
	public bool CheckItemCategoryInInventory(int catIdx)
	{
		for (int i = 0; i < _itemList.Count; i++)
		{
			Item c = _itemList[i];
			// True as soon as any owned item has this categoryId.
			if (c.gameData.categoryId == catIdx)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Buy an item.
	/// </summary>
	/// <returns><c>true</c>, if item bought, <c>false</c> otherwise.</returns>
	/// <param name="item">Item to buy.</param>
	public bool BuyItem(Item item)
	{
		//Get the item list in this class
		List<Item> classItems = new List<Item>(DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classItems);

		//If the itme is in this class and not in the inventory yet, we can buy it.
		bool isClassItem = classItems.Contains(item);
		// Items are bought once. A class item that is already owned is refused and a warning is
		// logged.
		bool isOwned = _itemList.Contains(item);
		if (isClassItem && !isOwned)
		{
			_itemList.Add(item);

			//Refresh the inventory
			UIHeroInventory.Instance.PopulateInventory(Instance().itemList);
			UIHeroInventory.Instance.PopulateSkills(Instance().skillList);
			UIHeroInventory.Instance.SetCurrentItemLevel(Instance().itemList);
			UIHeroInventory.Instance.LoadEquippedItems();
			
			// The equipped skills UI is refreshed a frame later, after the inventory UI has been
			// rebuilt.
			MenuController.Instance.StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
				{
					UIHeroInventory.Instance.RefreshEquippedSkillsUI(Instance().EquippedSkills);
				}));
				
			return true;
		}

		Debug.LogWarning("The item " 
			+ item.gameData.itemName 
			+ " is found in the inventory or it's not the class's item. Do nothing. ", null);

		return false;
	}

	/// <summary>
	/// Buy a skill.
	/// </summary>
	/// <returns><c>true</c>, if skill bought, <c>false</c> otherwise.</returns>
	/// <param name="skl">Skill to buy.</param>
	public bool BuySkill(Skill skl)
	{
		//Get the item list in this class
		List<Skill> classSkills = new List<Skill>(DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classSkills);

		//If the itme is in this class and not in the inventory yet, we can buy it.
		bool isClassSkill = classSkills.Contains(skl);
		// Skills are bought once. Only class skills that are not yet owned are added.
		bool isOwned = _skillList.Contains(skl);
		if (isClassSkill && !isOwned)
		{
			_skillList.Add(skl);

			//Refresh the inventory
			UIHeroInventory.Instance.PopulateSkills(Instance().skillList);
			
			MenuController.Instance.StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
				{
					UIHeroInventory.Instance.RefreshEquippedSkillsUI(Instance().EquippedSkills);
				}));
				
				
			return true;
		}
		

		Debug.LogWarning("The skill "
			+ skl.skillData.name
			+ " is found in the inventory or it's not the class's skills. Do nothing. ", null);

		return false;
	}

	/// <summary>
	/// Sets the next item in inventory.
	/// </summary>
	/// <returns><c>true</c>, if next item was set, <c>false</c> otherwise.</returns>
	/// <param name="currentItem">Current item as the key to get the next item.</param>
	public bool SetNextItem(Item currentItem)
	{
		//If I already have the current item we can upgrade to the next item
		bool isOwned = _itemList.Contains(currentItem);
		// Only an owned item can be upgraded.
		if (!isOwned)
		{
			Debug.LogWarning("The item "
				+ currentItem.gameData.itemName
				+ " is not found in the inventory. Do nothing. ", null);

			return false;
		}

		//Make the swap
		_itemList.Remove(currentItem);
		// The next item goes to the end of the list, not into the old position. The caller must
		// make sure nextItem is not null.
		_itemList.Add(currentItem.nextItem);


		UIHeroInventory.Instance.PopulateInventory(Instance().itemList);
		UIHeroInventory.Instance.PopulateSkills(Instance().skillList);
		UIHeroInventory.Instance.SetCurrentItemLevel(Instance().itemList);
		
		MenuController.Instance.StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
			{
				UIHeroInventory.Instance.RefreshEquippedSkillsUI(Instance().EquippedSkills);
			}));
			
		print(" >> Succes. Uprgaded 2 Next Level");

		return isOwned;
	}

	/// <summary>
	/// Checks the item purchase status.
	/// There are many possible purchase status that will determine the button state so we need to put all the logics here.
	/// </summary>
	/// <returns>The item purchase status.</returns>
	/// <param name="itemToCheck">Item to check.</param>
	public ItemPurchaseStatus CheckItemPurchaseStatus(Item itemToCheck)
	{
		//Get the player's class item 
		Item[] classItem = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classItems;
		
		bool bIsClassItem = false;
		for (int i = 0; i < classItem.Length; i++)
		{
			// Upgraded items are compared through their base-zero item, so every level of an owned
			// weapon counts as a class item even when only the base level is listed for the class.
			if (itemToCheck.GetBaseZeroItem() == classItem[i])
			{
				bIsClassItem = true;
				break;
			}
		}

		//If not this class' item, return UNKNOWN status.
		if (!bIsClassItem)
		{
			return ItemPurchaseStatus.UNKNOWN;
		}
		
		bool bInInventory = false;
		for (int i = 0; i < _itemList.Count; i++)
		{
			if (itemToCheck == _itemList[i])
			{
				bInInventory = true;
				break;
			}
		}
	
		//If player has the item....
		if (bInInventory)
		{
			//if current item has next level item
			if (itemToCheck.nextItem != null)
			{
				//See if you are able to upgrade it	
				bool upgradeable = HeroData.Instance.level >= itemToCheck.nextItem.merchandiseData.requiredLevel;
	
				//The level is met, return CAN_UPGRADE.
				if (upgradeable)
				{
					return ItemPurchaseStatus.CAN_UPGRADE;
				}
				else //return CANNOT_UPGRADE.
				{
					return ItemPurchaseStatus.CANNOT_UPGRADE;
				}
			}
			else //If no such next item(we reach the max, return MAX_LEVEL)
			{
				return ItemPurchaseStatus.MAX_LEVEL;
			}
		}

		//Otherwise, the item is not in the player's inventory, we are considering buying it
		bool buyable = HeroData.Instance.level >= itemToCheck.merchandiseData.requiredLevel;

		//If the level is met, return CAN_BUY.
		if (buyable)
		{
			return ItemPurchaseStatus.CAN_BUY;
		}
		//return CANNOT_BUY.
		return ItemPurchaseStatus.CANNOT_BUY;
	}

	/// <summary>
	/// Gets the item merchandises.
	/// </summary>
	/// <returns>The item merchandises.</returns>
	public Item[] GetItemMerchandises()
	{
		int merchandisePurchasableCount = 0;

		//Get the class's item lists
		List<Item> classItems = new List<Item>();
		classItems.InsertRange(0, DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classItems);

		//Get the player's inventory items
		Item[] inventoryItems = Instance().itemList;

		//The reordered item merchandise list for UI displaying
		List<Item> tempItemList = new List<Item>();

		//The listing categories
		List<Item> listUpgradeableItems = new List<Item>();
		List<Item> listBuyableItems = new List<Item>();
		List<Item> listCannotUpgradeItems = new List<Item>();
		List<Item> listCannotBuyItems = new List<Item>();
		List<Item> listMaxLevelItems = new List<Item>();

		//--Traverse inventory items--:
		//Remove the owned items in class' item list
		//Check the CheckItemPurchaseStatus() and categorize it.

		for (int i = 0; i < inventoryItems.Length; i++)
		{
			// Owned items can only be CAN_UPGRADE, CANNOT_UPGRADE, MAX_LEVEL or UNKNOWN. UNKNOWN
			// items are not listed.
			ItemPurchaseStatus status = Instance().CheckItemPurchaseStatus(inventoryItems[i]);

			if (status == ItemPurchaseStatus.CAN_UPGRADE)
			{
				listUpgradeableItems.Add(inventoryItems[i]);
				// The badge counts upgrades plus buys. For example, 2 upgradeable and 3 buyable
				// items give 5.
				merchandisePurchasableCount += 1;
			}
			else if (status == ItemPurchaseStatus.CANNOT_UPGRADE)
			{
				listCannotUpgradeItems.Add(inventoryItems[i]);
			}
			else if (status == ItemPurchaseStatus.MAX_LEVEL)
			{
				listMaxLevelItems.Add(inventoryItems[i]);
			}

			// Each owned item's base-zero item is taken out of the class list, so the second loop
			// sees only class items not yet owned. Find returns null when nothing matches, and
			// Remove(null) then leaves the list unchanged.
			Item r = classItems.Find((Item c) => (c == inventoryItems[i].GetBaseZeroItem()));
			classItems.Remove(r);
		}

		//--Traverse remaining class item list--:
		//Check the CheckItemPurchaseStatus() and categorize it.


		for (int i = 0; i < classItems.Count; i++)
		{
			ItemPurchaseStatus status = Instance().CheckItemPurchaseStatus(classItems[i]);

			if (status == ItemPurchaseStatus.CAN_BUY)
			{
				listBuyableItems.Add(classItems[i]);
				merchandisePurchasableCount += 1;
			}
			else if (status == ItemPurchaseStatus.CANNOT_BUY)
			{
				listCannotBuyItems.Add(classItems[i]);
			}
		}

		//Insert the item to reordered list, from upgradeable to unknown
		tempItemList.InsertRange(0, listUpgradeableItems);
		tempItemList.InsertRange(tempItemList.Count, listBuyableItems);
		tempItemList.InsertRange(tempItemList.Count, listCannotUpgradeItems);
		tempItemList.InsertRange(tempItemList.Count, listCannotBuyItems);
		tempItemList.InsertRange(tempItemList.Count, listMaxLevelItems);

		//Set the purchasableCount
		PurchasableItemNotice.SetPurchasableCount(merchandisePurchasableCount);

		return tempItemList.ToArray();
	}

	/// <summary>
	/// Checks the skill purchase status.
	/// There are many possible purchase status that will determine the button state so we need to put all the logics here.
	/// </summary>
	/// <returns>The skill purchase status.</returns>
	/// <param name="skillToCheck">Skill to check.</param>
	public SkillPurchaseStatus CheckSkillPurchaseStatus(Skill skillToCheck)
	{
		//Get the player's class item skills 
		Skill[] classSkill = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classSkills;

		//Check if this skill 
		bool bIsClassSkill = false;
		for (int i = 0; i < classSkill.Length; i++)
		{
			// Skills are compared directly, unlike items, so only the exact entries listed for the
			// class count as class skills.
			if (skillToCheck == classSkill[i])
			{
				bIsClassSkill = true;
				break;
			}
		}

		//If not this class' skill, return UNKNOWN status.
		if (!bIsClassSkill)
		{
			return SkillPurchaseStatus.UNKNOWN;
		}

		//Check if we have this skill
		bool bInInventory = false;
		for (int i = 0; i < _skillList.Count; i++)
		{
			if (skillToCheck == _skillList[i])
			{
				bInInventory = true;
				break;
			}
		}

		//If player has the skill, return 
		if (bInInventory)
		{
			return SkillPurchaseStatus.BOUGHT;
		}

		//Otherwise, the skill is not in the player's inventory, we are considering buying it.

		//If the skill is binded to a specific weapon type and we dont have a weapon of such type, cannot buy	 
		if (skillToCheck.skillData.weaponBinding > 2 
			&& !CheckItemCategoryInInventory(skillToCheck.skillData.weaponBinding))
		{
			return SkillPurchaseStatus.CANNOT_BUY_ITEM;
		}

		//If level is not met yet, cannot buy
		if (skillToCheck.skillData.requiredLevel > HeroData.Instance.level)
		{
			return SkillPurchaseStatus.CANNOT_BUY_LEVEL;
		}

		return SkillPurchaseStatus.CAN_BUY;
	}

	/// <summary>
	/// Gets the skill merchandises.
	/// </summary>
	/// <returns>The skill merchandises.</returns>
	public Skill[] GetSkillMerchandises()
	{
		int merchandisePurchasableCount = 0;

		//Get the class's skill lists
		List<Skill> classSkills = new List<Skill>();
		classSkills.InsertRange(0, DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).classSkills);

		//Get the player's inventory skills
		Skill[] inventorySkills = Instance().skillList;

		//The reordered skill merchandise list for UI displaying
		List<Skill> tempSkillList = new List<Skill>();

		//The listing categories
		List<Skill> listBuyableSkills = new List<Skill>();
		List<Skill> listCannotBuyLevelSkills = new List<Skill>();
		List<Skill> listCannotBuyItemSkills = new List<Skill>();
		List<Skill> listBoughtSkills = new List<Skill>();

		//--Traverse class' item list--:
		//Check the CheckSkillPurchaseStatus() and categorize it.
		
		for (int i = 0; i < classSkills.Count; i++)
		{
			// Every class skill lands in exactly one bucket. BOUGHT and UNKNOWN both go to the
			// bought bucket.
			SkillPurchaseStatus status = Instance().CheckSkillPurchaseStatus(classSkills[i]);

			if (status == SkillPurchaseStatus.CAN_BUY)
			{
				listBuyableSkills.Add(classSkills[i]);
				merchandisePurchasableCount += 1;
			}
			else if (status == SkillPurchaseStatus.CANNOT_BUY_LEVEL)
			{
				listCannotBuyLevelSkills.Add(classSkills[i]);
			}
			else if (status == SkillPurchaseStatus.CANNOT_BUY_ITEM)
			{
				listCannotBuyItemSkills.Add(classSkills[i]);
			}
			else
			{
				listBoughtSkills.Add(classSkills[i]);
			}
		}

		//Insert the skil to reordered list, from buyable to bought
		tempSkillList.InsertRange(tempSkillList.Count, listBuyableSkills);
		tempSkillList.InsertRange(tempSkillList.Count, listCannotBuyLevelSkills);
		tempSkillList.InsertRange(tempSkillList.Count, listCannotBuyItemSkills);
		tempSkillList.InsertRange(tempSkillList.Count, listBoughtSkills);

		return tempSkillList.ToArray();
	}

	public void SetDefaultSkills(Item item)
	{
		List<Skill> SkillOptions = new List<Skill>();
		int categoryId = item.gameData.categoryId;

		//Unequip every equipped skill when the weapon changes
		for (int j = 0; j < _equippedSkills.Count; j++)
		{
			if (_equippedSkills[j] == null)
			{
				continue;
			}
			else
			{
				SetUnequippedSkill(_equippedSkills[j]);
				// Each slot is nulled locally right away, without waiting for the server, so the
				// list keeps its length with empty slots.
				_equippedSkills[j] = null;
			}
		}
	}
}
