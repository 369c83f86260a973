// Vehicles: walk to a car and drive it (fuel, headlights, car cameras, getting out), then the seat rules as the
// master decides them with another player's request, and a death in a car.
using System.Linq;
using UnityEngine;
using Xunit;

public class VehiclesTests : World
{
    static GameObject Player => GameObject.Find("playerID1");
    static GameManager Game => GameManager.instance;
    static VehicleMan Cars => VehicleMan.instance;

    /// <summary>The solo start; the player turned to the nearest car and walked up to it (the intro ends on the way).
    /// The world's items are cleared first, so the frames run fast. Returns the car the vehicle button is for.</summary>
    static Transform WalkToACar()
    {
        StartSoloWithoutItems();
        var p = Player.transform;
        var nearest = Cars.cars.OrderBy(c => (c.position - p.position).magnitude).First();
        Assert.InRange((nearest.position - p.position).magnitude, 6f, 18f);
        var to = nearest.position - p.position;
        p.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        Do("axis Vertical 1");
        Do("wait 3.5");
        Do("axis Vertical 0");
        Assert.True(Do("look BtnVehicle").Contains("button BtnVehicle"), "player at " + p.position + ", car at " + nearest.position);
        return Cars.cars[Game.pendingCarNumber];
    }

    static float Side(Transform car) => car.InverseTransformPoint(Player.transform.position).x;

