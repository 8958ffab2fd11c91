// The game scene's part for fighting (melee, guns, the player's health and death).
using UnityEngine;

namespace Start
{
    public static class SceneFighting
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
