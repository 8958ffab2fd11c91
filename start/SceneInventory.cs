// The game scene's part for the inventory (backpack, quickbar, cells, drag and drop, info, use, drop, destroy, split).
using UnityEngine;

namespace Start
{
    public static class SceneInventory
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
