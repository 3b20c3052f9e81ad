using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Join and Cancel both just close the dialog; the name field is not read here.
/// </summary>
public class JoinClanDialog : MonoBehaviour
{
    [SerializeField]
    private InputField _nameInputfield;

    // Use this for initialization
    void Start()
    {

    }
	
    // Update is called once per frame
    void Update()
    {

    }

    public void OnJoinButton()
    {
        gameObject.SetActive(false);
    }

    public void OnCancelButton()
    {
        gameObject.SetActive(false);
    }
}
