// Vehicles: the car prefab and the level's cars (VehicleMan's cars, seats and focus points), placed by the master at
// the car markers of GameData; the car camera follows with SmoothFollowCar.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static GameObject carPrefab;

    #region Car prefab: a car as the scene holds it, its pivot 2 above its wheels (spawnCarPosition lifts cars 2)
    // The root, named as the car (GameManager and DamageMan find the car number by that name), is the "near the car"
    // trigger tagged "car"; a solid body; the seats with their colliders on the layers DamageMan reads; headlights;
    // the third-person focus point and the first-person camera holder "camFP"; the engine sound.
    static partial void RegisterCarPrefabs()
    {
        carPrefab = Engine.BuildPrefab("car", root =>
        {
            root.tag = "car";
            root.layer = LayerMask.NameToLayer("car");
            var near = root.AddComponent<BoxCollider>();
            near.isTrigger = true;
            near.center = new Vector3(0f, -1f, 0f);
            near.size = new Vector3(6.6f, 3f, 9f);
            var body = Make<BoxCollider>("body", root.transform);
            body.center = new Vector3(0f, -1.2f, 0f);
            body.size = new Vector3(2f, 1.6f, 4.5f);
            foreach (var (seat, x, layer) in new[] { ("driverSeat", -0.5f, "vehicledriver"), ("passengerSeat", 0.5f, "vehiclepassenger") })
            {
                var s = Make(seat, root.transform, layer);
                s.transform.localPosition = new Vector3(x, -0.9f, 0.3f);
                var hitbox = s.AddComponent<BoxCollider>();
                hitbox.isTrigger = true;
                hitbox.size = new Vector3(0.8f, 1.6f, 0.8f);
            }
            Make("focusTP", root.transform).transform.localPosition = new Vector3(0f, 0f, 0.5f);
            Make("camFP", root.transform).transform.localPosition = new Vector3(-0.5f, 0f, 0.3f);
            var lights = Make<Light>("headlights", root.transform).gameObject;
            lights.transform.localPosition = new Vector3(0f, -1f, 2.3f);
            lights.SetActive(false);
            root.AddComponent<CarUserControl>().enabled = false;
            root.AddComponent<carEffects>().lights = lights;
            var engine = root.AddComponent<AudioSource>();
            engine.playOnAwake = false;
            engine.clip = AudioClip.Create("engine", 44100, 1, 44100, false);
        });
    }
    #endregion

    #region Cars in the level: one per car marker, at its marker until the master's spawnCars places them
    static partial void BuildLevelCars()
    {
        var vm = VehicleMan.instance;
        var cars = CarSpawns.Select((p, i) =>
        {
            var car = Object.Instantiate(carPrefab, p + Vector3.up * 2f, Quaternion.identity);
            car.name = "car" + (i + 1);
            return car.transform;
        }).ToArray();
        vm.cars = cars;
        vm.carDriverSeats = cars.Select(c => c.Find("driverSeat")).ToArray();
        vm.carPassengerSeats = cars.Select(c => c.Find("passengerSeat")).ToArray();
        vm.carsFocusTP = cars.Select(c => c.Find("focusTP")).ToArray();
        var follow = Level.cameraCar.GetComponent<SmoothFollowCar>();
        follow.distance = 8f;
        follow.height = 3f;
    }
    #endregion
}
