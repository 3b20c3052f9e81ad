/*
 * Lets a handle drag a window in from the right screen edge: while dragging, the window's anchored
 * x follows the finger, and on release or click it slides open to x 0 or closed to maxWidth,
 * flipping the arrow to match. _isShowing remembers the last settled state, which clicks and
 * in-between releases use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDragWindowButton : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	[SerializeField] private GameObject targetWindow;
	[SerializeField] private Canvas canvas;
	[SerializeField] private Transform arrowImage;

	public float targetWidth;
	public float dragOnWidth;
	public float dragOffWidth;

	public float maxWidth;


	bool _isDragging = false;
	bool _isShowing = false;
	
	#region IBeginDragHandler implementation

	public void Start()
	{
		// Converts the window's width from reference-resolution units to screen pixels; a 400-wide
		// window on a 1080 px canvas with a 1920 reference gives 225.
		targetWidth = targetWindow.transform.GetComponent<RectTransform> ().sizeDelta.x * canvas.pixelRect.width / canvas.GetComponent<UnityEngine.UI.CanvasScaler> ().referenceResolution.x;
		print ("---- " + targetWidth);
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		_isDragging = true;
	}
	
	#endregion

	#region IDragHandler implementation
	
	public void OnDrag (PointerEventData eventData)
	{
		if (_isDragging)
		{
			// The finger's distance from the right edge, clamped to 0..targetWidth, maps to x =
			// maxWidth at the edge (closed) and x = 0 at targetWidth (fully open).
			var edgeDist = Mathf.Clamp(Screen.width - eventData.position.x, 0, targetWidth);

			(targetWindow.transform as RectTransform).anchoredPosition3D = new Vector3(maxWidth - maxWidth*edgeDist/targetWidth, (targetWindow.transform as RectTransform).anchoredPosition3D.y, (targetWindow.transform as RectTransform).anchoredPosition3D.z);
		}
	}
	
	#endregion

	#region IEndDragHandler implementation
	
	public void OnEndDrag (PointerEventData eventData)
	{
		_isDragging = false;

		var edgeDist = Mathf.Clamp(Screen.width - eventData.position.x, 0, targetWidth);
		// Converts the thresholds to pixels; with targetWidth 225 and maxWidth 450 the factor is
		// 0.5, so a dragOnWidth of 200 opens the window from 100 px.
		var widthFactor = targetWidth/maxWidth;

		// A release between the two thresholds slides the window back to the state it had.
		if (edgeDist >= dragOnWidth*widthFactor)
		{
			targetWindow.SlideX (0f, 0.5f, 0f, string.Empty);
			_isShowing =  true;
			arrowImage.localScale = new Vector3(-1,1,1);
		}
		else if(edgeDist <= dragOffWidth*widthFactor)
		{
			targetWindow.SlideX (0f, 0.5f, maxWidth, string.Empty);
			_isShowing = false;
			arrowImage.localScale = new Vector3(1,1,1);
		}
		else
		{
			targetWindow.SlideX (0f, 0.5f, _isShowing ? 0f : maxWidth, string.Empty);
		}
	}
	
	#endregion

	public void OnClickChatButton()
	{
		print ("OnClick Drag");
		
		if(!_isShowing) 
		{
			targetWindow.SlideX (0f, 0.5f, 0f, string.Empty);
			_isShowing = true;
			arrowImage.localScale = new Vector3(-1,1,1);
		}
		else
		{
			targetWindow.SlideX (0f, 0.5f, maxWidth, string.Empty);
			_isShowing = false;
			arrowImage.localScale = new Vector3(1,1,1);
		}
	}
}
