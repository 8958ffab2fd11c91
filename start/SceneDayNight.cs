// The game scene's part for day and night (clock, light, weather, the dawn save).
using UnityEngine;

namespace Start
{
    public static class SceneDayNight
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
