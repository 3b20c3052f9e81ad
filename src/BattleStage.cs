/*
 * A plain serializable record of a battle stage's id, title, description and sprite.
 */
using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class BattleStage {
	#region FIELDS
	public int id;
	public string title;
	public string description;
	public Sprite sprite;
	#endregion
}
