/*
 * Smooths remote copies of a hero. The owner streams its position and yaw on every serialization,
 * and other clients move toward a predicted point instead of jumping to each update.
 */
using UnityEngine;

public class HeroView : Photon.MonoBehaviour
{
	Transform mTransform;
	CharacterController mController;
	float lastSync;
	float syncTime = 0f;
	float syncDelay = 0f;
	Vector3 startPosSync = Vector3.zero;
	Vector3 targetPosSync = Vector3.zero;
	Vector3 targetRotSync = Vector3.zero;
	public float maxDifference = 10.0f;

	void Awake () {
		mTransform = transform;
		mController = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!photonView.isMine) 
		{
			MoveSync();
		}
	}

	/// <summary>
	/// Values are read in the same order they are written. syncDelay is the time since the previous
	/// packet. An error larger than maxDifference snaps straight to the received position, and the
	/// target is pushed past that position by the error times syncDelay.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		Vector3 myPos = Vector3.zero;

		if (stream.isWriting) {
			stream.SendNext(mTransform.position);
			stream.SendNext(mTransform.eulerAngles.y);
		} else {
			syncTime = 0f;
			syncDelay = Time.time - lastSync;
			lastSync = Time.time;
			
			myPos = (Vector3) stream.ReceiveNext();
			targetRotSync.y = (float)stream.ReceiveNext();
			startPosSync = transform.position;
			
			Vector3 diff = myPos - startPosSync;
			if (diff.magnitude > maxDifference) {
				mTransform.position = myPos;
				startPosSync = myPos;
			}
			Vector3 dir = diff * syncDelay;
			targetPosSync = myPos + dir;
		}
	}
	

	/// <summary>
	/// The lerp reaches the target after one packet interval, and movement goes through the
	/// CharacterController so collisions still apply.
	/// </summary>
	void MoveSync() {
		syncTime += Time.deltaTime;

		Vector3 dis = Vector3.Lerp(startPosSync, targetPosSync, syncTime/syncDelay);
		mController.Move(dis - mTransform.position);
		mTransform.eulerAngles = ExtensionMethods.AngleLerp(mTransform.eulerAngles, targetRotSync, Time.deltaTime * 10);
	}
}
