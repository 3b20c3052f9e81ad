/*
 * Plain data holder for a party's state: public fields only, with no logic or validation.
 */
using System.Collections.Generic;

public class Party
{
	public long lastPing;

	public string id;

	public int ownerId;

	/// <summary>
	/// Starts null, so a caller must assign a list before adding players.
	/// </summary>
	public List<PartyPlayer> players;

	public float status;

	public long created;

	public long lastServerUpdate;

	public int balance;

	public int size;

	public PartyCharacter character;

	public string mmcId;

	public int matchType;
}
