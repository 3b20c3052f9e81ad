/*
 * Tracks the player's current daily challenge, its progress counter and the number of reward
 * chests, and calls the rewards endpoints to fetch, complete and open them. A single persistent
 * instance survives scene loads. GetDailyChallenge fills the state from the server, and progress
 * comes in through SetMatchAchievements or AddCurrentCounter. When the target count is reached, a
 * completion request is posted, which removes the task and adds a chest. Counters for each task
 * persist in PlayerPrefs as two parallel arrays, and listeners hear about changes through the
 * static events.
 */
using UnityEngine;
using Newtonsoft.Json;
using ERA;
using System.Collections.Generic;

public class RewardManager : MonoBehaviour 
{
	static EraDB GameDatabase { get { return EraDB.GameDatabase; } }
	/// <summary>
	/// _challengeIds[i] and _challengeCounters[i] belong to the same task, so every write in this
	/// class adds or removes both together to keep the two lists the same length.
	/// </summary>
	private const string challengeCounterPrefKey = "challengeCounter";
	private const string challengeIdPrefKey = "challengeId";

	[SerializeField]
	private DailyChallengeType _challengeType = DailyChallengeType.NONE;
	[SerializeField]
	private string _description = string.Empty;
	[SerializeField]
	private string _statDescription = string.Empty;
	[SerializeField]
	private List<string> _challengeIds;
	[SerializeField]
	private List<int> _challengeCounters;
	[SerializeField]
	private int _currentChallengeMaxCount;
	[SerializeField]
	private double _secondsLeftForChallenge;
	[SerializeField]
	private int _availableChests;
	[SerializeField]
	private double _secondsUntilNextTask;

	/// <summary>
	/// Time.realtimeSinceStartup when the last fetch arrived; countdowns subtract the time
	/// elapsed since then from the server's seconds.
	/// </summary>
	private double _realtimeOffset;


	private bool _isInit = false;

	/// <summary>
	/// Index of the active task in both parallel lists, or -1 when there is none. The challenge
	/// getters return empty values or -1 while it is -1.
	/// </summary>
	private int _currentId = -1;

	[SerializeField]
	static RewardManager _instance = null;

	/// <summary>
	/// Each event starts with an empty handler, so it can be invoked without a null check.
	/// </summary>
	public static System.Action OnRewardManagerReload = () => { };
	public static System.Action<bool, double> OnRewardManagerUpdate = (a, b) => { };
	public static System.Action<int> OnAddChallengeCounter = (a) => {};
	public static System.Action OnCompleteChallenge = () => {};
	public static System.Action<int, int, int> OnUnlockChest = (a, b, c) => {};

	public bool isInit
	{
		get
		{
			return _isInit;
		}
	}

	public bool hasDailyChallenge
	{
		get
		{
			if(!_isInit)
				return false;

			return !string.IsNullOrEmpty(taskId);
		}
	}

	public string taskId
	{
		get
		{
			if(!_isInit || _currentId == -1)
				return string.Empty;

			return _challengeIds[_currentId];
		}
	}

	public DailyChallengeType challengeType
	{
		get
		{
			if(!_isInit || _currentId == -1)
				return DailyChallengeType.NONE;

			return _challengeType;
		}
		private set
		{
			_challengeType = value;
		}
	}

	public int currentChallengeCounter
	{
		get
		{
			if(!_isInit || _currentId == -1)
				return -1;

			return _challengeCounters[_currentId];
		}
		private set
		{
			// Each write saves both lists to PlayerPrefs at once, so every increment persists. It
			// needs _currentId to point at a stored task.
			_challengeCounters[_currentId] = value;
			Save();
		}
	}

	public int currentChallengeMaxCount
	{
		get
		{
			if(!_isInit || _currentId == -1)
				return -1;

			return _currentChallengeMaxCount;
		}
		private set
		{
			_currentChallengeMaxCount = value;
		}
	}

	public string description
	{
		get
		{
			if(!_isInit || _currentId == -1)
				return string.Empty;

			return _description;
		}
		private set
		{
			_description = value;
		}
	}

	public string statDescription
	{
		get
		{
			if(!_isInit || _currentId == -1)
				return string.Empty;

			return _statDescription;
		}
		private set
		{
			_statDescription = value;
		}
	}

	public double secondsLeftForChallenge
	{
		get
		{
			if(!_isInit)
				return -1;

			return _secondsLeftForChallenge;
		}
		private set
		{
			_secondsLeftForChallenge = value;
		}
	}

	public double currentSecondsLeft
	{
		get
		{
			if(!_isInit)
				return -1;
			
			// _currentRealTime changes only in Update. Example: the server sent 3600 and the fetch
			// arrived at 100 s; at 160 s this returns 3600 - (160 - 100) = 3540.
			return secondsLeftForChallenge - (_currentRealTime - _realtimeOffset);
		}
	}

	public int availableChests
	{
		get
		{
			if(!_isInit)
				return -1;
			
			return _availableChests;
		}
		private set
		{
			_availableChests = value;
		}
	}

