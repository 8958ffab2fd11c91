// The item catalogue in BIItemCollection's arrays (the JSON form has no fields for food, water,
// durability or tech level). Ids: 1 wood, 2 stone, 3 apple, 4 campfire, 5 flask, 6 fish,
// 10 axe, 11 pickaxe, 12 knife, 13 pistol, 14 ammo, 15 torch, 16 lockpick, 20 chest,
// 21 workbench, 22 spike wall, 30 note, 40 amulet (quest), 101-108 recipes.
using UnityEngine;

namespace Start
{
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

        // The recipes a new game knows (the knife's, 108, is learned from a recipe item).
        public static readonly int[] StartRecipes = { 101, 102, 103, 104, 105, 106, 107 };

        public static void Fill(BIItemCollection collection)
        {
            collection.loadFromJsonFile = false;

            collection.pickableCollection = new[]
            {
                Resource(Wood, "Wood", "Dry wood. Fuel, and the base of most recipes.", 20),
                Resource(Stone, "Stone", "A hand-sized stone.", 20),
                Food(Apple, "Apple", "A sweet apple.", 10, 0, 15, 5),
                Food(Flask, "Flask", "A flask of fresh water.", 5, 0, 0, 30),
                Food(Fish, "Fish", "A fish from the trap.", 10, 5, 25, 0),
                Resource(Ammo, "Ammo", "Rounds for the pistol.", 30),
                Resource(Lockpick, "Lockpick", "Opens a locked chest, if the hand is steady.", 10),
                NoteItem()
            };

            collection.weaponsCollection = new[]
            {
                Tool(Axe, "Axe", "Chops trees.", EBIItemGatheringGroup.Axe, 12, 20, 100),
                Tool(Pickaxe, "Pickaxe", "Breaks rocks.", EBIItemGatheringGroup.Pickaxe, 10, 20, 100),
                KnifeItem(),
                PistolItem(),
                TorchItem()
            };

            collection.structuresCollection = new[]
            {
                Structure(Campfire, "Campfire", "Burns wood; warms and lights the night.", "Campfire"),
                Structure(Chest, "Chest", "Keeps what you put in it.", "Chest"),
                Structure(Workbench, "Workbench", "Some recipes need to be made at a workbench.", "Workbench"),
                Structure(SpikeWall, "Spike wall", "A wall that hurts whoever hits it.", "SpikeWall")
            };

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

            collection.questItemsCollection = new[]
            {
                Item(Amulet, "Amulet", "The guard's lost amulet.", EBIItemType.Quest, 1, "Amulet")
            };

            // A recipe shows the sprite of what it makes, marked as a recipe.
            foreach (BIItem recipe in collection.recipesCollection)
            {
                recipe.cellSprite = Resources.Load<Sprite>("recipe_" + SpriteName(collection.GetItemById(recipe.idCraft).name));
            }
        }

        public static BIItem Item(int id, string name, string description, EBIItemType type, int stack, string prefab)
        {
            BIItem item = new BIItem();
            item.id = id;
            item.count = 1;
            item.stackMaxSize = stack;
            item.name = name;
            item.localizedName = name;
            item.localizedDescription = description;
            item.itemType = type;
            item.itemGatheringGroup = EBIItemGatheringGroup.none;
            item.cellSprite = Resources.Load<Sprite>("item_" + SpriteName(name));
            if (prefab != null)
            {
                item.worldRepresentationPrefab = Prefabs.Get(prefab);
            }
            return item;
        }

        static string SpriteName(string itemName)
        {
            return itemName.ToLowerInvariant().Replace(' ', '_');
        }

        static BIItem Resource(int id, string name, string description, int stack)
        {
            return Item(id, name, description, EBIItemType.Resource, stack, name);
        }

        static BIItem Food(int id, string name, string description, int stack, float heal, float food, float water)
        {
            BIItem item = Item(id, name, description, EBIItemType.Food, stack, name);
            item.healAmount = heal;
            item.foodAmount = food;
            item.waterAmount = water;
            return item;
        }

        static BIItem NoteItem()
        {
            BIItem note = Item(Note, "Note", "A page torn from a diary.", EBIItemType.Resource, 1, "Note");
            note.textNote = "Day 12. The guard keeps the camp on the hill. Wood for the fire, always wood.";
            return note;
        }

        // A weapon goes to the quickbar, is held in the right hand and wears out by 10 a hit.
        static BIItem Weapon(int id, string name, string description, float fight, float gather, float durability)
        {
            BIItem item = Item(id, name, description, EBIItemType.Weapon, 1, name);
            item.damageFight = fight;
            item.damageGathering = gather;
            item.durability = durability;
            item.durabilityCurrent = durability;
            item.playerWeaponType = ZPlayerWeaponType.melee;
            item.handsRepresentationPrefab = Prefabs.Get(name + "Hand");
            return item;
        }

        static BIItem Tool(int id, string name, string description, EBIItemGatheringGroup group, float fight, float gather, float durability)
        {
            BIItem item = Weapon(id, name, description, fight, gather, durability);
            item.itemGatheringGroup = group;
            item.weaponType = EBIWeaponType.OneHanded;
            return item;
        }

        static BIItem KnifeItem()
        {
            BIItem knife = Weapon(Knife, "Knife", "Short and quiet: strikes from behind hit hard.", 20, 5, 60);
            knife.weaponType = EBIWeaponType.OneHanded;
            knife.itemAttackAnimation = EBIItemAttackAnimationType.RightHandPuncture;
            knife.backstabAllowed = true;
            knife.backstabMultiplyer = 4;
            return knife;
        }

        static BIItem PistolItem()
        {
            BIItem pistol = Weapon(Pistol, "Pistol", "Loud. Needs ammo.", 40, 0, 200);
            pistol.playerWeaponType = ZPlayerWeaponType.gunsimple;
            pistol.ammoID = Ammo;
            return pistol;
        }

        static BIItem TorchItem()
        {
            BIItem torch = Weapon(Torch, "Torch", "Light for the night; it burns down.", 5, 0, 60);
            return torch;
        }

        // A building item: placed as craftRepresentationPrefab, previewed on the build marker, lying
        // in the world as its pickup.
        static BIItem Structure(int id, string name, string description, string prefab)
        {
            BIItem item = Item(id, name, description, EBIItemType.Building, 5, prefab + "Item");
            item.craftRepresentationPrefab = Prefabs.Get(prefab);
            item.buildingRepresentationPrefab = Prefabs.Get(prefab + "Preview");
            return item;
        }

        // BIItemCollection.Awake names a recipe after the item it makes (idCraft).
        static BIItem Recipe(int id, int makes, string preview, EBIItemTechType tech, params BIItemIngridient[] ingredients)
        {
            BIItem recipe = new BIItem();
            recipe.id = id;
            recipe.idCraft = makes;
            recipe.count = 1;
            // A recipe without a building to place is an auto recipe: crafted, not built.
            recipe.itemType = preview != null ? EBIItemType.Recipe : EBIItemType.AutoRecipe;
            recipe.itemGatheringGroup = EBIItemGatheringGroup.none;
            recipe.techType = tech;
            recipe.craftingIngridients = ingredients;
            if (preview != null)
            {
                recipe.buildingRepresentationPrefab = Prefabs.Get(preview);
            }
            return recipe;
        }

        static BIItemIngridient Ingredient(int id, int count)
        {
            return new BIItemIngridient { id = id, count = count };
        }
    }
}
