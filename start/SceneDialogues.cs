// The game scene's part for dialogues and quests (triggers, the NPC, the journal, quest items, rewards).
using UnityEngine;
using UnityEngine.AI;

namespace Start
{
    public static class SceneDialogues
    {
        // Where every new game puts the player (fixed seeds): the land runs west of it.
        static readonly Vector3 PlayerStart = new Vector3(132, 0, 132);

        public static void Build(CGameManager gm)
        {
            // The dialogue's close button; the quest news hides after 3 s.
            Ui.Button(gm.uiQuestDialogue.transform, "ButtonCloseDialogue", gm.uiQuestDialogueControls1.DropCurrentDialogueToStart, "Закрыть");
            gm.questInfoMessageObject.AddComponent<CAutoDeactivate>().timer = 3;

            // The guard west of the start, tapped at GuardTalk; it stands still (no targets) and talks.
            GameObject guard = new GameObject("Guard", typeof(NavMeshAgent), typeof(Animator));
            guard.transform.position = PlayerStart + new Vector3(-4, 0, 1);
            GameObject guardModel = Prefabs.Model(guard.transform, "GuardModel");
            CAINPC npc = guard.AddComponent<CAINPC>();
            npc.enemyName = "Стражник";
            npc.graphicMesh = guardModel;
            npc.animController = guard.GetComponent<Animator>();
            GameObject talk = new GameObject("GuardTalk");
            talk.transform.SetParent(guard.transform, false);
            CQuestDialogueDataBase guardTalk = Trigger(talk, "dialogue_guard", guardModel, npc);
            guardTalk.npc = npc;
            npc.questDialogueObject = guardTalk.gameObject;
            // The flag over his camp shows once the sign's new line is read.
            GameObject flag = Prefabs.Model(guard.transform, "CampFlag");
            flag.transform.localPosition = new Vector3(-1, 0, 1);
            flag.SetActive(false);

            // The sign north-west of the start, with a bag behind it; its notice reveals the amulet.
            GameObject sign = new GameObject("Sign");
            sign.transform.position = PlayerStart + new Vector3(-2, 0, 2);
            GameObject signModel = Prefabs.Model(sign.transform, "SignModel");
            CQuestDialogueDataBase signTalk = Trigger(sign, "dialogue_sign", signModel, sign.AddComponent<CWorldObjectBase>());
            GameObject bag = Prefabs.Model(sign.transform, "SignBag");
            bag.transform.localPosition = new Vector3(0, 0, 0.5f);

            // The guard's amulet, hidden until the notice's quest is taken; picking it up hands that in.
            GameObject amulet = Object.Instantiate(Prefabs.Get("Amulet"));
            amulet.name = "QuestAmulet";
            amulet.transform.position = PlayerStart + new Vector3(-3, 0, -2);
            CQuestItem questItem = amulet.AddComponent<CQuestItem>();
            questItem.questID = 4;
            questItem.actionType = ECQuestItemType.complete;
            amulet.SetActive(false);

            signTalk.questObjects.Add(new CQuestDialogueInteractiveObject { objectID = 1, description = "bag", worldObject = bag });
            signTalk.questObjects.Add(new CQuestDialogueInteractiveObject { objectID = 2, description = "flag", worldObject = flag });
            signTalk.questObjects.Add(new CQuestDialogueInteractiveObject { objectID = 3, description = "amulet", worldObject = amulet });
        }

        // A tap target on Clickable that opens its dialogue; worldObject keeps the dialogue's progress.
        static CQuestDialogueDataBase Trigger(GameObject go, string json, GameObject model, CWorldObjectBase worldObject)
        {
            go.layer = LayerMask.NameToLayer("Clickable");
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 1, 0);
            box.size = new Vector3(1, 2, 1);
            CQuestDialogueDataBase dialogue = go.AddComponent<CQuestDialogueDataBase>();
            dialogue.defaultQuestJson = json;
            dialogue.worldObject = worldObject;
            CQuestDialogueTrigger trigger = go.AddComponent<CQuestDialogueTrigger>();
            trigger.questDialogue = dialogue;
            trigger.materialObject = model;
            return dialogue;
        }
    }
}
