/*
 * Drives the menu screens. Each transition method shows and hides a fixed set of window objects,
 * and BackPress calls whichever back action was last stored by LoginToLobby, ShowCreateMenu or
 * ShowSelectMenu. It also plays a click sound for released clicks on enabled buttons or toggles.
 * It fills the hero alias field from a server batch of random names and posts the chosen alias to
 * the user's record. Other menu classes reach it through the lazily found Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using UnityEngine.SceneManagement;

namespace GameUI
{
	public class MenuController : MonoBehaviour
	{
		static EraDB GameDatabase { get { return EraDB.GameDatabase; } }
		static MenuController instance;
		/// <summary>
		/// The first access searches the scene with FindObjectOfType and caches the result, and
		/// later calls reuse it while it is not null.
		/// </summary>
		public static MenuController Instance
		{
			get
			{
				if(instance == null)
				{
					instance = FindObjectOfType<MenuController>();
				}
				return instance;
			}
		}

		delegate void buttonEvent();
		/// <summary>
		/// Stays null until one of its setters runs; calling BackPress before then throws a
		/// NullReferenceException.
		/// </summary>
		buttonEvent backButton;

		[SerializeField] GameObject LoginWindow;
		[SerializeField] GameObject HeroSelectionWindow;
		public GameObject CreationWindow;
		[SerializeField] GameObject LobbyWindow;
		[SerializeField] GameObject AccountWindow;
		[SerializeField] GameObject[] CreateControls;
		[SerializeField] GameObject[] SelectControls;
		[SerializeField] GameObject normalLight;
		[SerializeField] GameObject heroSelectLight;

		[SerializeField] Sprite[] HeroHeadIcons;

		/// <summary>
		/// Position in randomNames of the name last put in the alias field.
		/// </summary>
		int randomNameIndex;
		string[] randomNames;

		//Extra Windows
		public GameObject LobbyHeroAliasWindow;
		[SerializeField] InputField LobbyHeroAliasInputField;
		[SerializeField] Toggle LobbyHeroAliasWindowMusicToggle;
		public GameObject LobbyHeroClassConfirmWindow;
		public GameObject LobbyHeroClassRenamemWindow;
		[SerializeField] Text LobbyHeroClassConfirmText;
		public GameObject lobbyHeroDeleteConfirmWindow;
		[SerializeField] Text LobbyHeroDeleteConfirmText;
		[SerializeField] GameObject LobbyHeroListWindow;
		[SerializeField] GameObject LobbyHeroCreationWindow;
		[SerializeField] GameObject LobbyHeroCreationBackButton;
		[SerializeField] GameObject LobbyHeroPreview;
		public GameObject LobbyHeroDetailsWindow;
		[SerializeField] GameObject LobbyHeroCreatePreviewWindow;



		[SerializeField] GameObject HeroInfoButtonsTab;

		public UIConfirmPanel confirmPanel;
		public UIPanelChat chatPanel;

		public BattleTutorialDialog TutorialDialog;

		/// <summary>
		/// Set once the social-center user name has been offered, so that name is suggested at most
		/// once before random names take over.
		/// </summary>
		bool suggestedGameCenterName = false;
		void Update()
		{
			// Sounds play on mouse release, and only when isUIButton finds an enabled button or
			// toggle selected under the pointer.
			if(Input.GetMouseButtonUp(0) && isUIButton())
			{
				// Tags not listed here play no sound.
				switch (EventSystem.current.currentSelectedGameObject.tag)
				{
				case "UIButtonLite":
					SoundManager.Play(SoundManager.Sounds.ButtonLight, false);
					break;
				case "UIButtonHeavy":
					SoundManager.Play(SoundManager.Sounds.ButtonHeavy, false);
					break;
				case "UIButtonCoins":
					SoundManager.Play(SoundManager.Sounds.MenuBuyCoins, false);
					break;
				case "UIButtonDiamonds":
					SoundManager.Play(SoundManager.Sounds.MenuBuyDiamonds, false);
					break;
				}
			}
		}

		bool isUIButton()
		{
			EventSystem evSys = EventSystem.current;
			// Returns early when the pointer is not over UI or nothing is selected, so the tag
			// lookup in Update never reads a null object.
			if(!evSys.IsPointerOverGameObject())
				return false;

			if(!evSys.currentSelectedGameObject)
				return false;

			if(evSys.currentSelectedGameObject.GetComponent<Button>() != null && evSys.currentSelectedGameObject.GetComponent<Button>().enabled ||
			   evSys.currentSelectedGameObject.GetComponent<Toggle>() != null && evSys.currentSelectedGameObject.GetComponent<Toggle>().enabled)
				return true;

			return false;
		}

		public void LoginToCreation()
		{
			CreationWindow.SetActive(true);
			LoginWindow.SetActive(false);
			ShowSelectMenu();
		}

		public void LoginToLobby()
		{
			LobbyWindow.SetActive(true);
			LoginWindow.SetActive(false);
			// From the lobby's hero list, as from the select menu, Back ends the session.
			backButton = ReloadGame;

			// A player without the "hasCharacter" preference goes straight to hero creation, with
			// its back button hidden.
			if(!PlayerPrefsX.GetBool("hasCharacter", false))
			{
				ShowCreateMenuNEW(false);
			}
			MainLobbyView.Instance().OnUUIDRegistered();
		}

		public void GetRandomName()
		{
			// Advances only while a later name remains. With three names the field shows indices
			// 0, 1 and 2, and the call made at index 2 fetches a new batch instead.
			if(randomNames != null && randomNameIndex < randomNames.Length-1)
			{
				// After a social-center login with a user name, that name is offered first, once.
				if(!suggestedGameCenterName && EraDB.GameDatabase.usedGameCenterLogin && !string.IsNullOrEmpty(EraDB.GameDatabase.CurrentSocialCenterUserName))
				{
					LobbyHeroAliasInputField.text = EraDB.GameDatabase.CurrentSocialCenterUserName;
					suggestedGameCenterName = true;
				}
				else
				{
					//Prevent the button from doing any work if user is typing.
					if(LobbyHeroAliasInputField.isFocused)
					{
						return;
					}
					LobbyHeroAliasInputField.text = randomNames[++randomNameIndex];
				}
			}
			else
			{
				GetMoreNames();
			}
		}

		void GetMoreNames()
		{
			string address = "https://api.game.example/randomnames/";


			GameDatabase.Get(address, (HTTP.Request resp) =>
			{
				if(resp.exception == null)
				{
					if(resp.response.message == "OK")
					{
						Debug.Log("Get Random Names Successful! " + resp.response.Text);

						// The response body is a JSON array of names; the index restarts at 0
						// because names[0] is shown below.
						randomNames = Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(resp.response.Text);
						randomNameIndex = 0;

						// The batch is stored either way, but the field is left alone while the
						// user is typing in it.
						if(!LobbyHeroAliasInputField.isFocused)
						{
							if(!suggestedGameCenterName && EraDB.GameDatabase.usedGameCenterLogin && !string.IsNullOrEmpty(EraDB.GameDatabase.CurrentSocialCenterUserName))
							{
								LobbyHeroAliasInputField.text = EraDB.GameDatabase.CurrentSocialCenterUserName;
								suggestedGameCenterName = true;
							}
							else
							{
								LobbyHeroAliasInputField.text = randomNames[0];
							}
						}
					}
					else
					{
						// Non-OK responses are only logged, and only when they carry an error
						// message.
						ErrorResponse err = ErrorResponse.Of(resp.response);
						if(!string.IsNullOrEmpty(err.errorMessage))
						{
							string msg = "Get Random Names Failed! " + err.errorMessage;
							Debug.Log(msg);
						}
					}
				}
				else
				{
					Debug.Log("Get Random Names Failed! " + resp.exception.Message);
					if(!string.IsNullOrEmpty(resp.exception.Message))
					{
						string msg = "Get Random Names Failed! " + resp.exception.Message;
						Debug.Log(msg);
					}
				}
			});
		}

		public void LoginAliasToContinue()
		{
			// An empty alias sends no request.
			if(LobbyHeroAliasInputField.text == string.Empty)
			{
				return;
			}

			Debug.Log("Registering username...");
			// Every response branch below turns this loading bar off.
			LoadScreen.Instance.OnBar("Registering username...", 3);

			string req = Newtonsoft.Json.JsonConvert.SerializeObject(new UserSaveNameRequest(LobbyHeroAliasInputField.text));

			Debug.Log("Req = " + req);

			string address = "https://api.game.example/users/" + EraDB.GameDatabase.CurrentUserID;

			Debug.Log("address = " + address);

			GameDatabase.Post(address, req, (HTTP.Request hResp) =>
			{
				if(hResp.exception == null)
				{
					if(hResp.response.message == "OK")
					{
						string msg = "Save username successful..." + hResp.response.Text;

						// The alias is stored locally and in the auth data only after the server
						// accepts it, and the alias window closes only in this case.
						PlayerPrefs.SetString("playerAlias", LobbyHeroAliasInputField.text);

						EraDB.GameDatabase.AuthUpdateName(LobbyHeroAliasInputField.text);

						LobbyHeroAliasWindow.SetActive(false);
						Debug.Log(msg);
					}
					else
					{
						ErrorResponse err = ErrorResponse.Of(hResp.response);
						string msg = "Save username failed... " + err.errorMessage;
						UINotification.Add(msg, Color.red);
						Debug.Log(msg);
					}

					LoadScreen.Instance.Off();
				}
				else
				{
					string msg = "Save username failed..." + hResp.exception.Message;
					UINotification.Add(msg, Color.red);
					Debug.Log(msg);
					LoadScreen.Instance.Off();
				}

			}, false);
		}

		public void HeroClassConfrim()
		{
			// Reads the class name from the page the class scroller currently shows; the color
			// tags recolor only the words around it.
			LobbyHeroClassConfirmText.text = "<color=#EBEBEBFF>You choose the</color> " + ((MenuClassBtn)UIHeroCreationWindow.Instance.heroClassesScroller.pages[UIHeroCreationWindow.Instance.heroClassesScroller.currentPage]).CharClass.text + "<color=#EBEBEBFF> class. Are you ready to continue?</color> ";
			LobbyHeroClassConfirmWindow.SetActive(true);
		}

		public void LoginToHeroSelection()
		{

			HeroSelectionWindow.SetActive(true);
			LoginWindow.SetActive(false);
			UIHeroesPreviewer.Instance.gameObject.SetActive(true);

			// Swaps the scene lighting to the hero selection light.
			normalLight.SetActive(false);
			heroSelectLight.SetActive(true);
		}

		public void DisableCreationProcess()
		{
			LobbyHeroAliasWindow.SetActive(false);
			HeroSelectionWindow.SetActive(false);
			LoginWindow.SetActive(false);
			LobbyHeroCreationWindow.SetActive(false);
			CreationWindow.SetActive(false);
			// The previewer may be absent, so it is checked before it is hidden.
			if(UIHeroesPreviewer.Instance != null)
				UIHeroesPreviewer.Instance.gameObject.SetActive(false);
		}

		public void CreationToLogin()
		{
			LoginWindow.SetActive(true);
			CreationWindow.SetActive(false);
		}

		public void CreationToLobby()
		{
			CreationWindow.SetActive(false);
			LobbyWindow.SetActive(true);
		}

		public void LobbyToCreation()
		{
			CreationWindow.SetActive(true);
		}


		public void HeroListToDetails()
		{
			LobbyHeroDetailsWindow.SetActive(true);
			LobbyHeroPreview.SetActive(true);
			HeroInfoButtonsTab.SetActive(true);

			LobbyHeroListWindow.SetActive(false);
		}

		public void HeroPreviewToHeroList()
		{
			LobbyHeroListWindow.SetActive(true);
			LobbyHeroDetailsWindow.SetActive(false);
			LobbyHeroPreview.SetActive(false);
			HeroInfoButtonsTab.SetActive(true);
			LobbyHeroCreatePreviewWindow.SetActive(false);
		}

		public void HeroPreviewToBack()
		{
			LobbyHeroCreationWindow.SetActive(true);
			LobbyHeroPreview.SetActive(false);
			LobbyHeroDetailsWindow.SetActive(false);
			LobbyHeroCreatePreviewWindow.SetActive(false);
		}

		public void HeroDetailsToBack()
		{
			UIHeroInventory.Instance.SetCam(false);
			LobbyHeroDetailsWindow.SetActive(false);
			LobbyHeroPreview.SetActive(false);
			HeroInfoButtonsTab.SetActive(false);

			LobbyHeroListWindow.SetActive(true);
			TopPanel.Instance.Show(false);

		}

		public void HeroCreationToHeroPreview()
		{
			LobbyHeroDetailsWindow.SetActive(true);
			LobbyHeroPreview.SetActive(true);
			LobbyHeroCreatePreviewWindow.SetActive(true);

			LobbyHeroCreationWindow.SetActive(false);

			// The name field is cleared and focused each time creation reaches the preview.
			UIHeroCustomizeMenu.Instance.PlayerName.text = string.Empty;
			UIHeroCustomizeMenu.Instance.PlayerName.Select();
		}

		public void HeroCreationToBack()
		{
			LobbyHeroCreationWindow.SetActive(false);
			LobbyHeroClassRenamemWindow.SetActive(false);
			LobbyHeroClassConfirmWindow.SetActive(false);

			LobbyHeroListWindow.SetActive(true);

		}

		public void AccountToCreation()
		{
			CreationWindow.SetActive(true);
			AccountWindow.SetActive(false);
		}

		public void CreationToAccount()
		{
			CreationWindow.SetActive(false);
			AccountWindow.SetActive(true);
		}

		public void ShowCreateMenu()
		{
			// Back from the create controls returns to the select menu.
			backButton = ShowSelectMenu;
			
			foreach( var control in CreateControls)
				control.SetActive(true);

			foreach(var control in SelectControls)
				control.SetActive(false);
		
		}

		public void ShowCreateMenuNEW(bool showBack = true)
		{
			LobbyHeroCreationWindow.SetActive(true);
			LobbyHeroListWindow.SetActive(false);
			HeroInfoButtonsTab.SetActive(false);
			// LoginToLobby passes false for a player with no character.
			LobbyHeroCreationBackButton.SetActive(showBack);

			// LoadClasses runs in a coroutine about 0.01 seconds later, after the creation window
			// is already active, not during this call.
			StartCoroutine(ExtensionMethods.DoAfterSeconds(0.01f, () =>
			{
				UIHeroCustomizeMenu.Instance.LoadClasses();
			}));	
		}

		public void ShowWindow(GameObject window)
		{
			window.SetActive(true);
		}

		public void CloseWindow(GameObject window)
		{
			window.SetActive(false);
		}

		public void HeroTabButtonClick()
		{
			
		}

		public void ShowSelectMenu()
		{
			// Back from the select menu ends the session.
			backButton = ReloadGame;

			UIHeroCustomizeMenu.Instance.LoadCharacters();
		}

		public void ReloadGame()
		{
			// Ends the server session before returning to the Login scene.
			GameDatabase.EndSession();
			SceneManager.LoadScene("Login");
		}

		public void BackPress()
		{
			// backButton is set by LoginToLobby, ShowCreateMenu or ShowSelectMenu.
			backButton();
		}

		public void DeleteCharUI()
		{
			// Needs a valid selectedButton: with the default -1, or a slot not yet filled, this
			// line throws.
			LobbyHeroDeleteConfirmText.text = UIHeroCustomizeMenu.Instance.charBtnGroup.buttons[UIHeroCustomizeMenu.Instance.charBtnGroup.selectedButton].CharName.text;
			lobbyHeroDeleteConfirmWindow.SetActive(true);
		}

		public void ChangeHeroAvatar(int classID)
		{
		}

		public void EnterGame()
		{
			// Without a stored "char_id" no hero has been chosen, and the arena is not loaded.
			if(!PlayerPrefs.HasKey("char_id"))
				return;

			// inBattle is set before the arena scene load is requested.
			EraDB.inBattle = true;
			Application.LoadLevel("ArenaTemplate");

			UILobbyController.Instance.DisableUILobby();
		}

		public void ExitGame()
		{
			Application.Quit();
		}
	}
}
