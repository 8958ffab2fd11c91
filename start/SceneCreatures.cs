// The game scene's part for creatures (zombies, wolves, pigeons, the pet, the NPC, spawner, horde, traps).
using UnityEngine;

namespace Start
{
    public static class SceneCreatures
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
