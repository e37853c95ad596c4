/*
 * Checks the rules and edge cases beneath the jobs, grouped by the scene part they exercise:
 * schedule indexing and singletons of the flow, question rounds and mask selection in the shop,
 * slot handling of the jigsaw, subgroup lookup of the memory view, music and one-shot sounds,
 * light blends, and the black fader with its group switch. Several tests change scene data first,
 * such as the schedule, a customer's rounds or a memory's subgroups, and then check that the game
 * still runs. Others call manager methods directly instead of clicking, so they can reach states
 * at exact moments.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on, part by part.</summary>
public class RuleTests : GameTest
{
    // ---------- FlowManager ----------

    [Fact]
    public void Flow_DayAndSlotFollowTheScheduleIndex()
    {
        Do("click StartButton");
        // Three customers make a day: index 4 gives day 4 / 3 + 1 = 2 and slot 4 % 3 = 1, Noon.
        // Index 5, the sixth customer, is the last of the schedule and also the last result.
        for (int i = 0; i < 4; i++) scene.flow.NextCustomer();
        Assert.Equal(2, scene.flow.CurrentDay);
        Assert.Equal(FlowManager.DaySlot.Noon, scene.flow.CurrentSlot);
        Assert.Same(scene.customers[4], scene.flow.currentCustomer);
        Assert.False(scene.flow.IsFinalCustomer);
        scene.flow.NextCustomer();
        Assert.True(scene.flow.IsFinalCustomer);
        Assert.True(scene.flow.IsFinalResult);
    }

    [Fact]
    public void Flow_EmptyScheduleStartsNoCustomer()
    {
        // With no customers scheduled, the start click opens no shop and sets no current customer.
        scene.flow.schedule = new CustomerData[0];
        Do("click StartButton");
        Assert.False(scene.flow.shopGroup.activeSelf);
        Assert.Null(scene.flow.currentCustomer);
    }

    [Fact]
    public void Flow_SingletonsKeepTheFirstInstance()
    {
        var flow2 = new GameObject("FlowManager2").AddComponent<FlowManager>();
        var score2 = new GameObject("ScoreManager2").AddComponent<ScoreManager>();
        var audio2 = new GameObject("AudioManager2").AddComponent<AudioManager>();
        // One frame lets the duplicates run their startup. The == null checks follow Unity's rule
        // that a destroyed object equals null, so they pass only if all three duplicates were
        // destroyed and the first instances kept.
        Commands.Frames(Commands.FrameTime);
        Assert.Same(scene.flow, FlowManager.instance);
        Assert.Same(scene.audio, AudioManager.Instance);
        Assert.True(ScoreManager.instance != score2);
        Assert.True(flow2 == null && score2 == null && audio2 == null);
    }

    // ---------- ShopGameManager ----------

    [Fact]
    public void Shop_CustomerWithFewerThanThreeRoundsShowsNoQuestions()
    {
        var ada = scene.customers[0];
        var rounds = ada.rounds;
        ada.rounds = rounds.Take(2).ToArray();
        Do("click StartButton");
        // With only two rounds the first question button stays at scale 0, so no question is
        // offered.
        Assert.Equal(0f, Obj("QuestionButton(Clone)#1").transform.localScale.x);

        ada.rounds = rounds;
        // Restoring the rounds and calling OnIntroFinished again brings the buttons in within a
        // second.
        scene.shop.OnIntroFinished();   // 出错后不会卡在过渡中
        Commands.Frames(1f);
        Assert.Equal(1f, Obj("QuestionButton(Clone)#1").transform.localScale.x, 1);
    }

    [Fact]
    public void Shop_OnlyOneAnswerScoresARoundAndNoneWhileButtonsMove()
    {
        Do("click StartButton");
        // The first AskQuestion of round one scores 5 and the second one in that round adds
        // nothing. Right afterwards the next round is still coming in, so AskQuestion(2) is
        // ignored until a second has passed, and then it adds 1.
        scene.shop.AskQuestion(0);
        scene.shop.AskQuestion(1);
        Assert.Equal(5, Score);
        Commands.Frames(0.1f);   // 下一轮的按钮还在动
        scene.shop.AskQuestion(2);
        Assert.Equal(5, Score);
        Commands.Frames(1f);
        scene.shop.AskQuestion(2);
        Assert.Equal(6, Score);
    }

    [Fact]
    public void Shop_QuestionWithoutBlockScoresNothingAndStaysOnTheRound()
    {
        // An empty blockName makes the first button score nothing and keeps the round, while the
        // second button still scores 3 and moves on.
        scene.customers[0].rounds[0].questions[0].blockName = "";
        Do("click StartButton", "click QuestionButton(Clone)#1");
        Assert.Equal(0, Score);
        Assert.Equal("Where are you going?", Get<TMP_Text>("Label#1").text);
        Do("click QuestionButton(Clone)#2");
        Assert.Equal(3, Score);
        Assert.Equal("What do you fear?", Get<TMP_Text>("Label#1").text);
    }

    [Fact]
    public void Shop_NewCustomerClearsTheMaskSelection()
    {
        Do("click StartButton");
        // Serving a customer clears both the highlight and selectedMask, and selection stays
        // locked until the new customer's questions are answered.
        ServeCustomer("Fox");
        Assert.False(Get<ShopMaskSelectable>("Mask_Fox").highlight.activeSelf);
        Assert.Null(scene.flow.selectedMask);
        Do("click Mask_Owl");
        Assert.Null(scene.flow.selectedMask);
    }

    // ---------- JigsawManager ----------

    [Fact]
    public void Jigsaw_FullGridWithAWrongPieceIsNotComplete()
    {
        Do("click StartButton");
        AnswerAll();
        // Piece_1 and Piece_0 are swapped between the first two slots, so every slot holds a piece
        // yet the puzzle stays unsolved.
        Do("click GoMemoryButton", "click CloseButton", "drag Piece_1 Slot_0", "drag Piece_0 Slot_1");
        for (int i = 2; i < 9; i++) Do($"drag Piece_{i} Slot_{i}");
        var jigsaw = Object.FindObjectOfType<JigsawManager>(false);
        Assert.False(jigsaw.completionPanelInstance.activeSelf);

        // Moving Piece_1 to Slot_1 also empties Slot_0, which it leaves behind.
        Do("drag Piece_1 Slot_1");   // 占着的 Piece_0 被送回原位
        Assert.Same(Obj("Pieces").transform, Obj("Piece_0").transform.parent);
        Assert.Null(jigsaw.slots[0].placedPiece);
        Do("drag Piece_0 Slot_0");
        Assert.True(jigsaw.completionPanelInstance.activeSelf);
    }

    // ---------- MemoryGroupManager ----------

    [Fact]
    public void Memory_ShowsOnlyTheCustomersSubGroup()
    {
        Do("click StartButton");
        // Serving Ada moves the flow to Bram, whose memory is Memory_Street and whose clue popup
        // shows his own clue.
        ServeCustomer("Owl");
        AnswerAll();
        Do("click GoMemoryButton");
        Assert.True(Obj("Memory_Street").activeSelf);
        Assert.False(Obj("Memory_Home").activeSelf);
        Assert.Equal("Bram's clue 2", Get<TMP_Text>("ClueTitle").text);
    }

    [Fact]
    public void Memory_NoMatchingSubGroupShowsNothing()
    {
        var mm = scene.flow.memoryGroup.GetComponent<MemoryGroupManager>();
        // Dropping the first subgroup entry leaves Ada without a match: no memory shows and no
        // jigsaw is spawned.
        mm.subGroups = mm.subGroups.Skip(1).ToArray();
        Do("click StartButton");
        AnswerAll();
        Do("click GoMemoryButton");
        Assert.False(Obj("Memory_Street").activeSelf);
        Assert.False(Obj("Memory_Forest").activeSelf);
        Assert.Null(Obj("JigsawPanel(Clone)"));
    }

    // ---------- AudioManager ----------

    [Fact]
    public void Audio_SameMusicKeepsPlayingAndCooldownIsPerSound()
    {
        var audio = scene.audio;
        var playing = new[] { audio.bgmA, audio.bgmB }.Single(a => a.isPlaying);
        // Asking for the music that is already playing keeps the same source at 0.7 and starts no
        // second one.
        audio.PlayBgm(BgmType.MainMenu);
        Commands.Frames(Commands.FrameTime);
        Assert.Equal(0.7f, playing.volume);
        Assert.Single(new[] { audio.bgmA, audio.bgmB }, a => a.isPlaying);

        // A hover just before a click is not blocked, because each sound has its own cooldown, and
        // the list holds exactly these two clips.
        audio.PlaySfx(SfxId.MaskHover);
        audio.PlaySfx(SfxId.MaskClick);
        Assert.Equal(new[] { "sfx_mask_hover", "sfx_mask_click" }, audio.sfx.oneShots.Select(c => c.name));
    }

    // ---------- DayPhaseLight ----------

    [Fact]
    public void Light_InterruptedBlendEndsOnTheLastPhase()
    {
        var day = scene.flow.dayLight;
        day.SetPhaseSmooth(DayPhaseLight.Phase.Morning);
        Commands.Frames(0.2f);
        // Switching to Noon 0.2 s into the Morning blend ends on Noon alone: global light 1.4,
        // NoonLamp 1.0 and no earlier rig left on.
        day.SetPhaseSmooth(DayPhaseLight.Phase.Noon);
        Commands.Frames(1f);
        Assert.Equal(1.4f, scene.globalLight.intensity);
        Assert.True(Obj("NoonRig").activeSelf);
        Assert.False(Obj("MorningRig").activeSelf || Obj("MainMenuRig").activeSelf);
        Assert.Equal(1.0f, Get<Light2D>("NoonLamp").intensity, 3);

        // With transitionTime at 0 the change takes effect inside SetPhaseSmooth itself, with no
        // frames run.
        day.transitionTime = 0f;
        day.SetPhaseSmooth(DayPhaseLight.Phase.Night);
        Assert.Equal(0.5f, scene.globalLight.intensity);
        Assert.True(Obj("NightRig").activeSelf && !Obj("NoonRig").activeSelf);
    }

    // ---------- ScreenFader, GroupBlackTransition ----------

    [Fact]
    public void Fader_KillDuringFadeInGivesClicksBack()
    {
        var fader = scene.blackTransition.fader;
        var black = Get<CanvasGroup>("ScreenFader");
        fader.FadeToBlack();
        Commands.Frames(0.3f);
        fader.FadeFromBlack();
        Commands.Frames(0.1f);
        // Killing the fade 0.1 s into FadeFromBlack jumps straight to clear and stops blocking
        // clicks, so the UI does not stay unclickable.
        fader.Kill();
        Assert.Equal(0f, black.alpha);
        Assert.False(black.blocksRaycasts);
    }

    [Fact]
    public void Black_InterruptedSwitchNeverRunsItsCallback()
    {
        var a = scene.flow.mainMenuGroup;
        var b = scene.flow.endGroup;
        var c = scene.flow.resultGroup;
        bool bDone = false, cDone = false;
        scene.blackTransition.SetInitial(a);
        scene.blackTransition.SwitchTo(b, () => bDone = true);
        Commands.Frames(0.1f);
        // A second SwitchTo 0.1 s into the first, before its callback has run, replaces it: only
        // c's callback runs and only c stays shown.
        scene.blackTransition.SwitchTo(c, () => cDone = true);
        Commands.Frames(1f);
        Assert.False(bDone);
        Assert.True(cDone);
        Assert.False(a.activeSelf || b.activeSelf);
        Assert.True(c.activeSelf);
    }
}
