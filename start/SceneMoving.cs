// The game scene's part for moving and touching the world (sticks, speed, camera, pick button, taps):
// items lying in the world turn on their stands, and the camera rises over the ruins' walls.
using UnityEngine;

namespace Start
{
    public static class SceneMoving
    {
        public static void Build(CGameManager gm)
        {
            // Every pickup spins and bobs on its stand until it is picked up.
            BIItemCollection collection = gm.objectsCollection;
            foreach (BIItem[] items in new[] { collection.pickableCollection, collection.weaponsCollection, collection.questItemsCollection })
            {
                foreach (BIItem item in items)
                {
                    CPickableItem pickable = item.worldRepresentationPrefab ? item.worldRepresentationPrefab.GetComponent<CPickableItem>() : null;
                    if (pickable && !pickable.GetComponent<ItemShowcaseRotation>())
                    {
                        ItemShowcaseRotation showcase = pickable.gameObject.AddComponent<ItemShowcaseRotation>();
                        showcase.objectForRotation = pickable.graphicObject;
                        showcase.pointB = new Vector3(0, 0.3f, 0);
                    }
                }
            }

            // Inside the ruins (3 x 3 cells) the camera goes up to see over the walls.
            GameObject zone = new GameObject("RuinsCameraZone");
            zone.transform.SetParent(Prefabs.Get("Ruins").transform, false);
            zone.layer = LayerMask.NameToLayer("Ignore Raycast");
            BoxCollider area = zone.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0, 1, 0);
            area.size = new Vector3(3 * GameScene.CellSize, 2, 3 * GameScene.CellSize);
            zone.AddComponent<CPlayerCameraLevelZone>();
        }
    }
}
