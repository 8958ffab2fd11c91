// The game scene's part for dialogues and quests (triggers, the NPC, the journal, quest items, rewards).
using UnityEngine;

namespace Start
{
    public static class SceneDialogues
    {
        public static void Build(CGameManager gm)
        {
        }
    }
}
