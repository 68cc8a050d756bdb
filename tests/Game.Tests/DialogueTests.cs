/*
 * Drive dialogue through a built level. Helpers create the GUIManager's chatter box prefabs and
 * banter box, the HUD chat bubble prefab and an NPC with a knot near a PlayerRig player. Input is
 * given as taps of named actions on Rewired player 0, followed by runs of 0.02-second frames. The
 * tests check talking, the chat bubble, heard knots surviving a save and reload, progress flags
 * copied into story variables, boss banter from an animation cue, and cutscenes played and
 * skipped. In this setup a box shows the knot's name as its body text, which the asserts rely on.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueTests : GameTest
{
    const string GreeterKnot = "NPC_ShellfishGreeter";

    /// <summary>
    /// Every input in these tests goes through this first Rewired player.
    /// </summary>
    static Rewired.Player Pad => Rewired.ReInput.players.GetPlayer(0);
    static DialogueManager Dialogue => GUIManager.instance.dialogue;

    // The GUIManager prefab's dialogue parts: the chatter box prefabs for each side and the banter subtitle box.
    internal static void DialogueBoxes()
    {
        // Both chatter boxes are prefabs with destroyOnFinish set, so a finished conversation
        // destroys its box instance.
        Dialogue.dialogueBoxPrefab = Box("DialogueBox", true);
        Dialogue.dialogueBoxPrefabLEFT = Box("DialogueBoxLEFT", true);
        // The banter box is a scene object under the DialogueManager. It advances by itself, with
        // no confirm press, and puts the speaker in front of its text, as in "Kril:
        // Nephro_BanterGrab". It stays hidden until banter is queued.
        Dialogue.banterDialogueBox = Box("BanterBox", false);
        Dialogue.banterDialogueBox.includeSpeakerInSubtitle = true;
        Dialogue.banterDialogueBox.progressedByPlayer = false;
        Dialogue.banterDialogueBox.progressAutomatically = true;
        Dialogue.banterDialogueBox.gameObject.SetActive(false);
    }

    static DialogueBox Box(string name, bool prefab)
    {
        var go = new GameObject(name);
        // The box stays inactive while it is filled and then made a prefab or parented; it is
        // activated only after that.
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        var box = go.AddComponent<DialogueBox>();
        box.progressedByPlayer = true;
        box.destroyOnFinish = prefab;
        Program.Fill(go);
        if (prefab) EngineLoop.MakePrefab(go);
        else go.transform.SetParent(Dialogue.transform, false);
        go.SetActive(true);
        return box;
    }

    // The HUD's chat bubble prefab that GlobalSettings names: one look with its colour.
    static void ChatBubblePrefab()
    {
        var go = new GameObject("ChatBubble");
        go.SetActive(false);
        var bubble = go.AddComponent<ChatBubble>();
        bubble.rect = go.AddComponent<RectTransform>();
        bubble.bubble = go.AddComponent<Image>();
        // The bubble has a single look, "Talk", with one matching colour, white.
        bubble.visuals = new List<GameObject> { InLevel.Part(go, "Talk") };
        bubble.colors = new List<Color> { Color.white };
        EngineLoop.MakePrefab(go);
        GlobalSettings.settings.chatBubble = bubble;
    }

    // A talking NPC of the level, two steps in front of the player, with its knot.
    static NPC Npc(string knot)
    {
        var go = new GameObject("Greeter");
        go.SetActive(false);
        go.AddComponent<CapsuleCollider>();
        var view = InLevel.Part(go, "View");
        view.AddComponent<Animator>();
        view.AddComponent<EntityView>();
        var npc = go.AddComponent<NPC>();
        npc.speakerID = "Greeter";
        // The knot is put into the NPC's dialogueIndex field through InLevel.Serialized.
        InLevel.Serialized(npc, "dialogueIndex", knot);
        Program.Fill(go);
        go.transform.position = new Vector3(0, 0, 2);
        go.SetActive(true);
        return npc;
    }

    // The player beside a talking NPC, with the reach of its grab radius as the player prefab holds it.
    static NPC TalkRig()
    {
        var player = PlayerRig.Build();
        // A trigger sphere of radius 3 on the grab-radius object is the reach through which the
        // player finds the NPC as its interactable entity.
        var reach = player.grabRadius.gameObject.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 3;
        DialogueBoxes();
        ChatBubblePrefab();
        var npc = Npc(GreeterKnot);
        // Ten frames run so that contacts and startup settle before a test asserts the
        // interactable.
        EngineLoop.Frames(10, 0.02f);
        return npc;
    }

    // Interact beside the NPC, then confirm its line.
    static void Talk()
    {
        // Five frames after Interact let the box open; the 80 frames after UIConfirm give it time
        // to finish and close.
        Pad.Tap("Interact");
        EngineLoop.Frames(5, 0.02f);
        Pad.Tap("UIConfirm");
        EngineLoop.Frames(80, 0.02f);
    }

    [Fact]
    public void TalkingToAnNpcShowsItsKnotLineInTheBoxUntilConfirmed()
    {
        var npc = TalkRig();
        Assert.Same(npc, Player.singlePlayer.interactableEntity);

        Pad.Tap("Interact");
        EngineLoop.Frames(5, 0.02f);

        var box = Dialogue.currentDialogueBox;
        Assert.True(Dialogue.playingDialogue);
        Assert.True(box.gameObject.activeInHierarchy);
        Assert.Equal(GreeterKnot, box.bodyText.text);
        // The speaker name shown is "Kril", not the NPC's speakerID "Greeter".
        Assert.Equal("Kril", box.headerText.text);
        Assert.Equal("Kril", Dialogue.nameLeft.text);

        Pad.Tap("UIConfirm");
        EngineLoop.Frames(80, 0.02f);

        Assert.False(Dialogue.playingDialogue);
        // Unity's overloaded == makes a destroyed box compare equal to null, which Assert.Null
        // would not detect.
        Assert.True(box == null);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void NpcWithAnUnheardKnotShowsItsChatBubbleUntilTalkedTo()
    {
        var npc = TalkRig();
        var bubble = GUIManager.instance.HUD.npcChatBubblesTF.GetComponentInChildren<ChatBubble>(true);
        Assert.True(npc.interactable);
        // An NPC with an unheard knot must be interactable and show its chat bubble; after
        // talking, the knot is heard and the bubble is hidden, but the NPC stays interactable.
        Assert.True(npc.dialogueHasUnseenContent);
        Assert.True(bubble.gameObject.activeSelf);

        Talk();

        Assert.True(Dialogue.SeenKnot(GreeterKnot));
        Assert.False(npc.dialogueHasUnseenContent);
        Assert.True(npc.interactable);
        Assert.False(bubble.gameObject.activeSelf);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void HeardKnotsAreStillHeardAfterSavingAndLoadingTheFile()
    {
        TalkRig();
        Talk();
        GameManager.instance.SetSaveSlot(0);
        GameManager.instance.ForceSave(false);

        // After the reset and a fresh boot, the knot is not yet heard. That shows the restored
        // state comes from the loaded file rather than from memory left over from before.
        EngineLoop.Reset();
        InLevel.Boot();
        Assert.False(Dialogue.SeenKnot(GreeterKnot));
        var file = SaveData.instance.LoadFromFile(Path.Combine(Application.persistentDataPath, "Save1/SaveFile_0.CRAB"));
        GameManager.instance.SetActiveCrabfile(file);
        GameManager.instance.InitSaveFile();

        Assert.True(Dialogue.SeenKnot(GreeterKnot));
        // A knot that was never played must stay unheard after loading, so only heard knots are
        // restored.
        Assert.False(Dialogue.SeenKnot("GotCrabFork"));
    }

    [Fact]
    public void ProgressCheckCopiesTheSavesFlagsIntoTheStoryVariables()
    {
        InLevel.Boot();
        // The story variable starts false; unlocking the save's flag changes it only once
        // CheckProgress runs.
        Assert.Equal(false, DialogueManager.story.variablesState["GotFirstShell"]);

        CrabFile.current.progressData[ProgressData.ShallowsProgress.GotFirstShell].unlocked = true;
        GameManager.events.CheckProgress();

        Assert.Equal(true, DialogueManager.story.variablesState["GotFirstShell"]);
        // An unrelated flag, NephroDefeated, stays false, so the copy is per flag and does not set
        // everything true.
        Assert.Equal(false, DialogueManager.story.variablesState["NephroDefeated"]);
    }

    [Fact]
    public void BossAnimationCueQueuesItsBanterIntoTheSubtitleBox()
    {
        PlayerRig.Build();
        DialogueBoxes();
        var boss = InLevel.Enemy(Character.CHARACTERWEIGHT.Large);
        // The boss is switched off while BossBanter is added and given its entries, then switched
        // back on.
        boss.gameObject.SetActive(false);
        var banter = boss.gameObject.AddComponent<BossBanter>();
        banter.entries = new List<BossBanter.BossBanterEntry>
        {
            new BossBanter.BossBanterEntry { name = "Grab", dialogueIndex = "Nephro_BanterGrab", playOnAnimationTrigger = 1 },
        };
        boss.gameObject.SetActive(true);
        EngineLoop.Frames(5, 0.02f);

        boss.GetComponentInChildren<EnemyView>().AnimationTrigger(1);
        EngineLoop.Frames(2, 0.02f);

        var box = Dialogue.banterDialogueBox;
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Kril: Nephro_BanterGrab", box.bodyText.text);

        // Twenty more frames, 0.4 seconds, with no input must be enough for the banter to advance
        // by itself and hide the box.
        EngineLoop.Frames(20, 0.02f);
        Assert.False(box.gameObject.activeSelf);
        Assert.False(Dialogue.conversationActive);
        Assert.Empty(PlayerRig.exceptions);
    }

    // A level's cutscene: its trigger around the player's spot, its content and the scene it plays.
    static CutsceneContent Cutscene(Player player, string scene)
    {
        // The cutscene box is a scene object that stays hidden until a cutscene shows it.
        Dialogue.cutsceneDialogueBox = Box("CutsceneBox", false);
        Dialogue.cutsceneDialogueBox.gameObject.SetActive(false);
        var cutscene = new GameObject("Cutscene");
        cutscene.SetActive(false);
        var content = cutscene.AddComponent<CutsceneContent>();
        content.content = InLevel.Part(cutscene, "Content");
        content.scenes = new[] { scene };
        var area = cutscene.AddComponent<BoxCollider>();
        area.isTrigger = true;
        // The 4-unit trigger box is centred on the player's position, so the player is already
        // inside it when the cutscene object is activated.
        area.size = new Vector3(4, 4, 4);
        var trigger = cutscene.AddComponent<CutsceneTrigger>();
        // Entering the trigger must set SawIntroCutscene in the current save's progress.
        trigger.setProgressBoolTrue = true;
        trigger.progressChoice = new ProgressReaderBase.ChoiceEnum { shallowsChoice = ProgressData.ShallowsProgress.SawIntroCutscene };
        cutscene.transform.position = player.transform.position;
        return content;
    }

    [Fact]
    public void StepIntoACutsceneTriggerPlaysItsSceneAndSetsItsFlag()
    {
        var player = PlayerRig.Build();
        DialogueBoxes();
        var content = Cutscene(player, "Slurry_boat_cutscene");
        content.gameObject.SetActive(true);
        EngineLoop.Frames(5, 0.02f);

        var box = Dialogue.cutsceneDialogueBox;
        Assert.True(Dialogue.playingCutscene);
        Assert.True(content.content.activeSelf);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Slurry_boat_cutscene", box.bodyText.text);
        Assert.True(CrabFile.current.progressData[ProgressData.ShallowsProgress.SawIntroCutscene].unlocked);

        Pad.Tap("UIConfirm");
        EngineLoop.Frames(20, 0.02f);

        Assert.False(Dialogue.playingCutscene);
        Assert.False(content.content.activeSelf);
        Assert.False(box.gameObject.activeSelf);
        Assert.True(Dialogue.SeenKnot("Slurry_boat_cutscene"));
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void PauseTwiceDuringACutsceneSkipsItBehindTheFade()
    {
        var player = PlayerRig.Build();
        DialogueBoxes();
        // Past the first four seconds of play, when a first press would skip at once.
        EngineLoop.Frames(250, 0.02f);
        var content = Cutscene(player, "Slurry_boat_cutscene");
        content.gameObject.SetActive(true);
        EngineLoop.Frames(5, 0.02f);
        var skipButton = Dialogue.transform.Find("skipButton").gameObject;
        Assert.True(Dialogue.playingCutscene);

        // The first Pause only shows the skip button while the cutscene keeps playing. The second
        // Pause skips it, and 150 frames, 3 seconds, let the fade finish, so no loading is still
        // in progress at the end.
        Pad.Tap("Pause");
        EngineLoop.Frames(5, 0.02f);
        Assert.True(skipButton.activeSelf);
        Assert.True(Dialogue.playingCutscene);
        Pad.Tap("Pause");
        EngineLoop.Frames(150, 0.02f);

        Assert.False(Dialogue.playingCutscene);
        Assert.False(content.content.activeSelf);
        Assert.False(Dialogue.cutsceneDialogueBox.gameObject.activeSelf);
        Assert.False(GUIManager.instance.IsLoading());
        Assert.Empty(PlayerRig.exceptions);
    }
}
