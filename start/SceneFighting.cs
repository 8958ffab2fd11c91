// The game scene's part for fighting (melee, guns, the player's health and death): the weapon
// button, the pistol's muzzle (CGun), the bullet, and a zombie to hit.
using UnityEngine;

namespace Start
{
    public static class SceneFighting
    {
        public static void Build(CGameManager gm)
        {
            ZPlayerInteraction interaction = gm.playerInteraction;
            Ui.Button(gm.playerControlUI.transform, "ButtonWeapon", interaction.CycleWeaponType, "Weapon");
            interaction.defaultProjectile = Bullet();
            PistolMuzzle(Prefabs.Get("PistolHand"));

            // An enemy to hit, as a prefab that the creatures and the tests bring into the world.
            GameObject zombie = EngineHost.MakePrefab(Zombie());
            Resources.Register(zombie.name, zombie);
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

        // An enemy to hit; its own behaviour is the creatures' part.
        static GameObject Zombie()
        {
            GameObject root = new GameObject("Zombie");
            root.layer = LayerMask.NameToLayer("Attackable");
            root.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            root.AddComponent<UnityEngine.AI.NavMeshAgent>();
            Animator animator = root.AddComponent<Animator>();
            GameObject stun = new GameObject("ZombieStun");
            stun.transform.SetParent(root.transform, false);
            CAIZombie zombie = root.AddComponent<CAIZombie>();
            zombie.enemyName = "Zombie";
            zombie.parameters.health = 100;
            zombie.animController = animator;
            zombie.graphicModels = new[] { Prefabs.Model(root.transform, "ZombieModel") };
            zombie.stunStatusObject = stun;
            // Sideways from its line of sight, for the small and the wide view cone.
            zombie.ViewConeSmall = new Vector3(3, 0, 0);
            zombie.ViewConeWide = new Vector3(8, 0, 0);
            zombie.floatingTextColorHealth = Color.red;
            return root;
        }
    }
}
