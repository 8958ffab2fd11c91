// The game scene's part for zones and helpers: a speech zone and the shore's territory on the sand
// west of the start; the ruins' walls rising one by one, and a lockpick turning on a stand that
// shows when the player steps in; the popups nothing else hides; the water, the waypoint's sign,
// the frame time and the version.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class SceneZones
    {
        public static void Build(CGameManager gm)
        {
            // Every new game makes the same island: the player starts at (132, 0, 132), with sand
            // for five cells to the west.
            CSpeechZone speech = Zone("SpeechZoneShore", null, new Vector3(128, 1, 132), new Vector3(2, 2, 6)).AddComponent<CSpeechZone>();
            speech.textToShow = "ТОЛЬКО ПЕСОК И ВОДА. ДО ТЕМНОТЫ НУЖЕН ОГОНЬ...";
            speech.untriggerTimer = 60;
            Zone("TerritoryShore", null, new Vector3(123, 1, 131), new Vector3(4, 2, 6)).AddComponent<CTerritoryTrigger>().territoryText = "Берег озера";

            // Nothing in the game hides the territory banner.
            gm.territoryTextObject.AddComponent<CAutoDeactivate>().timer = 3;

            Ruins();

            float centre = GameScene.MapSize * GameScene.CellSize / 2;
            GameObject water = new GameObject("Water", typeof(MeshFilter), typeof(MeshRenderer));
            water.layer = LayerMask.NameToLayer("Water");
            water.transform.position = new Vector3(centre, -0.2f, centre);
            water.transform.localScale = new Vector3(4 * centre, 1, 4 * centre);
            water.GetComponent<Renderer>().material = Material("water");
            water.AddComponent<ScrollTexture>();

            // The waypoint's sign turns to the camera.
            GameObject sign = Prefabs.Model(gm.mapDrawer.mapCustomMarkerObject.transform, "WaypointSign");
            sign.transform.localPosition = new Vector3(0, 2, 0);
            sign.AddComponent<SimpleLookAt>().lookAt = gm.playerCamera.transform;

            new GameObject("FPS").AddComponent<FPSDisplay>();
            Text version = Ui.Text(gm.canvasPlayer.transform, "TextVersion");
            version.gameObject.AddComponent<CBuildVersionToText>().versionToText = version;
        }

        // A trigger box on Ignore Raycast.
        static GameObject Zone(string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject zone = new GameObject(name);
            zone.transform.SetParent(parent, false);
            zone.transform.localPosition = position;
            zone.layer = LayerMask.NameToLayer("Ignore Raycast");
            BoxCollider box = zone.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            return zone;
        }

        static Material Material(string name)
        {
            return new Material((Shader)null) { name = name };
        }

        // The monument prefab: its walls rise one by one each time CWorld shows it and go at once
        // when it is parked; its floor takes one of two looks; a second after the player steps in,
        // a stand shows with a lockpick turning over it, glowing while the player is near. A
        // monument's pickup is a world item, so its taking is saved with the monument's parts.
        static void Ruins()
        {
            GameObject ruins = Prefabs.Get("Ruins");
            Transform r = ruins.transform;
            CMonumentCoroutinedActivation rising = ruins.AddComponent<CMonumentCoroutinedActivation>();
            rising.objects = new GameObject[r.childCount];
            for (int i = 0; i < r.childCount; i++)
            {
                rising.objects[i] = r.GetChild(i).gameObject;
                rising.objects[i].SetActive(false);
            }

            GameObject floor = Prefabs.Model(r, "RuinsFloor");
            floor.AddComponent<CGroundMaterial>().materials = new[] { Material("ruins_floor_moss"), Material("ruins_floor_stone") };

            GameObject stand = Prefabs.Model(r, "RuinsStand");
            stand.SetActive(false);
            GameObject relic = Object.Instantiate(Prefabs.Get("Lockpick"), stand.transform);
            relic.name = "RuinsLockpick";
            relic.transform.localPosition = new Vector3(0, 1, 0);
            CPickableItem pickable = relic.GetComponent<CPickableItem>();
            pickable.isWorldItem = true;
            CItemGlowNearPlayer glow = relic.AddComponent<CItemGlowNearPlayer>();
            glow.graphicObject = pickable.graphicObject;
            glow.nearPlayerXRayColor = new Color(1f, 0.85f, 0.3f);
            glow.awayFromPlayerXRayColor = new Color(0.4f, 0.4f, 0.5f);

            CTriggerObjectActivator steppedIn = Zone("RuinsZone", r, new Vector3(0, 1, 0), new Vector3(6, 2, 6)).AddComponent<CTriggerObjectActivator>();
            steppedIn.timer = 1;
            steppedIn.objectsToActivate.Add(stand);
        }
    }
}
