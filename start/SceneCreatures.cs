// The game scene's part for creatures (zombies, wolves, pigeons, the pet, the NPC, spawner, horde, traps).
// West of the start, along the shore road (z 128) and beyond: a dog at (100, 130), pigeons south of
// the road at (97, 123), floor spikes at (90, 128), a zombie at (78, 126), the hunter's camp at
// (70, 146), a boar at (56, 100) and a wolf at (36, 100), clear of the ruins at (32, 118). Each
// creature wakes when the player first steps onto its ground; the night spawner follows the
// player. The horde gathers across the lake east of the camp, at (164, 132).
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Start
{
    public static class SceneCreatures
    {
        const int HordeMarkerId = 3;

        public static void Build(CGameManager gm)
        {
            CreaturePrefabs.Build(gm.objectsCollection);

            // The pet hands what it fetches to the old controller's PlayerCollectItem; kept disabled,
            // the old controller never moves the player.
            CPlayerMovement fetching = gm.playerObject.AddComponent<CPlayerMovement>();
            fetching.enabled = false;
            fetching.animController = gm.playerObject.GetComponent<Animator>();

            Wake("PigeonGround", new Vector3(97, 0, 123), 12, Place("Pigeon", "Pigeon1", new Vector3(96, 0, 121)), Place("Pigeon", "Pigeon2", new Vector3(99, 0, 123)));
            Dog(gm, new Vector3(100, 0, 130));

            // Spikes on the road: they sink to arm, and strike what stands on them unless it is the
            // player alone.
            GameObject spikes = new GameObject("FloorSpikes");
            spikes.transform.position = new Vector3(90, 0, 128);
            CTrapFloorSpikes trap = spikes.AddComponent<CTrapFloorSpikes>();
            trap.trapSpikes = Prefabs.Model(spikes.transform, "FloorSpikesBlades");
            trap.armedPosition = new Vector3(0, -0.5f, 0);
            trap.damage = 25;
            trap.checkAttackPosition = new Vector3(0, 0.5f, 0);
            trap.checkAttackRadius = 1;
            trap.activationTime = 1;
            trap.beforeAttackTime = 1;
            trap.attackTime = 5;

            // The tension music rises on the zombie's ground.
            GameObject tension = new GameObject("TensionSpot");
            tension.AddComponent<CEnemyAutoSpot>().delay = 2;
            GameObject zombie = Place("Zombie", "Zombie", new Vector3(78, 0, 126));
            zombie.GetComponent<CAIZombie>().canRoam = true;
            Wake("ZombieGround", zombie.transform.position, 16, zombie, tension);
            Wake("HunterCamp", new Vector3(70, 0, 146), 16, Hunter(new Vector3(70, 0, 146)));
            Wake("BoarGround", new Vector3(56, 0, 100), 16, Place("Boar", "Boar", new Vector3(56, 0, 100)));
            Wake("WolfGround", new Vector3(36, 0, 100), 16, Place("Wolf", "Wolf", new Vector3(36, 0, 100)));

            // At night zombies come for the player away from light.
            new GameObject("EnemySpawner").AddComponent<CEnemySpawner>().enemyToSpawn = Prefabs.Get("Zombie");
            Horde(gm, new Vector3(164, 0, 132));
        }

        static GameObject Place(string prefab, string name, Vector3 at)
        {
            GameObject go = Object.Instantiate(Prefabs.Get(prefab), at, Quaternion.identity);
            go.name = name;
            return go;
        }

        // Sleepers wake once the player steps in (drawn before the island is made, their random
        // numbers would change it); then the ground goes.
        static void Wake(string name, Vector3 at, float size, params GameObject[] sleepers)
        {
            GameObject ground = new GameObject(name);
            ground.transform.position = at + Vector3.up;
            ground.layer = LayerMask.NameToLayer("Ignore Raycast");
            BoxCollider box = ground.AddComponent<BoxCollider>();
            box.size = new Vector3(size, 2, size);
            box.isTrigger = true;
            CTriggerObjectActivator wake = ground.AddComponent<CTriggerObjectActivator>();
            foreach (GameObject sleeper in sleepers)
            {
                sleeper.SetActive(false);
                wake.objectsToActivate.Add(sleeper);
            }
            wake.objectsToDeactivate.Add(ground);
        }

        // Found on the shore, the dog follows the player, fetches and bites; its button calls it back.
        static void Dog(CGameManager gm, Vector3 at)
        {
            GameObject dog = new GameObject("Dog", typeof(NavMeshAgent), typeof(Animator));
            dog.transform.position = at;
            dog.layer = LayerMask.NameToLayer("Ignore Raycast");
            dog.AddComponent<CapsuleCollider>().center = new Vector3(0, 0.5f, 0);
            dog.GetComponent<NavMeshAgent>().stoppingDistance = 1.5f;
            Prefabs.Model(dog.transform, "DogModel");
            CAIPet pet = dog.AddComponent<CAIPet>();
            pet.animController = dog.GetComponent<Animator>();
            pet.layerForCollectingItems = LayerMask.GetMask("PickableItems", "Attackable");
            Button call = Ui.Button(gm.playerControlUI.transform, "ButtonCallPet", pet.CallBackToPlayer, "Пёс");
            Wake("DogGround", at, 6, dog, call.gameObject);
        }

        // Roams his camp, fights zombies and wolves, talks to the player, and turns on whoever hits him.
        static GameObject Hunter(Vector3 at)
        {
            GameObject hunter = new GameObject("Hunter", typeof(NavMeshAgent), typeof(Animator));
            hunter.tag = "NPC";
            hunter.layer = LayerMask.NameToLayer("Attackable");
            hunter.transform.position = at;
            hunter.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            // A step short of what he goes to: his swing lands 1.2 to 2.8 ahead.
            hunter.GetComponent<NavMeshAgent>().stoppingDistance = 1;
            GameObject model = Prefabs.Model(hunter.transform, "HunterModel");
            CAINPC npc = hunter.AddComponent<CAINPC>();
            npc.enemyName = "Охотник";
            npc.parameters.health = 100;
            npc.animController = hunter.GetComponent<Animator>();
            npc.graphicModel = model;
            npc.graphicMesh = model;
            npc.weaponType = ZPlayerWeaponType.none;
            npc.targetMask = LayerMask.GetMask("Attackable");
            npc.ViewConeSmall = new Vector3(6, 0, 0);
            npc.ViewConeWide = new Vector3(12, 0, 0);
            npc.attackHeight = new Vector3(0, 1, 0);
            npc.attackDistance = 2.5f;
            npc.canRoam = true;
            npc.roamtimer = 6;
            npc.floatingTextColorHealth = Color.red;
            npc.neutralPhrasesToSay.Add("ПОТИШЕ, ПУТНИК.");
            npc.neutralPhrasesToSay.Add("К ЗАПАДУ ОТСЮДА БРОДЯТ МЕРТВЕЦЫ.");
            npc.agressivePhrasesToSay.Add("НАЗАД В МОГИЛУ!");
            npc.agressivePhrasesToSay.Add("ИДИ СЮДА!");

            GameObject bubble = new GameObject("HunterSpeech");
            bubble.transform.SetParent(hunter.transform, false);
            bubble.transform.localPosition = new Vector3(0, 2.5f, 0);
            CSpeech speech = bubble.AddComponent<CSpeech>();
            speech.speechController = Ui.Panel(bubble.transform, "HunterSpeechCloud", false);
            speech.speechText = Ui.Text(speech.speechController.transform, "HunterSpeechText");
            npc.speechController = speech;

            // Tapped at HunterTalk; hidden while he fights.
            GameObject talk = new GameObject("HunterTalk");
            talk.transform.SetParent(hunter.transform, false);
            talk.layer = LayerMask.NameToLayer("Clickable");
            BoxCollider box = talk.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(1, 2, 1);
            CQuestDialogueDataBase dialogue = talk.AddComponent<CQuestDialogueDataBase>();
            dialogue.defaultQuestJson = "dialogue_hunter";
            dialogue.worldObject = npc;
            dialogue.npc = npc;
            CQuestDialogueTrigger trigger = talk.AddComponent<CQuestDialogueTrigger>();
            trigger.questDialogue = dialogue;
            trigger.materialObject = model;
            npc.questDialogueObject = talk;
            return hunter;
        }

        // The guard's horde quest waits for event 1; its marker counts down on the map.
        static void Horde(CGameManager gm, Vector3 at)
        {
            GameObject marker = new GameObject("MarkerHorde", typeof(RectTransform), typeof(Image), typeof(Animator));
            marker.layer = LayerMask.NameToLayer("UI");
            Ui.Text(marker.transform, "MarkerHordeText");
            EngineHost.MakePrefab(marker);
            CmapMarker type = new CmapMarker { id = HordeMarkerId, prefab = marker, sprite = Resources.Load<Sprite>("marker_horde") };
            gm.mapDrawer.markerTypes = gm.mapDrawer.markerTypes.Append(type).ToArray();

            GameObject horde = new GameObject("ZombieHorde");
            horde.transform.position = at;
            horde.AddComponent<CSimpleMarkerPlacer>().markerId = HordeMarkerId;
            CGameEventZombieHorde gathering = horde.AddComponent<CGameEventZombieHorde>();
            gathering.id = 1;
            gathering.type = EGameEventType.attack;
            gathering.description = "Zombie horde";
            gathering.zombiesPrefabs.Add(Prefabs.Get("Zombie"));
            gathering.zombiesCount = 3;
            gathering.spawnDistance = 10;
            gathering.countDown = 60;
            // It drifts toward (500, 1, 500), off the island; slowly, so it stays on land a while.
            gathering.hordeSpeed = 0.0005f;
        }
    }
}
