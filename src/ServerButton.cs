using UnityEngine;
using UnityEngine.UI;

public class ServerButton : MonoBehaviour
{
	/// <summary>
	/// Shows the room's name, map and players; a click joins it, or opens the password panel
	/// when the room has a password.
	/// </summary>
	public void SetupInfo(RoomInfo room, ServerList list)
	{
		var text = GetComponentsInChildren<Text> ();
		text [0].text = room.name;
		text [1].text = (string)room.customProperties ["Map"];
		text [2].text = room.playerCount + "/" + room.maxPlayers;
		GetComponent<Button> ().onClick.AddListener (() => {
			if (room.customProperties.ContainsKey ("Password")) {
				list.ActivePasswordPanel ((string)room.customProperties ["Password"], room.name);
			} else {
				list.ConnectRoom (room.name);
			}
		});
	}
}
