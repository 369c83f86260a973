// The level's map areas and minimap: trigger boxes on layer "Map Zones" (MapArea), the area name the HUD shows
// on entering (text and underline, faded out), and the minimap: its camera following the player from above
// (MinimapCamera) with Minimap on it, whose location and coordinate readouts sit on the HUD's minimap.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    #region Map areas: name, centre and size; one around the player's spawn markers, one a short walk south
    // (north of the spawn lie the crafting resources and a car; south, a lane between the items' markers and the
    // other car, x 6 to 9, is clear)
    static readonly (string name, Vector3 centre, Vector3 size)[] AreaTable = {
        ("Survivor Camp", new Vector3(5, 0, 5), new Vector3(18, 40, 18)),    // x and z -4..14: both spawn markers
        ("Old Farm", new Vector3(5, 0, -26), new Vector3(40, 40, 40)),       // z -46..-6: 2 past the camp's edge
    };
    #endregion

    static partial void BuildLevelAreas()
    {
        // the area's name across the HUD, with its underline: hidden until an area is entered
        var t = Level.playerHud.transform;
        var name = Label("AreaName", t);
        var underline = Make<Image>("AreaUnderline", t);
        name.gameObject.SetActive(false);
        underline.gameObject.SetActive(false);

        // the project's collision matrix: map zones and the hands' punch triggers never touch (a punch would spend
        // its cooldown on the zone around the player)
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Map Zones"), LayerMask.NameToLayer("handtriggers"));
        foreach (var (areaName, centre, size) in AreaTable)
        {
            var box = Make<BoxCollider>("MapArea " + areaName, null, "Map Zones");
            box.isTrigger = true;
            box.size = size;
            box.transform.position = centre;
            var area = box.gameObject.AddComponent<MapArea>();
            area.Name = areaName;
            area.UIText = name;
            area.Underline = underline;
        }

        // the minimap's camera high above the player, and Minimap on it (awake from the start, so the area the player
        // spawns in reaches it), writing into the HUD's minimap (shown and hidden with the controls)
        var cam = Make<Camera>("CameraMinimap");
        cam.orthographic = true;
        cam.orthographicSize = 100f;
        cam.farClipPlane = 2000f;
        cam.gameObject.AddComponent<MinimapCamera>();
        var minimap = cam.gameObject.AddComponent<Minimap>();
        minimap.locationText = Label("MinimapLocation", Level.hud.Minimap.transform);
        minimap.coordianteText = Label("MinimapCoordinates", Level.hud.Minimap.transform);
    }
}
