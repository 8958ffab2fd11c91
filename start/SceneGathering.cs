// The game scene's part for gathering and producing (trees, rocks, bushes, fish traps, campfires, pots,
// furnaces, torches): on the shore west of the start lie a bush, an axe and a torch, and stand a campfire,
// a pot, a furnace and a fish trap, each stocked with what it works on; the torch's hand model burns down.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Start
{
    public static class SceneGathering
    {
        // What the pot and the furnace make.
        public const int FishSoup = 50;
        public const int Iron = 51;
        const int StationSlots = 6;

        public static void Build(CGameManager gm)
        {
            BIItemCollection collection = gm.objectsCollection;
            BIItem soup = Good(collection, Catalogue.Fish, FishSoup, "Fish soup", "Уха", "Горячая и сытная.");
            soup.healAmount = 10;
            soup.foodAmount = 40;
            soup.waterAmount = 20;
            BIItem iron = Good(collection, Catalogue.Stone, Iron, "Iron", "Железо", "Выплавлено из камня в печи.");
            collection.pickableCollection = collection.pickableCollection.Concat(new[] { soup, iron }).ToArray();

            // A held torch loses 1 of its 60 durability every 2 s.
            Prefabs.Get("TorchHand").AddComponent<CItemTorch>().tickrate = 2;

            // The player starts at (132, 0, 132) on the east end of this shore, the tree stands at (128, 0, 136).
            // The bush wakes once the player is on the shore: its random size, drawn before the island is
            // made, would change the island.
            GameObject bush = Place("Bush", "ShoreBush", new Vector3(126, 0, 128));
            bush.SetActive(false);
            GameObject shore = new GameObject("ShoreZone");
            shore.layer = LayerMask.NameToLayer("Ignore Raycast");
            shore.transform.position = new Vector3(126, 1, 130);
            BoxCollider zone = shore.AddComponent<BoxCollider>();
            zone.size = new Vector3(20, 2, 20);
            zone.isTrigger = true;
            shore.AddComponent<CTriggerObjectActivator>().objectsToActivate.Add(bush);
            Place("Axe", "ShoreAxe", new Vector3(132, 0, 137));
            Place("Torch", "ShoreTorch", new Vector3(134, 0, 136));

            // Each fuel tick burns a piece of wood: every 10 s here, every 5 s in the pot and the furnace.
            GameObject fire = Place("Campfire", "ShoreCampfire", new Vector3(124, 0, 136));
            Stock(fire.GetComponent<CCampFire>(), Catalogue.Wood, 2);

            // The pot cooks on every third burn.
            CCampFireWithPot pot = Station<BITemContainer, CCampFireWithPot>("ShorePot", "Котелок", new Vector3(124, 0, 128), Catalogue.Wood, 3, Catalogue.Fish, 1, Catalogue.Flask, 1);
            pot.particlesFire = Effect(pot.transform, "ShorePotFlames").gameObject;
            pot.fuel.id = Catalogue.Wood;
            pot.fuelBurnTimer = 5;
            pot.cookTimer = 1;
            pot.recipeIngridients.Add(new CPotRecipe
            {
                recipeIngridients = new List<BIItem> { new BIItem { id = Catalogue.Fish, count = 1 }, new BIItem { id = Catalogue.Flask, count = 1 } },
                result = new BIItem { id = FishSoup, count = 1 }
            });

            // The furnace smelts two stones into iron on every burn.
            CFurnace furnace = Station<BIItemContainerFurnace, CFurnace>("ShoreFurnace", "Печь", new Vector3(118, 0, 124), Catalogue.Wood, 2, Catalogue.Stone, 4);
            furnace.particlesFire = Effect(furnace.transform, "ShoreFurnaceFlames").gameObject;
            furnace.particlesSmoke = Effect(furnace.transform, "ShoreFurnaceSmoke");
            furnace.fuel.id = Catalogue.Wood;
            furnace.fuelBurnTimer = 5;
            furnace.cookPairs.Add(new CFurnaceCookPair { itemFromID = Catalogue.Stone, itemFromCOUNT = 2, itemToID = Iron, itemToCOUNT = 1 });

            // The trap stands in the lake: a fish after 5 s, then after twice the last wait.
            CFishingGrid trap = Station<BITemContainer, CFishingGrid>("ShoreFishTrap", "Сеть", new Vector3(120, 0, 132));
            trap.fishItemId = Catalogue.Fish;
            trap.fishEffect = Effect(trap.transform, "ShoreFishTrapSplash");
        }

        // A catalogue item made like another one, with a pickup of its own (sprite and pickup by key).
        static BIItem Good(BIItemCollection collection, int like, int id, string key, string name, string description)
        {
            BIItem item = new BIItem(collection.GetItemById(like));
            item.id = id;
            item.name = name;
            item.localizedName = name;
            item.localizedDescription = description;
            item.cellSprite = Resources.Load<Sprite>("item_" + key.ToLowerInvariant().Replace(' ', '_'));
            GameObject pickup = Object.Instantiate(item.worldRepresentationPrefab);
            pickup.name = key;
            pickup.GetComponent<CPickableItem>().itemId = id;
            Resources.Register(key, EngineHost.MakePrefab(pickup));
            item.worldRepresentationPrefab = pickup;
            return item;
        }

        static GameObject Place(string prefab, string name, Vector3 at)
        {
            GameObject go = Object.Instantiate(Prefabs.Get(prefab), at, Quaternion.identity);
            go.name = name;
            return go;
        }

        // Fills the first slots from id, count pairs (kept as the station's saved slots, which
        // OnEnable loads, as a chest's are).
        static void Stock(CChestContainer station, params int[] idCounts)
        {
            for (int i = 0; i < idCounts.Length / 2; i++)
            {
                station.parameters.ItemsContentById[i] = new BIITemShort { id = idCounts[i * 2], count = idCounts[i * 2 + 1] };
            }
        }

        // A container the player walks up to, built as the chest prefab is: a trigger around it, a solid
        // body on Building.
        static T Station<TStore, T>(string name, string title, Vector3 at, params int[] idCounts) where TStore : BITemContainer where T : CChestContainer
        {
            GameObject root = new GameObject(name);
            root.tag = "BuildableItem";
            root.layer = LayerMask.NameToLayer("InteractiveContainers");
            root.transform.position = at;
            BoxCollider area = root.AddComponent<BoxCollider>();
            area.center = new Vector3(0, 1, 0);
            area.size = new Vector3(4, 2, 4);
            area.isTrigger = true;
            GameObject model = Prefabs.Model(root.transform, name + "Model");
            model.layer = LayerMask.NameToLayer("Building");
            BoxCollider body = model.AddComponent<BoxCollider>();
            body.center = new Vector3(0, 0.5f, 0);
            TStore store = root.AddComponent<TStore>();
            store.nameContainer = title;
            store.DefaultContentIDs = Prefabs.EmptySlots(StationSlots);
            T station = root.AddComponent<T>();
            station.parameters.ItemsContentById = Prefabs.EmptySlots(StationSlots);
            Stock(station, idCounts);
            station.selectionObjects.Add(model);
            station.shiftButtonsPos = new Vector3(0, 2, 0);
            return station;
        }

        static ParticleSystem Effect(Transform parent, string name)
        {
            GameObject effect = new GameObject(name, typeof(ParticleSystem));
            effect.transform.SetParent(parent, false);
            return effect.GetComponent<ParticleSystem>();
        }
    }
}
