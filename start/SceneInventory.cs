// The game scene's part for the inventory (backpack, quickbar, cells, drag and drop, info, use, drop, destroy, split).
using System.Linq;
using UnityEngine;

namespace Start
{
    public static class SceneInventory
    {
        public const int EmptyFlask = 7;

        public static void Build(CGameManager gm)
        {
            // A drunk flask leaves an empty one (itemSpawnAfterEat), lying at the player's feet
            // when the backpack is full.
            BIItemCollection collection = gm.objectsCollection;
            Prefabs.Pickup("EmptyFlask", EmptyFlask);
            BIItem empty = Catalogue.Item(EmptyFlask, "Empty flask", "Пустая фляга", "Когда-то в ней была вода.", EBIItemType.Resource, 5, "EmptyFlask");
            collection.pickableCollection = collection.pickableCollection.Append(empty).ToArray();
            collection.GetItemById(Catalogue.Flask).itemSpawnAfterEat = EmptyFlask;
        }
    }
}
