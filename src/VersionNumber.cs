/*
 * Caches the EraDB game database on Awake and exposes the game version constant through Version,
 * while Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour {

	public Text versionText;
	
	public GameObject versionPanel;

    private EraDB GameDatabase;
    
    public string Version { get { return EraDB.GAME_VERSION; } }
    string version;

    void Awake()
    {
        GameDatabase = EraDB.GameDatabase; //Reference our database
    }


    // Use this for initialization
    void Start () {
    }

}
