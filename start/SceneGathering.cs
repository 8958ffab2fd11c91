// The game scene's part for gathering and producing (trees, rocks, bushes, fish traps, campfires, pots, furnaces, torches).
using UnityEngine;

namespace Start
{
    public static class SceneGathering
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
