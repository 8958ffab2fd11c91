/*
 * Runs quest dialogues for NPCs and world triggers through one shared UI panel that has six option
 * buttons. Awake registers this instance with the world, hides the panel and loads the default
 * JSON through CQuestDialogue. ShowDialogue toggles the panel; when it opens, LoadDialogue shows
 * story curentStoryIndex, types its text one character at a time and enables each option whose
 * text, command and precommand allow it. The UI control scripts pass clicks to OptionClick, which
 * runs comma-separated "name:arg" commands: jumping to another story, loading new JSON, adding or
 * completing quests, giving items, locking options or toggling scene objects.
 * JSONQuestData.UpdateData merges incoming stories into the existing array by id.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class CQuestDialogueOption
{
    public string story;
    //static PC move
    public EQuestDialogueCommands command;
    public string argument;
}

[System.Serializable]
public class JSONQuestData
{
    //0 -stories
    public JSONQuestDataItem[] stories;

    /// <summary>
    /// Merges data into stories by id. The first pass overwrites each matching existing item
    /// through CopyOnlyValuesFrom and counts the incoming items that have no match. If any are new,
    /// the array is rebuilt with room for old plus new items, the old items are copied in, and the
    /// unmatched incoming items are appended in incoming order. Example: existing ids {1,2},
    /// incoming {2,3,4}: item 2 is updated, newCount is 2, the array grows to 4 slots, the old
    /// items fill slots 0-1, and ids 3 and 4 go to slots 2 and 3.
    /// </summary>
    public void UpdateData(JSONQuestData data)
    {
        bool exists = false;
        int newCount = 0;

        // Both data.stories and stories must be non-null, because foreach over a null array
        // throws.
        foreach (JSONQuestDataItem item in data.stories)
        {
            //search
            exists = false;
            // There is no break, so every existing item with this id is updated, not just the
            // first.
            foreach (JSONQuestDataItem inItem in stories)
            {
                if (item.id.Equals(inItem.id))
                {
                    exists = true;
                    inItem.CopyOnlyValuesFrom(item);
                }
            }

            //no difference
            if(!exists)
            {
                newCount++;
            }
        }

        if(newCount>0)
        {
            //we need do restructure array
            JSONQuestDataItem[] oldItems = stories;
            // After a grow, stories holds new objects with copied values, not the earlier item
            // instances.
            stories = new JSONQuestDataItem[oldItems.Length + newCount];
            for(int i=0; i<stories.Length; i++)
            {
                // Each slot gets a fresh item (id -1, empty strings) because a new array's
                // elements are null and CopyOnlyValuesFrom needs an object to write into.
                stories[i] = new JSONQuestDataItem();
            }

            //copy old 
            for(int i=0; i<oldItems.Length; i++)
            {
                stories[i].CopyOnlyValuesFrom(oldItems[i]);
            }

            //copy new
            newCount = oldItems.Length;
            foreach (JSONQuestDataItem item in data.stories)
            {
                exists = false;
                foreach (JSONQuestDataItem inItem in stories)
                {
                    if (item.id.Equals(inItem.id))
                    {
                        exists = true;
 
                    }
                }

                if (!exists)
                {
                    //we can use this
                    stories[newCount].CopyOnlyValuesFrom(item);
                    newCount++;
                }
            }

        }
    }
}

/// <summary>
/// One story node: an id, the story text, and up to six options. Each option has a precommand (a
/// visibility condition), a story (the button text) and a command (run on click). An empty string
/// means the field is unset.
/// </summary>
[System.Serializable]
public class JSONQuestDataItem
{
    
    /// <summary>
    /// -1 marks an item that has not been filled; LoadDialogue finds stories by matching this id.
    /// </summary>
    public int id = -1;

    public string story = string.Empty;

    public string option1precommand = string.Empty;
    public string option1story = string.Empty;
    public string option1command = string.Empty;

    public string option2precommand = string.Empty;
    public string option2story = string.Empty;
    public string option2command = string.Empty;

    public string option3precommand = string.Empty;
    public string option3story = string.Empty;
    public string option3command = string.Empty;

    public string option4precommand = string.Empty;
    public string option4story = string.Empty;
    public string option4command = string.Empty;

    public string option5precommand = string.Empty;
    public string option5story = string.Empty;
    public string option5command = string.Empty;

    public string option6precommand = string.Empty;
    public string option6story = string.Empty;
    public string option6command = string.Empty;


    /// <summary>
    /// Always copies id, but copies each string only when the source value is non-empty, so an
    /// empty field in newer data keeps the current value. Example: if option2story is "Bye" and
    /// from.option2story is "", it stays "Bye". A field therefore cannot be cleared by merging. All
    /// strings in from must be non-null, because their Length is read.
    /// </summary>
    public void CopyOnlyValuesFrom(JSONQuestDataItem from)
    {
        id = from.id;
        if(from.story.Length>0)
        {
            story = from.story;
        }

        if (from.option1story.Length > 0)
        {
            option1story = from.option1story;
        }

        if (from.option1command.Length > 0)
        {
            option1command = from.option1command;
        }

        if (from.option2story.Length > 0)
        {
            option2story = from.option2story;
        }

        if (from.option2command.Length > 0)
        {
            option2command = from.option2command;
        }

        if (from.option3story.Length > 0)
        {
            option3story = from.option3story;
        }

        if (from.option3command.Length > 0)
        {
            option3command = from.option3command;
        }

        if (from.option4story.Length > 0)
        {
            option4story = from.option4story;
        }

        if (from.option4command.Length > 0)
        {
            option4command = from.option4command;
        }

        if (from.option5story.Length > 0)
        {
            option5story = from.option5story;
        }

        if (from.option5command.Length > 0)
        {
            option5command = from.option5command;
        }

        if (from.option6story.Length > 0)
        {
            option6story = from.option6story;
        }

        if (from.option6command.Length > 0)
        {
            option6command = from.option6command;
        }

        if (from.option1precommand.Length > 0)
        {
            option1precommand = from.option1precommand;
        }

        if (from.option2precommand.Length > 0)
        {
            option2precommand = from.option2precommand;
        }


        if (from.option3precommand.Length > 0)
        {
            option3precommand = from.option3precommand;
        }


        if (from.option4precommand.Length > 0)
        {
            option4precommand = from.option4precommand;
        }


        if (from.option5precommand.Length > 0)
        {
            option5precommand = from.option5precommand;
        }


        if (from.option6precommand.Length > 0)
        {
            option6precommand = from.option6precommand;
        }


    }
}

public class CQuestDialogueDataBase : MonoBehaviour
{
    //base to commands - to receive commands and doing something
    //for example, next quest to activate

    public string defaultQuestJson;
    [HideInInspector]
    public string currentQuestJson;
    [HideInInspector]
    public CQuestDataBase questDataBase;
    [HideInInspector]
    public GameObject recieverObject;
    [HideInInspector]
    public CQuestDialogue dialogue1;
    /// <summary>
    /// Objects that showObject and hideObject commands toggle by objectID; every entry with a
    /// matching id is affected.
    /// </summary>
    public List<CQuestDialogueInteractiveObject> questObjects;
    /// <summary>
    /// Receives the story index on a move command and the JSON name on a nextstory command, so it
    /// must be assigned if the dialogue uses either command.
    /// </summary>
    public CWorldObjectBase worldObject;
    private CGameManager gameManager;
    /// <summary>
    /// Set only when LoadDialogue finds the requested id. OptionClick reads its options, and it
    /// keeps the last found story even after CloseDialogue.
    /// </summary>
    private JSONQuestDataItem currentStory;

    [FMODUnity.EventRef]
    public string FMODEvent_speech_sound;
    /// <summary>
    /// Created in Awake and started on every step of LoadTextBySymbols, so the sound repeats while
    /// the text types out.
    /// </summary>
    FMOD.Studio.EventInstance FMODEventInstance_speech_sound;

    // for NPC:
    public CAIBase npc;

    public List<CQuestStatusDialogue> storySwitchers = new List<CQuestStatusDialogue>();

    public void OnEnable()
    {

    }

    /// <summary>
    /// The story shown when the panel opens. It starts at 1, is set back to 1 on every close, and
    /// changes on move and checkquest commands, so a new opening after a close begins again at
    /// story 1.
    /// </summary>
    private int curentStoryIndex = 1;

	/// <summary>
	/// Needs a scene object named GAMEMANAGER with a CGameManager. All option buttons and the panel
	/// are hidden so the shared UI starts closed, whichever dialogue wakes first.
	/// </summary>
	public void Awake ()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        questDataBase = gameManager.questDataBase;
        recieverObject = gameManager.questDataBase.gameObject;

        FMODEventInstance_speech_sound = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_speech_sound);
        // dialogue1 must exist before the LoadQuestDialogue call below, which loads into it.
        dialogue1 = new CQuestDialogue();

        gameManager.uiQuestDialogue.SetActive(false);
        gameManager.uiQuestDialogueOption1.SetActive(false);
        gameManager.uiQuestDialogueOption2.SetActive(false);
        gameManager.uiQuestDialogueOption3.SetActive(false);
        gameManager.uiQuestDialogueOption4.SetActive(false);
        gameManager.uiQuestDialogueOption5.SetActive(false);
        gameManager.uiQuestDialogueOption6.SetActive(false);

        gameManager.world.questDialogues.Add(this);

        if (defaultQuestJson.Length > 0)
            LoadQuestDialogue(defaultQuestJson);
    }

    /// <summary>
    /// Loads the dialogue data (a later file is merged in by story id) but keeps curentStoryIndex,
    /// so the next opening shows that id from the new data.
    /// </summary>
    public void LoadQuestDialogue(string jsonFile)
    {
        currentQuestJson = jsonFile;
        dialogue1.LoadFromJson(currentQuestJson);
    }

    /// <summary>
    /// Releases the mouse raycast lock, ends the NPC's speaking state, hides the panel and the
    /// inventory quest view, and returns the next opening to story 1.
    /// </summary>
    public void CloseDialogue()
    {
        gameManager.playerInteraction.LockMouseRaycast(false);

        //return if need only for NPC
        if (npc)
            npc.InitiateSpeak(false, null);

        gameManager.uiQuestDialogue.SetActive(false);
        gameManager.playerInventory.CloseQuests();
        curentStoryIndex = 1;
        // Stops the typing, so no speech sound plays after the close.
        StopAllCoroutines();
    }

    /// <summary>
    /// Works as a toggle on the shared panel: if it is already visible, possibly opened by another
    /// dialogue, the call closes it. InitiateSpeak(true) is sent first, but on the close path
    /// CloseDialogue then sends false, so the NPC ends up not speaking.
    /// </summary>
    public void ShowDialogue()
    {
        //look if need only for NPC
        if(npc)
            npc.InitiateSpeak(true, this);

        if (gameManager.uiQuestDialogue.activeInHierarchy)
        {
            gameManager.playerInteraction.LockMouseRaycast(false);
            CloseDialogue();
        }
        else
        {
            gameManager.playerInteraction.LockMouseRaycast(true);
            gameManager.uiQuestDialogue.SetActive(true);
            LoadDialogue(curentStoryIndex);

            // All six control scripts are pointed at this instance so their clicks reach this
            // OptionClick; the dialogue opened last owns the buttons.
            gameManager.uiQuestDialogueControls1.currentQuestDialogueBase = this;
            gameManager.uiQuestDialogueControls2.currentQuestDialogueBase = this;
            gameManager.uiQuestDialogueControls3.currentQuestDialogueBase = this;
            gameManager.uiQuestDialogueControls4.currentQuestDialogueBase = this;
            gameManager.uiQuestDialogueControls5.currentQuestDialogueBase = this;
            gameManager.uiQuestDialogueControls6.currentQuestDialogueBase = this;

        }

        

    }

    /// <summary>
    /// Hides all six buttons first so options from the previous story do not stay visible. It then
    /// finds the first story with this id by linear search. For an unknown id it returns with every
    /// button hidden, while currentStory and the story text keep their previous state.
    /// </summary>
    public void LoadDialogue(int storyId)
    {
        //first disable all
        gameManager.uiQuestDialogueOption1.SetActive(false);
        gameManager.uiQuestDialogueOption2.SetActive(false);
        gameManager.uiQuestDialogueOption3.SetActive(false);
        gameManager.uiQuestDialogueOption4.SetActive(false);
        gameManager.uiQuestDialogueOption5.SetActive(false);
        gameManager.uiQuestDialogueOption6.SetActive(false);

        JSONQuestDataItem story = null;

        // dialogue1.quest must already be loaded, or this loop throws.
        foreach (JSONQuestDataItem item in dialogue1.quest.stories)
        {
            if (item.id == storyId)
            {
                story = item;
                break;
            }
        }

        if (story == null)
            return;

        currentStory = story;

        // Stops any earlier typing so two coroutines never write to the same text field.
        StopAllCoroutines();
        StartCoroutine(LoadTextBySymbols(gameManager.uiQuestDialogueStoryText, story.story));

        // An option shows only when it has button text, its command is not exactly "disabled" (the
        // value LockOptionsWithMoveTo writes), and its precommand passes.
        if(story.option1story.Length>0 && !story.option1command.Equals("disabled")  && CheckIfCanAddOption(story.option1precommand))
        {
            gameManager.uiQuestDialogueOption1Text.text = story.option1story;
            gameManager.uiQuestDialogueOption1.SetActive(true);
        }

        if (story.option2story.Length > 0 && !story.option2command.Equals("disabled") && CheckIfCanAddOption(story.option2precommand))
        {
            gameManager.uiQuestDialogueOption2Text.text = story.option2story;
            gameManager.uiQuestDialogueOption2.SetActive(true);
        }

        if (story.option3story.Length > 0 && !story.option3command.Equals("disabled") && CheckIfCanAddOption(story.option3precommand))
        {
            gameManager.uiQuestDialogueOption3Text.text = story.option3story;
            gameManager.uiQuestDialogueOption3.SetActive(true);
        }

        if (story.option4story.Length > 0 && !story.option4command.Equals("disabled") && CheckIfCanAddOption(story.option4precommand))
        {
            gameManager.uiQuestDialogueOption4Text.text = story.option4story;
            gameManager.uiQuestDialogueOption4.SetActive(true);
        }

        if (story.option5story.Length > 0 && !story.option5command.Equals("disabled") && CheckIfCanAddOption(story.option5precommand))
        {
            gameManager.uiQuestDialogueOption5Text.text = story.option5story;
            gameManager.uiQuestDialogueOption5.SetActive(true);
        }

        if (story.option6story.Length > 0 && !story.option6command.Equals("disabled") && CheckIfCanAddOption(story.option6precommand))
        {
            gameManager.uiQuestDialogueOption6Text.text = story.option6story;
            gameManager.uiQuestDialogueOption6.SetActive(true);
        }
       
    }

    /// <summary>
    /// An empty precommand always passes. Otherwise the comma-separated entries are checked in
    /// order, and the first entry that is recognised and has a parseable number decides the result:
    /// ifquest means active or complete, ifquestdone means done. Unrecognised or malformed entries
    /// are skipped, and the result is false if none decides. Example: "foo,ifquestdone:7" returns
    /// IsQuestDone(7); "ifquest:3,ifquest:4" checks only quest 3; "ifquest:x" returns false.
    /// </summary>
    private bool CheckIfCanAddOption(string optionPreCommand)
    {
        if (optionPreCommand.Length == 0)
            return true;

        string[] commands = optionPreCommand.Split(',');
        for (int i = 0; i < commands.Length; i++)
        {
            string[] parts = commands[i].Split(':');
            if (parts[0].Equals("ifquest") && parts.Length == 2)
            {
                int quest = -1;
                if (int.TryParse(parts[1], out quest))
                {
                    return (questDataBase.IsQuestActiveOrComplete(quest));
                }
            }
            else
            if (parts[0].Equals("ifquestdone") && parts.Length == 2)
            {
                int quest = -1;
                if (int.TryParse(parts[1], out quest))
                {
                    return (questDataBase.IsQuestDone(quest));
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Shows one more character per step, from empty to the full string (text.Length + 1 steps),
    /// and starts the speech sound on each step. After a '&lt;' it skips the wait until two '&gt;'
    /// characters have appeared, so a tagged span is revealed without pauses. Example: for
    /// "&lt;b&gt;Hi&lt;/b&gt; there", every step from "&lt;" to "&lt;b&gt;Hi&lt;/b&gt;" runs
    /// without waiting, and " there" then appears one character per 0.01 s wait.
    /// </summary>
    IEnumerator LoadTextBySymbols(Text field, string text)
    {
        int symbols = text.Length;
        bool openTag = false;
        int openTagCount = 0;

        while (symbols >= 0)
        {
            field.text = text.Substring(0, text.Length - symbols);
            symbols--;
            FMODEventInstance_speech_sound.start();

            if(!openTag && field.text.Length>0)
            {
                if (field.text[field.text.Length - 1].Equals('<'))
                {
                    openTag = true;
                    openTagCount = 0;
                    continue;
                }
            }

            if(openTag && field.text.Length > 0)
            {
                if (field.text[field.text.Length - 1].Equals('>'))
                {
                    if (openTagCount >= 1)
                    {
                        openTag = false;
                    }
                    else
                        openTagCount++;
                }
            }

            if(!openTag)
                yield return new WaitForSeconds(0.01f);
        }
    }


    /// <summary>
    /// Reads the clicked option's command string; an opt outside 1-6 leaves it empty, so nothing
    /// matches. Commands run left to right as "name:arg1:arg2", and each sees the effects of the
    /// ones before it. Example: "addquest:5,move:3" adds quest 5 and then jumps to story 3. Names
    /// that match no branch are only logged.
    /// </summary>
    public void OptionClick(int opt)
    {
        if (currentStory == null)
            return;

        string command = string.Empty;
        switch (opt)
        {
            case 1: command = currentStory.option1command; break;
            case 2: command = currentStory.option2command; break;
            case 3: command = currentStory.option3command; break;
            case 4: command = currentStory.option4command; break;
            case 5: command = currentStory.option5command; break;
            case 6: command = currentStory.option6command; break;
        }

        string[] commands = command.Split(',');
        for (int i = 0; i < commands.Length; i++)
        {
            string[] parts = commands[i].Split(':');
            if (parts.Length>0)
            {
                Debug.Log("COMMAND:" + parts[0]);
                if (parts[0].Equals("move"))
                {
                    if (parts.Length>1)
                    {
                        Debug.Log("TO:" + parts[1]);
                        try
                        {
                            // A non-numeric target throws FormatException, which is caught, so
                            // both the jump and the world-object update are skipped. A numeric id
                            // with no matching story still changes curentStoryIndex, but
                            // LoadDialogue leaves the display as it was.
                            curentStoryIndex = int.Parse(parts[1]);
                            LoadDialogue(curentStoryIndex);

                            worldObject.parameters.intVarible01 = curentStoryIndex;
                        }
                        catch (FormatException)
                        {
                        }
                    }

                }
                else
                if (parts[0].Equals("exit"))
                {
                    // Commands after exit in the same string still run, after the panel has closed
                    // and the index has been reset to 1.
                    CloseDialogue();
                }
                else
                if (parts[0].Equals("nextstory"))
                {
                    if (parts.Length>1)
                    {
                        // Loads new data while keeping curentStoryIndex; the story on screen is
                        // not redrawn here, so the change shows at the next LoadDialogue.
                        currentQuestJson = parts[1];
                        dialogue1.LoadFromJson(parts[1]);

                        worldObject.parameters.stringVarible01 = parts[1];
                    }
                }
                else
                if (parts[0].Equals("addquest"))
                {
                    if (parts.Length>1)
                    {
                        // The quest id is passed as a string through SendMessage. An optional
                        // third part loads another dialogue JSON, and currentQuestJson is left
                        // unchanged.
                        recieverObject.SendMessage("AddQuest", parts[1]);

                        if (parts.Length > 2)
                            dialogue1.LoadFromJson(parts[2]);
                    }
                }
                else
                if (parts[0].Equals("questcomplete"))
                {
                    if (parts.Length > 1)
                    {
                        int id = 0;
                        // A questcomplete with a non-numeric id is ignored.
                        if (int.TryParse(parts[1], out id))
                        {
                            questDataBase.QuestComplete(id);
                        }
                    }
                }
                else
                if (parts[0].Equals("checkquest"))
                {
                    // Format is checkquest:questId:storyIfDoneOrComplete:storyElse, and all three
                    // must parse or nothing happens. Example: "checkquest:4:10:11" goes to story
                    // 10 if quest 4 is done or complete, otherwise to 11.
                    if (parts.Length > 3)
                    {
                        int id = 0;
                        int storyIdif = 0;
                        int storyIdelse = 0;

                        if (int.TryParse(parts[1], out id) && int.TryParse(parts[2], out storyIdif) && int.TryParse(parts[3], out storyIdelse) )
                        {
                            if (questDataBase.IsQuestDone(id) || questDataBase.IsQuestComplete(id))
                            {
                                curentStoryIndex = storyIdif;
                                LoadDialogue(storyIdif);
                            }
                            else
                            {
                                curentStoryIndex = storyIdelse;
                                LoadDialogue(storyIdelse);
                            }

                        }
                    }
                }
                else
                if (parts[0].Equals("checkquestdone"))
                {
                    // Same format as checkquest, but only IsQuestDone chooses the first story.
                    if (parts.Length > 3)
                    {
                        int id = 0;
                        int storyIdif = 0;
                        int storyIdelse = 0;

                        if (int.TryParse(parts[1], out id) && int.TryParse(parts[2], out storyIdif) && int.TryParse(parts[3], out storyIdelse))
                        {
                            if (questDataBase.IsQuestDone(id))
                            {
                                curentStoryIndex = storyIdif;
                                LoadDialogue(storyIdif);
                            }
                            else
                            {
                                curentStoryIndex = storyIdelse;
                                LoadDialogue(storyIdelse);
                            }

                        }
                    }
                }
                else
                if (parts[0].Equals("additem"))
                {
                    // Format is additem:itemId[:count]. count defaults to 1 when no count is
                    // given, but a count that fails to parse becomes 0, because TryParse writes 0
                    // to its out value on failure.
                    if (parts.Length>1)
                    {
                        int id = 0;
                        if (int.TryParse(parts[1], out id))
                        {
                            BIItem item = gameManager.objectsCollection.GetItemById(id);

                            int count = 1;
                            if (parts.Length > 2)
                                int.TryParse(parts[2], out count);
                            
                            // The looked-up item gets the requested count and full durability
                            // before it is passed to Additem.
                            item.count = count;
                            item.durabilityCurrent = item.durability;

                            gameManager.playerInventory.Additem(item);
                            
                            
                            // If item.count is still above zero after Additem, a pickable object
                            // carrying that count is spawned at the player's position.
                            if (item.count > 0)
                            {
                                if (item.worldRepresentationPrefab)
                                {
                                    GameObject instance = GameObject.Instantiate(item.worldRepresentationPrefab);
                                    instance.transform.position = gameManager.playerObjectTransform.position;
                                    CPickableItem pItem = instance.GetComponent<CPickableItem>();
                                    if (pItem)
                                    {
                                        pItem.item.CopyValuesFrom(item);
                                        pItem.itemId = item.id;
                                        pItem.itemCount = item.count;
                                    }
                                    else
                                        Debug.LogError("And we spawned not pickable item");
                                }
                                else
                                {
                                    Debug.LogError("And no prefab to spawn item");
                                }
                            }

                            // count is set back to the requested amount, so the reward window
                            // shows the full amount whatever Additem left in item.count.
                            item.count = count;
                            List<BIItem> rewardList = new List<BIItem>();
                            rewardList.Add(item);


                            gameManager.playerInventory.AddRewardAndShow(rewardList);


                        }
                    }
                }
                else
                if (parts[0].Equals("lockMove"))
                {
                    //need find all dialogues with specific moveto
                    int to = 0;
                    // lockMove:N disables, in every loaded story, each option whose command
                    // contains a move to N.
                    if (int.TryParse(parts[1], out to))
                    {
                        LockOptionsWithMoveTo(to);
                    }
                }
                else
                if (parts[0].Equals("hideObject"))
                {
                    int objectToDisableId = -1;
                    // Deactivates every questObjects entry with this id; entries with no world
                    // object are skipped.
                    if (int.TryParse(parts[1], out objectToDisableId))
                    {
                        foreach (CQuestDialogueInteractiveObject item in questObjects)
                        {
                            if (item.objectID == objectToDisableId)
                            {
                                if (item.worldObject)
                                    item.worldObject.SetActive(false);
                            }
                        }
                    }
                }
                else
                if (parts[0].Equals("showObject"))
                {
                    int objectToEnableId = 0;
                    // The reverse of hideObject: activates every matching entry that has a world
                    // object.
                    if (int.TryParse(parts[1], out objectToEnableId))
                    {
                        foreach (CQuestDialogueInteractiveObject item in questObjects)
                        {
                            if (item.objectID == objectToEnableId)
                            {
                                if (item.worldObject)
                                    item.worldObject.SetActive(true);
                            }
                        }
                    }
                }
                
            }
            
        }
        
    }

    
    /// <summary>
    /// For every loaded story and each of its six options, if any comma-separated part is exactly
    /// "move:lockId", the whole command becomes "disabled", and LoadDialogue then hides that
    /// option. Matching is by string, so "move:07" does not match lockId 7. Example: option2command
    /// "addquest:3,move:7" with lockId 7 becomes "disabled", so its addquest can no longer run
    /// either.
    /// </summary>
    public void LockOptionsWithMoveTo(int lockId)
    {
        if (dialogue1.quest!=null)
        {
            foreach (JSONQuestDataItem item in dialogue1.quest.stories)
            {
                //option1
                string[] commands = item.option1command.Split(',');
                foreach (string command in commands)
                {
                    string[] smallParts = command.Split(':');
                    if (smallParts[0] == "move")
                    {
                        if (smallParts[1] == lockId.ToString())
                        {
                            item.option1command = "disabled";
                            break;
                        }
                    }
                }

                commands = item.option2command.Split(',');
                foreach (string command in commands)
                {
                    string[] smallParts = command.Split(':');
                    if (smallParts[0] == "move")
                    {
                        if (smallParts[1] == lockId.ToString())
                        {
                            item.option2command = "disabled";
                            break;
                        }
                    }
                }

                commands = item.option3command.Split(',');
                foreach (string command in commands)
                {
                    string[] smallParts = command.Split(':');
                    if (smallParts[0] == "move")
                    {
                        if (smallParts[1] == lockId.ToString())
                        {
                            item.option3command = "disabled";
                            break;
                        }
                    }
                }

                commands = item.option4command.Split(',');
                foreach (string command in commands)
                {
                    string[] smallParts = command.Split(':');
                    if (smallParts[0] == "move")
                    {
                        if (smallParts[1] == lockId.ToString())
                        {
                            item.option4command = "disabled";
                            break;
                        }
                    }
                }

                commands = item.option5command.Split(',');
                foreach (string command in commands)
                {
                    string[] smallParts = command.Split(':');
                    if (smallParts[0] == "move")
                    {
                        if (smallParts[1] == lockId.ToString())
                        {
                            item.option5command = "disabled";
                            break;
                        }
                    }
                }

                commands = item.option6command.Split(',');
                foreach (string command in commands)
                {
                    string[] smallParts = command.Split(':');
                    if (smallParts[0] == "move")
                    {
                        if (smallParts[1] == lockId.ToString())
                        {
                            item.option6command = "disabled";
                            break;
                        }
                    }
                }
            }
        }
    }

    public void AnalyzeOption(int option)
    {
    }

    /// <summary>
    /// Only closes; the return to story 1 happens inside CloseDialogue.
    /// </summary>
    public void DropCurrentDialogueToStart()
    {
        CloseDialogue();
    }

}

/// <summary>
/// Links an id used by showObject and hideObject commands to a scene object.
/// </summary>
[System.Serializable]
public class CQuestDialogueInteractiveObject
{
    public int objectID;
    public string description;
    public GameObject worldObject;
}
