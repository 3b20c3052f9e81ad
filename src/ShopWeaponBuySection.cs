/*
 * Unity component holding a private Item reference and no per-frame logic.
 */
using UnityEngine;

public class ShopWeaponBuySection : MonoBehaviour {
    private Item _item;

	void Start () {
       

    }

    void Update () {
	
	}
}
