// The game scene: the managers (GAMEMANAGER and what it holds, the item catalogue, the quests,
// the world with its generator and map, day and night, weather, events, analytics), the cameras,
// then the player and its canvas, and last the level start (CGameLevelBase).
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Start
{
    public static class GameScene
    {
        // Cells a side.
        public const int MapSize = 136;
        public const float CellSize = 2f;

        public static void Build()
        {
            Prefabs.Build();

            // The catalogue wakes first: the item stores fill from it in their Awake.
            BIItemCollection collection = new GameObject("OBJECTS_COLLECTION").AddComponent<BIItemCollection>();
            Catalogue.Fill(collection);

            CGameManager gm = new GameObject("GAMEMANAGER").AddComponent<CGameManager>();
            gm.objectsCollection = collection;
            new GameObject("APPMETRICA").AddComponent<AppMetricaReporter>();
            EdgeDetection toonFilter = Cameras(gm);

            CQuestDataBase quests = new GameObject("QUEST_BASE").AddComponent<CQuestDataBase>();
            quests.questsFileName = "quests";
            quests.questButtonPrefab = Prefabs.Get("QuestRow");
            gm.questDataBase = quests;

            CWorld world = World(gm);
            DayNight(gm, toonFilter);
            gm.gameEventManager = new GameObject("GAME_EVENTS").AddComponent<CGameEventManager>();

            GameObject player = PlayerBuilder.Build(gm, collection);
            world.player = player;
            gm.smoothCamera.target = player.transform;
            PlayerCanvas.Build(gm);

            // Each part's own additions to the scene.
            SceneMoving.Build(gm);
            SceneGathering.Build(gm);
            SceneInventory.Build(gm);
            SceneCrafting.Build(gm);
            SceneBuilding.Build(gm);
            SceneChests.Build(gm);
            SceneFighting.Build(gm);
            SceneCreatures.Build(gm);
            SceneDayNight.Build(gm);
            SceneDialogues.Build(gm);
            SceneRaft.Build(gm);
            SceneZones.Build(gm);
            SceneOlder.Build(gm);

            // Picks a new game or the save when it wakes, so it comes after everything it starts.
            CGameLevelBase level = new GameObject("LEVEL").AddComponent<CGameLevelBase>();
            level.objectsToActivate.Add(gm.uiPanelStats);
            level.objectsToActivate.Add(gm.uiContainerQuickbar);
        }

        // The main camera follows the player; the build camera replaces it in building mode.
        static EdgeDetection Cameras(CGameManager gm)
        {
            float centre = MapSize * CellSize / 2;
            GameObject main = new GameObject("PlayerCamera", typeof(Camera));
            main.tag = "MainCamera";
            main.transform.rotation = Quaternion.Euler(55, 0, 0);
            main.AddComponent<VignetteAndChromaticAberration>();
            EdgeDetection toonFilter = main.AddComponent<EdgeDetection>();
            main.AddComponent<ColorCorrectionCurves>();
            CameraSmoothFollow follow = main.AddComponent<CameraSmoothFollow>();
            follow.shiftNormal = new Vector3(0, 14, -9);
            follow.shiftHigh = new Vector3(0, 20, -13);
            // The player starts on the land nearest the island's centre.
            main.transform.position = new Vector3(centre, 0, centre) + follow.shiftNormal;
            gm.playerCamera = main.GetComponent<Camera>();
            gm.smoothCamera = follow;

            GameObject build = new GameObject("BuildCamera", typeof(Camera));
            build.tag = "MainCamera";
            build.transform.rotation = Quaternion.Euler(70, 0, 0);
            build.SetActive(false);
            gm.playerCameraBuild = build.GetComponent<Camera>();
            return toonFilter;
        }

        // The island: generated cells, the objects the templates place, and the map of it.
        static CWorld World(CGameManager gm)
        {
            GameObject go = new GameObject("WORLD", typeof(MeshRenderer));
            MapGenerator generator = go.AddComponent<MapGenerator>();
            generator.mapSize = MapSize;
            generator.isIsland = true;
            generator.colorsAllowedAtLT = new List<float> { 0.25f, 0.5f };
            generator.colorsAllowedAtRT = new List<float> { 0.25f, 0.5f };

            CWorld world = go.AddComponent<CWorld>();
            world.mapGenerator = generator;
            world.cellSize = CellSize;
            world.activeRadius = 10;
            world.activeCheckPeriod = 0.5f;
            world.discoverRadius = 10;
            world.playerMarkerId = 1;
            world.monumentMarkerId = 2;
            // Per cell the first template that passes its chance (percent) places its object.
            world.worldObjectsTemplates = new List<CWorldGameObject>
            {
                Template(EWorldGameObjectType.monument, "Ruins", 0.25f, 0, 2),
                Template(EWorldGameObjectType.interactive, "Tree", 0.25f, 12),
                Template(EWorldGameObjectType.interactive, "Bush", 0.25f, 4),
                Template(EWorldGameObjectType.interactive, "Rock", 0.25f, 3),
                Template(EWorldGameObjectType.interactive, "Rock", 0.5f, 10),
                Template(EWorldGameObjectType.interactive, "Tree", 0.5f, 4)
            };
            gm.world = world;

            CMapDrawer map = go.AddComponent<CMapDrawer>();
            map.fowColor = new Color(0.1f, 0.1f, 0.12f);
            map.colors = new[]
            {
                MapColor(0f, new Color(0.2f, 0.4f, 0.8f)),
                MapColor(0.25f, new Color(0.3f, 0.6f, 0.25f)),
                MapColor(0.5f, new Color(0.85f, 0.8f, 0.5f)),
                MapColor(0.75f, new Color(0.5f, 0.5f, 0.5f)),
                MapColor(1f, new Color(0.4f, 0.35f, 0.3f))
            };
            map.markerTypes = new[]
            {
                MarkerType(0, "MarkerWaypoint", "marker_waypoint"),
                MarkerType(1, "MarkerPlayer", "marker_player"),
                MarkerType(2, "MarkerMonument", "marker_monument")
            };
            // The waypoint in the world, off the island until the map is tapped.
            map.mapCustomMarkerObject = new GameObject("Waypoint");
            map.mapCustomMarkerObject.transform.position = new Vector3(-1000, 0, -1000);
            gm.mapDrawer = map;
            return world;
        }

        static CWorldGameObject Template(EWorldGameObjectType type, string prefab, float cellType, float chance, int monuments = 1)
        {
            return new CWorldGameObject
            {
                type = type,
                prefab = Prefabs.Get(prefab),
                cellTypeIndex = cellType,
                spawnChance = chance,
                monumentsMaxCount = monuments,
                recolorNeeded = true
            };
        }

        static CmapDrawerColor MapColor(float cellType, Color color)
        {
            return new CmapDrawerColor { cellType = cellType, color = color };
        }

        static CmapMarker MarkerType(int id, string prefab, string sprite)
        {
            return new CmapMarker { id = id, prefab = Prefabs.Get(prefab), sprite = Resources.Load<Sprite>(sprite) };
        }

        // The clock, the sun, the dial and the rain.
        static void DayNight(CGameManager gm, EdgeDetection toonFilter)
        {
            GameObject sun = new GameObject("SUN", typeof(Light));
            sun.transform.rotation = Quaternion.Euler(50, 0, 0);

            CDayNightCycle cycle = new GameObject("DAYNIGHT").AddComponent<CDayNightCycle>();
            cycle.directionalLight = sun.GetComponent<Light>();
            cycle.dayAmbientSkyColor = new Color(0.8f, 0.8f, 0.9f);
            cycle.dayAmbientEquatorColor = new Color(0.6f, 0.6f, 0.6f);
            cycle.nightAmbientSkyColor = new Color(0.1f, 0.1f, 0.25f);
            cycle.nightAmbientEquatorColor = new Color(0.05f, 0.05f, 0.1f);
            cycle.edetectionEffect = toonFilter;
            // An hour in ten seconds, a day in four minutes; the weather is rolled every two minutes.
            cycle.dayTimeSpeed = 0.1f;
            cycle.weatherPeriod = 120;
            gm.dayNightCycle = cycle;

            CClock clock = new GameObject("CLOCK").AddComponent<CClock>();
            clock.clockTimeRotator = Prefabs.Model(clock.transform, "ClockHand");
            for (int i = 0; i < 12; i++)
            {
                clock.timeSegmetRenderers.Add(Prefabs.Model(clock.transform, "ClockSegment" + i).GetComponent<Renderer>());
            }
            clock.nightMaterial = new Material((Shader)null) { name = "clock_night" };
            clock.eveningMaterial = new Material((Shader)null) { name = "clock_evening" };
            clock.dayMaterial = new Material((Shader)null) { name = "clock_day" };
            gm.clock = clock;

            CWeather weather = new GameObject("WEATHER").AddComponent<CWeather>();
            GameObject rain = new GameObject("Rain", typeof(ParticleSystem));
            rain.transform.SetParent(weather.transform, false);
            weather.rainParticleSystem = rain.GetComponent<ParticleSystem>();
            gm.weather = weather;
        }
    }
}
