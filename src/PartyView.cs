/*
 * Shows party members in a fixed list of slot items, kept in step with PartyManager's static
 * events. Awake subscribes and links each slot back to this view and the shared details popup;
 * OnDestroy removes the same four handlers. Members take the first free slot, and clearing only
 * resets each slot's isInParty flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyView : MonoBehaviour
{
    [SerializeField] Button _createPartyButton;
    [SerializeField] Button _joinPartyButton;
    [SerializeField] List<PartyItem> _itemList = new List<PartyItem>();
    public InvitePartyMember inviteDialog;
    public JoinPartyDialog joinDialog;
    public PartyMemberDetails detailsPopup;

    private static Color partyActiveColor = new Color(0.972549f, 0.8156863f, 0.4f);
    private static Color partyInactiveColor = Color.white;

    void Awake()
    {
        // These events are static, so the subscriptions outlive this object unless OnDestroy
        // removes them.
        PartyManager.OnPartyCreated += OnPartyCreated;
        PartyManager.OnPartyDeleted += OnPartyDeleted;
        PartyManager.OnAddMember += OnAddMember;
        PartyManager.OnAddOrUpdateParty += OnAddOrUpdateParty;

        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].parentView = this;
            _itemList[i].detailsPopup = detailsPopup;
        }
    }

    void Start()
    {
        OnPartyDeleted();
    }

    public void OnAddOrUpdateParty()
    {
        for(int i = 0;i < _itemList.Count;i++)
        {
            _itemList[i].isInParty = false;
        }
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        PartyManager.OnPartyCreated -= OnPartyCreated;
        PartyManager.OnPartyDeleted -= OnPartyDeleted;
        PartyManager.OnAddMember -= OnAddMember;
        PartyManager.OnAddOrUpdateParty -= OnAddOrUpdateParty;
    }

    /// <summary>
    /// itemNumber must be a valid index into _itemList; this skips the free-slot search and ignores
    /// isInParty.
    /// </summary>
    public void SetPartyItemView(int itemNumber, PartyPlayer data)
    {
        _itemList[itemNumber].SetMemberInParty(data);
    }

    public void OnPartyCreated()
    {
    }

    public void OnPartyDeleted()
    {
    }

    public void OnAddMember(PartyPlayer member)
    {
        PartyItem p = null;
        p = FindAvailableItem();

        // When every slot is taken, the new member gets no slot and is dropped without notice.
        if (!p)
        {
            return;
        }

        p.SetMemberInParty(member);
    }

    public PartyItem FindAvailableItem()
    {
        // Returns the first free slot in list order, or null when all slots are in use.
        return _itemList.Find((p) => !p.isInParty);
    }
    #region UI

    public void OnCreateButton()
    {
        PartyManager.Instance.CreateParty(true);
    }

    public void OnJoinButton()
    {
        joinDialog.gameObject.SetActive(true);        
    }

    public void ResetPartyItems()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].isInParty = false;
        }
    }
    #endregion
}
