using System.Collections;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using GameUI;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the match scene additively, drives the progress bar and status text while it loads, then
/// asks the game manager to connect.
/// </summary>
public class SceneBundleManager : MonoBehaviour 
{
    [SerializeField]
    private Image downloadProgress; //Download progress bar

    [SerializeField]
    private Text downloadStatus; //Full loading status messages

    public SceneBundleSettings bundleSettings;

    //Web hosting strings. Format should be:
    //http://[Your Website]/[Your file directory of Asset Bundles]
    //Make sure to include forward slash
    public string bundleHostURL = "http://www.MyWebsite/MyAssetBundles";
    //Bundle hosting bool. Set to true if testing locally,
    //else set to false if ready to build for hosting.
    public bool developmentMode = true;
    public GameObject LoadPanel;

    private static SceneBundleManager instance;
    /// <summary>
    /// Finds the first SceneBundleManager in the scene on first use. It returns null when none
    /// exists, and the search repeats on each access until one is found.
    /// </summary>
    public static SceneBundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SceneBundleManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Start runs as a coroutine, so loading begins as soon as this component starts.
    /// </summary>
    private IEnumerator Start()
    {
        //If you are using a scene that is offline, or its included with the
        //studio build, use the below line of code
        yield return StartCoroutine(LoadLevelOffline(bundleSettings));        
    }

    /// <summary>
    /// The bundle source has to be chosen before the manager is initialized. A null request means
    /// there is nothing to wait for.
    /// </summary>
    protected IEnumerator Initialize()
    {
        if (developmentMode)
        {
            AssetBundleManager.SetDevelopmentAssetBundleServer();
        }
        else
        {
            AssetBundleManager.SetSourceAssetBundleURL(bundleHostURL);
        }
       
        //Start the initializing phase in AssetBundleManager
        var request = AssetBundleManager.Initialize();

        if (request != null)
        {
            yield return StartCoroutine(request);
        }
    }

    public IEnumerator InitializeLevelAsync(string levelName, bool isAdditive, System.Action onLoaded=null)
    {
        AudioListener.volume = 0;
        float startTime = Time.realtimeSinceStartup;

        //Load the level from server
        var request = AssetBundleManager.LoadLevelAsync(bundleSettings.sceneAssetBundle, levelName, isAdditive); 
        //if user does not request a level, then stop downloading
        if (request == null)
            yield break;

        // The lobby is hidden only once a load request exists, so a null request leaves the lobby
        // as it was.
        LoadScreen.Instance.Off();
        UILobbyController.Instance.DisableUILobby();
        //Monitor the loading progress, while waiting
        StartCoroutine(TrackProgress(request));

        // TrackProgress runs alongside this. Waiting on the same request here makes the callback
        // and the connect happen only after the scene has loaded.
        yield return StartCoroutine(request);

        //The scene is done and successfully loaded

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        if(onLoaded!=null)
            onLoaded();
        GameManager.Instance.InitializeGameConnect();
    }

    /// <summary>
    /// Bar width is 512 times progress, so 0.25 gives 128 units and "25%".
    /// </summary>
    private IEnumerator TrackProgress(AssetBundleLoadOperation loadOp)
    {
        while (!loadOp.IsDone())
        {

            //Update progress bar as the file is loading, and turn our
            //0 - 1 float value into a 0 - 100% value
            downloadProgress.rectTransform.sizeDelta = new Vector2((512) * loadOp.OpProgress(), downloadProgress.rectTransform.sizeDelta.y);

            //Update our loading text as well... Because Status texts 
            //are AWESOME!!
           downloadStatus.text = "Loading Assets..." + Mathf.RoundToInt(loadOp.OpProgress() * 100f).ToString()+"%";
           

            // Yielding a bool only waits one frame. The loop condition does the actual check.
            yield return loadOp.IsDone();
        }
        
        //We are done with download sequence, lets finilize
        downloadProgress.rectTransform.sizeDelta = new Vector2((512), downloadProgress.rectTransform.sizeDelta.y);
           downloadStatus.text ="Joining Game...";
    }


    /// <summary>
    /// Load a level locally.  Faster, but you have to include this in your builds.
    /// </summary>
    IEnumerator LoadLevelOffline(SceneBundleSettings sbs)
    {
        AudioListener.volume = 0;
        LoadScreen.Instance.Off();
        UILobbyController.Instance.DisableUILobby();
        // Additive mode keeps the lobby scene loaded. Progress can stop short of 1, so the bar is
        // set to full width after the loop.
        AsyncOperation async = SceneManager.LoadSceneAsync(sbs.sceneName, LoadSceneMode.Additive);
        while (!async.isDone)
        {
            downloadProgress.rectTransform.sizeDelta = new Vector2((512) * async.progress, downloadProgress.rectTransform.sizeDelta.y);

            //Update our loading text as well... Because Status texts 
            //are AWESOME!!
            downloadStatus.text = "Loading Game..." + Mathf.RoundToInt(async.progress * 100f).ToString() + "%";


            yield return async.isDone;
        }

        //We are done with download sequence, lets finilize
        downloadProgress.rectTransform.sizeDelta = new Vector2((512), downloadProgress.rectTransform.sizeDelta.y);
        downloadStatus.text = "Joining Game...";

        // Connect only once the scene exists.
        GameManager.Instance.InitializeGameConnect();
    }
}
