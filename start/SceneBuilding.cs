// The game scene's part for building (placement mode, the marker, buildings, the spike wall).
using UnityEngine;

namespace Start
{
    public static class SceneBuilding
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
