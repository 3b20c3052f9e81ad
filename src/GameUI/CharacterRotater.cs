using UnityEngine;

namespace GameUI
{
    public class CharacterRotater : MonoBehaviour
    {
        [SerializeField] private float rotationSpeed = 30f;

        // Turns the preview model about its vertical axis while enabled.
        void Update()
        {
            transform.Rotate(0, rotationSpeed * Time.deltaTime, 0);
        }
    }
}
