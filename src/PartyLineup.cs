/*
 * Fills a fixed list of lineup items, assigned in the inspector, by index, either from a
 * PartyPlayer or from a name, class and won flag. An index outside the list throws.
 */
using System.Collections.Generic;
using UnityEngine;
using HTTP;
using Newtonsoft.Json;

public class PartyLineup : MonoBehaviour
{
    [SerializeField]
    private List<PartyLineupItem> _itemList = new List<PartyLineupItem>();
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetLineupData(int itemNumber, PartyPlayer data)
    {
        _itemList[itemNumber].SetMemberData(data);
        // Marking the item as in the party shows its icon and hides the add-member control.
        _itemList[itemNumber].isInParty = true;
    }

    public void SetLineupData(int itemNumber, string name, int charType, bool isWon)
    {
        _itemList[itemNumber].gameObject.SetActive(true);
        _itemList[itemNumber].SetMemberData(name, charType);
        // The won flag decides whether the icon or the add-member control is shown.
        _itemList[itemNumber].isInParty = isWon;
    }

    public void SetLineupDataEmpty(int itemNumber)
    {
        // An empty slot hides the whole item rather than showing the add-member control.
        _itemList[itemNumber].gameObject.SetActive(false);
    }

    public void SetDisable(int itemNumber)
    {
        _itemList[itemNumber].isInParty = false;
    }

   
}
