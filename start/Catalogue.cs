// The item catalogue in BIItemCollection's arrays (the JSON form has no fields for food, water,
// durability or tech level). Ids: 1 wood, 2 stone, 3 apple, 4 campfire, 5 flask, 6 fish,
// 10 axe, 11 pickaxe, 12 knife, 13 pistol, 14 ammo, 15 torch, 16 lockpick, 20 chest,
// 21 workbench, 22 spike wall, 30 note, 40 amulet (quest), 101-108 recipes.
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Fill assigns all five item arrays of a BIItemCollection, and every sprite and prefab it uses
    /// is found by a name built from an item's key. Fill must run before anything reads those
    /// arrays.
    /// </summary>
    public static class Catalogue
    {
        public const int Wood = 1;
        public const int Stone = 2;
        public const int Apple = 3;
        public const int Campfire = 4;
        public const int Flask = 5;
        public const int Fish = 6;
        public const int Axe = 10;
        public const int Pickaxe = 11;
        public const int Knife = 12;
        public const int Pistol = 13;
        public const int Ammo = 14;
        public const int Torch = 15;
        public const int Lockpick = 16;
        public const int Chest = 20;
        public const int Workbench = 21;
        public const int SpikeWall = 22;
        public const int Note = 30;
        public const int Amulet = 40;
        public const int KnifeRecipe = 108;

        /// <summary>
        /// Stored on the Note item as textNote by NoteItem.
        /// </summary>
        public const string NoteText = "День 12. Стражник держит лагерь на холме. Дрова для костра, всегда дрова.";

        // The recipes a new game knows (the knife's, 108, is learned from a recipe item).
        public static readonly int[] StartRecipes = { 101, 102, 103, 104, 105, 106, 107 };

        /// <summary>
        /// The order inside Fill matters. The closing sprite loop looks up each recipe's idCraft
        /// with GetItemById, so the pickable, weapon and structure arrays must already hold the
        /// items the recipes make.
        /// </summary>
        public static void Fill(BIItemCollection collection)
        {
            // Turned off because this catalogue is built from these arrays rather than read from
            // the JSON file.
            collection.loadFromJsonFile = false;

            // Food takes heal, food and water in that order. For example, an apple heals 0,
            // restores 15 food and 5 water, and stacks up to 10.
            collection.pickableCollection = new[]
            {
                Resource(Wood, "Wood", "Дерево", "Сухое дерево. Топливо и основа большинства рецептов.", 20),
                Resource(Stone, "Stone", "Камень", "Камень размером с ладонь.", 20),
                Food(Apple, "Apple", "Яблоко", "Сладкое яблоко.", 10, 0, 15, 5),
                Food(Flask, "Flask", "Фляга", "Фляга с пресной водой.", 5, 0, 0, 30),
                Food(Fish, "Fish", "Рыба", "Рыба из сети.", 10, 5, 25, 0),
                Resource(Ammo, "Ammo", "Патроны", "Патроны для пистолета.", 30),
                Resource(Lockpick, "Lockpick", "Отмычка", "Открывает запертый сундук, если рука тверда.", 10),
                NoteItem()
            };

            // Tool and Weapon take fight damage, gathering damage and durability. The axe deals 12
            // in a fight, 20 when gathering, and starts at 100 durability.
            collection.weaponsCollection = new[]
            {
                Tool(Axe, "Axe", "Топор", "Рубит деревья.", EBIItemGatheringGroup.Axe, 12, 20, 100),
                Tool(Pickaxe, "Pickaxe", "Кирка", "Разбивает камни.", EBIItemGatheringGroup.Pickaxe, 10, 20, 100),
                KnifeItem(),
                PistolItem(),
                TorchItem()
            };

            // Each structure's prefab name yields three prefabs. For the chest these are "Chest"
            // to place, "ChestPreview" for the build marker, and "ChestItem" for the pickup.
            collection.structuresCollection = new[]
            {
                Structure(Campfire, "Campfire", "Костёр", "Горит на дровах; греет и освещает ночь.", "Campfire"),
                Structure(Chest, "Chest", "Сундук", "Хранит то, что в него положишь.", "Chest"),
                Structure(Workbench, "Workbench", "Верстак", "Некоторые рецепты делаются только на верстаке.", "Workbench"),
                Structure(SpikeWall, "Spike wall", "Стена с шипами", "Ранит всякого, кто её ударит.", "SpikeWall")
            };

            // A non-null preview is the same prefab+"Preview" name that Structure uses, and it
            // makes the entry a Recipe rather than an AutoRecipe. So 101, 105, 106 and 107 are
            // built, while 102, 103, 104 and 108 are crafted. Only 107 and 108 need workbench
            // tech.
            collection.recipesCollection = new[]
            {
                Recipe(101, Campfire, "CampfirePreview", EBIItemTechType.none, Ingredient(Wood, 3), Ingredient(Stone, 2)),
                Recipe(102, Axe, null, EBIItemTechType.none, Ingredient(Wood, 2), Ingredient(Stone, 2)),
                Recipe(103, Pickaxe, null, EBIItemTechType.none, Ingredient(Wood, 2), Ingredient(Stone, 3)),
                Recipe(104, Torch, null, EBIItemTechType.none, Ingredient(Wood, 1)),
                Recipe(105, Chest, "ChestPreview", EBIItemTechType.none, Ingredient(Wood, 6)),
                Recipe(106, Workbench, "WorkbenchPreview", EBIItemTechType.none, Ingredient(Wood, 5), Ingredient(Stone, 2)),
                Recipe(107, SpikeWall, "SpikeWallPreview", EBIItemTechType.workbench, Ingredient(Wood, 4)),
                Recipe(KnifeRecipe, Knife, null, EBIItemTechType.workbench, Ingredient(Stone, 2), Ingredient(Wood, 1))
            };

            // A quest item stacks to 1 and lies in the world as the "Amulet" prefab.
            collection.questItemsCollection = new[]
            {
                Item(Amulet, "Amulet", "Амулет", "Потерянный амулет стражника.", EBIItemType.Quest, 1, "Amulet")
            };

            // A recipe shows the sprite of what it makes, marked as a recipe.
            foreach (BIItem recipe in collection.recipesCollection)
            {
                // A trace for the campfire recipe: the made item's sprite was loaded as
                // "item_campfire", so this loads "recipe_campfire". This depends on the made
                // item's sprite having loaded and carrying the item_ prefix in its name.
                recipe.cellSprite = Resources.Load<Sprite>(collection.GetItemById(recipe.idCraft).cellSprite.name.Replace("item_", "recipe_"));
            }
        }

        // key is the item's English name, by which its sprite is found (and, in the helpers below, its
        // pickup and hand model); name and description are what the player reads.
        public static BIItem Item(int id, string key, string name, string description, EBIItemType type, int stack, string prefab)
        {
            BIItem item = new BIItem();
            item.id = id;
            // Every catalogue entry describes a single unit. The stack size limits how many units
            // share a slot.
            item.count = 1;
            item.stackMaxSize = stack;
            item.name = name;
            // Both name fields get the player-facing text, not the key.
            item.localizedName = name;
            item.localizedDescription = description;
            item.itemType = type;
            // This defaults to none, and Tool overrides it so that an axe or pickaxe can gather.
            item.itemGatheringGroup = EBIItemGatheringGroup.none;
            // Through SpriteName, the key "Spike wall" becomes "item_spike_wall".
            item.cellSprite = Resources.Load<Sprite>("item_" + SpriteName(key));
            // With a null prefab, the item has no world pickup model. Every call in Fill passes a
            // name.
            if (prefab != null)
            {
                item.worldRepresentationPrefab = Prefabs.Get(prefab);
            }
            return item;
        }

        static string SpriteName(string itemName)
        {
            // The invariant lower-casing keeps sprite names identical whatever the machine's
            // culture is.
            return itemName.ToLowerInvariant().Replace(' ', '_');
        }

        static BIItem Resource(int id, string key, string name, string description, int stack)
        {
            // A resource's key doubles as its pickup prefab name.
            return Item(id, key, name, description, EBIItemType.Resource, stack, key);
        }

        static BIItem Food(int id, string key, string name, string description, int stack, float heal, float food, float water)
        {
            // Set after Item, so food items carry the same sprite and pickup rules as resources.
            BIItem item = Item(id, key, name, description, EBIItemType.Food, stack, key);
            item.healAmount = heal;
            item.foodAmount = food;
            item.waterAmount = water;
            return item;
        }

        static BIItem NoteItem()
        {
            // A stack of 1 keeps each note in its own slot.
            BIItem note = Item(Note, "Note", "Записка", "Страница, вырванная из дневника.", EBIItemType.Resource, 1, "Note");
            note.textNote = NoteText;
            return note;
        }

        // A weapon goes to the quickbar, is held in the right hand and wears out by 10 a hit.
        static BIItem Weapon(int id, string key, string name, string description, float fight, float gather, float durability)
        {
            // A weapon never stacks. durabilityCurrent starts equal to the full durability.
            BIItem item = Item(id, key, name, description, EBIItemType.Weapon, 1, key);
            item.damageFight = fight;
            item.damageGathering = gather;
            item.durability = durability;
            item.durabilityCurrent = durability;
            // Melee is the default here, and PistolItem switches its own copy to gunsimple.
            item.playerWeaponType = ZPlayerWeaponType.melee;
            // The hand model follows the key, so the axe uses "AxeHand" and the torch uses
            // "TorchHand".
            item.handsRepresentationPrefab = Prefabs.Get(key + "Hand");
            return item;
        }

        static BIItem Tool(int id, string key, string name, string description, EBIItemGatheringGroup group, float fight, float gather, float durability)
        {
            BIItem item = Weapon(id, key, name, description, fight, gather, durability);
            item.itemGatheringGroup = group;
            // This one-handed weapon type is set only for tools here. KnifeItem sets it for
            // itself.
            item.weaponType = EBIWeaponType.OneHanded;
            return item;
        }

        static BIItem KnifeItem()
        {
            BIItem knife = Weapon(Knife, "Knife", "Нож", "Короткий и тихий: удар со спины бьёт сильнее.", 20, 5, 60);
            knife.weaponType = EBIWeaponType.OneHanded;
            knife.itemAttackAnimation = EBIItemAttackAnimationType.RightHandPuncture;
            knife.backstabAllowed = true;
            // This only takes effect where backstabAllowed is true, which among these items is
            // only the knife.
            knife.backstabMultiplyer = 4;
            return knife;
        }

        static BIItem PistolItem()
        {
            BIItem pistol = Weapon(Pistol, "Pistol", "Пистолет", "Громкий. Нужны патроны.", 40, 0, 200);
            pistol.playerWeaponType = ZPlayerWeaponType.gunsimple;
            // Links the pistol to the Ammo item (id 14) that it consumes.
            pistol.ammoID = Ammo;
            return pistol;
        }

        static BIItem TorchItem()
        {
            return Weapon(Torch, "Torch", "Факел", "Свет в ночи; со временем прогорает.", 5, 0, 60);
        }

        // A building item: placed as craftRepresentationPrefab, previewed on the build marker, lying
        // in the world as its pickup.
        static BIItem Structure(int id, string key, string name, string description, string prefab)
        {
            // Buildings stack to 5, and their pickup prefab is the prefab name with "Item"
            // appended, as in "CampfireItem".
            BIItem item = Item(id, key, name, description, EBIItemType.Building, 5, prefab + "Item");
            item.craftRepresentationPrefab = Prefabs.Get(prefab);
            item.buildingRepresentationPrefab = Prefabs.Get(prefab + "Preview");
            return item;
        }

        // BIItemCollection.Awake names a recipe after the item it makes (idCraft).
        static BIItem Recipe(int id, int makes, string preview, EBIItemTechType tech, params BIItemIngridient[] ingredients)
        {
            BIItem recipe = new BIItem();
            recipe.id = id;
            // idCraft is the only link from a recipe to what it makes. Both the sprite pass in
            // Fill and the naming done by BIItemCollection rely on it.
            recipe.idCraft = makes;
            recipe.count = 1;
            // A recipe without a building to place is an auto recipe: crafted, not built.
            recipe.itemType = preview != null ? EBIItemType.Recipe : EBIItemType.AutoRecipe;
            recipe.itemGatheringGroup = EBIItemGatheringGroup.none;
            recipe.techType = tech;
            // The params array is stored as passed, and ingredient order follows the call. The
            // knife, for instance, needs 2 stone and then 1 wood.
            recipe.craftingIngridients = ingredients;
            if (preview != null)
            {
                // The preview here is the building marker shown while placing. It matches the
                // buildingRepresentationPrefab that Structure gives the made item.
                recipe.buildingRepresentationPrefab = Prefabs.Get(preview);
            }
            return recipe;
        }

        static BIItemIngridient Ingredient(int id, int count)
        {
            // Count is the number of units of item id consumed per craft.
            return new BIItemIngridient { id = id, count = count };
        }
    }
}
