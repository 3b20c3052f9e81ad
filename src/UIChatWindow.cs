/*
 * Shows or hides this chat window to match a Toggle's isOn, and holds references to its title
 * text, input field and send button.
 */
using UnityEngine;
using PunTeams;
using UnityEngine.UI;

public class UIChatWindow : MonoBehaviour {


  // cached value
  private int currentPage = 0;

  public Text TitleText;
  public InputField CustomMessage;
  public GameObject SendButton;

  /// <summary>
  /// Titles of the two chat pages, with team chat first.
  /// </summary>
  private string[] chatTitles = new string[]
  {
    "Team Chat",
    "General Chat",
  };


  public void ShowChat(Toggle chatToggle)
  {
    gameObject.SetActive(chatToggle.isOn);
  }

  public void OnNextPage()
  {
    
  }
  public void OnPrevPage()
  {
    
  }
  public void SendCustomMessage()
  {
  }

  public void SendPredefinedMessage(string msg)
  {
   
  }
}
