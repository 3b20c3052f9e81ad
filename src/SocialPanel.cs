using UnityEngine;

/// <summary>
/// The social lobby screen; activeSocial shows one of its sections, which follow SocialSectionType's
/// order.
/// </summary>
public class SocialPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _sections;

    private SocialSectionType _activeSocial;

    public SocialSectionType activeSocial
    {
        get { return _activeSocial; }
        set
        {
            _activeSocial = value;
            for (int i = 0; i < _sections.Length; i++)
            {
                _sections[i].SetActive(i == (int)value);
            }
        }
    }
}
