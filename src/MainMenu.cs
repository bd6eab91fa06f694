/*
 * Switches the menu screens and starts the Photon connection. Connect hides the main menu and sets
 * connecting_process. When the lobby is joined, OnJoinedLobby replaces the connecting screen with
 * the multiplayer panel and shows an interstitial through the Relakma component. A Photon
 * disconnect returns every panel to the main menu.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public GameObject main_menu;
    public GameObject multiplayer_panel;
    public GameObject connect;
    public GameObject shop;

    private bool connecting_process;
    private Relakma reklama;

    #region MONOBEHAVIOUR METHODS
    void Awake()
    {
        // Relakma must sit on the same GameObject, because Connect and OnJoinedLobby call into it.
        reklama = GetComponent<Relakma>();
    }
    #endregion

    public void Connect()
    {
        PhotonNetwork.logLevel = PhotonLogLevel.Informational;
        PhotonNetwork.ConnectUsingSettings(Application.version);
        connecting_process = true;
        main_menu.SetActive(false);
        // A client already in a lobby shows the multiplayer panel at once instead of waiting on
        // the connecting screen.
        if (PhotonNetwork.insideLobby)
        {
            multiplayer_panel.SetActive(true);
            reklama.ShowInterstitial();
            return;
        }
        connect.SetActive(true);
    }
    #region PHOTON
    void OnDisconnectedFromPhoton()
    {
        multiplayer_panel.SetActive(false);
        connect.SetActive(false);
        main_menu.SetActive(true);
        shop.SetActive(false);
    }
    #endregion
    /// <summary>
    /// The menu and the shop are shown exclusively: true shows the shop, false shows the menu.
    /// </summary>
    public void ActiveShop(bool active)
    {
        main_menu.SetActive(!active);
        shop.SetActive(active);
    }


    private void OnJoinedLobby()
    {
        // Lobby joins that did not start from Connect leave the screens unchanged.
        if (connecting_process)
        {
            multiplayer_panel.SetActive(true);
            connect.SetActive(false);
            reklama.ShowInterstitial();
        }
    }
    #region BUTTONS
    public void QuitGame()
    {
        Application.Quit();
    }
    public void OpenVk()
    {
        Application.OpenURL("http://vk.com/sample_studio");
    }
    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("https://policy.example/Privacy-policy/");
    }
    #endregion

    public void ShowToastMessage(string message)
    {
        GlobalCommand.ShowMessageToast(message);
    }
}
