using UnityEngine;

/// <summary>
/// Turns the object to match the camera's rotation instead of pointing at its position, so all
/// billboards stay parallel to the view plane.
/// </summary>
public class CameraFacingBillboard : MonoBehaviour
{
    // We need to know which camera we are actually facing so that we face the correct camera.
    public Camera m_Camera;

    /// <summary>
    /// Resolved only once. If no HeroCamera exists at Awake, the field stays empty and the
    /// billboard never turns.
    /// </summary>
    private void Awake()
    {

        if (!m_Camera && HeroCamera.Instance != null)
        {
            m_Camera = HeroCamera.Instance.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// Runs in LateUpdate so it uses the camera rotation after this frame's movement.
    /// </summary>
    void LateUpdate()
    {
        // We are testing if our camera is set and if it is we use it for our direction vector calculation.
        // If we do not have a camera we do nothing as to avoid errors.
        if (m_Camera)
        {
            // Face position
            // A quaternion multiplied by a vector is a specific operation (it's not like multiplying two numbers)
            // It's the operation that is used to apply a rotation to a vector
            // forward is z+ and up is y+
            transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward, m_Camera.transform.rotation * Vector3.up);
        }
    }
}
