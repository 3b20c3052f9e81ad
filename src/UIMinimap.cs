using UnityEngine;
using UnityEngine.Serialization;

public class UIMinimap : MonoBehaviour
{
	private Transform playerTransform;	//reference to player's transform
	public Transform[] otherPlayers = new Transform[3];

	public RectTransform playerMarker; //this is this player's RectTransform in the ui
	public RectTransform[] otherPlayersMarker; //this is the other player's RectTransform in the ui

	private Transform reservedPlayer;

	public Vector2 mapSize; //this is the size of the current map image file
	public Vector2 sceneSize; //this is the equivalent size of your map to the actual 3D scene

	void Update()
	{	
		//We account for the player transform being null
		if (playerTransform)
		{
			Vector2 mapPos = GetMapPos(playerTransform.position);
			playerMarker.localPosition = mapPos;

			Vector3 pEulerAngles = playerMarker.localEulerAngles;
			// World yaw around y becomes the marker's z rotation in the flat UI.
			pEulerAngles.z = playerTransform.localEulerAngles.y;
			playerMarker.localEulerAngles = pEulerAngles;
		}

		//We're going to loop through all the other players
		for (int i = 0; i < 3; i++)
		{
			//Fill an emptied slot with the reserved player, if there is one
			if (IsNullOrDestroyed(otherPlayers[i]) && !IsNullOrDestroyed(reservedPlayer))
			{
				otherPlayers[i] = reservedPlayer;
				reservedPlayer = null;
			}
			// Unity's overloaded != treats destroyed transforms as null, so they are skipped.
			if (otherPlayers[i] != null)
			{
				//Basically do the same as I did for the player
				Vector2 mapPos = GetMapPos(otherPlayers[i].position);
				// otherPlayersMarker needs at least three entries, one per slot.
				otherPlayersMarker[i].localPosition = mapPos;

				Vector3 ePlayerAngles = otherPlayersMarker[i].localEulerAngles;
				ePlayerAngles.z = otherPlayers[i].localEulerAngles.y;
				otherPlayersMarker[i].localEulerAngles = ePlayerAngles;
			}
		}
	}

	//returns the marker position for where the player is relative to 3D scene
	public Vector2 GetMapPos(Vector3 pos)
	{
		//This method accounts for the scale of the scene size compared to the image of the minimap 
		//In case we want to change the scale later
		float scaleSizeX = mapSize.x / sceneSize.x;
		// Map y pairs with scene z, the ground plane. With mapSize.x 200 and sceneSize.x 400, the
		// scale is 0.5, so world x 100 lands at marker x 50. sceneSize components must be nonzero.
		float scaleSizeZ = mapSize.y / sceneSize.y;
		return new Vector2(pos.x * scaleSizeX, pos.z * scaleSizeZ);
	}

	//Add the player to the minimap
	public void SetPlayerTransform(Transform player)
	{
		playerTransform = player;
	}

	//Adds other player to the minimap
	public void AssignMarker(Transform player)
	{
		//We will only allow up to 3 other players (not including playerTransform)
		for (int i = 0; i < 3; i++)
		{
			//Look for the first null space in our array
			if (IsNullOrDestroyed(otherPlayers[i]))
			{
				//assign our players to our array
				otherPlayers[i] = player;
				return; //No need to reserve the player, because a space was found
			}
		}
		// There is only one reserve slot, so a later overflow player replaces an earlier reserved
		// one.
		reservedPlayer = player;
	}

	private bool IsNullOrDestroyed(System.Object obj)
	{
		// Casting to System.Object bypasses Unity's == overload. Equals(null) still reports
		// destroyed Unity objects as null.
		return object.ReferenceEquals(obj, null) || obj.Equals(null);
	}
}
