using UnityEngine;

/// <summary>
/// Carries no behaviour: both Unity callbacks have empty bodies.
/// </summary>
public class AddPassword : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