	public double secondsUntilNextTask
	{
		get
		{
			if(!_isInit)
				return -1;
			
			return _secondsUntilNextTask;
		}
		private set
		{
			_secondsUntilNextTask = value;
		}
	}

	public double currentSecondsUntilNext
	{
		get
		{
			if(!_isInit)
				return -1;
			
			return secondsUntilNextTask - (_currentRealTime - _realtimeOffset);
		}
	}

	double _currentRealTime;

	private void Awake()
	{
		// The first instance becomes the singleton, survives scene loads and restores the stored
		// counters. Any later copy destroys itself.
		if (_instance == null) 
		{
			_instance = this;
			DontDestroyOnLoad (this);
			UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
			if(!_isInit)
			{
				// Init only restores the lists; _isInit stays false until the first successful
				// fetch, so Update does nothing until Reload is called.
				Init();
			}
		}
		else if (_instance != this) 
		{
			Destroy (gameObject);
			return;
		}
	}

	private void OnDestroy()
	{
		if(_instance == this)
			_instance = null;
	}
		
	private void Update()
	{
		if(_isInit)
		{
			_currentRealTime = Time.realtimeSinceStartup;

			// With an active challenge, a refetch happens when its time runs out. Without one, it
			// happens when the wait for the next task has run out.
			if((hasDailyChallenge && currentSecondsLeft <= 0) || (!hasDailyChallenge && currentSecondsUntilNext <= 0))
			{
				GetDailyChallenge();
			}
			if(hasDailyChallenge)
			{
				// Listeners get true with the challenge's time left, or false with the time until
				// the next task.
				OnRewardManagerUpdate(true, currentSecondsLeft);
			}
			else
			{
				OnRewardManagerUpdate(false, currentSecondsUntilNext);
			}
		}
	}

	public static bool Exists()
	{
		return !(_instance == null);
	}

	public static RewardManager Instance
	{
		get
		{
			if (_instance == null) 
			{
				// This falls back to searching the scene when Awake has not run yet or the
				// instance has been destroyed.
				_instance = FindObjectOfType<RewardManager>();
			}

			return _instance;
		}
	}




	private void Init()
	{
		string[] ids = PlayerPrefsX.GetStringArray(challengeIdPrefKey);
		int[] counters = PlayerPrefsX.GetIntArray(challengeCounterPrefKey);
	
		// The ids and counters are copied into fresh lists so they can grow and shrink, and both
		// are saved back together by Save.
		_challengeIds = new List<string>(ids);
		_challengeCounters = new List<int>(counters);
	}

	public void Save()
	{
		PlayerPrefsX.SetStringArray(challengeIdPrefKey, _challengeIds.ToArray());
		PlayerPrefsX.SetIntArray(challengeCounterPrefKey, _challengeCounters.ToArray());
		PlayerPrefs.Save();
	}

	private void RemoveId(string taskId)
	{
		// The id and its counter are removed at the same index so the parallel lists stay aligned.
		var index = _challengeIds.IndexOf(taskId);
		if(index > -1)
		{
			_challengeIds.RemoveAt(index);
			_challengeCounters.RemoveAt(index);
			Save();
		}
	}

	public bool HasId(string taskId)
	{
		// List.Find returns null for a string that is not found, so this is true only when the id
		// is stored.
		return !(_challengeIds.Find (p => p == taskId) == null);
	}

	public void Reload()
	{
		GetDailyChallenge();
	}

	private void InitCurrentTask(string taskId)
	{
		// A task seen before resumes its saved counter, while a new one is appended with 0 and
		// saved. Example: with ids [a, b], a new task c gets index 2 and counter 0.
		_currentId = _challengeIds.IndexOf(taskId);
		if(_currentId == -1)
		{
			_challengeIds.Add(taskId);
			_challengeCounters.Add(0);
			Save();

			_currentId = _challengeIds.Count - 1;
		}
	}

	/// <summary>
	/// Only the active challenge is cleared; stored counters of other tasks, the chest count and
	/// the next-task wait stay as they are.
	/// </summary>
	private void ResetChallenge()
	{
		_currentId = -1;
		challengeType = DailyChallengeType.NONE;
		secondsLeftForChallenge = 0;
		currentChallengeMaxCount = 0;
		description = string.Empty;
		statDescription = string.Empty;
	}

	public void AddCurrentCounter(int amount = 1)
	{
		if(_isInit)
		{
			if(hasDailyChallenge)
			{
				// The increment goes through the saving setter, and completion is checked after
				// each one.
				currentChallengeCounter += amount;
				OnAddChallengeCounter(amount);

				IsChallengeCompleted();
			}
		}
		else
			Debug.LogError("RewardManager should be initialized first before being used. Something wrong happened!");
	}

	public void SetMatchAchievements(int numberOfKills, bool matchWon)
	{
		// This reads the raw field, and AddCurrentCounter then ignores the call unless a challenge
		// is active. Example: KILL_OPPONENTS with 3 kills adds 3, and WIN_MATCHES adds 1 only on a
		// win.
		if(_challengeType == DailyChallengeType.KILL_OPPONENTS)
		{
			AddCurrentCounter(numberOfKills);
		}
		else if(_challengeType == DailyChallengeType.PLAY_MATCHES)
		{
			AddCurrentCounter(1);
		}
		else if(_challengeType == DailyChallengeType.WIN_MATCHES)
		{
			if(matchWon)
				AddCurrentCounter(1);
		}
	}

