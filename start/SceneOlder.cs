// The game scene's part for the older parts (the list inventory, ZPlayerMovement, the ground-grid generators).
using UnityEngine;

namespace Start
{
    public static class SceneOlder
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
