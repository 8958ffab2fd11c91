/*
 * Plays the game's dialogues through the command interface from a fresh game. Taps on world
 * triggers such as the sign and the guard open a story that types itself in, with options. Option
 * taps move the story along, and the tests then check quest state, the reward panel, the quest
 * button's new marker and which options appear or vanish. Say and Close wrap the tap-then-wait
 * steps the dialogue needs: Say gives the text time to finish typing before the panel is dumped,
 * and Close gives the world taps time to come back after closing.
 */
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DialogueTests : GameSceneTest
    {
        /// <summary>
        /// Looked up through Manager on each access, which finds the game manager object by name,
        /// so it always belongs to the scene that is currently loaded.
        /// </summary>
        static CQuestDataBase Quests
        {
            get { return Manager.questDataBase; }
        }

        // Taps a dialogue trigger, or an option, and lets the story type in.
        static string Say(string tap)
        {
            Commands.Run("tap " + tap);
            // The panel is dumped only after this wait, so callers see the fully typed story and
            // the options built for the new state; dumping at once would catch partial text, as
            // the first test's length check shows.
            Commands.Run("wait 2");
            return Commands.Run("show PanelDialogue");
        }

        // After a close the player's world taps come back 0.2 s later.
        static void Close(string option)
        {
            Commands.Run("tap " + option);
            // 0.3 s is longer than the 0.2 s lockout, so the next world tap in the test is not
            // swallowed.
            Commands.Run("wait 0.3");
        }

        [Fact]
        public void TappingTheSignTypesItsStoryWithTheOptionsThatPassAndTheNextTapClosesIt()
        {
            NewGameWithControls();
            Commands.Run("tap Sign");
            // Read straight after the tap, before any wait, to show that the story is typed in
            // over time rather than shown whole.
            string typing = Find<Text>("TextStory").text;
            Commands.Run("wait 2");
            string shown = Commands.Run("show PanelDialogue");
            // Under 10 characters right after the tap, while the full story asserted below is far
            // longer.
            Assert.True(typing.Length < 10);
            Assert.Contains("TextStory \"Старый деревянный указатель. На нём вырезаны слова.\"", shown);
            Assert.Contains("\"Прочитать.\"", shown);
            Assert.Contains("\"Уйти.\"", shown);
            // Shown only once the campfire quest is done.
            Assert.DoesNotContain("Прочитать новую строку.", shown);
            Assert.DoesNotContain("ButtonOption3", shown);

            // While it is open, world taps are off; the pick button reaches the sign and closes it.
            Commands.Run("tap Sign");
            Assert.Contains("PanelDialogue", Commands.Run("show"));
            Close("ButtonPick");
            Assert.DoesNotContain("PanelDialogue", Commands.Run("show"));
            // Reopening the sign after Close shows that the world tap lockout has ended and the
            // sign's options are built again.
            Assert.Contains("Прочитать.", Say("Sign"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheGuardGivesWorkThroughAnOptionAndGoodbyeLetsThePlayerGo()
        {
            NewGameWithControls();
            // Fetched before talking, so isSpeaking and the position can be checked across the
            // whole conversation.
            CAINPC guard = GameObject.Find("Guard").GetComponent<CAINPC>();
            Say("GuardTalk");
            Assert.True(guard.isSpeaking);
            Assert.Contains("Принеси мне пять поленьев", Say("ButtonOption1"));

            // ButtonOption1 on the request node accepts the work, which adds quest 1 and brings
            // the dialogue back to the guard's option list.
            string back = Say("ButtonOption1");
            Assert.True(Quests.IsQuestActiveOrComplete(1));
            // Adding a quest gives the quest button its new marker.
            Assert.Contains("ButtonQuestsNew", Commands.Run("show ButtonQuests"));
            Assert.Contains("Насчёт дров...", back);
            // The work file took "Мне нужна работа." away.
            Assert.DoesNotContain("Мне нужна работа.", back);

            // In the list shown after accepting, ButtonOption6 is the goodbye option; after it
            // closes, isSpeaking must be false again.
            Close("ButtonOption6");
            Assert.DoesNotContain("PanelDialogue", Commands.Run("show"));
            Assert.False(guard.isSpeaking);
            Assert.Contains("Прочитать.", Say("Sign"));
            // The guard is still at (128, 0, 133) after the talk, so the conversation has not
            // moved it.
            Assert.Equal(new Vector3(128, 0, 133), guard.transform.position);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TakingTheApplesBehindTheSignShowsThemOnTheRewardPanel()
        {
            NewGameWithControls();
            Say("Sign");
            Say("ButtonOption2");
            // Sign, then option 2 to look behind it, then option 1 to take the apples.
            string back = Say("ButtonOption1");
            // Four apples in all: the reward panel's counter shows 2 taken from the bag, and slot
            // 0 of the backpack already held apples at the start.
            Assert.Equal(4, Manager.playerInventory.inventoryBackpack.CountItems(new BIItem { id = Catalogue.Apple }));
            string rewards = Commands.Run("show PanelRewards");
            Assert.Contains("CellContents sprite=item_apple", rewards);
            Assert.Contains("CellCounter \"2\"", rewards);
            // The bag is gone and the option that led to it with it.
            Assert.False(GameObject.Find("SignBag"));
            Assert.DoesNotContain("Заглянуть за него.", back);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void PickingUpTheAmuletHandsInItsQuestAndTheNoticeMovesOn()
        {
            NewGameWithControls();
            // The amulet is absent at the start; it must exist after the notice's quest is
            // accepted, since it is tapped below.
            Assert.False(GameObject.Find("QuestAmulet"));
            Say("Sign");
            Assert.Contains("ПОТЕРЯН амулет", Say("ButtonOption4"));
            Say("ButtonOption1");
            Close("ButtonCloseDialogue");

            // The 1.2 s wait lets the pick-up finish before the quest is checked.
            Commands.Run("tap QuestAmulet");
            Commands.Run("wait 1.2");
            // IsQuestDone, not just complete: picking up the amulet hands the quest in without
            // visiting anyone.
            Assert.True(Quests.IsQuestDone(4));
            string rewards = Commands.Run("show PanelRewards");
            Assert.Contains("CellContents sprite=item_flask", rewards);
            Assert.Contains("CellCounter \"2\"", rewards);
            Commands.Run("tap ButtonCloseRewards");

            Say("Sign");
            // The same notice option now leads to different text, so that branch of the dialogue
            // depends on quest 4 being done.
            Assert.Contains("Объявление перечёркнуто: НАЙДЕН.", Say("ButtonOption4"));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TheJournalListsTheActiveQuestsAndShowsTheTappedOnesText()
        {
            NewGameWithControls();
            // The quests are added directly, bypassing the dialogue.
            Quests.AddQuest(1);
            Quests.AddQuest(3);
            Commands.Run("tap ButtonQuests");
            string journal = Commands.Run("show PanelQuests");
            Assert.Contains("QuestRowName \"Дрова\"", journal);
            Assert.Contains("QuestRowName \"Костёр\"", journal);
            // Opening the journal clears the quest button's new marker.
            Assert.DoesNotContain("ButtonQuestsNew", Commands.Run("show ButtonQuests"));

            // The tap reaches the first row clone, and the text that follows shows it is the row
            // for quest 1.
            Commands.Run("tap QuestRow(Clone)");
            Assert.Equal("Дрова", Find<Text>("TextQuestName").text);
            // The quest text is followed by a newline and the progress count, 0 of 5, because no
            // wood has been picked up.
            Assert.Equal("Стражнику нужно пять поленьев на ночь. Принеси их ему.\n0 / 5", Find<Text>("InfoQuestText").text);
            Commands.Run("tap ButtonCloseQuests");
            Assert.DoesNotContain("PanelQuests", Commands.Run("show"));
            Assert.Empty(EngineHost.Errors);
        }

        // Quest data: a get quest added by id completes when its items are picked up; the guard
        // checks it, hands it in with its reward, and an ifquestdone option shows after that.
        [Fact]
        public void AGetQuestCompletesWithItsItemsInTheBackpackAndIsHandedInAtTheGuard()
        {
            NewGameWithControls();
            Quests.AddQuest(1);
            // A Wood prefab is spawned one unit east of the player as a stack of 5, the number
            // quest 1 asks for.
            CPickableItem wood = Object.Instantiate(Prefabs.Get("Wood")).GetComponent<CPickableItem>();
            wood.transform.position = Player.position + Vector3.right;
            wood.itemCount = 5;
            Commands.Run("tap ButtonPick");
            Commands.Run("wait 1.2");
            // Complete means the items are held but not yet handed in; IsQuestDone below checks
            // the hand-in.
            Assert.True(Quests.IsQuestComplete(1));

            // Before the hand-in, the option asking for more work is hidden.
            Assert.DoesNotContain("Есть ещё работа?", Say("GuardTalk"));
            Assert.Contains("Дров хватит.", Say("ButtonOption2"));
            string back = Say("ButtonOption1");
            Assert.True(Quests.IsQuestDone(1));
            // The guard's reward shows on the reward panel with a counter of 3.
            Assert.Contains("CellCounter \"3\"", Commands.Run("show PanelRewards"));
            Assert.Contains("Есть ещё работа?", back);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