	public string GetStatDescription()
	{
		// The server's {current} was turned into $ during the fetch. Here $ becomes the live
		// counter, so "$/10" with counter 4 reads "4/10".
		return statDescription.Replace("$", currentChallengeCounter + string.Empty);
	}

	public bool IsChallengeCompleted()
	{
		if(_isInit && hasDailyChallenge)
		{
			// Reaching or passing the target posts the completion. This returns true before the
			// server has answered.
			if(currentChallengeCounter >= currentChallengeMaxCount)
			{
				CompleteDailyChallenge();
				return true;
			}
		}
		else
			Debug.LogError("RewardManager should be initialized first before being used. Something wrong happened!");

		return false;
	}




	private void GetDailyChallenge()
	{
		string url = "https://api.game-service.example/rewards?charId=$";
		// The $ in the template is replaced by the character id.
		url = url.Replace("$", HeroData.Instance.charId + string.Empty);
		GameDatabase.Get(url, (resp) => {
			if(resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					// The first OK reply is what enables Update and the getters.
					_isInit = true;
					RewardChallengeGetResponse gRewardResult = JsonConvert.DeserializeObject<RewardChallengeGetResponse>(resp.response.Text, new JsonSerializerSettings {MissingMemberHandling = MissingMemberHandling.Ignore});
					
					if(gRewardResult.currentChallenge == null)
					{
						ResetChallenge();
					}
					else
					{
						InitCurrentTask(gRewardResult.currentChallenge.taskId);
						challengeType = (DailyChallengeType) gRewardResult.currentChallenge.type;
						secondsLeftForChallenge = gRewardResult.currentChallenge.secondsLeft;
						currentChallengeMaxCount = gRewardResult.currentChallenge.count;
						description = string.Empty;
						statDescription = gRewardResult.currentChallenge.statDescription;
						statDescription = statDescription.Replace("{current}", "$");
					}

					availableChests = gRewardResult.availableChests;
					secondsUntilNextTask = gRewardResult.secondsUntilNextTask;
					// The fetch time becomes the base that both countdowns subtract elapsed time
					// from.
					_realtimeOffset = Time.realtimeSinceStartup;

					OnRewardManagerReload();
				}
				else
				{
					ErrorResponse err = ErrorResponse.Of(resp.response);

					string displayMessage = "Get daily challenge failed! " + err.errorMessage;

					ResetChallenge();

					UINotification.Add(displayMessage, Color.red);
				}
			}
			else
			{
				string displayMessage = "Get daily challenge failed! " + resp.exception.Message;

				ResetChallenge();

				UINotification.Add(displayMessage, Color.red);
			}
		});
	}

	private void CompleteDailyChallenge()
	{
		string url = "https://api.game-service.example/rewards/complete";
		// With no active task there is nothing to complete, so no request is sent.
		if(taskId == string.Empty)
			return;

		var req = new RewardChallengeCompleteRequest(HeroData.Instance.charId, taskId);
		string postData = JsonConvert.SerializeObject(req);
		GameDatabase.Post(url, postData, (resp) => {
			if(resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					// The callback reads taskId when the reply arrives, so it removes whichever
					// task is active at that moment.
					RemoveId(taskId);

					ResetChallenge();
					// One chest is added locally without refetching.
					availableChests++;
					OnCompleteChallenge();
				}
				else
				{
					ErrorResponse err = ErrorResponse.Of(resp.response);

					string displayMessage = "Complete daily challenge failed! " + err.errorMessage;
				}
			}
			else
			{
				string displayMessage = "Complete daily challenge failed! " + resp.exception.Message;
			}
		});
	}

	public void UnlockChest()
	{
		string url = "https://api.game-service.example/rewards/open";

		var req = new RewardChestUnlockRequest(HeroData.Instance.charId);
		string postData = JsonConvert.SerializeObject(req);
		GameDatabase.Post(url, postData, (resp) => {
			if(resp.exception == null)
			{
				if (resp.response.message == "OK")
				{
					RewardChestUnlockResponse result = JsonConvert.DeserializeObject<RewardChestUnlockResponse>(resp.response.Text);

					// The local chest count drops by one, and the rewards are announced through
					// OnUnlockChest, which OpenChestAnim passes to the unlock dialog.
					availableChests--;
					OnUnlockChest(result.expGiven, result.goldGiven, result.rubiesGiven);
				}
				else
				{
					ErrorResponse err = ErrorResponse.Of(resp.response);

					string displayMessage = "Unlock chest failed! " + err.errorMessage;
					UINotification.Add(displayMessage, Color.red);
				}
			}
			else
			{
				string displayMessage = "Unlock chest failed! " + resp.exception.Message;

				UINotification.Add(displayMessage, Color.red);
			}
		});
	}
}