    [Fact]
    public void G18_WalkToACarDriveItOnFuelWithLightsAndBothCamerasThenGetOutAndWalk()
    {
        // the master placed each car at a car marker
        var car = WalkToACar();
        var markers = GameObject.FindGameObjectsWithTag("spawnCar");
        Assert.All(Cars.cars, c => Assert.Contains(markers, m => new Vector2(m.transform.position.x - c.position.x, m.transform.position.z - c.position.z).magnitude < 0.8f));

        // in as the driver: the car's HUD with the gas readout, the car camera following from behind
        Do("click BtnVehicle");
        Assert.Equal(("driving", "driving"), (LocalPlayerMove.Instance.playerState, Cars.localDriverState));
        Assert.Same(Cars.carDriverSeats[Game.currentCarNumber], Player.transform.parent);
        Assert.Same(Game.cameraCar.GetComponent<Camera>(), Camera.main);
        var look = Do("look");
        Assert.Contains("button BtnHeadLights", look);
        Assert.Contains("text GasText: 0", look);
        Assert.DoesNotContain("button BtnInventory", look);
        Assert.True(car.GetComponent<AudioSource>().isPlaying);

        // no fuel: no throttle and the no-fuel sound on the car
        var start = car.position;
        Do("axis Vertical 1");
        Do("wait 0.2");
        Assert.Equal(start, car.position);
        Assert.Equal("nofuel", car.Find("TempAudio").GetComponent<AudioSource>().clip.name);

        // with fuel it drives: one unit per 10 s of full throttle, saved; steering turns it
        aa.instance.ppfuel = 2;
        Do("wait 10.2");
        Assert.True((car.position - start).magnitude > 150f);
        Assert.Equal(1, aa.instance.ppfuel);
        Assert.Equal(1, PlayerPrefs.GetInt("ppfuel"));
        Assert.Contains("text GasText: 1", Do("look GasText"));
        Do("axis Horizontal 1");
        Do("wait 0.3");
        Assert.InRange(car.eulerAngles.y, 5f, 30f);
        Do("axis Horizontal 0");
        Do("axis Vertical 0");
        var behind = car.InverseTransformPoint(Game.cameraCar.transform.position);
        Assert.True(behind.z < -5f && behind.y > 1f, "camera at " + behind);

        // headlights on and off; first-person camera at camFP, then third person again
        Do("click BtnHeadLights");
        Assert.True(car.GetComponent<carEffects>().lights.activeSelf);
        Do("click BtnHeadLights");
        Assert.False(car.GetComponent<carEffects>().lights.activeSelf);
        Do("click BtnHeadLights");
        Do("click BtnCam");
        Assert.Same(car.Find("camFP"), Game.cameraCar.transform.parent);
        Do("click BtnCam");
        Assert.Null(Game.cameraCar.transform.parent);
        Assert.Same(car.Find("focusTP"), Game.cameraCar.GetComponent<SmoothFollowCar>().target);

        // out beside the driver's door: the car stops with its lights and engine off, the vehicle button on again
        Do("wait 1");
        Do("click BtnVehicle");
        var stopped = car.position;
        Assert.Equal(("walking", ""), (LocalPlayerMove.Instance.playerState, Cars.localDriverState));
        Assert.False(Game.incar);
        Assert.Null(Player.transform.parent);
        Assert.InRange(Side(car), -3f, -1.5f);
        Assert.Same(Game.cameraThirdPerson.GetComponent<Camera>(), Camera.main);
        Assert.False(car.GetComponent<carEffects>().lights.activeSelf);
        Assert.False(car.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(-1, Cars.getPlayerIDdriver(Cars.getCarNumber(car.name)));
        Do("wait 0.1");     // the player's colliders, back on, enter the car's trigger again at the next fixed step
        look = Do("look");
        Assert.Contains("button BtnInventory", look);
        Assert.Contains("button BtnVehicle", look);
        Assert.DoesNotContain("button BtnHeadLights", look);

        // and walks again, the car left where it stopped
        var p = Player.transform.position;
        Do("axis Vertical 1");
        Do("wait 0.3");
        Assert.True((Player.transform.position - p).magnitude > 0.5f);
        Assert.True(Player.GetComponent<CharacterController>().enabled);
        Assert.Equal(stopped, car.position);
    }

    [Fact]
    public void DriverSeatTakenGivesThePassengerSeatAFullCarRefusesAndADeathInACarGetsOutFirst()
    {
        var car = WalkToACar();
        int n = Game.pendingCarNumber;

        // player 2's request reaches the master first: ours gets the passenger seat, no gas, no throttle
        Engine.Call(Cars, "rpc_requestSeat", 2, n);
        Do("click BtnVehicle");
        Assert.Equal(("passenger", "passenger"), (LocalPlayerMove.Instance.playerState, Cars.localDriverState));
        Assert.Equal((2, PhotonNetwork.player.ID), (Cars.getPlayerIDdriver(n), Cars.getPlayerIDpassenger(n)));
        Assert.Same(Cars.carPassengerSeats[n], Player.transform.parent);
        Assert.True(Game.cameraCar.GetComponent<SmoothFollowCar>().showInUpdate);
        var look = Do("look");
        Assert.DoesNotContain("button BtnHeadLights", look);
        Assert.DoesNotContain(look, l => l.StartsWith("text GasText"));
        var start = car.position;
        Do("axis Vertical 1");
        Do("wait 0.2");
        Do("axis Vertical 0");
        Assert.Equal(start, car.position);

        // out on the passenger's side
        Do("click BtnVehicle");
        Assert.InRange(Side(car), 1.5f, 3f);
        Assert.Equal((2, -1), (Cars.getPlayerIDdriver(n), Cars.getPlayerIDpassenger(n)));

        // player 3 takes the passenger seat: the car is full and nothing happens
        Engine.Call(Cars, "rpc_requestSeat", 3, n);
        Do("click BtnVehicle");
        Assert.Equal("walking", LocalPlayerMove.Instance.playerState);
        Assert.False(Game.incar);
        Assert.Same(Game.cameraThirdPerson.GetComponent<Camera>(), Camera.main);

        // player 3 leaves; in again, then starving to death in the seat: out of the car, and dead
        Engine.Call(Cars, "rpc_requestLeaveSeat", 3, n, "passenger");
        Do("click BtnVehicle");
        Assert.True(Game.incar);
        PlayerManager.instance.food = 0f;
        PlayerManager.instance.health = 0.01f;
        Do("wait 0.1");
        Assert.Equal(("dead", "dead"), (Game.state, LocalPlayerMove.Instance.playerState));
        Assert.False(Game.incar);
        Assert.Null(Player.transform.parent);
        Assert.Equal(-1, Cars.getPlayerIDpassenger(n));
        Assert.Same(Game.cameraDie.GetComponent<Camera>(), Camera.main);
        Assert.DoesNotContain("button BtnInventory", Do("look"));
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }
}
