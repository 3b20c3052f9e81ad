/*
 * Declares an EnhancedScroller cell view with no members of its own.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using DragAndDrop;
using Newtonsoft.Json;

public class WeaponItemCellView : EnhancedScrollerCellView
{
	

}
