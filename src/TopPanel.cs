/*
 * Singleton top bar showing hero level, experience fill, rubies and gold. Awake keeps the first
 * instance, subscribes it to currency and experience events, and hides it; a duplicate destroys
 * itself instead. Show makes the bar visible only while the hero's experience is above -1, and an
 * experience change to -1 hides it. The Update*Text methods also play a purchase sound when the
 * amount rose.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPanel : MonoBehaviour
{
	static TopPanel _instance;

	[SerializeField]
	private Image _levelBar;

	[SerializeField]
	private Text _levelText;

	[SerializeField]
	private Text _rubyText;

	[SerializeField]
	private Text _goldText;

	float _sliderValue;

	public void Awake()
	{
		if (_instance == null)   
		{   
			_instance = this;   
		}   
		else if (_instance != this)   
		{   
			Destroy(this.gameObject);   
			return;
		}

		CurrencyManager.OnRubyValueChanged += OnRubyValueChanged;
		CurrencyManager.OnGoldValueChanged += OnGoldValueChanged;
		CurrencyManager.OnRetrieveCurrencyData += OnRetrieveCurrencyData;
		HeroData.OnExperienceChanged += OnExperienceChanged;
		// Hidden until something calls Show(true).
		gameObject.SetActive(false);
	}
	
	public void Start()
	{
	}
	
	public void Update()
	{
	}
	
	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
		CurrencyManager.OnRubyValueChanged -= OnRubyValueChanged;
		CurrencyManager.OnGoldValueChanged -= OnGoldValueChanged;
		CurrencyManager.OnRetrieveCurrencyData -= OnRetrieveCurrencyData;
		HeroData.OnExperienceChanged -= OnExperienceChanged;
	}

	public static bool Exists()
	{
		return _instance != null;
	}

	public static TopPanel Instance
	{
		get
		{
			// Logs when missing but still returns null, so callers must cope with null.
			if (!Exists())
			{
				Debug.LogError("TopPanel singleton object not found! Make sure you have added the object in the UI Canvas!");
			}
			return _instance;
		}
	}

	public void Show(bool isShow)
	{
		// Nothing happens until hero data exists.
		if (gameObject == null || HeroData.Instance == null)
		{
			return;
		}
		if (isShow && HeroData.Instance.experience > -1)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void OnRubyValueChanged()
	{
		_rubyText.text = CurrencyManager.Ruby.ToString();
	}

	public void OnGoldValueChanged()
	{
		_goldText.text = CurrencyManager.Gold.ToString();
	}

	public void UpdateRubyText()
	{
		// Compares with the number currently shown, so the displayed text must parse as an int.
		// Example: shown "50" and Ruby 80 plays the sound and writes "80".
		if (CurrencyManager.Ruby > int.Parse(_rubyText.text))
		{
			SoundManager.Play(SoundManager.Sounds.MenuBuyDiamonds);
		}
		_rubyText.text = CurrencyManager.Ruby.ToString();
	}

	public void UpdateGoldText()
	{
		if (CurrencyManager.Gold > int.Parse(_goldText.text))
		{
			SoundManager.Play(SoundManager.Sounds.MenuBuyCoins);
		}
		_goldText.text = CurrencyManager.Gold.ToString();
	}

	/// <summary>
	/// Writes both values whatever the successful flag says.
	/// </summary>
	void OnRetrieveCurrencyData(bool successful, int ruby, int gold)
	{
		_rubyText.text = ruby.ToString();
		_goldText.text = gold.ToString();
	}

	void OnExperienceChanged(HeroData data)
	{
		if (data.experience == -1)
		{
			Show (false);
		}
		else
		{
			_levelText.text = "Lvl. " + data.level;
			// The float casts keep the division fractional. Example: expCarry 30 and expToNext 120
			// give a fill of 0.25.
			_sliderValue = (float)data.expCarry / (float)data.expToNext;
			_levelBar.fillAmount = _sliderValue;
		}
	}
}
