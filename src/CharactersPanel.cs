/*
 * When the panel is enabled, the top panel is shown only if the lobby hero details window is
 * active, and hidden otherwise.
 */
using UnityEngine;
using GameUI;

public class CharactersPanel : MonoBehaviour
{
    void OnEnable()
    {
        TopPanel.Instance.Show(MenuController.Instance.LobbyHeroDetailsWindow.activeSelf);
    }	
}
