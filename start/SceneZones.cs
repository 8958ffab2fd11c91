// The game scene's part for zones and helpers (territories, speech, timed objects, glow, visual scripts).
using UnityEngine;

namespace Start
{
    public static class SceneZones
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
