/*
 * Shows a lineup badge: it stores a character's id, class and level, writes the name and a "Level
 * N" label, and shows only the head image at the class id index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemberIconLineup : MonoBehaviour
{
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private Image[] _iconHeads = new Image[3];

    public int charId { get { return _charId; } }
    public int classId { get { return _classId; } }
    public int charLevel { get { return _charLevel; } }
    private int _charId;
    private int _classId;
    private int _charLevel;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int charId, string charName, int classId, int charLevel)
    {
        _charId = charId;
        _nameText.text = charName;
        _classId = classId;
        _charLevel = charLevel;
        // Example: a level of 12 gives the text "Level 12".
        _levelText.text = "Level "+charLevel;
        UpdateView();
    }

    private void UpdateView()
    {
        // There is no null check here, so every slot of _iconHeads must be assigned. Any class id
        // outside the array's range hides every head.
        for (int i = 0; i < _iconHeads.Length; i++)
        {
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
}
