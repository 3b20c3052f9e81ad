/*
 * Shows a popup about one party member: name, level, up to two equipment icons, up to three skill
 * icons, and at most one action button chosen by the mode. Setting the mode resizes the panel to
 * 280 units tall with no button or 380 with one, and shows only the matching button. ShowWithData
 * selects the panel, applies the mode, stores the member, fills the texts and icons from the item
 * and skill databases, and then activates the panel. The kick, leave and close-party buttons all
 * remove the stored member through PartyManager and hide the panel. The add-friend button calls
 * AddFriend with the member's id and reloads the friend list.
 */
using UnityEngine;
using UnityEngine.UI;
using GameUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;


/// <summary>
/// Picks which single action button the panel shows; NONE shows no button.
/// </summary>
public enum PartyMemberDetailsMode {
    NONE,   
    KICK,   
    ADD_FRIEND,
    CLOSE_PARTY,
    LEAVE
}
public class PartyMemberDetails : MonoBehaviour
{
    [Header("UI")]
    [SerializeField]
    private Text _textName;
    [SerializeField]
    private Text _textIntermediate;
    [SerializeField]
    private Text _textLevel;
    [SerializeField]
    private Text _textRank;
    // Item pictures
    [SerializeField]
    private Image _imgWeapon;
    [SerializeField]
    private Image _imgArmor;

    // Skill pictures
    [SerializeField]
    private Image _imgSkill1;

    [SerializeField]
    private Image _imgSkill2;

    [SerializeField]
    private Image _imgSkill3;

    // Bottom Buttons
    [SerializeField]
    private Button _btnAddFriend;

    [SerializeField]
    private Button _btnKick;

    [SerializeField]
    private Button _btnCloseParty;

    [SerializeField]
    private Button _btnLeave;

    /// <summary>
    /// Heights used by the mode setter: 280 with no button and 380 with one, so showing a button
    /// adds 100 units.
    /// </summary>
    private const float heightNone = 280;
    private const float heightWithButton = 380;


    private PartyMemberDetailsMode _mode;
    /// <summary>
    /// Holds the member passed to ShowWithData. Every button callback reads its id, so ShowWithData
    /// must run before any button is pressed.
    /// </summary>
    private PartyPlayer _memberData;

