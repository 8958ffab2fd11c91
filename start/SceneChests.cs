// The game scene's part for chests (open, take all, pick a lock): an open chest on the sand
// south-west of the start, holding lockpicks among other things, a locked one on the grass beyond
// it, and the lock-pick minigame (CLocker with its four pins) behind PanelLockPick.
using UnityEngine;

namespace Start
{
    public static class SceneChests
    {
        public static readonly Vector3 ShoreChest = new Vector3(125, 0, 127);
        public static readonly Vector3 LockedChest = new Vector3(113, 0, 122);

        public static void Build(CGameManager gm)
        {
            Chest("ChestShore", ShoreChest, Catalogue.Wood, 5, Catalogue.Stone, 3, Catalogue.Lockpick, 3, Catalogue.Apple, 2, Catalogue.Note, 1, Catalogue.KnifeRecipe, 1);
            CChestContainer locked = Chest("ChestLocked", LockedChest, Catalogue.Knife, 1, Catalogue.Ammo, 12);
            // Awake takes the lock from the saved armed flag; its pins fall back at their own speeds.
            locked.parameters.armed = true;
            locked.lockParameters = new CLokerParameters { speed_1 = 0.05f, speed_2 = 0.06f, speed_3 = 0.07f, speed_4 = 0.08f, range_1 = 0.2f, range_2 = 0.2f, range_3 = 0.2f, range_4 = 0.2f };
            gm.playerInventory.locker = Locker(gm);
        }

        // A chest from the prefab with its default contents as id, count pairs (kept as its saved
        // slots, which OnEnable loads).
        static CChestContainer Chest(string name, Vector3 position, params int[] idCounts)
        {
            GameObject go = Object.Instantiate(Prefabs.Get("Chest"));
            go.name = name;
            go.transform.position = position;
            CChestContainer chest = go.GetComponent<CChestContainer>();
            for (int i = 0; i < idCounts.Length / 2; i++)
            {
                chest.parameters.ItemsContentById[i].id = idCounts[i * 2];
                chest.parameters.ItemsContentById[i].count = idCounts[i * 2 + 1];
            }
            return chest;
        }

        // The lock: a body that slides open, a pick moving along z under four pins that rise in y,
        // each with a spring over it; inactive until a pick starts. The counter is on the panel.
        static CLocker Locker(CGameManager gm)
        {
            GameObject root = new GameObject("Locker");
            CLocker locker = root.AddComponent<CLocker>();
            locker.lockerObject = Prefabs.Model(root.transform, "LockerBody");
            locker.lockerOpenedPosition = new Vector3(0, -1, 0);
            locker.lockpickObject = Prefabs.Model(root.transform, "LockerPick");
            locker.lockpickObject.transform.localPosition = new Vector3(0, -0.5f, 0);
            locker.lockpickAnimator = locker.lockpickObject.AddComponent<Animator>();
            locker.cameraAnimator = new GameObject("LockerCamera", typeof(Animator)).GetComponent<Animator>();
            locker.cameraAnimator.transform.SetParent(root.transform, false);
            locker.lockpicksCounterText = Ui.Text(gm.playerInventory.uiLocker.transform, "TextLockpicks");
            locker.lickpickItemId = Catalogue.Lockpick;
            // The sound as the lock opens.
            locker.FMODEvent_sound_open = "event:/env/lock_open";
            for (int i = 0; i < 4; i++)
            {
                locker.positions.Add(new Vector3(0, 0, i));
                locker.sliders.Add(Pin(root.transform, i));
            }
            root.SetActive(false);
            return locker;
        }

        // A pin rests at 0, rises to 1 and sets at 0.6; its spring shortens as it rises.
        static CLockerSlider Pin(Transform parent, int index)
        {
            GameObject go = new GameObject("LockerPin" + (index + 1));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(0, 0, index);
            CLockerSlider pin = go.AddComponent<CLockerSlider>();
            pin.sliderObject = Prefabs.Model(go.transform, go.name + "Body");
            pin.zipObject = Prefabs.Model(go.transform, go.name + "Spring");
            pin.slideTo = new Vector3(0, 1, 0);
            pin.slideToSucessfull = new Vector3(0, 0.6f, 0);
            pin.ZipScaleFrom = new Vector3(1, 1, 1);
            pin.ZipScaleTo = new Vector3(1, 0.3f, 1);
            pin.ZipScaleToSucessfull = new Vector3(1, 0.5f, 1);
            return pin;
        }
    }
}
