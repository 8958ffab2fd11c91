// The game scene's part for chests (open, take all, pick a lock).
using UnityEngine;

namespace Start
{
    public static class SceneChests
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
