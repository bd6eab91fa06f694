// The engine's part of the game: the scenes (MainMenu and the maps) and the prefabs the scripts
// load by name, built from the project's own components with their UI events wired as a scene
// would wire them. Art is blank: objects have no meshes.
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Aeroplane;
using UnityStandardAssets.Vehicles.Car;

public static class Scenes
{
    /// <summary>
    /// Each map name is registered as its own scene, but all five share one builder, MapScene,
    /// which tells them apart by the loaded level's name.
    /// </summary>
    public static readonly string[] maps = { "Desert", "Moon", "Space", "Gridsand", "Gridgrass" };

    /// <summary>
    /// Registers both scene builders and the named prefabs with the host engine; Program.Main calls
    /// this before it loads any scene.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("MainMenu", MainMenuScene);
        // Only the delegate is passed here, so each map's objects are built from scratch by
        // MapScene every time that map is loaded.
        foreach (string map in maps) Engine.RegisterScene(map, MapScene);
        // Scene builders fetch ServerButton, SaveButton, PlayerButton and Explosion by name
        // through Resources.Load, so those names must be registered here before a scene is loaded.
        Prefabs();
    }

    #region HELPERS
    /// <summary>
    /// Builds one GameObject. The tag is set only when one is given. Parenting keeps local
    /// coordinates (worldPositionStays false), so position is relative to the parent, or the world
    /// origin without one. SetActive runs last, so an inactive object comes out inactive whatever
    /// its parent's state.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, bool active = true, string tag = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Creates a new child object carrying a Text, not a Text on the parent itself; the default
    /// empty text shows nothing until a script writes to it.
    /// </summary>
    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Makes an Image plus Button object. A null click leaves onClick empty, as the player list's
    /// Kick button uses. A caption label, when given, is a child named name + "Text", so the button
    /// itself keeps the bare name that the console host's click command matches.
    /// </summary>
    static Button Btn(string name, GameObject parent, UnityAction click, string text = null)
    {
        var go = Obj(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (click != null) button.onClick.AddListener(click);
        if (text != null) Label(name + "Text", go, text);
        return button;
    }

    /// <summary>
    /// Creates a named child object with a single component of type T and returns the component.
    /// </summary>
    static T Control<T>(string name, GameObject parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Attaches the change listener to onValueChanged, so setting isOn from the console reaches the
    /// handler with the new bool.
    /// </summary>
    static Toggle Tog(string name, GameObject parent, UnityAction<bool> change)
    {
        var toggle = Control<Toggle>(name, parent);
        toggle.onValueChanged.AddListener(change);
        return toggle;
    }

    /// <summary>
    /// The end-edit listener is optional; fields without one, such as ServerName or FindName, are
    /// only read by the script that holds them.
    /// </summary>
    static InputField Field(string name, GameObject parent, UnityAction<string> end_edit = null)
    {
        var field = Control<InputField>(name, parent);
        if (end_edit != null) field.onEndEdit.AddListener(end_edit);
        return field;
    }

    /// <summary>
    /// The listener receives the new option index whenever the dropdown's value changes.
    /// </summary>
    static Dropdown Drop(string name, GameObject parent, UnityAction<int> change)
    {
        var drop = Control<Dropdown>(name, parent);
        drop.onValueChanged.AddListener(change);
        return drop;
    }

    /// <summary>
    /// Camera rigs start inactive and tagged MainCamera, each with a Camera and the follow
    /// component T, which is returned to be stored on VehicleManager.
    /// </summary>
    static T Rig<T>(string name) where T : Component
    {
        var go = Obj(name, null, false, "MainCamera");
        go.AddComponent<Camera>();
        return go.AddComponent<T>();
    }
    #endregion

    /// <summary>
    /// Builds the main menu: one "Menu" object carries every menu script, and the UI objects
    /// created below are handed to those scripts' fields and wired to their methods.
    /// </summary>
    static void MainMenuScene()
    {
        Obj("Main Camera", tag: "MainCamera").AddComponent<Camera>();
        var sun = Obj("Directional Light");
        sun.AddComponent<Light>();
        sun.AddComponent<ShadowHelper>();

        var menu = Obj("Menu");
        menu.AddComponent<Relakma>();
        var main = menu.AddComponent<MainMenu>();
        var localization = menu.AddComponent<Localization>();
        var helper = menu.AddComponent<LocalizationHelper>();
        var nick = menu.AddComponent<NickName>();
        var servers = menu.AddComponent<ServerList>();
        var saves = menu.AddComponent<SavesList>();
        var settings = menu.AddComponent<Settings>();
        var login = menu.AddComponent<PlayFabLogin>();
        var shop = menu.AddComponent<Shop>();
        var shot = menu.AddComponent<ScreenShoot>();

        main.main_menu = Obj("MainPanel", menu);
        var words = new List<Text>();
        // Each entry yields a button named Key + "Button" with that action, plus a child label
        // named Key; the labels are collected so Localization can rewrite them.
        foreach (var entry in new Dictionary<string, UnityAction> { { "Play", main.Connect }, { "Shop", () => main.ActiveShop(true) }, { "Quit", main.QuitGame } })
            words.Add(Label(entry.Key, Btn(entry.Key + "Button", main.main_menu, entry.Value).gameObject));
        Btn("Privacy", main.main_menu, main.OpenPrivacyPolicy);
        Btn("Language", main.main_menu, helper.NextLanguage);
        helper.image = Obj("Flag", main.main_menu).AddComponent<Image>();
        // Two flag sprites, ru and en, which LocalizationHelper shows on the Flag image.
        helper.country_images = new[] { new Sprite { name = "ru" }, new Sprite { name = "en" } };
        helper.vk_icon = Btn("Vk", main.main_menu, main.OpenVk).gameObject;
        // The Vk button exists but starts hidden.
        helper.vk_icon.SetActive(false);
        // SetName runs on end edit, which the console host triggers right after assigning the
        // text.
        nick.nick_name = Field("NickName", main.main_menu, nick.SetName);
        localization.translate_text = words.ToArray();

        var settings_panel = Obj("SettingsPanel", main.main_menu);
        settings.graphic_drop_down = Drop("Graphic", settings_panel, settings.SetGraphic);
        settings.sensitivity_slider = Control<Slider>("Sensitivity", settings_panel);
        // Slider minValue stays at its default of 0, so sensitivity runs from 0 to 2.
        settings.sensitivity_slider.maxValue = 2f;
        settings.sensitivity_slider.onValueChanged.AddListener(settings.SetSensitivity);
        // The FPS readout starts inactive and is parented to Menu rather than the settings panel;
        // FpsToggle drives it and it refreshes every 0.5 s.
        settings.fps_meter = Obj("FpsMeter", menu, false);
        settings.fps_meter.AddComponent<Text>();
        settings.fps_meter.AddComponent<FpsDisplay>().interval = 0.5f;
        settings.fps_meter_toogle = Tog("FpsToggle", settings_panel, settings.ActiveFpsMeter);
        settings.shadow_toogle = Tog("ShadowToggle", settings_panel, settings.ActiveShadow);
        // The screenshot button is hidden until ScreenShotToggle turns it on through
        // ActiveSceenShot.
        settings.screen_shot_button = Btn("ScreenShot", menu, shot.TakeScreenShot).gameObject;
        settings.screen_shot_button.SetActive(false);
        settings.screen_shot_toogle = Tog("ScreenShotToggle", settings_panel, settings.ActiveSceenShot);
        Btn("Defaults", settings_panel, settings.DefaultSettings);

        // The connect and multiplayer panels start hidden and are shown by MainMenu during
        // Connect.
        main.connect = Obj("ConnectPanel", menu, false);
        Label("Connecting", main.connect, "...");
        var lobby = main.multiplayer_panel = Obj("MultiplayerPanel", menu, false);
        Label("CreateServer", lobby).gameObject.AddComponent<LocalizationText>();
        servers.button_parent = Obj("ServerContent", lobby).transform;
        // The prefab built by the ServerButton registration in Prefabs; ServerList instantiates it
        // under ServerContent.
        servers.server_button = Resources.Load<GameObject>("ServerButton");
        Btn("Refresh", lobby, servers.UpdateServerList);
        // Only MaxProps and MaxVehicles report edits as they end; the name and password fields are
        // read from this setup later.
        servers.server_create_setup = new ServerList.ServerCreateSetup
        {
            server_name_input_field = Field("ServerName", lobby),
            max_props_input_field = Field("MaxProps", lobby, servers.SetMaxProps),
            max_vehicles_input_field = Field("MaxVehicles", lobby, servers.SetMaxVehicles),
            password_input_field = Field("ServerPassword", lobby)
        };
        Drop("Map", lobby, servers.SetMap);
        Drop("Mode", lobby, servers.SetMode);
        // The value is assigned after the listener is attached, so the preset index 1 goes through
        // SetMaxPlayers like a user's choice.
        Drop("MaxPlayers", lobby, servers.SetMaxPlayers).value = 1;
        Btn("Create", lobby, servers.CreateServer);
        servers.find_server_input_field = Field("FindName", lobby);
        Btn("Find", lobby, servers.FindGame);
        // The password panel starts hidden; its Join button sends the typed password to
        // CheckPassword.
        servers.password_panel = Obj("PasswordPanel", lobby, false);
        servers.check_password_input_field = Field("CheckPassword", servers.password_panel);
        Btn("Join", servers.password_panel, servers.CheckPassword);
        // Takes the Button component that the SaveButton prefab adds to its root.
        saves.button = Resources.Load<GameObject>("SaveButton").GetComponent<Button>();
        saves.parent_button = Obj("SavesContent", lobby).transform;

        // The shop panel starts hidden; ActiveShop(true) from ShopButton opens it and CloseShop
        // shuts it.
        var store = main.shop = Obj("ShopPanel", menu, false);
        Btn("CloseShop", store, () => main.ActiveShop(false));
        login.money = Label("Money", store);
        login.load_panel = Obj("Loading", store, false);
        shop.root_character = Obj("Characters", store);
        var packs_panel = Obj("PacksPanel", store, false);
        var category = store.AddComponent<CategoryChange>();
        // Index 0 is the characters page and index 1 the packs page, matching the two tab buttons'
        // ChangeCategory arguments.
        category.category = new[] { shop.root_character, packs_panel };
        var tabs = Obj("Tabs", store);
        tabs.AddComponent<ButtonGroup>().select_button_color = new Color(1f, 0.8f, 0f);
        Btn("CharactersTab", tabs, () => category.ChangeCategory(0));
        Btn("PacksTab", tabs, () => category.ChangeCategory(1));
        // Character0 is free and starts visible; Character1 costs 100 and starts hidden. Their
        // number_skin values 0 and 1 index the two player skins that MakePlayer builds.
        shop.characters = new[]
        {
            new Shop.CharacterShopSetup { name = "Default", ItemId = "character_0", character_type = Shop.CharacterType.Free, number_skin = 0, model = Obj("Character0", shop.root_character) },
            new Shop.CharacterShopSetup { name = "Robot", ItemId = "character_1", character_type = Shop.CharacterType.Buy, number_skin = 1, price = 100, model = Obj("Character1", shop.root_character, false) }
        };
        Btn("Next", shop.root_character, shop.NextCharacter);
        Btn("Previous", shop.root_character, shop.PreviousCharacter);
        shop.buy_select_buttons_character = Btn("BuySelect", shop.root_character, shop.BuyOrSelectCharacter);
        shop.buy_select_text_character = Label("BuySelectText", shop.buy_select_buttons_character.gameObject);
        shop.price_panel_character = Obj("PricePanel", shop.root_character, false);
        shop.price_text_character = Label("Price", shop.price_panel_character);
        // Pack index 0 is both the BuyPack argument and this pack's place in shop.packs.
        var pack = new Shop.PacksShopSetup { ItemId = "pack_0", price = 200, buy_select_buttons = Btn("BuyPack0", packs_panel, () => shop.BuyPack(0)) };
        pack.buy_select_text = Label("PackText", pack.buy_select_buttons.gameObject);
        pack.price_panel = Obj("PackPricePanel", packs_panel);
        pack.price_text = Label("PackPrice", pack.price_panel);
        shop.packs = new[] { pack };
        // Starts with an empty list of owned character ids.
        shop.characters_data = new List<string>();
    }

    /// <summary>
    /// Builds the scene for whichever map is loading: physics setup, the game manager with its
    /// camera rigs, the HUD canvas, and, on the master client, the starting props.
    /// </summary>
    static void MapScene()
    {
        string level = Application.loadedLevelName;
        // Gravity by map name: Space has none, Moon gets -1.62 on y, and Desert, Gridsand and
        // Gridgrass get Earth's -9.81.
        Obj("Map").AddComponent<MapSetup>().gravity = level == "Space" ? Vector3.zero : level == "Moon" ? new Vector3(0f, -1.62f, 0f) : Vector3.down * 9.81f;
        // A 500 x 1 x 500 box centred at y = -0.5, so its top face lies at y = 0, where the spawn
        // point and props rest above it.
        Obj("Ground", position: new Vector3(0f, -0.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(500f, 1f, 500f);
        // The map's Localization gets an empty array, so it has no fixed labels to rewrite.
        Obj("Localization").AddComponent<Localization>().translate_text = new Text[0];

        // The GameManager tag and the PhotonView let scripts find this object and send network
        // calls through it.
        var manager = Obj("GameManager", tag: "GameManager");
        manager.AddComponent<PhotonView>();
        var game = manager.AddComponent<GameManager>();
        var vehicles = manager.AddComponent<VehicleManager>();
        manager.AddComponent<SaveAndLoad>().objects = new List<Transform>();
        game.spawn_point = Obj("SpawnPoint", position: new Vector3(0f, 1f, 0f)).transform;
        // Each rig below is inactive until VehicleManager switches to it for a vehicle of the
        // matching kind.
        vehicles.car_camera = Rig<RCCCarCamera>("CarCamera");
        vehicles.aeroplane_camera = Rig<CarCamera>("AeroplaneCamera");
        vehicles.free_look_camera = Rig<FreeLookCamera>("FreeLookCamera");
        vehicles.helicopter_camera = Rig<FollowTargetCamera>("HelicopterCamera");
        vehicles.space_ship_camera = Rig<SpaceShipCamera>("SpaceShipCamera");

        var canvas = Obj("Canvas");
        var gui = game.gui_manager = canvas.AddComponent<GUIManager>();
        gui.hp_slider = Control<Slider>("Hp", canvas);
        gui.damage_image = Obj("Damage", canvas).AddComponent<Image>();
        // Physics-gun buttons are hidden until GUIManager shows them.
        gui.physic_gun_buttons = Obj("GunButtons", canvas, false);
        Btn("Freeze", gui.physic_gun_buttons, gui.FreezeObject);
        gui.rotation_toggle = Tog("Rotate", gui.physic_gun_buttons, gui.SetRotation);
        gui.death_panel = Obj("DeathPanel", canvas, false);
        gui.kick_text_panel = Obj("KickPanel", canvas, false);
        Label("Kicked", gui.kick_text_panel).gameObject.AddComponent<LocalizationText>();
        Obj("Chat", canvas).AddComponent<ChatManager>().chat_text = Label("ChatText", canvas);
        Obj("MoneyAdd", canvas).AddComponent<MoneyAdd>();

        var players = Obj("PlayersPanel", canvas);
        players.AddComponent<PhotonView>();
        var list = game.player_list = players.AddComponent<PlayerList>();
        list.player_button = Resources.Load<GameObject>("PlayerButton");
        // Writes into GUIManager's players_list_setup, which must already hold an object for these
        // assignments to land.
        gui.players_list_setup.room_name = Label("RoomName", players);
        gui.players_list_setup.players_count = Label("PlayersCount", players);
        gui.players_list_setup.root_list = Obj("PlayersContent", players).transform;
        Btn("RefreshPlayers", players, list.UpdatePlayerList);

        var saves_panel = Obj("SavesPanel", canvas);
        var saves = saves_panel.AddComponent<SavesList>();
        saves.button = Resources.Load<GameObject>("SaveButton").GetComponent<Button>();
        saves.parent_button = Obj("SavesContent", saves_panel).transform;
        saves.save_name_field = Field("SaveName", saves_panel);
        Btn("Save", saves_panel, saves.CreateNewFile);
        saves.confirm_panel = Obj("ConfirmPanel", saves_panel, false);
        Btn("Confirm", saves.confirm_panel, saves.ConfirmRewrite);

        // A 50-unit joystick radius. Its axes, m_Horizontal and m_Vertical, are registered under
        // these names, and the console's drag Joystick X Y moves it.
        var joystick = Obj("Joystick", canvas).AddComponent<Joystick>();
        joystick.radius = 50f;
        joystick.joy_model = Obj("JoyModel", joystick.gameObject);
        joystick.joy_sphere = Obj("JoySphere", joystick.gameObject);
        joystick.horizontalAxisName = "m_Horizontal";
        joystick.verticalAxisName = "m_Vertical";
        // The touch pad feeds the m_Mouse X and m_Mouse Y axes, for looking around.
        var pad = Obj("TouchPad", canvas).AddComponent<TouchPad>();
        pad.horizontalAxisName = "m_Mouse X";
        pad.verticalAxisName = "m_Mouse Y";

        var foot = Obj("FootControls", canvas);
        Btn("Fly", foot, gui.Fly);
        Btn("Use", foot, gui.Use);
        // i is copied to number so each lambda keeps its own index. Capturing i directly would
        // leave every button seeing 5, its value after the loop.
        for (int i = 0; i < 5; i++)
        {
            int number = i;
            Btn("Weapon" + i, foot, () => gui.SelectWeapon(number));
        }
        var car = Obj("CarControls", canvas, false).AddComponent<CarControl>();
        // A toggle stands in for a held button: isOn true calls the Down method and false calls
        // the Up method, e.g. the console line Left true, then Left false.
        Tog("Left", car.gameObject, on => { if (on) car.DownLeft(); else car.UpLeft(); });
        Tog("Right", car.gameObject, on => { if (on) car.DownRight(); else car.UpRight(); });
        Tog("Forward", car.gameObject, on => { if (on) car.DownForward(); else car.UpForward(); });
        Tog("Back", car.gameObject, on => { if (on) car.DownBack(); else car.UpBack(); });
        var plane = Obj("AeroplaneControls", canvas, false);
        var throttle = Obj("Throttle", plane);
        var slider = throttle.AddComponent<Slider>();
        // maxValue stays at its default of 1, so the throttle spans -1 to 1, and each change is
        // passed to AeroplaneHandle.SetThrottle.
        slider.minValue = -1f;
        slider.onValueChanged.AddListener(throttle.AddComponent<AeroplaneHandle>().SetThrottle);
        var heli = Obj("HelicopterControls", canvas, false).AddComponent<HelicopterControl>();
        Tog("Up", heli.gameObject, on => { if (on) heli.UpPressed(); else heli.UpNoPressed(); });
        Tog("Down", heli.gameObject, on => { if (on) heli.DownPressed(); else heli.DownNoPressed(); });
        var ship = Obj("SpaceShipControls", canvas, false);
        var free = Obj("FreeLookControls", canvas, false);
        // Panel order: on foot, car, aeroplane, helicopter, space ship, free look. Every panel
        // except foot starts hidden.
        gui.state_panels = new[] { foot, car.gameObject, plane, heli.gameObject, ship, free };
        // Each vehicle panel gets its own button named Exit. The console host clicks the first
        // active one, normally in the single panel shown.
        foreach (GameObject panel in new[] { car.gameObject, plane, heli.gameObject, ship, free }) Btn("Exit", panel, vehicles.ExitVehicle);

        // The map's own objects, spawned and counted as the game spawns them: by the master client
        // only, and not under a save, which brings its own.
        if (PhotonNetwork.isMasterClient && PlayerPrefs.GetString("SaveFile") == "")
        {
            // Prop names match the prefabs registered in Prefabs; Car is the vehicle prefab named
            // after Vehicle.TypeVehicle.Car.
            game.SpawnObject("PropBox", new Vector3(0f, 1f, 5f));
            game.SpawnObject("PropBarrel", new Vector3(-4f, 0.5f, 8f));
            game.SpawnObject("PropMine", new Vector3(0f, 0.6f, -6f));
            game.SpawnObject("PropDoor", new Vector3(-6f, 1f, 0f));
            game.SpawnObject("Car", new Vector3(6f, 1f, 0f));
        }
    }

    #region PREFABS
    /// <summary>
    /// Registers each named prefab with a builder for its root object. Order matters where one
    /// builder loads another prefab, so Explosion comes first.
    /// </summary>
    static void Prefabs()
    {
        Engine.RegisterPrefab("Explosion", root =>
        {
            root.AddComponent<ParticleSystem>();
            // The DestroyObject time of 2 s sets how long an explosion object lasts, against 1 s
            // for blood.
            root.AddComponent<DestroyObject>().time = 2f;
        });
        Engine.RegisterPrefab("Blood", root => root.AddComponent<DestroyObject>().time = 1f);
        // The nickname text is a child with a TextMesh that keeps facing the camera through
        // LookAtCamera.
        Engine.RegisterPrefab("Nickname", root => Obj("Text", root).AddComponent<TextMesh>().gameObject.AddComponent<LookAtCamera>());
        Engine.RegisterPrefab("ServerButton", root =>
        {
            root.AddComponent<Image>();
            root.AddComponent<Button>();
            root.AddComponent<ServerButton>();
            // Child labels Name, Map and Players, which ServerButton fills in for each room.
            foreach (string n in new[] { "Name", "Map", "Players" }) Label(n, root);
        });
        Engine.RegisterPrefab("PlayerButton", root =>
        {
            root.AddComponent<PlayerListButton>();
            Label("Name", root);
            // Kick gets no listener here.
            Btn("Kick", root, null);
        });
        Engine.RegisterPrefab("SaveButton", root =>
        {
            root.AddComponent<Image>();
            root.AddComponent<Button>();
            var load = root.AddComponent<LoadButton>();
            Label("SaveName", root);
            Label("SaveMap", root);
            // Delete is bound to this instance's own LoadButton, so each save row deletes its own
            // save.
            Btn("Delete", root, load.DeleteSave);
        });
        // The string overload returns the prefab root that RegisterPrefab hands back, so the box's
        // collider can be resized to a 2 m cube.
        MakeProp("PropBox", global::Prop.PropType.Default).GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        MakeProp("PropBarrel", global::Prop.PropType.Explode);
        var mine = MakeProp("PropMine", global::Prop.PropType.Mine);
        // The chained assignment sets both values to true: the mine's collider becomes a trigger
        // and its Prop is marked kinematic.
        mine.GetComponent<BoxCollider>().isTrigger = mine.GetComponent<Prop>().is_kinematic = true;
        Engine.RegisterPrefab("PropDoor", root =>
        {
            // The door reuses the prop setup under the Mechanism tag, with a kinematic Rigidbody
            // so physics cannot push it, and a 1 x 3 x 1 collider.
            MakeProp(root, global::Prop.PropType.Default, "Mechanism").is_kinematic = true;
            root.GetComponent<Rigidbody>().isKinematic = true;
            root.GetComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);
            root.AddComponent<Animator>();
            root.AddComponent<Mechanism>();
        });
        MakeRocket("Rocket", global::Rocket.RocketType.Rocket);
        MakeRocket("Grenade", global::Rocket.RocketType.Grenade);
        // The foreach variable is fresh on each pass, so each lambda builds its own type. Prefab
        // names come from ToString: Car, Aeroplane, Helicopter, SpaceShip.
        foreach (Vehicle.TypeVehicle type in new[] { Vehicle.TypeVehicle.Car, Vehicle.TypeVehicle.Aeroplane, Vehicle.TypeVehicle.Helicopter, Vehicle.TypeVehicle.SpaceShip })
            Engine.RegisterPrefab(type.ToString(), root => MakeVehicle(root, type));
        Engine.RegisterPrefab("Player", MakePlayer);
    }

    /// <summary>
    /// Registers a plain prop tagged Prop; the overload below adds the components.
    /// </summary>
    static GameObject MakeProp(string name, Prop.PropType type)
    {
        return Engine.RegisterPrefab(name, root => MakeProp(root, type, "Prop"));
    }

    /// <summary>
    /// Shared setup for props, the door and vehicles: tag, PhotonView, a 50 kg Rigidbody, a box
    /// collider and a Prop. Every prop gets the same chain-reacting 60 damage, 6 m radius explosion
    /// setup, used or not.
    /// </summary>
    static Prop MakeProp(GameObject root, Prop.PropType type, string tag)
    {
        root.tag = tag;
        root.AddComponent<PhotonView>();
        root.AddComponent<Rigidbody>().mass = 50f;
        root.AddComponent<BoxCollider>();
        var prop = root.AddComponent<Prop>();
        prop.type = type;
        prop.explode_setup = new Prop.ExplodeSetup { chain_reaction = true, damage = 60f, radius = 6f };
        // Takes the ParticleSystem that the Explosion prefab puts on its root.
        prop.explode_setup.explosion_particle = Resources.Load<GameObject>("Explosion").GetComponent<ParticleSystem>();
        return prop;
    }

    static void MakeRocket(string name, Rocket.RocketType type)
    {
        Engine.RegisterPrefab(name, root =>
        {
            // Only the grenade falls; a rocket flies straight.
            root.AddComponent<Rigidbody>().useGravity = type == global::Rocket.RocketType.Grenade;
            // A 0.2 m trigger sphere detects hits without bouncing off them.
            var trigger = root.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.2f;
            root.AddComponent<AudioSource>();
            var rocket = root.AddComponent<Rocket>();
            rocket.type = type;
            // Grenades launch at 15, rockets at 30. Both deal 80 damage within 5 m and expire
            // after 5 s.
            rocket.speed = type == global::Rocket.RocketType.Grenade ? 15f : 30f;
            rocket.damage = 80f;
            rocket.radius = 5f;
            rocket.life_time = 5f;
            rocket.rocket = Obj("Body", root);
            rocket.explosion_particle = Obj("Explosion", root).AddComponent<ParticleSystem>();
        });
    }

    /// <summary>
    /// Builds a vehicle on top of the prop setup, tagged Vehicle, then adds the controller set for
    /// its type.
    /// </summary>
    static void MakeVehicle(GameObject root, Vehicle.TypeVehicle type)
    {
        MakeProp(root, global::Prop.PropType.Vehicle, "Vehicle");
        root.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 4f);
        // A little drag, as the wheels' and air's friction, lets a vehicle left alone come to rest.
        root.GetComponent<Rigidbody>().drag = 1f;
        root.AddComponent<CameraConfig>();
        var vehicle = root.AddComponent<Vehicle>();
        vehicle.type_vehicle = type;
        vehicle.max_hp = 100f;
        // Two seats, each holding 0, with two nickname points, one per seat; the counts match.
        vehicle.players = new List<int> { 0, 0 };
        vehicle.nickname_points = new[] { Obj("Seat0", root, position: new Vector3(0f, 2f, 0f)).transform, Obj("Seat1", root, position: new Vector3(0f, 2f, -1f)).transform };
        vehicle.explosion_particle = Resources.Load<GameObject>("Explosion");
        switch (type)
        {
            case global::Vehicle.TypeVehicle.Car:
                var controller = root.AddComponent<CarController>();
                for (int i = 0; i < 4; i++)
                {
                    // For i = 0..3: even i is x = -1, odd is +1, i < 2 is z = +1.5 (front), else
                    // -1.5. So 0 is front left, 1 front right, 2 rear left, 3 rear right, all 0.5
                    // m below the centre.
                    var position = new Vector3(i % 2 == 0 ? -1f : 1f, -0.5f, i < 2 ? 1.5f : -1.5f);
                    // These writes assume CarController already holds four-slot wheel arrays.
                    controller.m_WheelMeshes[i] = Obj("WheelMesh" + i, root, position: position);
                    controller.m_WheelColliders[i] = Obj("Wheel" + i, root, position: position).AddComponent<WheelCollider>();
                    controller.m_WheelColliders[i].radius = 0.3f;
                }
                vehicle.car_setup = new CarSetup { car_controller = controller, car_user_control = root.AddComponent<CarUserControl>(), car_audio = root.AddComponent<CarAudio>() };
                // Player input and engine sound start disabled on every car instance.
                vehicle.car_setup.car_user_control.enabled = vehicle.car_setup.car_audio.enabled = false;
                root.AddComponent<WheelNetwork>();
                break;
            case global::Vehicle.TypeVehicle.Aeroplane:
                vehicle.aeroplane_setup = new AeroplaneSetup { aeroplane_controller = root.AddComponent<AeroplaneController>(), aeroplane_user_control = root.AddComponent<AeroplaneUserControl2Axis>(), aeroplane_audio = root.AddComponent<AeroplaneAudioNetwork>() };
                vehicle.aeroplane_setup.aeroplane_user_control.enabled = false;
                break;
            case global::Vehicle.TypeVehicle.Helicopter:
                vehicle.helicopter_setup = new HelicopterSetup { helicopter_controller = root.AddComponent<HelicopterController>() };
                break;
            // Any type other than the first three, here only SpaceShip, gets the space ship
            // controller.
            default:
                vehicle.space_ship_setup = new SpaceShipSetup { space_ship_controller = root.AddComponent<SpaceShipController>() };
                break;
        }
    }

    /// <summary>
    /// Builds the networked player: movement, health, animation sync, skins, weapons and look, all
    /// sharing one first-person camera.
    /// </summary>
    static void MakePlayer(GameObject root)
    {
        root.tag = "Player";
        root.AddComponent<PhotonView>();
        root.AddComponent<Animator>();
        var controller = root.AddComponent<PlayerControllerRigidbody>();
        var player = root.AddComponent<PlayerManager>();
        root.AddComponent<AnimSync>();
        var skins = root.AddComponent<SkinManager>();
        var weapons = root.AddComponent<WeaponManager>();
        var look = root.AddComponent<PlayerLook>();
        // The first-person camera starts inactive at eye height 0.7 m and tagged MainCamera.
        var camera = Obj("Camera", root, false, "MainCamera", new Vector3(0f, 0.7f, 0f));
        camera.AddComponent<Camera>();
        camera.AddComponent<SmoothCamera>();
        player.hp = 100f;
        // One camera transform is shared by the manager, the movement, the weapons and the look
        // script.
        player.camera = controller.camera = weapons.camera = look.camera = camera.transform;
        // The third-person camera sits 2 m up and 4 m behind the player, inactive.
        player.third_camera = Obj("ThirdCamera", root, false, null, new Vector3(0f, 2f, -4f)).transform;
        player.third_camera.gameObject.AddComponent<Camera>();
        // A point 5 m ahead of the camera, moving with it.
        look.look_point = Obj("LookPoint", camera, position: new Vector3(0f, 0f, 5f)).transform;
        controller.playerSpeed = 5f;
        controller.fly_speed = 10f;

        var first_person = weapons.first_person = Obj("Weapons", camera);
        // Fires OnWeaponChangeEnd 0.3 s into the ChangeWeapon clip, ending the weapon swap.
        first_person.AddComponent<Animator>().AddClipEvent("ChangeWeapon", "OnWeaponChangeEnd", 0.3f);
        first_person.AddComponent<AudioSource>();
        weapons.root_weapon = first_person.AddComponent<RootWeapon>();
        // Array order sets the indexes that the Weapon0 to Weapon4 buttons pass to SelectWeapon.
        // Index 0 is the gravity gun, which gets its GraviGun component next, and index 1 the
        // rifle, which gets the muzzle flash.
        weapons.weapons = new[]
        {
            MakeWeapon("GraviGun", first_person, global::Weapon.WeaponType.GraviGun, 1, 0f, 0f, 0.2f),
            MakeWeapon("Rifle", first_person, global::Weapon.WeaponType.Rifle, 30, 10f, 100f, 0.1f),
            MakeWeapon("Katana", first_person, global::Weapon.WeaponType.Katana, 1000, 50f, 2f, 0.5f),
            MakeWeapon("RPG", first_person, global::Weapon.WeaponType.RPG, 1, 0f, 0f, 0.5f),
            MakeWeapon("GrenadeLauncher", first_person, global::Weapon.WeaponType.GrenadeLauncher, 1, 0f, 0f, 0.5f)
        };
        var gun = controller.gravi_gun = weapons.weapons[0].gameObject.AddComponent<GraviGun>();
        gun.camera = camera.transform;
        // The gravity gun reaches 10 m, and its Halo light starts off.
        gun.max_distance = 10f;
        gun.light = Obj("Halo", gun.gameObject, false).AddComponent<Light>();
        weapons.weapons[1].muzzle_flash = Obj("MuzzleFlash", weapons.weapons[1].gameObject, false);

        // Two skins, matching the shop characters' number_skin values 0 and 1.
        skins.player_skins = new SkinManager.PlayerSkinSetup[2];
        for (int i = 0; i < 2; i++)
        {
            var model = Obj("Skin" + i, root, false);
            var network = Obj("NetworkWeapons", model).AddComponent<NetworkWeaponsHelper>();
            network.physic_gun_halo = Obj("Halo", network.gameObject, false);
            // The loop follows the weapon_skins array NetworkWeaponsHelper provides, filling each
            // slot with an inactive Weapon object.
            for (int w = 0; w < network.weapon_skins.Length; w++) network.weapon_skins[w] = Obj("Weapon" + w, network.gameObject, false);
            skins.player_skins[i] = new SkinManager.PlayerSkinSetup { model = model, avatar = new Avatar { name = "Avatar" + i }, root_network_weapon = network };
        }
    }

    /// <summary>
    /// Weapons start inactive. fire_time sets when OnFireEnd fires in the Fire clip, while reloads
    /// always end at 1 s. The rifle, for example, has 30 rounds, 10 damage, 100 m range and fires
    /// every 0.1 s.
    /// </summary>
    static Weapon MakeWeapon(string name, GameObject parent, Weapon.WeaponType type, int bullets, float damage, float distance, float fire_time)
    {
        var go = Obj(name, parent, false);
        var animator = go.AddComponent<Animator>();
        animator.AddClipEvent("Fire", "OnFireEnd", fire_time);
        animator.AddClipEvent("Reload", "OnReloadEnd", 1f);
        go.AddComponent<AudioSource>();
        var weapon = go.AddComponent<Weapon>();
        weapon.weapon_type = type;
        weapon.max_bullets = bullets;
        weapon.damage = damage;
        weapon.distance = distance;
        // An empty array, so there are no sniper meshes to toggle.
        weapon.sniper_mesh = new SkinnedMeshRenderer[0];
        return weapon;
    }
    #endregion
}
