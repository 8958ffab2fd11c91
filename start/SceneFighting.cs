// The game scene's part for fighting (melee, guns, the player's health and death): the weapon
// button, the pistol's muzzle (CGun) and the bullet, and a pistol with a round on the shore a step
// south-east of the start, beyond the pick button's reach.
using UnityEngine;

namespace Start
{
    public static class SceneFighting
    {
        public static void Build(CGameManager gm)
        {
            ZPlayerInteraction interaction = gm.playerInteraction;
            Ui.Button(gm.playerControlUI.transform, "ButtonWeapon", interaction.CycleWeaponType, "Оружие");
            interaction.defaultProjectile = Bullet();
            PistolMuzzle(Prefabs.Get("PistolHand"));
            Object.Instantiate(Prefabs.Get("Pistol"), new Vector3(134.9f, 0, 129.1f), Quaternion.identity).name = "ShorePistol";
            Object.Instantiate(Prefabs.Get("Ammo"), new Vector3(135.1f, 0, 129.3f), Quaternion.identity).name = "ShoreAmmo";
        }

        // CProjectile moves itself and hits what its trigger meets on layers 11, 12 and 19.
        static GameObject Bullet()
        {
            GameObject root = new GameObject("Bullet");
            root.layer = LayerMask.NameToLayer("Ignore Raycast");
            root.AddComponent<Rigidbody>().isKinematic = true;
            SphereCollider ball = root.AddComponent<SphereCollider>();
            ball.radius = 0.1f;
            ball.isTrigger = true;
            GameObject hit = new GameObject("BulletHit", typeof(ParticleSystem));
            hit.transform.SetParent(root.transform, false);
            root.AddComponent<CProjectile>().particles = hit.GetComponent<ParticleSystem>();
            EngineHost.MakePrefab(root);
            Resources.Register(root.name, root);
            return root;
        }

        // The flash, its light and the bullet's start, ahead of the hand and clear of the player.
        static void PistolMuzzle(GameObject hand)
        {
            CGun gun = hand.AddComponent<CGun>();
            GameObject muzzle = new GameObject("PistolMuzzle", typeof(ParticleSystem));
            muzzle.transform.SetParent(hand.transform, false);
            muzzle.transform.localPosition = new Vector3(0, 0, 0.6f);
            gun.shootEffect = muzzle.GetComponent<ParticleSystem>();
            gun.bulletPosition = muzzle.transform;
            gun.shootLight = new GameObject("PistolFlash", typeof(Light));
            gun.shootLight.transform.SetParent(muzzle.transform, false);
            gun.shootLight.SetActive(false);
        }
    }
}
