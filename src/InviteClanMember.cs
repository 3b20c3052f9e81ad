/*
 * Runs a clan invite dialog: an EnhancedScroller lists the selected users first, then the other
 * users, which come from a name search or from the friends list. Update watches the name field,
 * and when its text has two or more characters and differs from the last handled text, it sends a
 * user query through GameDatabase. On an "OK" reply, it fills _searchedFriends with the results
 * whose names are not already selected. When the text changes but no search runs, DefaultState
 * restores the friends list instead. Select and Unselect move users between the two lists by id
 * and reload the scroller. OnInviteFriends passes the selection to ClanManager and hides the
 * dialog, and OnCancel drops the selection.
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

public class InviteClanMember : MonoBehaviour, IEnhancedScrollerDelegate {
    /// <summary>
    /// Shortcut to the shared EraDB instance that both Update and OnInviteClan send their requests
    /// through.
    /// </summary>
    static EraDB GameDatabase { get { return EraDB.GameDatabase; } }

    [SerializeField]
    private InviteClanCellView _inviteCellViewPrefab;

    public EnhancedScroller scroller;
    [SerializeField]
    private InputField _nameInputfield;

    /// <summary>
    /// Users the player has picked. They fill the first cells of the scroller and are left out of
    /// search results by name and out of the default list by id.
    /// </summary>
    private List<User> _selectedFriends = new List<User>();
    /// <summary>
    /// Users shown below the selection: either the latest search or clan reply, or the friends
    /// list. It is cleared and refilled on each reply or reset.
    /// </summary>
    private List<User> _searchedFriends = new List<User>();

    /// <summary>
    /// Text that was last acted on. Update compares the field against it, so each distinct text
    /// leads to one request or one reset, not one per frame.
    /// </summary>
    private string lastInputState = string.Empty;
    // Use this for initialization
    void Start () {
        // The delegate must be set before ReloadData, because the scroller asks it for cell
        // counts, sizes and views.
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
        // Example: typing "a" changes the text but fails the length test, so the else branch
        // resets to the friends list. Typing "ab" then sends one query for "ab". Empty or
        // one-character text never queries.
        if (isActiveAndEnabled && _nameInputfield != null && _nameInputfield.text.Length > 1 && _nameInputfield.text != lastInputState)
        {
            // Recorded before the request is sent, so the following frames do not send the same
            // query again while this one is pending.
            lastInputState = _nameInputfield.text;
            string userUrl = "https://api.game.example/users/?q=" + _nameInputfield.text;

            // The callback does not compare its query with lastInputState, so each reply replaces
            // the list whenever it arrives.
            GameDatabase.Get(userUrl, (HTTP.Request resp) =>
            {
                if (resp.exception == null)
                {
                    // Only a message of "OK" counts as success. Any other reply body is read as an
                    // ErrorResponse and only logged, and the list stays as it was.
                    if (resp.response.message == "OK")
                    {
                        _searchedFriends.Clear();
                        Debug.Log("Found user! " + resp.response.Text);
                        User[] info = JsonConvert.DeserializeObject<User[]>(resp.response.Text);
                        // Names of the selected users, used to leave out results with a matching
                        // name. With nothing selected, every result is kept.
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
        else if (_nameInputfield != null && lastInputState != _nameInputfield.text)
        {
            // Reached when the text changed but the search branch did not run, for example after
            // the field is cut down to one character or fewer. DefaultState also records the text,
            // so this happens once per change.
            DefaultState();
        }
    }

    /// <summary>
    /// Removes entries with the same id from both lists and then appends the user to the selection,
    /// so the user appears at the end of the selected block at the top of the scroller.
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
    /// Drops the user from the selection by id and appends it to the end of the other list. It then
    /// shows at the bottom of the scroller until the next search or reset rebuilds that list.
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

    private IEnumerator CoRtnSetItem(InviteCellView cellview)
    {
        yield return 0;
        Vector3 pos = cellview.transform.localPosition;
        cellview.rectTransform().localScale = Vector3.one;
        cellview.transform.localPosition = new Vector3(pos.x, pos.y, 0);

        cellview.gameObject.SetActive(true);
    }

    /// <summary>
    /// Started from GetCellView for each cell. The yield return 0 delays the reset of scale to one
    /// and local z to zero until the next frame, rather than during the scroller's callback, and
    /// the cell is activated afterwards.
    /// </summary>
    private IEnumerator CoRtnSetItem(InviteClanCellView cellview)
    {
        yield return 0;
        Vector3 pos = cellview.transform.localPosition;
        cellview.rectTransform().localScale = Vector3.one;
        cellview.transform.localPosition = new Vector3(pos.x, pos.y, 0);

        cellview.gameObject.SetActive(true);
    }


    /// <summary>
    /// Requests the member list of the player's clan, identified by
    /// ClanManager.Instance.playerClanId. Like a search reply, the result replaces the unselected
    /// list with the returned users whose names are not selected. Reply handling matches Update's
    /// callback, including the logged texts.
    /// </summary>
    public void OnInviteClan()
    {
        string userUrl = "https://api.game.example/clans/" + ClanManager.Instance.playerClanId+"/members";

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

    /// <summary>
    /// Resets the list before handing over the selection, then clears the selection; the array is
    /// a copy of the list, so neither changes it.
    /// </summary>
    public void OnInviteFriends()
    {
        DefaultState();
        ClanManager.Instance.AddMembersFromInviteDialog(_selectedFriends.ToArray());
        _selectedFriends.Clear();
        // Once hidden, the dialog rebuilds its default list through OnEnable the next time it is
        // shown.
        gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        
    }

    public void OnEnable()
    {
        // Each time the dialog is shown, the list is rebuilt from the friends list and the current
        // text is marked as handled, so leftover text does not start a search right away.
        DefaultState();
    }

    public void OnCancel()
    {
        // Clearing the selection before DefaultState lets every friend reappear, because the
        // default list only leaves out selected ids.
        _selectedFriends.Clear();
        DefaultState();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the friends list, less those selected, and stores the current text as already handled
    /// so Update does not search it again.
    /// </summary>
    public void DefaultState()
    {
        _searchedFriends.Clear();
        
        lastInputState = _nameInputfield.text;
        // Example: friends A, B and C with B selected give the list A, C. Matching is by id, not
        // by name.
        _searchedFriends.AddRange(EraDB.friends.FindAll(f => !_selectedFriends.Exists(s => s.id == f.id)));

        // Guarded against an unassigned scroller. The list is still rebuilt even when no reload
        // happens.
        if (scroller != null)
        {
            scroller.ReloadData();
        }
    }

    /// <summary>
    /// Setting the text makes the next Update react as if the player had typed it: a search for two
    /// or more characters, otherwise a reset.
    /// </summary>
    public void SetInputField(string name)
    {
        _nameInputfield.text = name;
    }

    #region SCROLLER

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Selected users take cells 0 to _selectedFriends.Count - 1, and the other users follow in
        // order.
        return _selectedFriends.Count + _searchedFriends.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every cell has the same height of 100.
        return 100;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {

        InviteClanCellView cellview = scroller.GetCellView(_inviteCellViewPrefab) as InviteClanCellView;
        
        // Example: with 2 selected and 5 other users, dataIndex 1 shows _selectedFriends[1] marked
        // as selected, and dataIndex 4 shows _searchedFriends[2].
        bool isSelected = dataIndex < _selectedFriends.Count;

        cellview.SetData(isSelected ? _selectedFriends[dataIndex] : _searchedFriends[dataIndex - _selectedFriends.Count], isSelected);

        Vector3 pos = cellview.transform.position;
        // Sets the recycled view's world z to zero right away. The coroutine repeats this on the
        // local position one frame later.
        cellview.transform.position = new Vector3(pos.x, pos.y, 0);
        cellview.parentView = this;

        cellview.data = isSelected ? _selectedFriends[dataIndex] : _searchedFriends[dataIndex - _selectedFriends.Count];

        StartCoroutine(CoRtnSetItem(cellview));

        return cellview;

    }

    #endregion
}
