using UnityEngine;
using UnityEngine.UI;

public class PlayerListButton : MonoBehaviour
{
	/// <summary>
	/// Shows the player's name; the kick button asks the list to kick this player and is hidden
	/// on the master's own row.
	/// </summary>
	public void Setup(string player_name, bool is_master, PlayerList list)
	{
		GetComponentInChildren<Text> ().text = player_name;
		Button kick = GetComponentInChildren<Button> ();
		kick.gameObject.SetActive (!is_master);
		kick.onClick.AddListener (() => list.Kick (player_name));
	}
}
