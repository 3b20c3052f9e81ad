/*
 * Shows a party member badge: it stores a character's id, class, level and leader flag, writes the
 * name, and turns on only the head image whose index equals the class id. SetData stores the
 * values and refreshes the heads at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemberIcon : MonoBehaviour
{
    [SerializeField]
    private Text _leaderText;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Image[] _iconHeads = new Image[3];

    public int charId { get { return _charId; } }
    public int classId { get { return _classId; } }
    public int charLevel { get { return _charLevel; } }
    public bool isLeader { get { return _isLeader; } }
    private int _charId;
    private int _classId;
    private int _charLevel;
    private bool _isLeader;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int charId, string charName, int classId, int charLevel, bool isLeader)
    {
        _charId = charId;
        _nameText.text = charName;
        _classId = classId;
        _charLevel = charLevel;
        _isLeader = isLeader;

		UpdateView();
    }

    private void UpdateView()
    {
        for (int i = 0; i < _iconHeads.Length; i++)
        {
            if (_iconHeads[i] == null)
                continue;
            // Example: class id 1 with three heads shows only element 1. A class id outside 0 to 2
            // hides them all.
            if (i == _classId)
            {
                _iconHeads[i].gameObject.SetActive(true);
            }
            else
            {
                _iconHeads[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Destroys this icon's object immediately when the given id matches its character id. Any
    /// other id leaves the icon alone.
    /// </summary>
    private void OnDeleteFromParty(int charId)
    {
        if (_charId == charId)
        {
            DestroyImmediate(gameObject);
        }
    }
}
