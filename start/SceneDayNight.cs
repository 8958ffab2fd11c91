// The game scene's part for day and night (clock, light, weather, the dawn save).
using UnityEngine;

namespace Start
{
    public static class SceneDayNight
    {
        public static void Build(CGameManager gm)
        {
            // The dawn save shows the saving message; it hides itself after two seconds.
            gm.uiSavingMessage.AddComponent<CAutoDeactivate>().timer = 2f;

            // A torch in hand brightens the night vignette, as a campfire does.
            GameObject light = new GameObject("TorchLight");
            light.transform.SetParent(Prefabs.Get("TorchHand").transform, false);
            light.layer = LayerMask.NameToLayer("Light");
            light.AddComponent<SphereCollider>().isTrigger = true;
        }
    }
}
