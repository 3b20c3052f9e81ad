/*
 * Shows and hides one pause panel from UI callbacks, and gives other code a static handle to a
 * scene instance that is looked up on first use and cached.
 */
using UnityEngine;

namespace GameUI
{
    public class UIPauseButton : MonoBehaviour
    {
        [SerializeField] private GameObject pausePanel;

        private static UIPauseButton instance;
        public static UIPauseButton Instance
        {
            get
            {
                if (instance == null)
                {
                    // The search runs only while the cache is null, so it repeats after the
                    // instance is destroyed and finds nothing when no component exists in the
                    // scene.
                    instance = FindObjectOfType<UIPauseButton>();
                }
                return instance;
            }
        }

        public void TogglePanel()
        {
            pausePanel.SetActive(!pausePanel.activeSelf);
        }

        public void HidePanel()
        {
            pausePanel.SetActive(false);
        }
    }
}
