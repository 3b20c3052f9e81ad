using UnityEngine;

public class ScalePlane : MonoBehaviour
{
	public float zoomAmount = 10;
	void Update()
	{
		// So that neither the near plane nor the far plane are rendered 
		Camera cam = Camera.main;
		// The plane sits 10 units past the near clip plane, and zoomAmount further, along the camera's forward direction.
		float dist = cam.nearClipPlane + 10;

		Vector3 point = cam.transform.position + cam.transform.forward * (dist + zoomAmount);
		this.transform.position = point;
		this.transform.LookAt (cam.transform);
		this.transform.Rotate (90, 0, 0);
		// A Unity plane is 10 units wide, hence the division by 10; 60° FOV at dist 10.3 gives a
		// height of about 1.19 and width of 1.19 × aspect.
		float scaleHeight = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * dist * 2 / 10;
		this.transform.localScale = new Vector3(scaleHeight*cam.aspect, 1, scaleHeight);
	}
}
