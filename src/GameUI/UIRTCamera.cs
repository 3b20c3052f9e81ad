using UnityEngine;

namespace GameUI
{
    // The camera that renders the hero preview into the inventory's RawImages; shown and hidden with its GameObject.
    public class UIRTCamera : MonoBehaviour
    {
    }
}
