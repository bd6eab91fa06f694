/*
 * Builds the room browser and creates or joins Photon rooms. UpdateServerList makes one
 * ServerButton per listed room. The settings methods store the map, mode, player cap and prop and
 * vehicle limits, and CreateServer packs them into custom room properties. Joining goes through
 * ConnectRoom, FindGame or the password panel. After a join, OnJoinedRoom loads the scene named by
 * the room's Map property.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

public class ServerList : MonoBehaviour
{
    public Transform button_parent;
    public GameObject server_button;
    public ServerCreateSetup server_create_setup;
    public GameObject password_panel;
    public InputField check_password_input_field;
    public InputField find_server_input_field;
    /// <summary>
    /// Holds the buttons from the last UpdateServerList, so the next call can destroy them and no
    /// stale rooms remain.
    /// </summary>
    private List<GameObject> buttons_list = new List<GameObject>();
    /// <summary>
    /// max_props and max_vehicles are the clamp bounds. current_props and current_vehicles hold the
    /// clamped values that CreateServer sends.
    /// </summary>
    private int max_props = 700;
    private int max_vehicles = 200;
    private string map = "Desert";
    private int max_players = 4;
    private int current_props = 400;
    private int current_vehicles = 50;
    private string current_password;
    private string current_server_name;
    private int gamemode;

    public void UpdateServerList()
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();

        foreach (GameObject button in buttons_list)
        {
            // The null check skips buttons that Unity has already destroyed, for example together
            // with their parent.
            if (button != null) Destroy(button);
        }
        buttons_list.Clear();

        foreach (RoomInfo room in rooms)
        {
            GameObject sbutton = Instantiate(server_button);
            buttons_list.Add(sbutton);
            sbutton.transform.SetParent(button_parent);
            // SetParent keeps world position by default, so local scale and position are reset to
            // fit the button under button_parent.
            sbutton.transform.localScale = new Vector3(1f, 1f, 1f);
            sbutton.transform.localPosition = new Vector3(0f, 0f, 0f);
            sbutton.GetComponent<ServerButton>().SetupInfo(room, this);
        }
    }

    public void ConnectRoom(string name)
    {
        PhotonNetwork.JoinRoom(name);
    }

    void OnJoinedRoom()
    {
        // Rooms made by CreateServer always carry Map, so everyone who joins loads the same scene.
        PhotonNetwork.LoadLevel((string)PhotonNetwork.room.customProperties["Map"]);
    }

    public void CreateServer()
    {
        RoomOptions opt = new RoomOptions();
        opt.maxPlayers = (byte)max_players;
        opt.customRoomProperties = new Hashtable();
        opt.customRoomProperties.Add("Map", map);
        opt.customRoomProperties.Add("GameMode", gamemode);
        opt.customRoomProperties.Add("MaxProps", current_props);
        opt.customRoomProperties.Add("MaxVehicles", current_vehicles);
        opt.customRoomProperties.Add("PropsCount", 0);
        opt.customRoomProperties.Add("VehiclesCount", 0);
        // Password is added only when one is typed. Its presence is what FindGame uses to tell
        // that a room is protected.
        if (server_create_setup.password_input_field.text != string.Empty)
        {
            opt.customRoomProperties.Add("Password", server_create_setup.password_input_field.text);
        }
        // Only these keys appear in the lobby room list. Password must be here for FindGame to
        // read it from RoomInfo.
        opt.customRoomPropertiesForLobby = new string[] { "Map", "GameMode", "Password" };
        // An empty name becomes something like "Room 4821". Integer Random.Range excludes its max,
        // so the suffix runs from 1 to 9999.
        string name = server_create_setup.server_name_input_field.text == string.Empty ? "Room " + UnityEngine.Random.Range(1, 10000) : server_create_setup.server_name_input_field.text;
        PhotonNetwork.CreateRoom(name, opt, TypedLobby.Default);
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // The code is read from the first element's text before comparing. Failures other than a
        // full room are ignored.
        if (int.Parse(codeAndMsg[0].ToString()) == ErrorCode.GameFull)
        {
            AndroidToast.ShowToastNotification(Localization.Instance.GetWord("ServerFull"), 1);
        }
    }

    #region SETTINGS METHODS
    public void SetMap(int number)
    {
        // Indexes 0 to 4 select a scene name, and any other value keeps the previous map.
        switch (number)
        {
            case 0:
                map = "Desert";
                break;
            case 1:
                map = "Moon";
                break;
            case 2:
                map = "Space";
                break;
            case 3:
                map = "Gridsand";
                break;
            case 4:
                map = "Gridgrass";
                break;
        }
    }
    public void SetMap(string name)
    {
        map = name;
    }
    public void SetMode(int i)
    {
        gamemode = i;
    }
    public void SetMaxProps(string text)
    {
        int props;
        // Empty or non-numeric text keeps the last valid count.
        if (!int.TryParse(text, out props))
        {
            server_create_setup.max_props_input_field.text = current_props.ToString();
            return;
        }
        // With a limit of 700, typing 900 rewrites the field to 700 and stores 700. Typing -5
        // becomes 0.
        if (props > max_props)
        {
            server_create_setup.max_props_input_field.text = max_props.ToString();
            props = max_props;
        }
        if (props < 0)
        {
            server_create_setup.max_props_input_field.text = "0";
            props = 0;
        }
        current_props = props;
    }

    public void SetMaxVehicles(string text)
    {
        int vehi;
        // Empty or non-numeric text keeps the last valid count.
        if (!int.TryParse(text, out vehi))
        {
            server_create_setup.max_vehicles_input_field.text = current_vehicles.ToString();
            return;
        }
        // This is the same clamp as SetMaxProps, bounded to 0 through 200.
        if (vehi > max_vehicles)
        {
            server_create_setup.max_vehicles_input_field.text = max_vehicles.ToString();
            vehi = max_vehicles;
        }
        if (vehi < 0)
        {
            server_create_setup.max_vehicles_input_field.text = "0";
            vehi = 0;
        }
        current_vehicles = vehi;
    }

    public void SetMaxPlayers(int i)
    {
        // Indexes 0 to 3 give 2, 4, 8 or 12 players. Other values keep the current cap, which
        // starts at 4.
        switch (i)
        {
            case 0:
                max_players = 2;
                break;
            case 1:
                max_players = 4;
                break;
            case 2:
                max_players = 8;
                break;
            case 3:
                max_players = 12;
                break;
        }
    }

    #endregion

    public void ActivePasswordPanel(string password, string server_name)
    {
        // Remembers the expected password and room for CheckPassword, and clears the input so an
        // earlier attempt is not shown.
        current_password = password;
        current_server_name = server_name;
        check_password_input_field.text = string.Empty;
        password_panel.SetActive(true);
    }

    public void FindGame()
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        // Room names must match the typed text exactly. A protected match opens the password
        // panel, an open match is joined, and no match does nothing.
        for (var i = 0; i < rooms.Length; i++)
        {
            if (rooms[i].name == find_server_input_field.text)
            {
                if (rooms[i].customProperties.ContainsKey("Password"))
                {
                    string password = (string)rooms[i].customProperties["Password"];
                    ActivePasswordPanel(password, rooms[i].name);
                }
                else
                {
                    PhotonNetwork.JoinRoom(find_server_input_field.text);
                }
            }
        }
    }

    public void CheckPassword()
    {
        // A wrong entry does nothing, and the panel stays open.
        if (current_password == check_password_input_field.text)
        {
            PhotonNetwork.JoinRoom(current_server_name);
        }
    }

    /// <summary>
    /// Groups the creation form's fields so they serialize as one block in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ServerCreateSetup
    {
        public InputField server_name_input_field;
        public InputField max_props_input_field;
        public InputField max_vehicles_input_field;
        public InputField password_input_field;
    }
}
