/*
 * Queues on-screen notifications and plays them one at a time. Static Add pushes text and colour
 * onto a shared queue. Update on the kept instance takes the next entry only when idle, then steps
 * through NONE, SHOWING, SHOWN and HIDING: it fades a CanvasGroup in, holds for _delayToShow
 * seconds and fades it out. The first instance to start claims the static slot and survives scene
 * loads, and later ones destroy themselves. Because the queue is static, messages added before any
 * instance exists wait until one runs Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINotification : MonoBehaviour
{
	[SerializeField]
	private Text _notificationMessage;
	[SerializeField]
	private GameObject _errorIcon;
	[SerializeField]
	private GameObject _infoIcon;

	[SerializeField]
	private float _easeDuration = 1.0f;
	[SerializeField]
	private float _delayToShow = 2.0f;

	private Vector3 _localHidePos = Vector3.zero;
	private Vector3 _localShowPos = Vector3.zero;
	private Vector3 _displacement = Vector3.zero;

	private bool _isInit;
	/// <summary>
	/// Taken from the parent of the message Text, so the text, both icons and the background fade
	/// together.
	/// </summary>
	private CanvasGroup _notificationDialogGroup;

	private float _animTime;
	private NotificationAnimState _animState;

	private static UINotification _instance = null;
	private static Queue<NotificationData> _dataList = new Queue<NotificationData>();

	private void OnLevelWasLoaded(int level)
	{
	}

	void Start()
	{
		if (!_isInit)
		{
			if (_instance == null)
			{
				_instance = this;
				_notificationDialogGroup = _notificationMessage.transform.parent.GetComponent<CanvasGroup>();

				// make this so we dont destroy on multple scenes
				DontDestroyOnLoad(this.gameObject);
			}
			else if (_instance != this)
			{
				// The return skips setting _isInit on the copy that is being destroyed.
				Destroy(this.gameObject);
				return;
			}

			_isInit = true;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}


	// Update is called once per frame
	void Update()
	{
		// if not active and we have stuff in queue, active
		if (_animState == NotificationAnimState.NONE && _dataList.Count > 0)
		{
			NotificationData data = _dataList.Dequeue();
			_notificationMessage.text = data.messageText;
			_notificationMessage.color = data.messageColor;

			// Only exactly Color.red selects the error icon. Every other colour shows the info
			// icon.
			if (data.messageColor == Color.red)
			{
				_errorIcon.SetActive(true);
				_infoIcon.SetActive(false);
			}
			else
			{
				_errorIcon.SetActive(false);
				_infoIcon.SetActive(true);
			}

			_animTime = 0.0f;
			_animState = NotificationAnimState.SHOWING;
		}
		else if (_animState == NotificationAnimState.SHOWING)
		{
			_animTime += Time.deltaTime;

			bool finished = false;
			// The curve rises quickly at first. With a duration of 1 and _animTime at 0.5, the
			// alpha is -2^-5 + 1 = 0.96875, and it snaps to exactly 1 once the duration is
			// reached.
			float alpha = EaseOut(0, 1, _animTime, _easeDuration, out finished);

			_notificationDialogGroup.alpha = alpha;

			if (finished)
			{
				_animTime = 0.0f;
				_animState = NotificationAnimState.SHOWN;
			}

		}
		else if (_animState == NotificationAnimState.SHOWN)
		{
			_animTime += Time.deltaTime;

			if (_animTime > _delayToShow)
			{
				// hide here
				_animTime = 0.0f;
				_animState = NotificationAnimState.HIDING;
			}
		}
		else if (_animState == NotificationAnimState.HIDING)
		{
			_animTime += Time.deltaTime;

			bool finished = false;
			// Starts at 1 and ends at 1 - 2^0 = 0 when the duration is reached. At half the
			// duration the alpha is still 1 - 2^-5 = 0.96875, so most of the fade happens near the
			// end.
			float alpha = EaseIn(1, -1, _animTime, _easeDuration, out finished);

			_notificationDialogGroup.alpha = alpha;

			if (finished)
			{
				_animTime = 0.0f;
				_animState = NotificationAnimState.NONE;
			}
		}

	}

	public static bool Exists()
	{
		// Exists also counts an unregistered instance found in the scene, so Instance only loads
		// the prefab from Resources when neither exists.
		return (UINotification._instance != null || FindObjectOfType<UINotification>() != null);
	}

	private static UINotification Instance()
	{
		if (!Exists())
		{
			return Instantiate();
		}

		return _instance;
	}

	private static UINotification Instantiate()
	{
		GameObject canvasGameObject = Instantiate(Resources.Load("UI/CanvasNotification")) as GameObject;
		return canvasGameObject.GetComponent<UINotification>();
	}

	public static void Add(string messageText, Color messageColor)
	{
		NotificationData data;
		data = new NotificationData();
		data.messageText = messageText;
		data.messageColor = messageColor;

		_dataList.Enqueue(data);
	}

	private void Show()
	{
		_animState = NotificationAnimState.SHOWING;
	}

	private float EaseIn(float start, float displacement, float currentRunningTime, float duration, out bool isFinished)
	{
		float endValue =
			currentRunningTime == 0 ? start :
			displacement * (float)Math.Pow(2, 10 * ((currentRunningTime / duration) - 1)) + start;


		if (currentRunningTime >= duration)
		{
			isFinished = true;
		}
		else
		{
			isFinished = false;
		}

		return endValue;
	}

	private float EaseOut(float start, float displacement, float currentRunningTime, float duration, out bool isFinished)
	{
		float endValue =
			currentRunningTime >= duration ? start + displacement :
			(displacement * ((float)-Math.Pow(2, -10 * currentRunningTime / duration) + 1) + start);

		if (currentRunningTime >= duration)
		{
			isFinished = true;
		}
		else
		{
			isFinished = false;
		}

		return endValue;
	}
}