    public PartyMemberDetailsMode mode {
        get { return _mode; }
        // Keeps the current rect width and changes only the height. Every case sets all four
        // buttons, so no button from an earlier mode stays visible. A value outside these five
        // cases leaves size and buttons untouched.
        set {
            _mode = value;
            switch(value) {
                case PartyMemberDetailsMode.NONE: {
                    this.rectTransform().sizeDelta = new Vector2(this.rectTransform().rect.width, heightNone);
                    _btnCloseParty.gameObject.SetActive(false);
                    _btnAddFriend.gameObject.SetActive(false);
                    _btnKick.gameObject.SetActive(false);
                    _btnLeave.gameObject.SetActive(false);
                    break;
                }
                case PartyMemberDetailsMode.KICK: {
                    this.rectTransform().sizeDelta = new Vector2(this.rectTransform().rect.width, heightWithButton);
                    _btnCloseParty.gameObject.SetActive(false);
                    _btnAddFriend.gameObject.SetActive(false);
                    _btnKick.gameObject.SetActive(true);
                    _btnLeave.gameObject.SetActive(false);
                    break;
                }
                case PartyMemberDetailsMode.CLOSE_PARTY: {
                    this.rectTransform().sizeDelta = new Vector2(this.rectTransform().rect.width, heightWithButton);
                    _btnKick.gameObject.SetActive(false);
                    _btnAddFriend.gameObject.SetActive(false);
                    _btnCloseParty.gameObject.SetActive(true);
                    _btnLeave.gameObject.SetActive(false);
                    break;
                }
                case PartyMemberDetailsMode.LEAVE: {
                    this.rectTransform().sizeDelta = new Vector2(this.rectTransform().rect.width, heightWithButton);
                    _btnKick.gameObject.SetActive(false);
                    _btnAddFriend.gameObject.SetActive(false);
                    _btnCloseParty.gameObject.SetActive(false);
                    _btnLeave.gameObject.SetActive(true);
                    break;
                }
                case PartyMemberDetailsMode.ADD_FRIEND: {
                    this.rectTransform().sizeDelta = new Vector2(this.rectTransform().rect.width, heightWithButton);
                    _btnCloseParty.gameObject.SetActive(false);
                    _btnAddFriend.gameObject.SetActive(true);
                    _btnKick.gameObject.SetActive(false);
                    _btnLeave.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }

    

    // Use this for initialization
    private void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
    #region Opening

    public void ShowWithData(PartyPlayer member, PartyMemberDetailsMode detailsMode) {

        // Makes this panel the selected object in the current EventSystem.
        EventSystem.current.SetSelectedGameObject(gameObject);
        mode = detailsMode;
        _memberData = member;

        _textName.text = member.name;
        _textLevel.text = "Level " + member.character.level.ToString();
        // Rank is always cleared; nothing in this method fills it.
        _textRank.text = string.Empty;
        // Item pictures
        int[] memberItems = member.character.visibleItems;
        // A null array keeps whatever icons the previous member left. A non-null array needs at
        // least two entries here and three for skills, or the indexing throws.
        if (memberItems != null){

            // Index 0 is the weapon and index 1 the armor. An id of zero or less, or one the item
            // database cannot resolve, hides the icon. Otherwise GetItem runs twice, once to test
            // and once to read the icon.
            if (memberItems[0] > 0 && DatabaseContainer.Instance.ItemDB.GetItem(memberItems[0]) != null) {
                _imgWeapon.sprite = DatabaseContainer.Instance.ItemDB.GetItem(memberItems[0]).merchandiseData.itemIcon;
                _imgWeapon.gameObject.SetActive(true);
            }else{
                _imgWeapon.gameObject.SetActive(false);
            }
            if (memberItems[1] > 0 && DatabaseContainer.Instance.ItemDB.GetItem(memberItems[1]) != null) {
                _imgArmor.sprite = DatabaseContainer.Instance.ItemDB.GetItem(memberItems[1]).merchandiseData.itemIcon;
                _imgArmor.gameObject.SetActive(true);
            }else{
                _imgArmor.gameObject.SetActive(false);
            }
        }
        // Skill pictures
        int[] memberSkills = member.character.visibleSkills;
        if(memberSkills != null){
            // Skills are checked with HasSkill before GetSkill. For example, visibleSkills {5, 0,
            // 9} hides slot 2 and shows slots 1 and 3 if skills 5 and 9 exist.
            if (memberSkills[0] > 0 && DatabaseContainer.Instance.SkillDB.HasSkill(memberSkills[0])) {
                _imgSkill1.sprite = DatabaseContainer.Instance.SkillDB.GetSkill(memberSkills[0]).skillData.skillIcon;
                _imgSkill1.gameObject.SetActive(true);
            }else{
                _imgSkill1.gameObject.SetActive(false);
            }
            if (memberSkills[1] > 0 && DatabaseContainer.Instance.SkillDB.HasSkill(memberSkills[1])) {
                _imgSkill2.sprite = DatabaseContainer.Instance.SkillDB.GetSkill(memberSkills[1]).skillData.skillIcon;
                _imgSkill2.gameObject.SetActive(true);
            }else{
                _imgSkill2.gameObject.SetActive(false);
            }
            if (memberSkills[2] > 0 && DatabaseContainer.Instance.SkillDB.HasSkill(memberSkills[2])) {
                _imgSkill3.sprite = DatabaseContainer.Instance.SkillDB.GetSkill(memberSkills[2]).skillData.skillIcon;
                _imgSkill3.gameObject.SetActive(true);
            }else{
                _imgSkill3.gameObject.SetActive(false);
            }
        }
        // Resets the scale to one before activating, so the panel appears at normal size whatever
        // scale it was left at.
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
    }
    #endregion Opening
    #region Button Callbacks
    /// <summary>
    /// Kick, leave and close-party run the same code: RemoveMember with the stored member's id,
    /// then hide the panel.
    /// </summary>
    public void OnKickButton() {
        PartyManager.Instance.RemoveMember(_memberData.id);
        //close
        gameObject.SetActive(false);
    }

    public void OnLeaveButton() {
        PartyManager.Instance.RemoveMember(_memberData.id);
        //close
        gameObject.SetActive(false);
    }

    public void OnClosePartyButton() {
        PartyManager.Instance.RemoveMember(_memberData.id);
        //close
        gameObject.SetActive(false);
    }

    public void OnAddFriendButton() {


        // Passes "friend" along with the member's id, then reloads friends. Hiding the button
        // afterward keeps this showing from adding the same member again.
        EraDB.GameDatabase.AddFriend(_memberData.id, "friend");
        EraDB.GameDatabase.ReloadFriends();
        
        _btnAddFriend.gameObject.SetActive(false);
    }


    #endregion Button Callbacks
}
