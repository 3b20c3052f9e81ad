using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIMatchRecapLoader : MonoBehaviour
{
    [SerializeField] private Text resultText;
    [SerializeField] private Image loadingBar;

    // Shows the match result while the bar fills over the given seconds, until the recap loads.
    public void Setup(float seconds, string result)
    {
        gameObject.SetActive(true);
        resultText.text = result;
        loadingBar.fillAmount = 0;
        StartCoroutine(Fill(seconds));
    }

    IEnumerator Fill(float seconds)
    {
        float time = 0;
        while (time < seconds)
        {
            time += Time.deltaTime;
            loadingBar.fillAmount = Mathf.Clamp01(time / seconds);
            yield return null;
        }
    }
}
