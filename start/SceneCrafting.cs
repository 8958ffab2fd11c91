// The game scene's part for crafting (recipes, ingredients, the workbench): a workbench on the sand
// west of the start, its zone (CTechTrigger) lets workbench recipes craft, and a pile of wood and
// stones beside it for the first recipes.
using UnityEngine;

namespace Start
{
    public static class SceneCrafting
    {
        // Six units west and two south of the start: the player starts outside the bench's zone.
        static readonly Vector3 WorkbenchPlace = new Vector3(126, 0, 130);

        public static void Build(CGameManager gm)
        {
            // The prefab carries the zone (WorkbenchZone, radius 4); a world item is hidden, not
            // destroyed, when it breaks.
            GameObject bench = Object.Instantiate(Prefabs.Get("Workbench"), WorkbenchPlace, Quaternion.identity);
            bench.name = "ShoreWorkbench";
            bench.GetComponent<CBuildableItem>().isWorldItem = true;

            Pile("ShoreWood", "Wood", 10, new Vector3(-1, 0, 0));
            Pile("ShoreStones", "Stone", 2, new Vector3(-1, 0, 1));
        }

        static void Pile(string name, string prefab, int count, Vector3 offset)
        {
            GameObject pile = Object.Instantiate(Prefabs.Get(prefab), WorkbenchPlace + offset, Quaternion.identity);
            pile.name = name;
            pile.GetComponent<CPickableItem>().itemCount = count;
        }
    }
}
