/*
 * Each frame after other updates, closes the item details mini popup on the same object if any key
 * or mouse button was pressed while the object's x scale is positive, which is taken as "visible".
 */
using UnityEngine;

public class PopupEventHandler : MonoBehaviour
{
    private UIItemDetailsMiniPopup _popup;

	// Use this for initialization
	void Awake ()
    {
        _popup = GetComponent<UIItemDetailsMiniPopup>();
	}
	
	void Start ()
    {
	    
	}

    void Update()
    {

    }

    void LateUpdate()
    {
        if (transform.localScale.x > 0 && Input.anyKeyDown)
        {
            _popup.OnClose();
        }
    }
}
