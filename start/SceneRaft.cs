// The game scene's part for the raft.
using UnityEngine;

namespace Start
{
    public static class SceneRaft
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
