/*
 * Fills a clan summary row from a ScoreData with the name, motto, rank and a green Public or red
 * Private tag. It then lays out the info button and rank label from the measured widths of the
 * neighbouring elements. The layout runs in coroutines that wait one frame, so the widths are read
 * after the new text is set. The info button forwards to the parent description.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SocialClanData : MonoBehaviour
{
    public ScoreData data;
    public SocialClanDescription parent;

    [SerializeField]
    private Image _logoImg;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _mottoText;
    [SerializeField]
    private Button _infoButton;
    [SerializeField]
    private Text _rankLabelText;
    [SerializeField]
    private Text _rankText;
    [SerializeField]
    private Text _medalsLabelText;
    [SerializeField]
    private Text _medalsText;
    [SerializeField]
    private Text _typeText;

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(ScoreData descData)
    {
        data = descData;
        _nameText.text = data.name;
        _mottoText.text = data.motto;
        _rankText.text = data.rank.ToString();
        _typeText.text = data.IsPublic() ? "Public" : "Private";
        _typeText.color = data.IsPublic() ? Color.green : Color.red;

        _infoButton.gameObject.SetActive(true);

        StartCoroutine(CoRtnSetInfo());
        StartCoroutine(CoRtnSetRank());
    }

    public void OnInfoButton()
    {
        parent.OnInfoButton();
    }

    private IEnumerator CoRtnSetInfo()
    {
        yield return 0;

        // For example, a logo 100 wide and a name 220 wide give the info button a left offset of
        // 350, placing it 30 units past both.
        float offsetX = 30f + _logoImg.rectTransform.rect.width + _nameText.rectTransform.rect.width;
        var offMin = _infoButton.rectTransform().offsetMin;
        _infoButton.rectTransform().offsetMin = new Vector2(offsetX, offMin.y);
        _infoButton.rectTransform().sizeDelta = new Vector2(150f, _infoButton.rectTransform().sizeDelta.y);
    }

    private IEnumerator CoRtnSetRank()
    {
        yield return 0;

        // A rank text 40 wide gives a right offset of -50, pulling the label's right edge in by
        // that width plus 10.
        float offsetX = (_rankText.rectTransform.rect.width * -1) - 10;
        var offMax = _rankLabelText.rectTransform.offsetMax;
        _rankLabelText.rectTransform.offsetMax = new Vector2(offsetX, offMax.y);
        _rankLabelText.rectTransform.sizeDelta = new Vector2(150f, _rankLabelText.rectTransform.sizeDelta.y);
    }

    private IEnumerator CoRtnSetMedal()
    {
        yield return 0;

        float offsetX = (_medalsText.rectTransform.rect.width * -1) - 10;
        var offMax = _medalsLabelText.rectTransform.offsetMax;
        _medalsLabelText.rectTransform.offsetMax = new Vector2(offsetX, offMax.y);
        _medalsLabelText.rectTransform.sizeDelta = new Vector2(200f, _medalsLabelText.rectTransform.sizeDelta.y);
    }
}
