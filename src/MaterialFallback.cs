/*
 * Swaps this object's MeshRenderer material for FallbackMaterial on Start when the device model
 * appears in the FALLBACK_GROUND_TEXTURE game data string.
 */
using UnityEngine;
using Common.Fetchers;
using Era.Domain;
public class MaterialFallback : MonoBehaviour {

    [SerializeField]
    private Material FallbackMaterial;

    // Use this for initialization
    void Start () {
        string fallbackModels  = GameDatabase.GetGameData("FALLBACK_GROUND_TEXTURE");
        // Commas become underscores before a substring test, so model A1,2 matches any entry text
        // containing A1_2.
        if (fallbackModels.Contains(SystemInfo.deviceModel.Replace(',','_'))) {
            gameObject.GetComponent<MeshRenderer>().material = FallbackMaterial;
        }
    }
}
