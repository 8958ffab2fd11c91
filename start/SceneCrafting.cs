// The game scene's part for crafting (recipes, ingredients, the workbench).
using UnityEngine;

namespace Start
{
    public static class SceneCrafting
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
