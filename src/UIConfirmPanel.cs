/*
 * A confirmation panel, found lazily in the scene as a singleton. ShowConfirm brings it to the
 * front, rebinds the confirm button to run the given action and then hide the panel at once, and
 * plays the pop animation.
 */
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;

public class UIConfirmPanel : MonoBehaviour 
{
	public delegate void btnAction();
	[SerializeField] Button btnConfirm;
	[SerializeField] Button btnCancel;

	[SerializeField] Animator confirmPanim;


	static UIConfirmPanel instance;

	public static UIConfirmPanel Instance
	{
		get
		{
			if(instance == null)
				instance = FindObjectOfType<UIConfirmPanel>(); 
			return instance;
		}
	}

	public void ShowConfirm(bool show, btnAction confirmAction)
	{
		transform.SetAsLastSibling();

		// Clearing first keeps actions from earlier calls from firing again.
		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener (() => {
			confirmAction();
		});
		btnConfirm.onClick.AddListener (() => {
			HideImmediately();
		});
		confirmPanim.SetTrigger ("pop");
	}
	public void HideConfirm()
	{
		confirmPanim.SetTrigger ("popout");
	}
	public void HideImmediately()
	{
		// Hides the panel by scaling it to zero rather than deactivating it.
		transform.localScale = Vector3.zero;
	}
}
