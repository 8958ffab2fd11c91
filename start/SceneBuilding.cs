// The game scene's part for building (placement mode, the marker, buildings, the spike wall).
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static class SceneBuilding
    {
        // Buildings stand on land of any kind, not on water (0).
        static readonly List<float> Land = new List<float> { 0.25f, 0.5f, 0.75f, 1f };

        public static void Build(CGameManager gm)
        {
            GameObject marker = gm.playerInventory.buildingMarkerObject;
            CDraggableBuildMarker drag = marker.GetComponent<CDraggableBuildMarker>();
            // About half a building's footprint; it also reaches the ground from the tabs' marker
            // height (the player's, less 1).
            drag.blockRadius = 1f;

            // The ground grid goes with the marker: a tap on it moves the marker, and the marker's
            // drag follows the pointer over it. It lies just under the marker, so a tap on a
            // building standing at the marker's height reaches the building.
            GameObject grid = new GameObject("BuildGrid");
            grid.transform.SetParent(marker.transform, false);
            grid.layer = LayerMask.NameToLayer("Clickable");
            BoxCollider ground = grid.AddComponent<BoxCollider>();
            ground.center = new Vector3(0, -0.1f, 0);
            ground.size = new Vector3(100, 0, 100);
            grid.AddComponent<CGridPlane>().buildMarker = drag;

            foreach (string name in new[] { "Campfire", "Chest", "Workbench", "SpikeWall" })
            {
                GameObject prefab = Prefabs.Get(name);
                prefab.GetComponent<CWorldObjectBase>().allowedSurfacesToBuild = Land;
                // The health tint in builder mode.
                CBuildableItem buildable = prefab.GetComponent<CBuildableItem>();
                if (buildable)
                {
                    buildable.health100 = Color.green;
                    buildable.health50 = Color.yellow;
                    buildable.health20 = Color.red;
                }
            }
        }
    }
}
