// Day and night, map areas and minimap: each job through the level as the example builds it, then the rules
// they rest on (the day's rates and wrap; an area's name shown and faded, the five-second rule,
// who counts as entering, the minimap's readouts and camera).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTimeTests : World
{
    /// <summary>The solo game started from the menu, after 5 s there (an area shows its name at most every 5 s of game
    /// time, counted from the start); returns the player.</summary>
    static GameObject Solo()
    {
        Boot();
        Do("wait 5");
        Do("click btnMenuSolo");
        Do("click btnSolo");
        Do("wait 0.1");
        Assert.Equal("playing", GameManager.instance.state);
        return GameObject.Find("playerID1");
    }

    static List<DeltaDNA.GameEvent> AreaEvents() =>
        DeltaDNA.DDNA.Instance.events.Where(e => e.Name.StartsWith("mapArea")).ToList();

    static string Event(DeltaDNA.GameEvent e) => e.Name + " " + e.parameters["areaName"];

    static float Duration(DeltaDNA.GameEvent e) => (float)e.parameters["duration"];

    [Fact]
    public void G20_TheDayAdvancesFromMiddayAndFollowsTheMastersTime()
    {
        Solo();
        var day = DayNightMan.instance;
        var sky = Object.FindObjectOfType<uSkyManager>();
        Assert.Same(sky, day.m_uSkyManager);
        Assert.Contains("sky 12.00", Do("look"));
        Do("wait 1");
        Assert.Equal(12f + 0.02f, day.tod, 2);   // GameData's day rate: 0.02 hours a second
        Assert.Contains("sky 12.02", Do("look"));   // as the screen shows it
        Assert.Equal(day.tod, sky.Timeline);

        // the master's time arriving (rpc_syncDayNight, as sent to the others): night, and its faster rate from there
        day.photonView.RPC("rpc_syncDayNight", PhotonTargets.All, 21f);
        Assert.Equal((21f, 21f), (day.tod, sky.Timeline));
        Do("wait 1");
        Assert.Equal(21f + 0.04f, day.tod, 2);
        Assert.Equal(day.tod, sky.Timeline);
        Assert.DoesNotContain(Log, l => l.Contains("rpc_syncDayNight"));
    }

    /// <summary>A DayNightMan of its own with day, sunset and night rates of 1, 2 and 4 hours a second, from the given
    /// hour; one frame run (Start, then the first Update).</summary>
    static DayNightMan Day(float hour)
    {
        var day = new GameObject("DayNightMan").AddComponent<DayNightMan>();
        day.m_uSkyManager = day.gameObject.AddComponent<uSkyManager>();
        (day.dayMultiplier, day.sunsetMultiplier, day.nightMultiplier, day.startTime) = (1f, 2f, 4f, hour);
        Engine.Step();
        return day;
    }

    [Theory]
    [InlineData(12f, 1f)]      // day
    [InlineData(6f, 2f)]       // sunrise or sunset, 5.5 to 6.5 or 17.5 to 18.75
    [InlineData(21f, 4f)]      // night, before 5 or after 19
    public void TheTimeOfDayAdvancesAtTheRateOfItsPartOfTheDay(float hour, float rate)
    {
        var day = Day(hour);
        Assert.Equal(hour + rate * Time.deltaTime, day.tod, 4);
        Assert.Equal(day.tod, day.m_uSkyManager.Timeline);
    }

    [Fact]
    public void TheMasterSendsItsTimeToTheOthersEvery30To60Seconds()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("solo");
        var day = Day(12f);
        day.gameObject.AddComponent<PhotonView>();
        var sent = new List<(float time, float hour)>();
        while (Time.time < 100f)
        {
            Engine.Step();
            foreach (var rpc in PhotonServer.Sent.Skip(sent.Count))
            {
                Assert.Equal(("rpc_syncDayNight", (object)PhotonTargets.Others), (rpc.method, rpc.target));
                sent.Add((Time.time, (float)rpc.args[0]));
                Assert.Equal(day.tod, sent.Last().hour);
            }
        }
        Assert.InRange(sent.Count, 2, 3);
        Assert.InRange(sent[0].time, 30f, 60f);
        Assert.InRange(sent[1].time - sent[0].time, 30f, 60f);
    }

    [Fact]
    public void PastMidnightTheDayStartsAgainAtZeroAndTheMasterPicksMidday()
    {
        var day = Day(23.99f);
        Assert.Equal((0f, 0f), (day.tod, day.m_uSkyManager.Timeline));   // what went past 24 is dropped
        Engine.Step();
        Assert.Equal(4f * Time.deltaTime, day.tod, 4);
        day.setRandomTime();
        Assert.Equal((12f, 12f), (day.tod, day.m_uSkyManager.Timeline));
    }

    [Fact]
    public void G21_TheSpawnAreaIsEnteredAtTheStartAndAShortWalkSouthEntersTheNextArea()
    {
        var player = Solo();
        float spawned = Time.time;
        Assert.Equal(new[] { "mapAreaEnter Survivor Camp" }, AreaEvents().Select(Event));
        Assert.Equal("Survivor Camp", Minimap.Instance.locationText.text);
        var cam = Object.FindObjectOfType<MinimapCamera>().transform;
        Assert.Equal(new Vector3(player.transform.position.x, 800f, player.transform.position.z), cam.position);
        Assert.True(cam.forward == Vector3.down);

        // the player turns and walks: to the clear lane between the items' markers and the car, then down it south
        Vector3 Facing(Vector3 to) { var d = to - player.transform.position; d.y = 0f; player.transform.rotation = Quaternion.LookRotation(d); return d; }
        Do("axis Vertical 1");
        while (Facing(new Vector3(8f, 0f, 2f)).magnitude > 1f && Time.time < spawned + 4f) Do("wait 0.1");
        Facing(new Vector3(8f, 0f, -20f));
        while (Minimap.Instance.locationText.text != "Old Farm" && Time.time < spawned + 8f) Do("wait 0.25");
        var name = Object.FindObjectOfType<MapArea>().UIText;   // on the HUD, seen once the intro is over
        Assert.True(name.gameObject.activeSelf);
        Assert.Equal(("Old Farm", "Old Farm", "0, 0"), (name.text, Minimap.Instance.locationText.text, Minimap.Instance.coordianteText.text));
        Assert.Equal(new[] { "mapAreaEnter Survivor Camp", "mapAreaLeave Survivor Camp", "mapAreaEnter Old Farm" }, AreaEvents().Select(Event));
        Assert.InRange(Duration(AreaEvents()[1]), Time.time - spawned - 1f, Time.time - spawned + 0.1f);   // from the spawn to the camp's edge
        Assert.Equal(new Vector3(player.transform.position.x, 800f, player.transform.position.z), cam.position);
    }

    [Fact]
    public void AnAreasNameFadesAfterTwoSecondsAndShowsAgainOnlyFiveSecondsAfterItLastShowed()
    {
        var text = new GameObject("AreaName").AddComponent<Text>();
        var underline = new GameObject("AreaUnderline").AddComponent<Image>();
        var box = new GameObject("Area", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("Map Zones") }.GetComponent<BoxCollider>();
        (box.isTrigger, box.size) = (true, new Vector3(10f, 10f, 10f));
        var area = box.gameObject.AddComponent<MapArea>();
        (area.Name, area.UIText, area.Underline) = ("Lake", text, underline);
        text.gameObject.SetActive(false);
        underline.gameObject.SetActive(false);
        var me = new GameObject("me") { tag = "Player" };
        me.AddComponent<BoxCollider>();
        me.AddComponent<Rigidbody>().isKinematic = true;
        me.AddComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
        me.transform.position = new Vector3(20f, 0f, 0f);
        Engine.Run(5.1f);

        void Move(float x) { me.transform.position = new Vector3(x, 0f, 0f); Engine.Run(0.05f); }
        Move(0f);
        Assert.Equal(("Lake", 1f), (text.text, text.color.a));
        Assert.True(text.gameObject.activeSelf && underline.gameObject.activeSelf);
        Engine.Run(1.9f);
        Assert.Equal(1f, text.color.a);
        Engine.Run(0.5f);
        Assert.InRange(text.color.a, 0.3f, 0.7f);
        Assert.Equal(text.color, underline.color);
        Engine.Run(0.7f);
        Assert.False(text.gameObject.activeSelf || underline.gameObject.activeSelf);

        // out and back in 3 s after the name showed: not shown, no enter; the next leave counts from the re-entry
        Move(20f);
        Move(0f);
        Move(20f);
        Assert.False(text.gameObject.activeSelf);
        var events = AreaEvents();
        Assert.Equal(new[] { "mapAreaEnter Lake", "mapAreaLeave Lake", "mapAreaLeave Lake" }, events.Select(Event));
        Assert.InRange(Duration(events[1]), 3f, 3.2f);
        Assert.InRange(Duration(events[2]), 0.02f, 0.06f);
        Engine.Run(2f);
        Move(0f);
        Assert.Equal(new[] { "mapAreaEnter", "mapAreaLeave", "mapAreaLeave", "mapAreaEnter" }, AreaEvents().Select(e => e.Name));
        Assert.True(text.gameObject.activeSelf);
    }

    [Fact]
    public void OnlyTheLocalPlayerOrTheCarItIsInEntersAnAreaAndTheMinimapFollowsThePlayer()
    {
        var player = Solo();
        GameObject Body(string name, string tag, int owner)
        {
            var go = new GameObject(name) { tag = tag };
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<PhotonView>().ownerId = owner;
            go.transform.position = new Vector3(5f, 1f, -30f);   // in the farm
            return go;
        }
        Body("mine", "Untagged", PhotonNetwork.player.ID);   // not the player
        var car = Body("car", "car", 0);
        Do("wait 0.1");
        Assert.Single(AreaEvents());
        GameManager.instance.currentVehicle = car.transform;
        car.transform.position = new Vector3(5f, 1f, -40f);   // still in: no new entry
        Do("wait 0.1");
        Assert.Single(AreaEvents());
        car.transform.position = new Vector3(5f, 1f, -80f);
        Do("wait 0.1");
        car.transform.position = new Vector3(5f, 1f, -30f);
        Do("wait 0.1");
        Assert.Equal(new[] { "mapAreaEnter Survivor Camp", "mapAreaLeave Old Farm", "mapAreaEnter Old Farm" }, AreaEvents().Select(Event));
        Do("wait 5");
        car.transform.position = new Vector3(5f, 1f, 5f);   // from the farm into the camp in one step: the camp's entry comes first
        Do("wait 0.1");
        Assert.Equal("Survivor Camp", Minimap.Instance.locationText.text);

        // the player far out: no area (its location cleared), coordinates in hundreds cut towards zero, the camera above
        player.transform.position = new Vector3(250f, 1f, -130f);
        Do("wait 0.1");
        Assert.Equal("", Minimap.Instance.locationText.text);
        Assert.Equal("2, -1", Minimap.Instance.coordianteText.text);
        Assert.Equal(new Vector3(250f, 800f, -130f), Object.FindObjectOfType<MinimapCamera>().transform.position);
    }
}
