// The components a scene designer attaches, each run through the frame loop in a small scene built here, on
// input the test gives (axes, keys, mouse, targets); the test reads what it did.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

/// <summary>
/// Each test builds its scene from bare GameObjects made by Make, sets Input axes, keys or buttons,
/// runs frames with Engine.Step or Engine.Run, and then checks transforms, component fields, the
/// Log or GUI labels against numbers worked out from the setup.
/// </summary>
public class ComponentTests : World
{

    /// <summary>
    /// The parent is set before the pose, so pos is a world position even under a parent. SetParent
    /// with false keeps the local pose, which the next two lines overwrite. The rotation is reduced
    /// to yaw about y, so yaw 90 faces +x and yaw 180 faces -z.
    /// </summary>
    static GameObject Make(string name, Vector3 pos = default, Transform parent = null, float yaw = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = pos;
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return go;
    }

    /// <summary>
    /// Compares the length of the difference rather than each component. The default 0.05 suits
    /// settled positions and unit forward vectors, and the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tolerance = 0.05f) =>
        Assert.True((want - got).magnitude < tolerance, "want " + want + ", got " + got);

    /// <summary>
    /// Photon's offline mode lets CreateRoom succeed without a server, so the RPCs and
    /// master-client checks in later tests run locally. gameMode is set after the room exists, for
    /// the components that branch on it.
    /// </summary>
    static void OfflineRoom(string mode = "SinglePlayer")
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("solo");
        photonVars.instance.gameMode = mode;
    }

    // The level's managers as far as their Awake goes, then switched off: the game itself never boots (that is the start's).
    // A room is made first: the managers would take its callbacks as the start of a game.
    static GameManager DormantLevel()
    {
        // The builder creates the three managers as the scene loads, so UI.Instance, hud.instance
        // and GameManager.instance are set by the time LoadScene returns.
        Engine.RegisterScene("level", () =>
        {
            new GameObject("UI").AddComponent<UI>();
            new GameObject("hud").AddComponent<hud>();
            new GameObject("GameManager").AddComponent<GameManager>();
        });
        Engine.LoadScene("level");
        // Switched off, their Update no longer runs on later steps. Fields such as
        // GameManager.state can still be set by a test and read by the component under test.
        UI.Instance.enabled = hud.instance.enabled = false;
        GameManager.instance.enabled = false;
        return GameManager.instance;
    }

    static Camera MainCamera(Vector3 pos, float yaw = 0)
    {
        var cam = Make("Main Camera", pos, null, yaw);
        // The MainCamera tag is what Camera.main finds, so components that look up the main camera
        // get this one.
        cam.tag = "MainCamera";
        return cam.AddComponent<Camera>();
    }

    // ---- camera rigs and tags ----

    [Fact]
    public void SmoothFollowCSNewSettlesBehindAndAboveItsTargetLookingAtIt()
    {
        // The target at yaw 90 faces +x, so behind it is -x. The rig should settle three back and
        // three up at (-3, 3, 0), looking down at 45 degrees along (1, -1, 0).
        var target = Make("car", Vector3.zero, null, 90);
        var rig = Make("cam", new Vector3(0, 10, 10)).AddComponent<SmoothFollowCSNew>();
        rig.target = target.transform;
        Engine.Run(3);
        Near(new Vector3(-3, 3, 0), rig.transform.position);
        Near(new Vector3(1, -1, 0).normalized, rig.transform.forward);
    }

    [Fact]
    public void SmoothFollowCSTurnsToTheTargetsHeadingWhileItsLateUpdateKeepsItOnItsMount()
    {
        // The rig is a child of the mount at local zero, so its expected position is the mount's.
        // After three seconds only its yaw should have followed the target's 90.
        var target = Make("player", new Vector3(0, 0, 20), null, 90);
        var mount = Make("mount", new Vector3(2, 1, 0));
        var rig = Make("cam", default, mount.transform);
        rig.AddComponent<Camera>();
        rig.AddComponent<SmoothFollowCS>().target = target.transform;
        Engine.Run(3);
        Near(mount.transform.position, rig.transform.position);
        Assert.Equal(90f, rig.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void SmoothFollowCarFollowsFromBehindInUpdateOrInFixedUpdate()
    {
        // The car faces +x, so ten behind and five up is (-10, 5, 0), looking along (2, -1, 0):
        // ten forward for five down.
        var car = Make("car", Vector3.zero, null, 90);
        var cam = Make("cameraCar", new Vector3(0, 5, -10)).AddComponent<SmoothFollowCar>();
        cam.target = car.transform;
        Engine.Run(5);
        Near(new Vector3(-10, 5, 0), cam.transform.position);
        Near(new Vector3(2, -1, 0).normalized, cam.transform.forward);
        // With showInUpdate false the follow runs in FixedUpdate. Turning the car to 180 puts
        // behind at +z, so the camera should end at (0, 5, 10).
        cam.showInUpdate = false;
        car.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Run(5);
        Near(new Vector3(0, 5, 10), cam.transform.position);
    }

    [Fact]
    public void VrOrbitCamKeepsItsDistanceAndHeightWithinLimitsAsTheMouseMoves()
    {
        var target = Make("target");
        var cam = Make("vrcam", new Vector3(0, 0, -5));
        cam.AddComponent<Camera>();
        cam.AddComponent<vrOrbitCam>().target = target.transform;
        // Mouse Y up and scroll out for half a second should drive the camera to its limits. The
        // expected magnitudes combine a distance and a height: 5 and 6 here, giving sqrt(61) ≈
        // 7.81, and 1.5 and 3 after the reversed input, giving sqrt(11.25) ≈ 3.35.
        Input.SetAxis("Mouse Y", 1);
        Input.SetAxis("Mouse ScrollWheel", -1);
        Engine.Run(0.5f);
        Assert.Equal(Mathf.Sqrt(25 + 36), cam.transform.position.magnitude, 2);
        Input.SetAxis("Mouse Y", -1);
        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Run(0.5f);
        Assert.Equal(Mathf.Sqrt(2.25f + 9), cam.transform.position.magnitude, 2);
        var before = cam.transform.position;
        // Mouse X orbits the camera: it moves more than 0.5 but keeps the same magnitude from the
        // target at the origin.
        Input.SetAxis("Mouse X", 3);
        Engine.Run(0.2f);
        Assert.True((cam.transform.position - before).magnitude > 0.5f);
        Assert.Equal(Mathf.Sqrt(2.25f + 9), cam.transform.position.magnitude, 2);
    }

    [Fact]
    public void WorldCamMovesOnVerticalAndStrafesOnZAndXWhileThePlayerIsInside()
    {
        var player = Make("player");
        player.tag = "Player";
        // The kinematic Rigidbody lets trigger events fire between this body and the camera's
        // 200-wide trigger box, which starts around it.
        player.AddComponent<BoxCollider>();
        player.AddComponent<Rigidbody>().isKinematic = true;
        var cam = Make("worldCam");
        var zone = cam.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(200, 200, 200);
        cam.AddComponent<worldCam>();
        Input.SetAxis("Vertical", -1);
        // One second at Vertical -1 is expected to move the camera to z 20, i.e. 20 units a second
        // toward +z for a negative axis.
        Engine.Run(1);
        Assert.Equal(20f, cam.transform.position.z, 0);
        Input.SetAxis("Vertical", 0);
        // Holding z strafes the camera to about x -20 over a second.
        Input.SetKey("z", true);
        Engine.Run(1);
        Assert.InRange(cam.transform.position.x, -20.5f, -19f);
        // With x held as well as z, the camera stays still after one step.
        Input.SetKey("x", true);
        Engine.Step();
        var held = cam.transform.position;
        Engine.Run(0.5f);
        Near(held, cam.transform.position);
        Input.SetKey("x", false);   // strafing left again, the player leaves, then lets go of z: no more strafing
        Engine.Step();
        player.transform.position = new Vector3(500, 0, 0);
        Engine.Step();
        Input.SetKey("z", false);
        held = cam.transform.position;
        Engine.Run(0.5f);
        Near(held, cam.transform.position);
    }

    [Fact]
    public void RotateAndOrbitCirclesItsTargetOnlyOnceActivated()
    {
        // Until activate is called the camera stays put.
        var target = Make("target");
        var cam = Make("cameraDie", new Vector3(10, 2, 0)).AddComponent<RotateAndOrbit>();
        Engine.Run(0.5f);
        Near(new Vector3(10, 2, 0), cam.transform.position);
        cam.activate(target.transform);
        Engine.Run(1);
        // Orbiting the origin at radius 10 and height 2, the camera should turn 20 degrees in one
        // second. That gives (10 cos 20°, 2, -10 sin 20°) ≈ (9.40, 2, -3.42), from +x toward -z
        // (clockwise seen from above), while facing the target.
        float a = 20 * Mathf.Deg2Rad;
        Near(new Vector3(10 * Mathf.Cos(a), 2, -10 * Mathf.Sin(a)), cam.transform.position);
        Near((target.transform.position - cam.transform.position).normalized, cam.transform.forward);
    }

    [Fact]
    public void CamTargetTurnsTheDeathCameraOntoAnotherPlayerButNotTheLocalOne()
    {
        OfflineRoom();
        // The room and the dormant level come first, because CamTarget turns the orbit reached
        // through GameManager.instance.cameraDie, assigned next.
        var gm = DormantLevel();
        var orbit = Make("cameraDie", new Vector3(10, 2, 0)).AddComponent<RotateAndOrbit>();
        gm.cameraDie = orbit.gameObject;
        var finder = Make("camTarget");
        var zone = finder.AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 5;
        // The kinematic Rigidbody lets the trigger sphere (radius 5) raise trigger events with the
        // players' plain BoxColliders.
        finder.AddComponent<Rigidbody>().isKinematic = true;
        finder.AddComponent<CamTarget>();
        // playerID1 is the local player's name. Inside the sphere it must leave the orbit where it
        // is, as the check after half a second shows.
        var mine = Make("playerID1", new Vector3(1, 0, 0));
        mine.tag = "Player";
        mine.AddComponent<BoxCollider>();
        Engine.Run(0.5f);
        Near(new Vector3(10, 2, 0), orbit.transform.position);
        var other = Make("playerID2", new Vector3(-2, 0, 0));
        other.tag = "Player";
        other.AddComponent<BoxCollider>();
        Engine.Run(1);
        // The orbit should now circle playerID2's point at height 2, (-2, 2, 0), at 12 from it.
        // That is the distance from its starting (10, 2, 0), so the orbit keeps its radius.
        Assert.Equal(12f, Vector3.Distance(new Vector3(-2, 2, 0), orbit.transform.position), 2);
        Near((other.transform.position - orbit.transform.position).normalized, orbit.transform.forward);
    }

    [Fact]
    public void WorldItemTagSitsAtItsItemsScreenPointShiftedAndFacesTheCamera()
    {
        // The camera at the origin looks along +z. The expected point assumes a 1280x720 screen
        // and the default 60-degree vertical field of view. The item's point (0, 1, 10) sits 0.1 /
        // tan 30° ≈ 0.173 of the half-height above centre, so y ≈ 360 + 62.4 - 5 ≈ 417.4 and x =
        // 640 + 5.
        MainCamera(Vector3.zero);
        var item = Make("crate", new Vector3(0, 0, 10));
        var tag = Make("tag").AddComponent<UI_WorldItemTag>();
        tag.worldItem = item;
        tag.WorldOffset = new Vector3(0, 1, 0);
        tag.screenOffset = new Vector2(5, -5);
        tag.Billboard = true;
        Engine.Step();
        Near(new Vector3(645, 720 * (0.5f + 1 / (20 * Mathf.Tan(30 * Mathf.Deg2Rad))) - 5, 0), tag.transform.position);
        Near(-tag.transform.position.normalized, tag.transform.forward);
        // At twice the distance the raised point projects lower: 360 + 360 × 0.05 / tan 30° - 5 ≈
        // 386, under the 400 checked.
        item.transform.position = new Vector3(0, 0, 20);
        Engine.Step();
        Assert.True(tag.transform.position.y < 400);
    }

    [Fact]
    public void MinimapCameraHoldsHighAboveThePlayerLookingDown()
    {
        var cam = Make("MinimapCamera", new Vector3(5, 5, 5)).AddComponent<MinimapCamera>();
        var pm = Make("PlayerManager").AddComponent<PlayerManager>();
        Engine.Step();
        Near(new Vector3(5, 5, 5), cam.transform.position);
        pm.player = Make("playerID1", new Vector3(12, 3, -7));
        Engine.Step();
        Near(new Vector3(12, 800, -7), cam.transform.position);
        Near(Vector3.down, cam.transform.forward);
    }

    // ---- small effects ----

    [Fact]
    public void OffsetterShiftsOnceTextureScrollKeepsScrollingAndTurdliteBlinks()
    {
        var sign = Make("sign");
        sign.AddComponent<MeshRenderer>();
        sign.AddComponent<offsetter>();
        var river = Make("river");
        river.AddComponent<MeshRenderer>();
        river.AddComponent<textureScroll>();
        var lamp = Make("lamp", default, Make("turd").transform);
        var light = lamp.AddComponent<Light>();
        lamp.AddComponent<turdlite>();
        // Two steps let each component's Start and first Update run. The sign's texture should
        // then be shifted a quarter along x, and the lamp should be off.
        Engine.Step(); Engine.Step();
        Assert.Equal(new Vector2(0.25f, 0), sign.GetComponent<Renderer>().material.GetTextureOffset("_MainTex"));
        Assert.False(light.enabled);
        Engine.Run(0.3f);
        // The lamp is on again within 0.3 s, so it blinks.
        Assert.True(light.enabled);
        // Taking back 2/60 for the two steps at 1/60 s makes four seconds in all, so scrolling to
        // x 2 means half a unit a second.
        Engine.Run(3.7f - 2 / 60f);
        Assert.Equal(2f, river.GetComponent<Renderer>().material.mainTextureOffset.x, 3);
    }

    [Fact]
    public void MeshUVShowsTheItemsCellOfTheEightByEightAtlas()
    {
        var icon = Make("icon");
        var filter = icon.AddComponent<MeshFilter>();
        var uv = icon.AddComponent<MeshUV>();
        // Cells are an eighth wide. Column 2 spans u 0.125–0.25, and row 3 from the top spans v
        // 0.75–0.625. The corners are listed top-right, bottom-right, top-left, bottom-left.
        uv.itemName = "hand-pipe";                       // column 2, row 3
        Engine.Step();
        Assert.Equal(new[] { new Vector2(0.25f, 0.75f), new Vector2(0.25f, 0.625f), new Vector2(0.125f, 0.75f), new Vector2(0.125f, 0.625f) }, filter.mesh.uv);
        // The triangles 0-1-2 and 2-1-3 make the quad from those four corners.
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, filter.mesh.triangles);
        // setUV rewrites the mesh at once, without a step. Column 4 starts at u 0.375, so the
        // bottom-left corner is (0.375, 0.625).
        uv.setUV("food-chips");                          // column 4, row 3
        Assert.Equal(new Vector2(0.375f, 0.625f), filter.mesh.uv[3]);
        uv.setUV("none");                                // the empty last cell
        Assert.Equal(new Vector2(0.875f, 0), filter.mesh.uv[3]);
    }

    [Fact]
    public void HintShowsTheControlsWhilePlayingAndTheMultiplayerInfo()
    {
        // A multiplayer offline room makes the MP INFO block show, and the only client is the
        // master, so isMasterClient prints True.
        OfflineRoom("MultiPlayer");
        var gm = DormantLevel();
        aa.instance.ppplayerName = "Zed";
        Make("hint").AddComponent<hint>();
        gm.state = "playing";
        Engine.Step();
        // GUI.labels holds what the hint drew this step, the whole text in one label.
        var text = GUI.labels.Single();
        Assert.StartsWith("----CONTROLS----\nW, S, A, D", text);
        Assert.Contains("----MP INFO----\nppname = Zed\n", text);
        Assert.EndsWith("isMasterClient= True\n", text);
        // In state boot with single-player mode, the hint draws an empty label.
        gm.state = "boot";
        photonVars.instance.gameMode = "SinglePlayer";
        Engine.Step();
        Assert.Equal("", GUI.labels.Single());
    }

    [Fact]
    public void VoiceHighlightsShowOnlyWhileVoiceFlowsAndSwitchOffWithoutTheirSource()
    {
        var remote = Make("playerID2");
        remote.AddComponent<PhotonVoiceSpeaker>();
        var speakerIcon = Make("speaking", default, remote.transform).AddComponent<MeshRenderer>();
        speakerIcon.gameObject.AddComponent<HighlightSpeaker>();
        // This HighlightSpeaker hangs under an object with no PhotonVoiceSpeaker and has no
        // renderer of its own; the checks below expect it to switch itself off.
        var bare = Make("speaking", default, Make("npc").transform).AddComponent<HighlightSpeaker>();
        var me = Make("playerID1");
        var recorder = me.AddComponent<PhotonVoiceRecorder>();
        var micIcon = Make("talking", default, me.transform).AddComponent<MeshRenderer>();
        micIcon.gameObject.AddComponent<HighlightRecorder>();
        // Each connection step gets a tenth of a second of frames before the next, so the voice
        // client is joined before the icons are checked.
        PhotonNetwork.ConnectUsingSettings("1");
        Engine.Run(0.1f);
        PhotonNetwork.CreateRoom("voice");
        PhotonVoiceNetwork.Connect();
        Engine.Run(0.1f);
        Assert.False(speakerIcon.enabled);              // no voice arrives with one client
        Assert.False(bare.enabled);
        Assert.False(micIcon.enabled);
        // Turning Transmit on shows the mic icon within one step, and turning it off hides it on
        // the next.
        recorder.Transmit = true;
        Engine.Step();
        Assert.True(micIcon.enabled);
        recorder.Transmit = false;
        Engine.Step();
        Assert.False(micIcon.enabled);
    }

    [Fact]
    public void VisualSpeakerTakesItsShiftFromTheAudioPassAndItsLevelFromThePeaks()
    {
        var logo = Make("logo");
        logo.AddComponent<AudioSource>();
        var vs = logo.AddComponent<VisualSpeaker>();
        vs.shift = new Vector2(0.3f, 0.1f);
        Engine.Step();
        // The call is made with 512 silent samples over 2 channels, and px and py should come out
        // equal to shift.
        Engine.Call(vs, "OnAudioFilterRead", new float[512], 2);     // the audio thread's call
        Assert.Equal((0.3f, 0.1f), (vs.px, vs.py));
        logo.SendMessage("getNum", 0.4f);                            // as the OSC receiver sends it
        Assert.Equal(0.4f, vs.num);
        // Nothing in src/ reads the level (MonoReadback is private and uncalled): read here as the plug-in would.
        float Level() => (float)typeof(VisualSpeaker).GetMethod("MonoReadback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vs, null);
        // One setting changes at a time. Power 2 yields 1, mode 0 at power 1 yields 0.9 (the value
        // of peakVoice), and mode 2 yields 0.4.
        SenderAudio.peakMusic = 0.5f; SenderAudio.peakVoice = 0.9f; vs.power = 2;
        Assert.Equal(1f, Level());
        vs.mode = 0; vs.power = 1;
        Assert.Equal(0.9f, Level());
        vs.mode = 2;
        Assert.Equal(0.4f, Level());
    }

    // ---- other controllers ----

    [Fact]
    public void ThirdPersonUserControlWalksRelativeToTheMainCamera()
    {
        // The camera at yaw 90 makes forward on Vertical mean +x. One second should walk about 2
        // units along x and turn the body to face +x.
        MainCamera(new Vector3(0, 2, 0), 90);
        var body = Make("ethan");
        body.AddComponent<ThirdPersonUserControl>();
        var character = body.GetComponent<ThirdPersonCharacter>();
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Near(new Vector3(2, 0, 0), body.transform.position, 0.1f);
        Near(Vector3.right, body.transform.forward);
        // With LeftShift and C held, the next second covers about one unit, not two, and the
        // character reports crouching.
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.C, true);
        Engine.Run(1);
        Near(new Vector3(3, 0, 0), body.transform.position, 0.1f);
        Assert.True(character.crouching);
        Input.SetKey("Jump", true);
        // Jump held over three steps should set jumping on exactly one of them.
        var jumps = Enumerable.Range(0, 3).Select(_ => { Engine.Step(); return character.jumping; }).ToList();
        Assert.Equal(1, jumps.Count(j => j));
    }

    [Fact]
    public void NetRBmoveDrivesAndSteersOnlyWhileTouchingCarGround()
    {
        var ground = Make("ground", new Vector3(0, -5, 0));
        // The ground box's top is at y 0 and the car's underside at 0.1, so the car drops onto the
        // layer-10 ground as the body settles, logging the contact.
        ground.layer = 10;
        ground.AddComponent<BoxCollider>().size = new Vector3(400, 10, 400);
        var car = Make("buggy", new Vector3(0, 0.6f, 0));
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        var body = car.AddComponent<Rigidbody>();
        var drive = car.AddComponent<netRBmove>();
        drive.lfw = Make("lfw", default, car.transform).transform;
        drive.lrw = Make("lrw", default, car.transform).transform;
        drive.rfw = Make("rfw", default, car.transform).transform;
        drive.rrw = Make("rrw", default, car.transform).transform;
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Engine.Run(0.5f);
        // At Unity's default fixed step of 0.02 s, half a second is 25 steps, so at most 50
        // degrees.
        Assert.InRange(car.transform.eulerAngles.y, 46f, 50f);     // 2 degrees a fixed step
        Assert.InRange(new Vector3(body.velocity.x, 0, body.velocity.z).magnitude, 46f, 50f);
        Assert.NotEqual(Quaternion.identity, drive.lfw.localRotation);
        Assert.Contains("collidon Enter=ground", Log);
        // Lifting the car 100 units ends the ground contact. Once off the ground, its yaw must not
        // change while the axes are still held.
        car.transform.position += Vector3.up * 100;
        Engine.Run(0.05f);
        Assert.Contains("collisionterrain Exit=ground", Log);
        Assert.InRange(body.velocity.y, -5f, 0f);   // gravity and the push down: 2.8 after two steps, not 60 more a step
        float yaw = car.transform.eulerAngles.y;
        Engine.Run(0.1f);
        Assert.Equal(yaw, car.transform.eulerAngles.y);
    }

    [Fact]
    public void TestcarHandsTheAxesToItsCarUserControl()
    {
        var car = Make("car");
        car.AddComponent<CarUserControl>();
        car.AddComponent<testcar>();
        // Vertical 1 for one second moves the car about 5 along z. Horizontal -1 then turns it
        // left, so its yaw wraps to just under 360.
        Input.SetAxis("Vertical", 1);
        Engine.Run(1);
        Assert.InRange(car.transform.position.z, 4.5f, 5.5f);
        Input.SetAxis("Horizontal", -1);
        Engine.Run(0.5f);
        Assert.InRange(car.transform.eulerAngles.y, 300f, 359f);
    }

    [Fact]
    public void WaypointPatrolHeadsForTheSecondNearestWaypointEachTimeItArrives()
    {
        // Waypoints lie at x 0, 10 and 40, with the walker at 1. The nearest is 0, so the second
        // nearest, 10, is the first destination.
        var points = new[] { 0f, 10f, 40f }.Select(x => Make("wp", new Vector3(x, 0, 0)).transform).ToArray();
        var walker = Make("walker", new Vector3(1, 0, 0));
        var nav = walker.AddComponent<NavMeshAgent>();
        walker.AddComponent<waypointpatrol>().waypoints = points;
        Engine.Step();
        Assert.Equal(points[1].position, nav.destination);
        // From 10 the second nearest is 0 (10 away) rather than 40 (30 away), and from 0 it is 10
        // again. So over 90 steps the destination goes back and forth and 40 is never picked.
        var seen = Enumerable.Range(0, 90).Select(_ => { Engine.Step(); return nav.destination.x; }).Distinct().ToList();
        Assert.Equal(new[] { 10f, 0f }, seen.Take(2));
        Assert.DoesNotContain(40f, seen);
        Assert.Equal(30f, nav.speed);
    }

    [Fact]
    public void IngameMenuGoesBackToTheMenuOnAClick()
    {
        // Scenes.Register provides testmenu, the scene a click returns to. The ingame scene holds
        // only the menu component.
        Scenes.Register();
        Engine.RegisterScene("ingame", () => new GameObject("ingameMenu").AddComponent<ingameMenu>());
        Engine.LoadScene("ingame");
        Engine.Run(0.5f);
        Assert.Contains("MAIN GAME LEVEL...", Log);
        Assert.Equal("ingame", Engine.CurrentScene);
        // Holding mouse button 0 for one step loads testmenu.
        Input.SetMouseButton(0, true);
        Engine.Step();
        Assert.Equal("testmenu", Engine.CurrentScene);
    }

    [Fact]
    public void PlayerBoundsFlagsTheOwnPlayerOutOfBoundsOnceAfterTenSeconds()
    {
        OfflineRoom();
        var gm = DormantLevel();
        var player = Make("playerID1", new Vector3(0, -10, 0));
        // Owner 1 is the offline client's own actor, so the object counts as the local player's.
        player.AddComponent<PhotonView>().ownerId = 1;
        player.AddComponent<playerBounds>();
        gm.state = "playing";
        // Nothing is logged before ten seconds. By 0.4 s after that, "a..." has been logged on
        // more than ten steps, but "a...REPOS" only once, after the move to y 300.
        Engine.Run(9.9f);
        Assert.DoesNotContain("a...", Log);
        Engine.Run(0.2f);
        player.transform.position = new Vector3(0, 300, 0);
        Engine.Run(0.2f);
        Assert.Single(Log, "a...REPOS");
        Assert.True(Log.Count(l => l == "a...") > 10);
    }

    [Fact]
    public void HudCheckboxAndRadiobuttonShowTheirStateAndFollowTheTapsGameManagerHandsOn()
    {
        var gm = DormantLevel();
        var box = Make("chkRun").AddComponent<hudCheckbox>();
        box.checkedImage = Make("on", default, box.transform);
        box.unCheckedImage = Make("off", default, box.transform);
        // The box starts checked with radio 1 selected, and one step makes the images and dots
        // show that.
        box.isChecked = true;
        var radios = Make("radios").AddComponent<hudRadiobutton>();
        radios.selectedButton = 1;
        var dots = Enumerable.Range(0, 3).Select(i => Make("dot", default, Make("radio" + i, default, radios.transform).transform).AddComponent<MeshRenderer>()).ToArray();
        Engine.Step();
        Assert.Equal((true, false), (box.checkedImage.activeSelf, box.unCheckedImage.activeSelf));
        Assert.Equal(new[] { false, true, false }, dots.Select(d => d.enabled));
        // GameManager's handlers are called with the tapped object: the box itself, or for the
        // radios, the radio2 object that holds the dot, which selects index 2.
        Engine.Call(gm, "checkbox", box.gameObject);
        Assert.Equal((false, false, true), (box.isChecked, box.checkedImage.activeSelf, box.unCheckedImage.activeSelf));
        Engine.Call(gm, "radiobutton", dots[2].transform.parent.gameObject);
        Assert.Equal(new[] { false, false, true }, dots.Select(d => d.enabled));
        Assert.Equal(2, radios.selectedButton);
    }

    [Fact]
    public void NetworkObjectTurnsOnTheMasterTakesSyncedPosesAndSinksFiveSecondsWhenDead()
    {
        OfflineRoom("MultiPlayer");
        var gm = DormantLevel();
        var crate = Make("crate");
        crate.AddComponent<PhotonView>();
        var net = crate.AddComponent<NetworkObject>();
        var model = Make("model", default, crate.transform).AddComponent<MeshRenderer>();
        net.model = model.gameObject;
        Engine.Step();
        // activate sets state normal and colours the model green. The object then turns about 10
        // degrees in the next second.
        net.activate();
        Assert.Equal(("normal", Color.green), (net.state, model.material.color));
        Engine.Run(1);
        Assert.Equal(10f, crate.transform.eulerAngles.y, 0);
        // With masterLostFocus set, the turn stops at 10.
        gm.masterLostFocus = true;
        Engine.Run(1);
        Assert.Equal(10f, crate.transform.eulerAngles.y, 0);
        // rpc_syncState places the object at once, with yaw 45, and colours it blue.
        net.photonView.RPC("rpc_syncState", PhotonTargets.All, new Vector3(3, 0, 4), Quaternion.Euler(0, 45, 0), 3);
        Assert.Equal((new Vector3(3, 0, 4), Color.blue), (crate.transform.position, model.material.color));
        // Dead, it turns 2 degrees a second from the synced 45, so 54.8 at 4.9 s. By 5.1 s it is
        // reactivating.
        net.setState("dead");
        Engine.Run(4.9f);
        Assert.Equal(("dead", 45f + 2 * 4.9f), (net.state, Mathf.Round(crate.transform.eulerAngles.y * 10) / 10));   // turning slowly
        Engine.Run(0.2f);
        Assert.Equal("reactivating", net.state);
    }

    [Fact]
    public void TestzNetworkMasterSendsAtOnceThenOnItsIntervalAndRisesAfterDeadTime()
    {
        OfflineRoom("MultiPlayer");
        var zombie = Make("zombie");
        zombie.AddComponent<PhotonView>();
        var z = zombie.AddComponent<testzNetwork>();
        Engine.Step();
        Assert.Equal("init", z.state);
        z.activate();
        // One send within the first five seconds and a second by 10.6 s mean sends are more than
        // five seconds apart.
        Engine.Run(5);
        const string sent = "zombie.update master send ship pos...";
        Assert.Single(Log, sent);
        Engine.Run(5.6f);
        Assert.Equal(2, Log.Count(l => l == sent));
        // health is set to 3 before dying, so reactivate can be seen restoring it to 1000 along
        // with state normal.
        z.health = 3;
        z.setState("dead");
        Assert.Contains("RPC zombie.rpc_setstate state =dead", Log);
        // Dead lasts about five seconds: still dead at 4.9, reactivating by 5.1.
        Engine.Run(4.9f);
        Assert.Equal("dead", z.state);
        Engine.Run(0.2f);
        Assert.Equal("reactivating", z.state);
        z.reactivate();
        Assert.Equal(("normal", 1000), (z.state, z.health));
    }

    [Fact]
    public void TalkManIsFoundInTheSceneAndTogglesItsPanel()
    {
        var talk = Make("TalkMan").AddComponent<TalkMan>();
        talk.TalkCanvas = Make("TalkCanvas");
        // After one step the panel is hidden and TalkMan.instance is the component made here, so
        // openTalk and closeTalk toggle that panel.
        Engine.Step();
        Assert.False(talk.TalkCanvas.activeSelf);
        TalkMan.instance.openTalk();
        Assert.True(talk.TalkCanvas.activeSelf);
        TalkMan.instance.closeTalk();
        Assert.False(talk.TalkCanvas.activeSelf);
    }
}
