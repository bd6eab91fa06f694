/*
 * Plays the game through GameTest's helpers: most tests create a room on a map, place the player
 * or objects by setting world positions, step frames, and then check scene objects, the HUD, room
 * counters, saved XML files and captured console lines. Other peers are faked with
 * AddRemotePlayer, ownerId changes, ReceiveRPC and hand-built PhotonStreams, so one test can play
 * both the owner and the others. A second Map call in a test leaves the room and builds a new one
 * with another mode or map. The box lies where the first Fire after spawning grabs it, so the
 * shooting tests move it to (20, 1, 20) first.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Puts the player at a world position facing yaw degrees about y, then runs 0.04 s so the new
    /// pose is in place for the following frames.
    /// </summary>
    static void Stand(Vector3 position, float yaw)
    {
        Me.transform.position = position;
        Me.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        Run(0.04f);
    }

    /// <summary>
    /// Reloads the file on every call, so it reads the latest write; Element gives the first child
    /// of that name, or null when the save lacks it, which the private-building test relies on.
    /// </summary>
    static XElement Saved(string file, string element)
    {
        return XDocument.Load("Assets/SavePc/" + file).Root.Element(element);
    }

    [Fact]
    public void The_map_spawns_the_player_with_the_chosen_skin_and_shared_managers()
    {
        // Set before Map, because the skin is expected to be read as the player spawns.
        ObscuredPrefs.SetInt("CharacterNumber", 1);
        Map();
        PlayerManager me = Me;
        var gui = Get<GUIManager>("Canvas");
        Assert.Equal(1, me.GetComponent<SkinManager>().skin_number);
        Assert.Same(Get<GameManager>("GameManager"), me.game_manager);
        Assert.Same(Get<VehicleManager>("GameManager"), me.vehicle_manager);
        Assert.Same(gui, me.gui_manager);
        Assert.Same(gui, Get<VehicleManager>("GameManager").gui_manager);
        Assert.Same(gui, Get<PlayerList>("PlayersPanel").gui_manager);
        Assert.Equal(GUIManager.GuiState.Player, gui.state);
        Assert.Equal(100f, Get<Slider>("Hp").value);
        // Desert is expected to use Earth gravity, compared to three decimals.
        Assert.Equal(-9.81f, Physics.gravity.y, 3);
        Assert.InRange(me.transform.position.y, 0.9f, 1.1f);
    }

    [Fact]
    public void Each_map_sets_its_gravity()
    {
        // Each Map call reloads the scene, so the second call shows that gravity is set per map
        // and not carried over.
        Map(0, "Space");
        Assert.Equal(Vector3.zero, Physics.gravity);
        Map(0, "Moon");
        Assert.Equal(-1.62f, Physics.gravity.y, 3);
    }

    [Fact]
    public void The_player_walks_looks_jumps_and_flies()
    {
        Map();
        var joystick = Get<Joystick>("Joystick");
        joystick.OnPointerDown(new PointerEventData());
        // Dragging the stick 50 units up and holding it for 1 s is expected to carry the player 3
        // to 5 units along +z.
        joystick.OnDrag(new PointerEventData { position = new Vector2(0f, 50f) });
        Run(1f);
        joystick.OnPointerUp(new PointerEventData());
        Assert.InRange(Me.transform.position.z, 3f, 5f);

        var pad = Get<TouchPad>("TouchPad");
        // A press that carries a delta turns the view: the camera is expected at negative local x
        // after 0.04 s, and after the release the yaw is expected at 90 and the camera pitch at
        // 36, each within one decimal.
        pad.OnPointerDown(new PointerEventData { delta = new Vector2(250f, -100f) });
        Run(0.04f);
        Assert.True(Get<Transform>("Camera").localPosition.x < 0f);
        Run(0.1f);
        pad.OnPointerUp(new PointerEventData());
        Assert.Equal(90f, Me.transform.eulerAngles.y, 1);
        Assert.Equal(36f, Get<Transform>("Camera").localEulerAngles.x, 1);

        Press("Jump");
        float height = Me.transform.position.y;
        Assert.True(height > 1.3f);
        Click("Fly");
        Run(1f);
        Assert.True(Me.GetComponent<CapsuleCollider>().isTrigger);
        // Precision 0 compares the values after rounding both to whole units, so 1.6 and 2.4 both
        // count as 2.
        Assert.Equal(height, Me.transform.position.y, 0);
    }

    [Fact]
    public void The_gravity_gun_grabs_moves_rotates_freezes_and_drops_own_props()
    {
        Map();
        var box = Find("PropBox");
        // One Fire grabs the box and parents it to the gun point.
        Press("Fire");
        var gun = Me.GetComponentInChildren<GraviGun>();
        Assert.True(gun.take && Shown("GunButtons") && Shown("Halo"));
        Assert.Equal("GraviGunPoint", box.transform.parent.name);
        float z = box.transform.position.z;
        // Holding Plus for 0.5 s pushes the held box more than one unit further along z.
        Press("Plus", 0.5f);
        Assert.True(box.transform.position.z > z + 1f);
        // Setting isOn fires onValueChanged, and that event is what switches the gun to rotating.
        Get<Toggle>("Rotate").isOn = true;
        Assert.True(gun.rotation);
        Click("Freeze");
        // Freeze releases the box, hides the gun buttons, clears the rotate toggle and leaves the
        // box kinematic at the scene root.
        Assert.False(gun.take || Shown("GunButtons") || Get<Toggle>("Rotate").isOn);
        Assert.True(box.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(box.transform.parent);

        // Fire on the frozen box grabs it again; a second Fire drops it and unfreezes it; a third
        // grabs it, and switching weapon must then drop it.
        Press("Fire");
        Assert.True(gun.take);
        Press("Fire");
        Assert.False(gun.take || box.GetComponent<Prop>().is_kinematic);
        Press("Fire");
        Click("Weapon1");
        Assert.False(gun.take);
        Assert.Null(box.transform.parent);
    }

    [Fact]
    public void The_gravity_gun_refuses_others_props_except_in_ttt()
    {
        Map();
        var view = Get<PhotonView>("PropBox");
        // Once Bob owns the box, Fire is refused with a chat warning.
        view.ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Press("Fire");
        Assert.False(Me.GetComponentInChildren<GraviGun>().take);
        Assert.Equal("This object is not yours", TextOf("ChatText"));

        Map((int)RoomProperties.GameMode.TTT);
        view = Get<PhotonView>("PropBox");
        // In TTT the grab of Bob's box goes through and takes its ownership.
        int bob = view.ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Press("Fire");
        Assert.True(Me.GetComponentInChildren<GraviGun>().take);
        Assert.True(view.isMine);

        // While a grab waits for ownership, a click on a prop that CanGet refuses neither grabs it
        // nor turns the pending grab to it.
        Press("Fire");
        GameObject box = Find("PropBox"), barrel = Find("PropBarrel");
        // Marking the box as taken makes it the prop that CanGet refuses.
        box.GetComponent<Prop>().take = true;
        view.ownerId = barrel.GetComponent<PhotonView>().ownerId = bob;
        barrel.transform.position = new Vector3(0f, 1.7f, 3f);
        box.transform.position = new Vector3(20f, 1f, 20f);
        // One Step with Fire held aims at Bob's barrel, so that grab waits for ownership; the
        // positions then swap so that the next Fire points at the refused box.
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown("Fire");
        Engine.Step();
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp("Fire");
        barrel.transform.position = new Vector3(20f, 1f, -20f);
        box.transform.position = new Vector3(0f, 1.7f, 3f);
        Press("Fire");
        // The box stays Bob's, and the pending grab still ends on the barrel.
        Assert.False(view.isMine);
        Assert.True(Me.GetComponentInChildren<GraviGun>().take);
        Assert.Equal("GraviGunPoint", barrel.transform.parent?.name);
    }

    [Fact]
    public void An_explosive_prop_damages_players_and_vehicles_pushes_props_and_chains()
    {
        Map();
        // Placed around the barrel: the player at (-4, 1, 5), the car at (-6, 1, 11), the box at
        // (-1, 1, 8) and a second barrel at (-8, 0.5, 8), all expected to be within the blast.
        Stand(new Vector3(-4f, 1f, 5f), 0f);
        Find("Car").transform.position = new Vector3(-6f, 1f, 11f);
        Find("PropBox").transform.position = new Vector3(-1f, 1f, 8f);
        Get<GameManager>("GameManager").SpawnObject("PropBarrel", new Vector3(-8f, 0.5f, 8f));
        // The spawned barrel is taken as the last PropBarrel(Clone) in scene order.
        var second = Engine.SceneObjects().Last(g => g.name == "PropBarrel(Clone)").GetComponent<Prop>();
        Run();
        Get<Prop>("PropBarrel").TakeDamageProp();
        Run(1.5f);
        Assert.True(Me.hp < 100f);
        Assert.True(Get<Vehicle>("Car").current_hp < 80f);
        Assert.True(Get<Rigidbody>("PropBox").velocity.magnitude > 1f);
        Assert.True(second.explode_setup.explode);
        // Find also matches clone names, so null means that both barrels are gone.
        Assert.Null(Find("PropBarrel"));
        // The box, the mine and the door still stand.
        Assert.Equal(3, RoomProperties.GetPropsCount());
    }

    [Fact]
    public void A_mine_goes_off_when_touched()
    {
        Map();
        // Standing at (0, 1, -6) touches the mine: hp is expected at 40, so the blast takes 60,
        // and the mine is removed.
        Stand(new Vector3(0f, 1f, -6f), 0f);
        Run(0.3f);
        Assert.Equal(40f, Me.hp, 1);
        Assert.Null(Find("PropMine"));
    }

    [Fact]
    public void A_rocket_explodes_on_what_it_hits()
    {
        Map();
        Stand(new Vector3(4f, 1f, -3f), 0f);
        // Launched from (6, 1, -8) at the car; after 0.5 s the car is expected at 20 hp, the
        // player is expected hurt, and the effect is found with includeInactive set.
        PhotonNetwork.Instantiate("Rocket", new Vector3(6f, 1f, -8f), Quaternion.identity, 0, null);
        Run(0.5f);
        Assert.Equal(20f, Get<Vehicle>("Car").current_hp);
        Assert.True(Me.hp < 100f);
        Assert.True(Find("Rocket(Clone)").GetComponentInChildren<ParticleSystem>(true).isPlaying);
    }

    [Fact]
    public void Weapons_fire_with_ammo_hit_what_the_camera_sees_and_reload_when_empty()
    {
        Map();
        // The box is moved out of the way and the car put 8 units ahead, so the first shot hits
        // the car.
        Find("PropBox").transform.position = new Vector3(20f, 1f, 20f);
        Find("Car").transform.position = new Vector3(0f, 1f, 8f);
        Click("Weapon1");
        var rifle = Get<Weapon>("Rifle");
        Assert.True(Shown("Rifle") && !Shown("GraviGun"));
        Assert.Contains("ChangeWeapon", Get<Animator>("Weapons").triggers);
        Press("Fire");
        // One shot is expected to leave 29 rounds and the car at 90 hp.
        Assert.Equal(29, rifle.bullets);
        Assert.Equal(90f, Get<Vehicle>("Car").current_hp);

        Find("Car").transform.position = new Vector3(20f, 1f, 20f);
        // With the car moved away, a remote player stands 4 units ahead; the blood is expected at
        // y 1.7 within one decimal and at z between 3.5 and 3.6, just short of z 4.
        Remote("Player", new Vector3(0f, 1f, 4f));
        Run();
        Press("Fire");
        Vector3 blood = Find("Blood(Clone)").transform.position;
        Assert.Equal(1.7f, blood.y, 1);
        Assert.InRange(blood.z, 3.5f, 3.6f);

        // Held, the rifle fires shot after shot, reloads when empty and fires again.
        Press("Fire", 5f);
        // Anything from 20 to 29 rounds left means the rifle emptied, reloaded and fired again
        // within the 5 s.
        Assert.InRange(rifle.bullets, 20, 29);
        Assert.Contains("Reload", rifle.GetComponent<Animator>().triggers);
    }

    [Fact]
    public void The_rpg_reloads_for_a_second_rocket_and_a_grenade_lands_ahead()
    {
        Map();
        Find("PropBox").transform.position = new Vector3(20f, 1f, 20f);
        // The RPG held for 2 s is expected to fire, reload and fire once more, which gives exactly
        // two rockets.
        Click("Weapon3");
        Press("Fire", 2f);
        Assert.Equal(2, Engine.SceneObjects().Count(g => g.name == "Rocket(Clone)"));

        Click("Weapon4");
        // The grenade is expected to explode between 5 and 15 units ahead.
        Press("Fire", 1f);
        var grenade = Find("Grenade(Clone)");
        Assert.True(grenade.GetComponentInChildren<ParticleSystem>(true).isPlaying);
        Assert.InRange(grenade.transform.position.z, 5f, 15f);
    }

    [Fact]
    public void Damage_shows_and_death_respawns_the_player_after_three_seconds()
    {
        Map();
        PlayerManager first = Me;
        // 30 damage from 100 leaves 70 on both the player and the HP slider.
        first.TakeDamagePlayer(30f, Vector3.zero, 0f, Vector3.zero);
        Assert.Equal(70f, (float)first.hp);
        Assert.Equal(70f, Get<Slider>("Hp").value);
        // One frame later the Damage image shows the flash colour, and within 1 s it fades to
        // nearly clear.
        Engine.Step();
        Assert.Equal(first.damage_flash_colour, Get<Image>("Damage").color);
        Run(1f);
        Assert.True(Get<Image>("Damage").color.a < 0.01f);
        // 80 more damage on 70 hp kills the player: the third-person camera, the death panel and
        // skin 0 are shown, and the weapons are hidden.
        first.TakeDamagePlayer(80f, Vector3.zero, 0f, Vector3.zero);
        Assert.True(first.death && first.GetComponent<AnimSync>().death && first.third_camera.gameObject.activeSelf);
        Assert.True(Shown("DeathPanel") && Find("Skin0").activeSelf && !Find("Weapons").activeSelf);
        Assert.True(first.GetComponent<Animator>().GetBool("Death"));
        // After the 3 s delay the old player is expected destroyed, so it tests false, and a new
        // one spawns at full hp with the foot controls back.
        Run(3.1f);
        Assert.False(first);
        Assert.Equal(100f, (float)Me.hp);
        Assert.True(Shown("FootControls") && !Shown("DeathPanel"));
    }

    [Fact]
    public void Room_counters_add_up_and_drop_when_props_go()
    {
        Map();
        // Counted by hand, 3 + 2 gives 5 props and there is 1 vehicle; destroying the box and the
        // car should drop these to 4 and 0.
        RoomProperties.SetPropsCount(3);
        RoomProperties.AddPropsCount(2);
        RoomProperties.SetVehiclesCount(1);
        RoomProperties.SetMaxProps(9);
        Assert.Equal(9, RoomProperties.GetMaxProps());
        PhotonNetwork.Destroy(Find("PropBox"));
        PhotonNetwork.Destroy(Find("Car"));
        Run();
        Assert.Equal(4, RoomProperties.GetPropsCount());
        Assert.Equal(0, RoomProperties.GetVehiclesCount());

        // In Adventure, starting from 5 props, destroying Bob's barrel gives 4 and destroying the
        // own box gives 3, so props of both owners count down.
        Map((int)RoomProperties.GameMode.Adventure);
        RoomProperties.SetPropsCount(5);
        Get<PhotonView>("PropBarrel").ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        PhotonNetwork.Destroy(Find("PropBarrel"));
        Run();
        Assert.Equal(4, RoomProperties.GetPropsCount());
        PhotonNetwork.Destroy(Find("PropBox"));
        Run();
        Assert.Equal(3, RoomProperties.GetPropsCount());
    }

    [Fact]
    public void A_save_writes_root_objects_and_is_rewritten_after_confirming()
    {
        Map();
        // The car's 75 hp should appear in the save as Hp="75", while the box gets no Hp
        // attribute.
        Get<Vehicle>("Car").current_hp = 75f;
        Edit("SaveName", "a");
        Click("Save");
        var root = XDocument.Load("Assets/SavePc/a.xml").Root;
        Assert.Equal("Desert", root.Name.LocalName);
        // The root is named after the map and holds one element per root object, sorted here for
        // the comparison.
        Assert.Equal(new[] { "Car", "PropBarrel", "PropBox", "PropDoor", "PropMine" }, root.Elements().Select(e => e.Name.LocalName).OrderBy(n => n));
        Assert.Equal(new[] { "-6", "True" }, new[] { "Px", "Kinematic" }.Select(a => Saved("a.xml", "PropDoor").Attribute(a).Value));
        Assert.Equal("75", Saved("a.xml", "Car").Attribute("Hp").Value);
        Assert.Null(Saved("a.xml", "PropBox").Attribute("Hp"));

        Find("PropBox").transform.position = new Vector3(3f, 1f, 3f);
        // Invoked without a Run, so the confirm panel is checked at once; Confirm rewrites a.xml
        // with the box's new x of 3 and adds no second save row.
        Get<Button>("SaveButton(Clone)").onClick.Invoke();
        Assert.True(Shown("ConfirmPanel"));
        Click("Confirm");
        Assert.False(Shown("ConfirmPanel"));
        Assert.Equal("3", Saved("a.xml", "PropBox").Attribute("Px").Value);
        Assert.Single(Find("SavesContent").GetComponentsInChildren<LoadButton>());
    }

    [Fact]
    public void Private_building_saves_only_own_objects()
    {
        Map((int)RoomProperties.GameMode.Building_Private);
        // A Building_Private save is expected to hold only the local player's objects.
        Get<PhotonView>("PropBox").ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Edit("SaveName", "mine");
        Click("Save");
        Assert.Null(Saved("mine.xml", "PropBox"));
        Assert.NotNull(Saved("mine.xml", "PropBarrel"));
    }

    [Fact]
    public void The_master_loads_the_chosen_save_up_to_the_room_limits()
    {
        Directory.CreateDirectory("Assets/SavePc");
        // An empty prefab named Pro lets the file's Pro element spawn something the test can find.
        Engine.RegisterPrefab("Pro", root => { });
        // The first box is kinematic at x -10; the first Car is at (10, 1, 0) with 40 hp, and the
        // last Car keeps its defaults.
        File.WriteAllText("Assets/SavePc/b.xml", "<Desert><Pro /><Car Px='10' Py='1' Pz='0' Hp='40' /><PropBox Px='-10' Kinematic='True' /><PropBox /><PropBox /><Car /></Desert>");
        Lobby();
        // The prop limit of 2 is set in the lobby before the save row's button is pressed.
        Edit("MaxProps", "2");
        Find("SavesContent").GetComponentInChildren<Button>().onClick.Invoke();
        Run(0.2f);
        var cars = Engine.SceneObjects().Where(g => g.name == "Car(Clone)").ToArray();
        // The boxes over the prop limit are skipped; the car after them still loads.
        Assert.Equal(2, cars.Length);
        Assert.Equal(40f, cars[0].GetComponent<Vehicle>().current_hp);
        Assert.Equal(10f, cars[0].transform.position.x);
        // Only two of the three boxes load, the first of them kinematic, and the counters end at 2
        // props and 3 vehicles.
        Assert.Equal(2, Engine.SceneObjects().Count(g => g.name == "PropBox(Clone)"));
        Assert.True(Engine.SceneObjects().First(g => g.name == "PropBox(Clone)").GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(2, RoomProperties.GetPropsCount());
        Assert.Equal(3, RoomProperties.GetVehiclesCount());
        Assert.NotNull(Find("Pro(Clone)"));
    }

    [Fact]
    public void A_signed_in_player_gets_fifty_coins_after_a_minute()
    {
        GlobalCommand.email = "player@example.org";
        Map();
        // Runs 60.5 s, just past one minute.
        Engine.Run(60.5f, 0.5f);
        Assert.Equal("You got 50 coins", TextOf("ChatText"));
        int balance = 0;
        // The callback must run before GetUserInventory returns, since balance is read right after
        // the call.
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), r => balance = r.VirtualCurrency["GO"], null);
        Assert.Equal(50, balance);
    }

    [Fact]
    public void The_owner_works_a_mechanism_and_others_are_warned_except_in_battle()
    {
        Map();
        var door = Get<Mechanism>("PropDoor");
        var animator = door.GetComponent<Animator>();
        // A yaw of -90 turns forward to -x, toward the door, which the save test shows at x -6.
        Stand(new Vector3(-3f, 1f, 0f), -90f);
        Click("Use");
        Assert.True(animator.GetBool("Open"));
        // Once Bob owns the door, DoAction changes nothing locally and shows the warning; the
        // owner's streamed false then closes it.
        door.GetComponent<PhotonView>().ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        door.DoAction();
        Assert.True(animator.GetBool("Open"));
        Assert.Equal("This object is not yours", TextOf("ChatText"));
        door.OnPhotonSerializeView(new PhotonStream(false, new object[] { false }), null);
        Assert.False(animator.GetBool("Open"));

        // In Battle the action goes to the others by RPC, with no warning.
        Map((int)RoomProperties.GameMode.Battle);
        door = Get<Mechanism>("PropDoor");
        door.GetComponent<PhotonView>().ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Assert.Contains("RPC DoActionOwner sent to Others", Output(door.DoAction));
        Assert.Equal("", TextOf("ChatText"));
    }

    [Fact]
    public void The_player_list_shows_the_room_and_the_master_kicks_by_name()
    {
        Map();
        PhotonNetwork.AddRemotePlayer("Bob");
        Run();
        // Refreshing twice must not duplicate rows: exactly two rows are expected, and the count
        // reads 2 of 4.
        Click("RefreshPlayers");
        Click("RefreshPlayers");
        Assert.Equal(PhotonNetwork.room.name, TextOf("RoomName"));
        Assert.Equal("2/4", TextOf("PlayersCount"));
        var rows = Find("PlayersContent").GetComponentsInChildren<PlayerListButton>();
        Assert.Matches("^Player[0-9]+$", PhotonNetwork.playerName);
        Assert.Equal(new[] { PhotonNetwork.playerName, "Bob" }, rows.Select(r => r.GetComponentInChildren<Text>().text));
        // The local player's own row has no active kick button.
        Assert.False(rows[0].GetComponentInChildren<Button>(true).gameObject.activeSelf);
        Assert.Contains("RPC KickPlayer sent to Others", Output(() => rows[1].GetComponentInChildren<Button>().onClick.Invoke()));
    }

    [Fact]
    public void A_kicked_player_sees_why_and_leaves_to_the_menu()
    {
        Lobby();
        // A room hosted by another player, joined by name as Ann.
        OtherRoom("Hosted", 4);
        Edit("NickName", "Ann");
        Edit("FindName", "Hosted");
        Click("Find");
        Run();
        var view = Get<PhotonView>("PlayersPanel");
        PhotonPlayer host = PhotonNetwork.playerList.First(p => p.isMasterClient);
        // A kick that names someone else, or that comes from a player who is not the master, is
        // ignored.
        view.ReceiveRPC(host, "KickPlayer", "Bob");
        view.ReceiveRPC(PhotonNetwork.AddRemotePlayer("Bob"), "KickPlayer", "Ann");
        Run();
        Assert.False(Shown("KickPanel"));
        view.ReceiveRPC(host, "KickPlayer", "Ann");
        Run();
        Assert.Equal("You were kicked from the server", TextOf("Kicked"));
        // An object that arrives during the kick must not cause an exception; the player ends in
        // MainMenu with no room.
        Remote("PropBox", Vector3.zero);
        Assert.DoesNotContain("Exception", Output(() => Run(1f)));
        Assert.Null(PhotonNetwork.room);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void Remote_players_show_their_skin_weapon_halo_pitch_and_animation()
    {
        Map();
        // Instantiation data 1 picks skin 1, and the object takes its owner's name.
        var other = Remote("Player", new Vector3(5f, 1f, 5f), new object[] { 1 });
        Run();
        var skins = other.GetComponent<SkinManager>();
        Assert.Equal("Bob", other.name);
        Assert.True(skins.player_skins[1].model.activeSelf && !skins.player_skins[0].model.activeSelf);
        Assert.Equal("Avatar1", other.GetComponent<Animator>().avatar.name);
        float level = other.GetComponent<Animator>().look_at_position.y;

        object[] sent = Stream(s => Me.GetComponent<WeaponManager>().OnPhotonSerializeView(s, null));
        Assert.Equal(new object[] { 0, false }, sent);
        other.GetComponent<WeaponManager>().OnPhotonSerializeView(new PhotonStream(false, sent), null);
        var network = skins.player_skins[1].root_network_weapon;
        Assert.True(network.weapon_skins[0].activeSelf);
        // Receiving 2 and true switches to weapon 2 with the halo on and hides weapon 0.
        other.GetComponent<WeaponManager>().OnPhotonSerializeView(new PhotonStream(false, new object[] { 2, true }), null);
        Assert.True(network.weapon_skins[2].activeSelf && network.physic_gun_halo.activeSelf);
        Assert.False(network.weapon_skins[0].activeSelf);

        // A pitch of 30 is expected to tilt the remote camera to 30 and to lower its look target
        // by more than 1 unit within 1 s.
        other.GetComponent<PlayerLook>().OnPhotonSerializeView(new PhotonStream(false, new object[] { 30f }), null);
        // Two booleans fed to AnimSync, the first true, are expected to set Move.
        other.GetComponent<AnimSync>().OnPhotonSerializeView(new PhotonStream(false, Stream(s => { s.SendNext(true); s.SendNext(false); })), null);
        Run(1f);
        Assert.Equal(30f, other.GetComponent<PlayerLook>().camera.localEulerAngles.x, 0);
        Assert.True(other.GetComponent<Animator>().look_at_position.y < level - 1f);
        Assert.True(other.GetComponent<Animator>().GetBool("Move"));
    }

    [Fact]
    public void Name_tags_face_the_camera_and_blood_goes_away()
    {
        Map();
        // Putting Bob in seat 0 gives the seat a name tag.
        Get<Vehicle>("Car").players[0] = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Run(0.6f);
        var tag = Find("Seat0").GetComponentInChildren<TextMesh>().transform;
        Vector3 to_camera = (Camera.main.transform.position - tag.position).normalized;
        // A dot above 0.99 means the tag faces within about 8 degrees of the camera, since acos
        // 0.99 is about 8.1 degrees.
        Assert.True(Vector3.Dot(tag.forward, to_camera) > 0.99f);
        Assert.Equal(1f, tag.localScale.x);

        // Damage with a hit point leaves blood, which is expected to be gone after 1 s.
        Me.TakeDamagePlayer(1f, Vector3.zero, 0f, new Vector3(0f, 1f, 1f));
        Run();
        Assert.NotNull(Find("Blood(Clone)"));
        Run(1f);
        Assert.Null(Find("Blood(Clone)"));
    }
}
