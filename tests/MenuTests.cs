/*
 * Drives the main menu scenes through the GameTest helpers (Menu, Lobby, Click, Edit, Shown, Run)
 * and checks what each screen shows, what it stores in PlayerPrefs, ObscuredPrefs and files, and
 * what Photon rooms it creates or joins. Each test starts from a fresh menu or lobby. Some tests
 * call Menu again partway through to reload the scene and check that names, settings, language and
 * balance survive the reload. Several checks only hold after Run, because connecting, signing in,
 * deleting a save and loading a level finish on later frames.
 */
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void Connect_shows_the_lobby_and_disconnecting_brings_the_menu_back()
    {
        Menu();
        Click("ShopButton");
        Assert.True(Shown("ShopPanel"));
        Assert.False(Shown("MainPanel"));
        Click("CloseShop");
        Assert.True(Shown("MainPanel"));

        Click("PlayButton");
        Assert.True(Shown("MultiplayerPanel"));
        Assert.False(Shown("ConnectPanel"));
        // Disconnecting is expected to bring the main panel back only after Run lets the
        // disconnect callback reach the menu.
        PhotonNetwork.Disconnect();
        Run();
        Assert.True(Shown("MainPanel"));
        Assert.False(Shown("MultiplayerPanel"));
    }

    [Fact]
    public void A_new_player_gets_a_stored_name_and_an_edited_name_comes_back()
    {
        Menu();
        // With no stored name, the menu generates one beginning with "Player" and saves it under
        // the NameTest key.
        string name = Get<InputField>("NickName").text;
        Assert.StartsWith("Player", name);
        Assert.Equal(name, PlayerPrefs.GetString("NameTest"));

        Edit("NickName", "Ann");
        Assert.Equal("Ann", PhotonNetwork.playerName);
        // Clearing the Photon name before reloading shows that the reload restores "Ann" from
        // storage, not from the still-connected session.
        PhotonNetwork.playerName = "";
        Menu();
        Assert.Equal("Ann", Get<InputField>("NickName").text);
        Assert.Equal("Ann", PhotonNetwork.playerName);
    }

    [Fact]
    public void A_created_room_carries_the_chosen_settings_and_loads_its_map()
    {
        Lobby();
        Edit("ServerName", "R1");
        Edit("MaxProps", "10");
        Edit("MaxVehicles", "3");
        Edit("ServerPassword", "pw");
        // Dropdown indices are expected to map as follows: map 1 gives Moon, mode 3 gives
        // Adventure, and max players 2 gives eight players.
        Get<Dropdown>("Map").value = 1;
        Get<Dropdown>("Mode").value = 3;
        Get<Dropdown>("MaxPlayers").value = 2;
        Click("Create");

        Room room = PhotonNetwork.room;
        Assert.Equal("R1", room.name);
        Assert.Equal(8, room.maxPlayers);
        Assert.Equal(RoomProperties.GameMode.Adventure, RoomProperties.GetGameMode());
        // The room's custom properties are read in a fixed key order so that one array comparison
        // checks the map, both typed limits, both counts and the password.
        Assert.Equal(new object[] { "Moon", 10, 3, 4, 1, "pw" }, new[] { "Map", "MaxProps", "MaxVehicles", "PropsCount", "VehiclesCount", "Password" }.Select(k => room.customProperties[k]));
        Assert.Equal("Moon", Application.loadedLevelName);
    }

    [Fact]
    public void An_unnamed_room_is_numbered_and_limits_are_clamped()
    {
        Lobby();
        Edit("MaxProps", "900");
        Edit("MaxVehicles", "-5");
        // The limit fields clamp as they are edited, keeping values in 0..700: 900 becomes 700 and
        // -5 becomes 0.
        Assert.Equal("700", Get<InputField>("MaxProps").text);
        Assert.Equal("0", Get<InputField>("MaxVehicles").text);
        Click("Create");
        // With the server name left empty, the room is named "Room " followed by digits.
        Assert.Matches("^Room [0-9]+$", PhotonNetwork.room.name);
        Assert.Equal(new object[] { 700, 0 }, new[] { "MaxProps", "MaxVehicles" }.Select(k => PhotonNetwork.room.customProperties[k]));
        // With no password typed, the Password property is null rather than empty.
        Assert.Null(PhotonNetwork.room.customProperties["Password"]);
    }

    [Fact]
    public void The_server_list_joins_open_rooms_and_asks_for_passwords()
    {
        Lobby();
        OtherRoom("Open", 4);
        OtherRoom("Locked", 4, "123");
        Click("Refresh");
        // After two refreshes there are still exactly two buttons, so refreshing again replaces
        // the list instead of appending to it.
        Click("Refresh");
        var buttons = Find("ServerContent").GetComponentsInChildren<ServerButton>();
        Assert.Equal(2, buttons.Length);
        // The buttons follow the order in which the rooms were added, and each one shows the name,
        // the map and the players as "current/max".
        Assert.Equal(new[] { "Locked", "Gridsand", "1/4" }, buttons[1].GetComponentsInChildren<Text>().Select(t => t.text));

        buttons[1].GetComponent<Button>().onClick.Invoke();
        Assert.True(Shown("PasswordPanel"));
        Edit("CheckPassword", "bad");
        Click("Join");
        // A wrong password leaves the player outside any room, while the open room needs no
        // password and joins straight away.
        Assert.Null(PhotonNetwork.room);
        buttons[0].GetComponent<Button>().onClick.Invoke();
        Run();
        Assert.Equal("Open", PhotonNetwork.room.name);
        Assert.Equal("Gridsand", Application.loadedLevelName);
    }

    [Fact]
    public void Find_game_asks_a_locked_rooms_password_and_a_full_room_shows_a_toast()
    {
        Lobby();
        OtherRoom("Full", 1);
        OtherRoom("Locked", 4, "123");
        Edit("FindName", "Full");
        // A room with a maximum of one player counts as full, so Find logs a toast and joins
        // nothing.
        string log = Output(() => { Click("Find"); });
        Assert.Contains("Toast: The server is full", log);
        Assert.Null(PhotonNetwork.room);
        Edit("FindName", "Locked");
        Click("Find");
        Assert.True(Shown("PasswordPanel"));
        Edit("CheckPassword", "123");
        Click("Join");
        Assert.Equal("Locked", PhotonNetwork.room.name);
    }

    [Fact]
    public void A_save_in_the_menu_starts_a_server_on_its_map_or_is_deleted()
    {
        Directory.CreateDirectory("Assets/SavePc");
        File.WriteAllText("Assets/SavePc/old.xml", "<Moon />");
        File.WriteAllText("Assets/SavePc/base.xml", "<Space />");
        Lobby();
        var buttons = Find("SavesContent").GetComponentsInChildren<LoadButton>();
        // The buttons are sorted because file enumeration order is not fixed. Each label is the
        // file name without its extension plus the root element name read from the XML, so old.xml
        // holding <Moon /> shows "old Moon".
        Assert.Equal(new[] { "base Space", "old Moon" }, buttons.Select(b => string.Join(" ", b.GetComponentsInChildren<Text>().Select(t => t.text))).OrderBy(s => s));

        // The second Button inside a LoadButton deletes its save. The list is rebuilt after Run,
        // leaving one entry.
        buttons.First(b => b.save_name == "old").GetComponentsInChildren<Button>()[1].onClick.Invoke();
        Run();
        Assert.False(File.Exists("Assets/SavePc/old.xml"));
        Assert.Single(Find("SavesContent").GetComponentsInChildren<LoadButton>());

        Find("SavesContent").GetComponentInChildren<Button>().onClick.Invoke();
        // Loading a save first stores its file name in SaveFile, and the level named by its root
        // element then loads on the next Run.
        Assert.Equal("base.xml", PlayerPrefs.GetString("SaveFile"));
        Run();
        Assert.Equal("Space", Application.loadedLevelName);
    }

    [Fact]
    public void Settings_set_quality_and_toggles_that_persist_until_defaults()
    {
        Menu();
        Get<Dropdown>("Graphic").value = 2;
        // Graphic index 2 is expected to select quality level 5, and turning the shadow toggle on
        // gives the directional light soft shadows.
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Get<Toggle>("FpsToggle").isOn = true;
        Get<Toggle>("ShadowToggle").isOn = true;
        Get<Toggle>("ScreenShotToggle").isOn = true;
        Get<Slider>("Sensitivity").value = 1.5f;
        Assert.Equal(LightShadows.Soft, Get<Light>("Directional Light").shadows);

        // Reloading the menu checks that every changed control is restored from storage.
        Menu();
        Assert.Equal(2, Get<Dropdown>("Graphic").value);
        Assert.True(Shown("FpsMeter") && Shown("ScreenShot") && Get<Toggle>("ShadowToggle").isOn);
        Assert.Equal(1.5f, GlobalSettings.sensitivity);

        Click("Defaults");
        // Defaults resets quality to level 4 and sensitivity to 0.9, compared to three decimals.
        // It hides the FPS meter and screenshot button, turns shadows off and writes 0 to the
        // Shadow pref.
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(0.9f, GlobalSettings.sensitivity, 3);
        Assert.False(Shown("FpsMeter") || Shown("ScreenShot"));
        Assert.Equal(LightShadows.None, Get<Light>("Directional Light").shadows);
        Assert.Equal(0, PlayerPrefs.GetInt("Shadow"));
    }

    [Fact]
    public void The_language_cycles_between_russian_and_english_and_is_kept()
    {
        // An English UI culture makes the menu start in English, shown by the "en" flag.
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
        Menu();
        Assert.Equal("Play", TextOf("Play"));
        Assert.Equal("en", Get<Image>("Flag").sprite.name);
        // A key with no translation yields an empty string rather than the key itself.
        Assert.Equal(string.Empty, Localization.Instance.GetWord("NoSuchKey"));

        // Pressing T switches to Russian. Two Language clicks then land back on Russian, so the
        // button cycles between the two languages.
        Engine.PressKey(KeyCode.T);
        Run();
        Assert.Equal("Играть", TextOf("Play"));
        Click("Language");
        Click("Language");
        Assert.Equal("ru", Get<Image>("Flag").sprite.name);
        // The Vk object is shown while Russian is active.
        Assert.True(Shown("Vk"));

        Menu();
        Assert.Equal("Магазин", TextOf("Shop"));
        Click("PlayButton");
        Assert.Equal("Создать сервер", TextOf("CreateServer"));

        // A localized text shown as its scene loads reads the words once they are loaded.
        Engine.RegisterScene("Kick", () =>
        {
            // The Localization component gets an empty text list, so the Kicked text must fetch
            // its own word once the words have loaded.
            Scenes.Obj("Words").AddComponent<Localization>().translate_text = new Text[0];
            Scenes.Obj("Kicked").AddComponent<Text>().gameObject.AddComponent<LocalizationText>();
        });
        Engine.LoadScene("Kick");
        Run();
        Assert.Equal("Вас выгнали с сервера", TextOf("Kicked"));
    }

    [Fact]
    public void Signing_in_shows_the_wallet_balance()
    {
        Menu();
        Run();
        // After one Run, the menu has connected to Google Play and logged in to PlayFab, using the
        // OS user name as the email.
        Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Assert.Equal(System.Environment.UserName, GlobalCommand.email);
        Assert.Equal("0", TextOf("Money"));
        Get<PlayFabLogin>("Menu").AddVirtualCurrency(150);
        Assert.Equal("150", TextOf("Money"));
        // A balance of 150 added through PlayFabLogin still shows after a reload.
        Menu();
        Assert.Equal("150", TextOf("Money"));
    }

    [Fact]
    public void The_shop_selects_free_characters_and_buys_what_the_balance_pays()
    {
        Menu();
        Run();
        var login = Get<PlayFabLogin>("Menu");
        Click("ShopButton");
        Click("BuySelect");
        // Character 0 needs no purchase and is selected straight away.
        Assert.Equal("Selected", TextOf("BuySelectText"));

        Click("Next");
        Assert.True(Shown("Character1") && !Shown("Character0"));
        Assert.True(Shown("PricePanel") && !Shown("BuySelectText"));
        Assert.Equal("100", TextOf("Price"));
        Click("BuySelect");
        // With a balance of 0, buying the 100-priced character 1 adds nothing to the inventory.
        Assert.Empty(login.inventory_items);

        login.AddVirtualCurrency(150);
        Click("BuySelect");
        Assert.Equal(new[] { "character_1" }, login.inventory_items);
        // Buying from a balance of 150 leaves 150 - 100 = 50 and turns the button into Select. A
        // second click stores character 1 in ObscuredPrefs.
        Assert.Equal("50", TextOf("Money"));
        Assert.Equal("Select", TextOf("BuySelectText"));
        Click("BuySelect");
        Assert.Equal(1, ObscuredPrefs.GetInt("CharacterNumber"));

        Click("PacksTab");
        login.AddVirtualCurrency(200);
        Click("BuyPack0");
        // Buying pack 0 with the balance at 250 marks it Purchased, hides its price and leaves no
        // loading indicator.
        Assert.Equal("Purchased", TextOf("PackText"));
        Assert.False(Shown("PackPricePanel"));
        Assert.False(Shown("Loading"));
    }

    [Fact]
    public void Tabs_highlight_the_clicked_button_and_show_one_category()
    {
        Menu();
        Click("ShopButton");
        // The active tab turns (1, 0.8, 0) and every other tab goes back to white.
        var highlight = new Color(1f, 0.8f, 0f);
        Assert.Equal(highlight, Get<Image>("CharactersTab").color);
        Click("PacksTab");
        Assert.Equal(highlight, Get<Image>("PacksTab").color);
        Assert.Equal(Color.white, Get<Image>("CharactersTab").color);
        Assert.True(Shown("PacksPanel") && !Shown("Characters"));
    }

    [Fact]
    public void The_fps_meter_shows_frame_time()
    {
        Menu();
        Get<Toggle>("FpsToggle").isOn = true;
        Run(3f);
        // A frame time of 20 ms is 1000 / 20 = 50 frames per second, printed with one decimal for
        // the milliseconds.
        Assert.Equal("20.0 ms (50 fps)", TextOf("FpsMeter"));
    }

    [Fact]
    public void A_screenshot_is_a_png_of_the_set_size()
    {
        Menu();
        Get<Toggle>("ScreenShotToggle").isOn = true;
        Get<ScreenShoot>("Menu").resWidth = 64;
        Get<ScreenShoot>("Menu").resHeight = 32;
        Click("ScreenShot");
        // The newest file matching the set size is taken, because earlier runs may have left other
        // screenshots in the storage directory.
        byte[] png = File.ReadAllBytes(Directory.GetFiles(GlobalCommand.GetStorageDirectory(), "screen_64x32_*.png", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTimeUtc).Last());
        // The test takes the first four bytes plus the eight bytes from offset 16, where a PNG
        // header stores width and height as big-endian integers. So 64 and 32 appear as 0,0,0,64
        // and 0,0,0,32.
        Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 0, 0, 64, 0, 0, 0, 32 }, png.Take(4).Concat(png.Skip(16).Take(8)));
    }
}
