// The game scene's part for the raft.
using UnityEngine;

namespace Start
{
    public static class SceneRaft
    {
        public static void Build(CGameManager gm)
        {
            // On the lake just east of the start (132, 0, 132), its trigger reaching the sand's edge:
            // a step east shows the use button over it. The paddle is the player's PlayerModel/Paddle.
            GameObject raft = new GameObject("Raft", typeof(Rigidbody));
            raft.transform.position = new Vector3(135, 0, 132);
            Prefabs.Model(raft.transform, "RaftModel");
            BoxCollider area = raft.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0, 1, 0);
            area.size = new Vector3(3, 2, 3);

            // The splash trails behind the raft while it moves.
            GameObject splash = new GameObject("RaftSplash", typeof(ParticleSystem));
            splash.transform.SetParent(raft.transform, false);

            CRaftBase raftBase = raft.AddComponent<CRaftBase>();
            raftBase.useCommand = "ButtonUse";
            raftBase.shiftButtonsPos = new Vector3(0, 2, 0);
            raftBase.raftEffectObject = splash;
            raftBase.raftEffectSystem = splash.GetComponent<ParticleSystem>();
            // With its move sound set, the splash stops when the raft does.
            raftBase.FMODEvent_raft_move_sound = "event:/raft_move";
            raftBase.FMODEvent_raft_idle_sound = "event:/raft_idle";
        }
    }
}
