/*
 * An invisible Text that builds no mesh yet returns true for every raycast, so it still catches
 * pointer input.
 */
using UnityEngine;
using UnityEngine.UI;

public class Touchable : Text {
	
	public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
		return true;
	}
	protected override void OnPopulateMesh(Mesh m)
	{
		
	}
}
