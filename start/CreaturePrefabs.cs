// The creatures' prefabs: the zombie, the wolf, the boar (a simple creature) and the pigeon, each
// with its agent, animator, body on Attackable, tag and loot, registered with Resources by name;
// and the raw meat the wolf and the boar drop (catalogue id 60).
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Start
{
    public static class CreaturePrefabs
    {
        public const int Meat = 60;

        public static void Build(BIItemCollection collection)
        {
            Prefabs.Pickup("Meat", Meat);
            BIItem meat = Catalogue.Item(Meat, "Raw meat", "Сырое мясо", "Лучше приготовить, но и так утоляет голод.", EBIItemType.Food, 10, "Meat");
            meat.foodAmount = 20;
            collection.pickableCollection = collection.pickableCollection.Append(meat).ToArray();

            Zombie();
            Wolf();
            Boar();
            Pigeon();
        }

        // Zombies and wolves are AgressiveNPC (the NPC fights them), the boar a Creature (they hunt it).
        static GameObject Body(string name, string tag)
        {
            GameObject root = new GameObject(name, typeof(NavMeshAgent), typeof(Animator));
            root.tag = tag;
            root.layer = LayerMask.NameToLayer("Attackable");
            root.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            Prefabs.Model(root.transform, name + "Model");
            return root;
        }

        static GameObject Child(Transform parent, string name, bool active = true)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.SetActive(active);
            return child;
        }

        static void Register(GameObject root)
        {
            EngineHost.MakePrefab(root);
            Resources.Register(root.name, root);
        }

        static int Sight()
        {
            return LayerMask.GetMask("Building", "Obstacle");
        }

        // Hears and sees the player, chases, hits for 20 (30 at night) and sinks away when dead.
        static void Zombie()
        {
            GameObject root = Body("Zombie", "AgressiveNPC");
            CAIZombie zombie = root.AddComponent<CAIZombie>();
            zombie.enemyName = "Зомби";
            zombie.parameters.health = 100;
            zombie.animController = root.GetComponent<Animator>();
            zombie.graphicModels = new[] { root.transform.GetChild(0).gameObject };
            zombie.stunStatusObject = Child(root.transform, "ZombieStun", false);
            zombie.bloodParticleSystem = Child(root.transform, "ZombieBlood").AddComponent<ParticleSystem>();
            // Every approach stops 1.5 short of the target.
            zombie.attackDistance = 2;
            zombie.ViewConeSmall = new Vector3(3, 0, 0);
            zombie.ViewConeWide = new Vector3(8, 0, 0);
            zombie.collideMask = Sight();
            zombie.targetBuildingsMask = Sight();
            zombie.lootTable.Add(new CAILootTable { itemID = Catalogue.Ammo, dropChance = 100 });
            // Spawned ones hunt; the one on the zombies' ground roams.
            zombie.roamtimer = 8;
            // Dead, it starts sinking two ticks later and is then removed.
            zombie.ticksToAutoDestroy = 2;
            zombie.floatingTextColorHealth = Color.red;
            Register(root);
        }

        // The zombie's hunt, stopping 2.5 short; its body stays where it falls.
        static void Wolf()
        {
            GameObject root = Body("Wolf", "AgressiveNPC");
            CAIWolf wolf = root.AddComponent<CAIWolf>();
            wolf.enemyName = "Волк";
            wolf.parameters.health = 60;
            wolf.animController = root.GetComponent<Animator>();
            wolf.graphicModelVariations.Add(root.transform.GetChild(0).gameObject);
            wolf.stunStatusObject = Child(root.transform, "WolfStun", false);
            wolf.attackDistance = 3;
            wolf.moveSpeed = 3;
            wolf.ViewConeSmall = new Vector3(3, 0, 0);
            wolf.ViewConeWide = new Vector3(8, 0, 0);
            wolf.collideMask = Sight();
            wolf.targetBuildingsMask = Sight();
            wolf.lootTable.Add(new CAILootTable { itemID = Meat, dropChance = 100 });
            wolf.canRoam = true;
            wolf.roamtimer = 8;
            wolf.floatingTextColorHealth = Color.red;
            Register(root);
        }

        // Chases the player within 15 and bites for 20; its bar and "- N HP" float over it.
        static void Boar()
        {
            GameObject root = Body("Boar", "Creature");
            CAISimple boar = root.AddComponent<CAISimple>();
            boar.enemyName = "Кабан";
            boar.parameters.health = 30;
            boar.aiHealth = 30;
            boar.animController = root.GetComponent<Animator>();
            boar.graphicModels = new[] { root.transform.GetChild(0).gameObject };
            GameObject stats = Child(root.transform, "BoarStats");
            stats.transform.localPosition = new Vector3(0, 2.5f, 0);
            boar.StatsTransform = stats.transform;
            boar.StatsHealthTransform = Child(stats.transform, "BoarHealth").transform;
            boar.StatsText = Ui.Text(stats.transform, "BoarDamage");
            boar.dropLootId = Meat;
            Register(root);
        }

        // Lands and pecks, and flies off from the player; hits on its body reach it through the resender.
        static void Pigeon()
        {
            GameObject root = new GameObject("Pigeon", typeof(Animator));
            GameObject model = Prefabs.Model(root.transform, "PigeonModel");
            model.layer = LayerMask.NameToLayer("Attackable");
            model.AddComponent<SphereCollider>().radius = 0.3f;
            model.AddComponent<CDamageResender>().resendTo = root;
            CAIPigeon pigeon = root.AddComponent<CAIPigeon>();
            pigeon.graphicModel = model;
            pigeon.animController = root.GetComponent<Animator>();
            pigeon.flyingPosition = new Vector3(6, 10, 6);
            Register(root);
        }
    }
}
