/*
 * Builds the room's player panel and relays kicks. UpdatePlayerList fills in the room name, the
 * player count and one button per connected player. Each button is handed this object so it can
 * call Kick. Kick works only on the master client and sends an RPC to every other client. The
 * client whose player name matches shows a notice, waits a second, leaves the room and loads the
 * main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PlayerList : Photon.MonoBehaviour
{
    public GameObject player_button;
    [HideInInspector] public GUIManager gui_manager;

    /*PRIVATE VARIABLES*/
    private List<GameObject> player_list_buttons = new List<GameObject>();

    #region GAME_METHODS
    void Start()
    {
    }

    public void UpdatePlayerList()
    {
        /*Update count players and room name*/
        gui_manager.players_list_setup.room_name.text = PhotonNetwork.room.name;
        // Shown as current over maximum: 3 players in an 8-slot room gives "3/8".
        gui_manager.players_list_setup.players_count.text = PhotonNetwork.room.playerCount + "/" + PhotonNetwork.room.maxPlayers;

        /*Destroy old list*/
        foreach (GameObject obj in player_list_buttons)
        {
            if (obj != null)
            {
                // Buttons from the previous call are removed before new ones are created, so
                // repeated calls do not pile up copies in the list.
                Destroy(obj);
            }
        }

        /*Players list*/
        for(int i = 0; i < PhotonNetwork.playerList.Length; ++i)
        {
            PhotonPlayer player = PhotonNetwork.playerList [i];
            GameObject new_player = Instantiate(player_button);
            player_list_buttons.Add(new_player);
            new_player.transform.SetParent(gui_manager.players_list_setup.root_list);
            // SetParent keeps the world transform by default, so scale and position are reset to
            // fit the list layout.
            new_player.transform.localScale = Vector3.one;
            new_player.transform.localPosition = Vector3.zero;
            new_player.GetComponent<PlayerListButton>().Setup(player.name, player.isMasterClient, this);
        }
    }

  	void Update()
    {
    }
    
    public void Kick(string player_name)
    {
        if (PhotonNetwork.isMasterClient == true)
        {
            photonView.RPC("KickPlayer", PhotonTargets.Others, player_name);
        }
    }

    [PunRPC]
    void KickPlayer(string player_name, PhotonMessageInfo info)
    {
        // Only the master client may kick, as Kick sends it.
        if (PhotonNetwork.playerName == player_name && info.sender.isMasterClient)
        {
            StartCoroutine(StartKick());
        }
    }

    #endregion
    
    IEnumerator StartKick()
    {
        gui_manager.kick_text_panel.SetActive(true);
        yield return new WaitForSeconds(1f);
        PhotonNetwork.LeaveRoom();
        Application.LoadLevel("MainMenu");
    }
}
