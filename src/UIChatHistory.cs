using UnityEngine;

/// <summary>
/// Holds the message prefab and the container for chat history entries.
/// </summary>
public class UIChatHistory : MonoBehaviour 
{
  public GameObject CharMessagePrefab;
  public Transform Contents;

  // Use this for initialization
  void Start () 
  {
  
  }

  // Update is called once per frame
  void Update () 
  {
  
  }
}
