// The game scene's part for moving and touching the world (sticks, speed, camera, pick button, taps).
using UnityEngine;

namespace Start
{
    public static class SceneMoving
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
