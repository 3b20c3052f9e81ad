/*
 * Shows or hides this dialog by toggling its own GameObject; HelpRateBad hides it and asks the
 * settings panel to show the bug report dialog.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;

public class RateBadScreen : MonoBehaviour
{
    public SettingsPanel settingsPanel;
	
	public void HelpRateBad () {
        CloseRateBadDialog();
        settingsPanel.ShowBugReportDialog(true);
    }

    public void OpenRateBadDialog()
    {
        gameObject.SetActive(true);
    }

    public void CloseRateBadDialog()
    {
        gameObject.SetActive(false);
    }

}
