/*
 * Runs a party invite dialog: an EnhancedScroller lists the selected users first, then either
 * search results or the whole friends list. Update sends a user query whenever the name field
 * holds two or more characters that differ from the last handled text. On an "OK" reply, it fills
 * the unselected list with results whose names are not selected, and a changed but shorter text
 * brings back the friends list through DefaultState. Select and Unselect move users between the
 * lists by id. OnInviteFriends hands the selection to PartyManager and hides the dialog, and the
 * selection stays in place afterwards.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using HTTP;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class InvitePartyMember : MonoBehaviour, IEnhancedScrollerDelegate {
    /// <summary>
    /// Every request in this dialog goes through this shared EraDB instance.
    /// </summary>
    static EraDB GameDatabase { get { return EraDB.GameDatabase; } }

    [SerializeField]
    private InviteCellView _inviteCellViewPrefab;

    public EnhancedScroller scroller;
    [SerializeField]
    private InputField _nameInputfield;

    /// <summary>
    /// Picked users, shown first in the scroller. Cancel and invite leave this list as it is.
    /// </summary>
    private List<User> _selectedFriends = new List<User>();
    /// <summary>
    /// Users listed after the selection, replaced by each search reply, clan reply or reset.
    /// </summary>
    private List<User> _searchedFriends = new List<User>();

    /// <summary>
    /// The field text last handled, so a given text triggers one query or reset instead of one per
    /// frame.
    /// </summary>
    private string lastInputState = string.Empty;
    // Use this for initialization
    void Start () {
        // The scroller needs its delegate before the first ReloadData asks for cell counts and
        // views.
        scroller.Delegate = this;
        LoadData();
    }

    private void LoadData()
    {
        scroller.ReloadData();
    }

    // Update is called once per frame
    void Update()
    {
        // For example, the text "x" only resets the list, while "xy" queries once and "xyz"
        // queries again. Typing back to "x" resets the list again.
        if (isActiveAndEnabled && _nameInputfield != null && _nameInputfield.text.Length > 1 && _nameInputfield.text != lastInputState)
        {
            // Updated before the request, so the frames that run while the reply is pending do not
            // resend the same query.
            lastInputState = _nameInputfield.text;
            string userUrl = "https://api.game.example/users/?q=" + _nameInputfield.text;

            GameDatabase.Get(userUrl, (HTTP.Request resp) =>
            {
                if (resp.exception == null)
                {
                    // Any message other than "OK" is parsed as an ErrorResponse and only logged,
                    // and the current list is kept.
                    if (resp.response.message == "OK")
                    {
                        _searchedFriends.Clear();
                        Debug.Log("Found user! " + resp.response.Text);
                        User[] info = JsonConvert.DeserializeObject<User[]>(resp.response.Text);
                        // Results whose name equals a selected user's name are skipped, so a
                        // selected user is not listed twice.
                        List<string> selectedFriends = new List<string>();

                        for (int i = 0; i < _selectedFriends.Count; i++)
                        {
                            selectedFriends.Add(_selectedFriends[i].name);
                        }

                        for(int i = 0; i < info.Length; i++)
                        {
                            if(!selectedFriends.Contains(info[i].name))
                                _searchedFriends.Add(info[i]);
                        }

                        scroller.ReloadData();
                    }
                    else
                    {
                        ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        if (!string.IsNullOrEmpty(errorResponse.errorMessage))
                        {
                            string text = "Couldnt find user! " + errorResponse.errorMessage;
                            Debug.Log(text);
                        }
                    }
                }
                else
                {
                    Debug.Log("Couldnt find user! "+resp.exception.Message);
                    if (!string.IsNullOrEmpty(resp.exception.Message))
                    {
                        string text = "Couldnt find user! " + resp.exception.Message;
                        Debug.Log(text);
                    }
                }
            }, false);
        }
        else if(_nameInputfield != null && lastInputState != _nameInputfield.text)
        {
            // Covers a text that changed but is too short to search. DefaultState records it so
            // the reset runs once.
            DefaultState();
        }
    }

    /// <summary>
    /// Every entry with the same id is taken out of both lists before the user is appended, which
    /// puts the user at the end of the selected block.
    /// </summary>
    public void Select(User dataToSelect)
    {
        for (int i = 0; i < _searchedFriends.Count; i++)
        {
            if (_searchedFriends[i].id == dataToSelect.id)
            {
                _searchedFriends.Remove(_searchedFriends[i]);
            }
        }

        for (int i = 0; i < _selectedFriends.Count; i++)
        {
            if (_selectedFriends[i].id == dataToSelect.id)
            {
                _selectedFriends.Remove(_selectedFriends[i]);
            }
        }
        
        _selectedFriends.Add(dataToSelect);

        scroller.ReloadData();
    }

    /// <summary>
    /// The user leaves the selection and is appended to the bottom of the other list, where it
    /// stays until the list is rebuilt.
    /// </summary>
    public void Unselect(User dataToUnselect)
    {
        for (int i = 0; i < _selectedFriends.Count; i++)
        {
            if (_selectedFriends[i].id == dataToUnselect.id)
            {
                _selectedFriends.Remove(_selectedFriends[i]);
            }
        }
        _searchedFriends.Add(dataToUnselect);
        scroller.ReloadData();
    }

    /// <summary>
    /// Waits one frame through yield return 0, then sets the cell's scale to one and its local z to
    /// zero, and shows the cell.
    /// </summary>
    private IEnumerator CoRtnSetItem(InviteCellView cellview)
    {
        yield return 0;
        Vector3 pos = cellview.transform.localPosition;
        cellview.rectTransform().localScale = Vector3.one;
        cellview.transform.localPosition = new Vector3(pos.x, pos.y, 0);

        cellview.gameObject.SetActive(true);
    }


    /// <summary>
    /// Loads the members of the player's clan, which is taken from ClanManager, into the unselected
    /// list. Users whose names are selected are skipped, and the reply is handled as in Update.
    /// </summary>
    public void OnInviteClan()
    {
        string userUrl = "https://api.game.example/clans/" + ClanManager.Instance.playerClanId + "/members";

        GameDatabase.Get(userUrl, (HTTP.Request resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    _searchedFriends.Clear();
                    Debug.Log("Found user! " + resp.response.Text);
                    User[] info = JsonConvert.DeserializeObject<User[]>(resp.response.Text);
                    List<string> selectedFriends = new List<string>();

                    for (int i = 0; i < _selectedFriends.Count; i++)
                    {
                        selectedFriends.Add(_selectedFriends[i].name);
                    }

                    for (int i = 0; i < info.Length; i++)
                    {
                        if (!selectedFriends.Contains(info[i].name))
                            _searchedFriends.Add(info[i]);
                    }

                    scroller.ReloadData();
                }
                else
                {
                    ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    if (!string.IsNullOrEmpty(errorResponse.errorMessage))
                    {
                        string text = "Couldnt find user! " + errorResponse.errorMessage;
                        Debug.Log(text);
                    }
                }
            }
            else
            {
                Debug.Log("Couldnt find user! " + resp.exception.Message);
                if (!string.IsNullOrEmpty(resp.exception.Message))
                {
                    string text = "Couldnt find user! " + resp.exception.Message;
                    Debug.Log(text);
                }
            }
        }, false);
    }

    public void OnInviteFriends()
    {
        DefaultState();
        // ToArray passes a copy. The selection list itself is not cleared here, so it is still
        // shown when the dialog opens again.
        PartyManager.Instance.AddMembersFromInviteDialog(_selectedFriends.ToArray());
        gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        
    }

    public void OnEnable()
    {
        // Each opening rebuilds the list from the friends list and marks the current text as
        // handled.
        DefaultState();
    }

    public void OnCancel()
    {
        // Cancel keeps the selection. Only the unselected list and the handled text are reset.
        DefaultState();
        gameObject.SetActive(false);
    }

    public void DefaultState()
    {
        _searchedFriends.Clear();
        
        lastInputState = _nameInputfield.text;
        // Every friend is added, selected ones included. Example: friends A and B with A selected
        // give the cells A (selected), A, B.
        _searchedFriends.AddRange(EraDB.friends);

        if (scroller != null)
        {
            scroller.ReloadData();
        }
    }

    /// <summary>
    /// The next Update treats the new text like typed input.
    /// </summary>
    public void SetInputField(string name)
    {
        _nameInputfield.text = name;
    }

    #region SCROLLER

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // The selected users come first and the remaining users follow them.
        return _selectedFriends.Count + _searchedFriends.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Cells have a fixed height of 100.
        return 100;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {

        InviteCellView cellview = scroller.GetCellView(_inviteCellViewPrefab) as InviteCellView;
        
        // Example: with 1 selected user, dataIndex 0 is that user, and dataIndex 3 maps to
        // _searchedFriends[2].
        bool isSelected = dataIndex < _selectedFriends.Count;

        cellview.SetData(isSelected ? _selectedFriends[dataIndex] : _searchedFriends[dataIndex - _selectedFriends.Count], isSelected);
        Vector3 pos = cellview.transform.position;
        // Sets the world z to zero now. The coroutine also sets the local z to zero on the next
        // frame.
        cellview.transform.position = new Vector3(pos.x, pos.y, 0);
        cellview.parentView = this;

        cellview.data = isSelected ? _selectedFriends[dataIndex] : _searchedFriends[dataIndex - _selectedFriends.Count];

        StartCoroutine(CoRtnSetItem(cellview));

        return cellview;

    }

    #endregion
}
