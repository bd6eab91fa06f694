/*
 * Puts the local player into the car, helicopter and aeroplane on a test map, then drives them
 * through on-screen controls and the F key and checks seats, GUI state, cameras, damage and audio.
 * The players array holds one Photon player ID per seat, with 0 for an empty seat, and index 0 is
 * the driver's seat. Remote vehicles are fed hand-built PhotonStream values to check what they do
 * with synced data. Map reloads the scene, so a test can call it again to start over in another
 * game mode.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Aeroplane;
using Xunit;

public class VehicleTests : GameTest
{
    /// <summary>
    /// The GUI manager sits on the Canvas object and holds the current GuiState.
    /// </summary>
    static GUIManager Gui { get { return Get<GUIManager>("Canvas"); } }

    // Stands beside the car on the map, facing it, and uses it.
    static Vehicle SitInCar()
    {
        Me.transform.position = new Vector3(3f, 1f, 0f);
        Me.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Run(0.04f);
        Click("Use");
        return Get<Vehicle>("Car");
    }

    static Vehicle SitIn(string prefab)
    {
        // The PropBox is moved far off before the vehicle is spawned at (0, 1, 5), and Use is then
        // expected to enter the new vehicle.
        Find("PropBox").transform.position = new Vector3(20f, 1f, 20f);
        var vehicle = PhotonNetwork.Instantiate(prefab, new Vector3(0f, 1f, 5f), Quaternion.identity, 0, null).GetComponent<Vehicle>();
        Run();
        Click("Use");
        return vehicle;
    }

    [Fact]
    public void The_driver_gets_the_car_controls_and_camera_drives_and_gets_out_beside_it()
    {
        Map();
        Vehicle car = SitInCar();
        Assert.Equal(PhotonNetwork.player.ID, car.players[0]);
        Assert.Equal(GUIManager.GuiState.Car, Gui.state);
        Assert.True(Shown("CarControls") && !Shown("FootControls") && Shown("CarCamera"));
        Assert.Same(car.transform, Get<RCCCarCamera>("CarCamera").target);
        // While driving, the player object named My Player no longer exists, and on foot it is
        // back beside the car.
        Assert.Null(Find("My Player"));

        Get<Toggle>("Forward").isOn = true;
        Run(1f);
        Get<Toggle>("Forward").isOn = false;
        Assert.True(car.transform.position.z > 2f);

        Engine.PressKey(KeyCode.F);
        Run();
        Assert.Equal(0, car.players[0]);
        // Getting out places the player 2 units along x from the car, compared to one decimal.
        Assert.Equal(car.transform.position.x + 2f, Me.transform.position.x, 1);
        Assert.Equal(GUIManager.GuiState.Player, Gui.state);
        // Leaving the car also disables the car's user control, so the car no longer takes input.
        Assert.False(Shown("CarCamera") || car.car_setup.car_user_control.enabled);
    }

    [Fact]
    public void A_passenger_looks_around_and_seats_show_their_players_names()
    {
        Map();
        // With the driver seat already held by a remote player, Use fills seat 1 and gives a
        // free-look camera instead of the car controls.
        Get<Vehicle>("Car").players[0] = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Vehicle car = SitInCar();
        Assert.Equal(PhotonNetwork.player.ID, car.players[1]);
        Assert.Equal(GUIManager.GuiState.FreeLook, Gui.state);
        Assert.Same(car.transform, Get<FreeLookCamera>("FreeLookCamera").target);
        // Seat labels are expected to show each occupant's name after a short wait.
        Run(0.6f);
        Assert.Equal("Bob", Find("Seat0").GetComponentInChildren<TextMesh>().text);
    }

    [Fact]
    public void The_driver_seat_of_anothers_vehicle_needs_ownership_in_deathmatch()
    {
        Map();
        Get<PhotonView>("Car").ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        Vehicle car = SitInCar();
        // Outside deathmatch the driver seat of a car owned by someone else stays empty. In
        // deathmatch, taking it transfers the PhotonView to the local player.
        Assert.Equal(0, car.players[0]);
        Assert.NotEqual(GUIManager.GuiState.Car, Gui.state);

        Map((int)RoomProperties.GameMode.Deathmatch);
        Get<PhotonView>("Car").ownerId = PhotonNetwork.AddRemotePlayer("Bob").ID;
        car = SitInCar();
        Assert.True(car.photonView.isMine);
        Assert.Equal(PhotonNetwork.player.ID, car.players[0]);
        Assert.Equal(GUIManager.GuiState.Car, Gui.state);
    }

    [Fact]
    public void A_wrecked_vehicle_kills_the_player_inside_who_respawns()
    {
        Map();
        Vehicle car = SitInCar();
        car.TakeDamage(40f);
        // Hp starts at 100, so 40 damage leaves 60, and another 100 marks the car destroyed.
        Assert.Equal(60f, Get<Slider>("Hp").value);
        car.TakeDamage(100f);
        Assert.True(car.destroy);
        // About two seconds after the wreck, the car is removed, the player respawns on foot and
        // the Hp slider returns to 100.
        Run(2.1f);
        Assert.Null(Find("Car"));
        Assert.NotNull(Find("My Player"));
        Assert.Equal(GUIManager.GuiState.Player, Gui.state);
        Assert.Equal(100f, Get<Slider>("Hp").value);
    }

    [Fact]
    public void A_driven_car_hurts_a_player_it_hits_hard()
    {
        Map();
        Vehicle car = SitInCar();
        var victim = PhotonNetwork.Instantiate("Player", new Vector3(6f, 1f, 4f), Quaternion.identity, 0, new object[] { 0 }).GetComponent<PlayerManager>();
        victim.gui_manager = Gui;
        Run();
        // The car is launched at 12 units per second along z toward the victim standing at (6, 1,
        // 4).
        car.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 12f);
        Run(0.2f);
        // Five times the impact speed, a little under 12 after the car's drag.
        Assert.InRange((float)victim.hp, 40f, 50f);
    }

    [Fact]
    public void Helicopter_and_aeroplane_fly_from_their_on_screen_controls()
    {
        Map();
        Vehicle heli = SitIn("Helicopter");
        Assert.True(Shown("HelicopterControls") && Shown("HelicopterCamera"));
        Get<Toggle>("Up").isOn = true;
        Run(4f);
        Assert.True(heli.transform.position.y > 2f);
        Engine.PressKey(KeyCode.F);
        Run();
        Assert.False(heli.helicopter_setup.helicopter_controller.isDriver);

        Map();
        Vehicle plane = SitIn("Aeroplane");
        Assert.True(Shown("AeroplaneControls") && Shown("AeroplaneCamera"));
        Get<Slider>("Throttle").value = 1f;
        Run(1f);
        var controller = plane.GetComponent<AeroplaneController>();
        // Full throttle reaches maximum engine power within a second, and the engine sound pitch
        // rises to at least 2 at full volume.
        Assert.Equal(controller.MaxEnginePower, controller.EnginePower);
        Assert.True(controller.ForwardSpeed > 10f);
        var engine = plane.GetComponent<AudioSource>();
        Assert.True(engine.pitch >= 2f);
        Assert.Equal(1f, engine.volume);
        Engine.PressKey(KeyCode.F);
        Run();
        // Leaving the aeroplane cuts engine power to 0 and removes its AudioSource.
        Assert.Equal(0f, controller.EnginePower);
        Assert.Null(plane.GetComponent<AudioSource>());
    }

    [Fact]
    public void A_remote_aeroplane_plays_its_engine_from_the_stream()
    {
        Map();
        var audio = Remote("Aeroplane", new Vector3(10f, 1f, 10f)).GetComponent<AeroplaneAudioNetwork>();
        // On a remote aeroplane, streamed values of 30 and 0 give an engine pitch of 1.6.
        // Streaming 0 and 0 removes the AudioSource.
        audio.OnPhotonSerializeView(new PhotonStream(false, new object[] { 30f, 0f }), null);
        Run(1f);
        var engine = audio.GetComponent<AudioSource>();
        Assert.Equal(1.6f, engine.pitch, 2);
        Assert.True(engine.isPlaying);
        audio.OnPhotonSerializeView(new PhotonStream(false, new object[] { 0f, 0f }), null);
        Run();
        Assert.Null(audio.GetComponent<AudioSource>());
    }

    [Fact]
    public void Wheel_meshes_follow_the_colliders_or_spin_from_the_synced_speed()
    {
        Map();
        Find("Wheel0").transform.localPosition = new Vector3(-1f, -0.8f, 1.5f);
        Run();
        // Moving a wheel collider moves its mesh to the same world position on the next frame.
        Assert.Equal(Find("Wheel0").transform.position, Find("WheelMesh0").transform.position);

        var remote = Remote("Car", new Vector3(20f, 1f, 20f));
        remote.GetComponent<WheelNetwork>().OnPhotonSerializeView(new PhotonStream(false, new object[] { 10f }), null);
        Run(0.1f);
        var mesh = remote.GetComponentsInChildren<Transform>().First(t => t.name == "WheelMesh3");
        // A remote car has no driving wheel colliders to follow, so its meshes spin from the
        // synced speed: 10 over 0.1 seconds gives 45 degrees about x.
        Assert.Equal(45f, mesh.localEulerAngles.x, 0);
        // The local car's WheelNetwork writes exactly one value per serialize call.
        var written = Stream(s => Get<WheelNetwork>("Car").OnPhotonSerializeView(s, null));
        Assert.Single(written);
    }
}
