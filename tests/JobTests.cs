/*
 * Plays the example scene through each job of the game with the base class's helpers: Do runs text
 * commands such as click, hover, drag, scroll, key and rclick on named objects, while
 * PointerDispatcher and Commands.Frames are called directly where a test needs a single pointer
 * event or an exact amount of simulated time. Most tests begin with the StartButton click and move
 * the flow on with AnswerAll and ServeCustomer, then check UI objects, the score and fields of
 * scene. Numbers are traced from one step to the next, so a test often depends on the exact order
 * of its commands.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of the game, played on the example's scene.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_StartGameFromMainMenu()
    {
        Do("hover StartButton");
        Assert.True(Obj("StartButton").transform.localScale.x > 1.05f);
        Do("leave StartButton");
        Assert.Equal(1f, Obj("StartButton").transform.localScale.x, 3);
        // The click goes through PointerDispatcher instead of Do so the test controls time itself:
        // the menu must still be on 0.1 s in and gone by 0.3 s, which brackets when the group
        // switch happens.
        PointerDispatcher.Click(Obj("StartButton"));
        Commands.Frames(0.1f);
        Assert.True(scene.flow.mainMenuGroup.activeSelf);   // 还在 punch
        Commands.Frames(0.2f);
        Assert.False(scene.flow.mainMenuGroup.activeSelf);
        Assert.True(scene.flow.clockRoot.activeSelf);
        // A fresh game starts at zero score with the first entry of scene.customers as the current
        // customer.
        Assert.Equal(0, Score);
        Assert.True(scene.flow.shopGroup.activeSelf);
        Assert.Same(scene.customers[0], scene.flow.currentCustomer);
    }

    [Fact]
    public void Job02_QuestionACustomer()
    {
        Do("click StartButton");
        Assert.Equal("Ada", Get<TMP_Text>("CustomerName").text);
        Assert.Contains("Ada steps in", Get<TMP_Text>("CustomerIntro").text);
        Assert.Equal("ada_calm", Get<SpriteRenderer>("Portrait").sprite.name);
        Assert.Equal("Where are you going?", Get<TMP_Text>("Label#1").text);
        // Question buttons are checked by their scale: 1 means the button is shown, and RuleTests
        // expects 0 when a round cannot be shown.
        Assert.Equal(1f, Obj("QuestionButton(Clone)#3").transform.localScale.x, 1);

        PointerDispatcher.Click(Obj("QuestionButton(Clone)#2"));
        PointerDispatcher.Click(Obj("QuestionButton(Clone)#1"));   // 同一轮第二次点击不算
        // The 2 s of frames let the next round come in; only then does Label#1 show the second
        // round's first question, after #2 alone has scored 3.
        Commands.Frames(2f);
        Assert.Equal(3, Score);
        Assert.Equal("ada_calm", Get<SpriteRenderer>("Portrait").sprite.name);
        Assert.Equal("What do you fear?", Get<TMP_Text>("Label#1").text);

        // Rounds two and three add 6 more for 9 in all, and the first answer of round two turns
        // the portrait to ada_happy.
        Do("click QuestionButton(Clone)#1");
        Assert.Equal("ada_happy", Get<SpriteRenderer>("Portrait").sprite.name);
        Do("click QuestionButton(Clone)#3");
        Assert.Equal(9, Score);
        // Answering the last round swaps the question panel for the stage choice panel and unlocks
        // mask selection.
        Assert.False(scene.shop.questionPanelRoot.activeSelf);
        Assert.True(scene.shop.stageChoicePanel.activeSelf);
        Assert.True(scene.flow.canSelectMask);
    }

    [Fact]
    public void Job03_PickAMask()
    {
        Do("click StartButton", "hover Mask_Owl");
        var tooltip = Obj("MaskTooltip");
        Assert.True(tooltip.activeSelf);
        Assert.Equal("Owl Mask", Get<TMP_Text>("TooltipLabel").text);
        // The tooltip sits 30 units to the right of the hovered mask.
        Assert.Equal(Obj("Mask_Owl").transform.position.x + 30f, tooltip.transform.position.x, 1);
        Do("leave Mask_Owl");
        Assert.False(tooltip.activeSelf);

        Do("click Mask_Fox");
        Assert.Null(scene.flow.selectedMask);   // 问完之前不能选
        AnswerAll();
        // GoCraftButton with no mask chosen keeps the shop open.
        Do("click GoCraftButton");
        Assert.True(scene.flow.shopGroup.activeSelf);
        Do("click Mask_Fox");
        // Mask_Fox is the first entry of scene.masks, and going to the craft stage with it adds
        // 40, so Fox is a matching mask for Ada.
        Assert.Same(scene.masks[0], scene.flow.selectedMask);
        Assert.True(Get<ShopMaskSelectable>("Mask_Fox").highlight.activeSelf);
        int before = Score;
        Do("click GoCraftButton");
        Assert.Equal(before + 40, Score);
        Assert.True(scene.flow.craftGroup.activeSelf);
    }

    [Fact]
    public void Job04_LookIntoAMemory()
    {
        Do("click StartButton");
        AnswerAll();
        Do("click GoMemoryButton");
        // Only the current customer's subgroup is shown, and the clue popup opens at once with her
        // second clue while HomeItem1 and HomeItem2 are already lit.
        Assert.True(Obj("Memory_Home").activeSelf);
        Assert.False(Obj("Memory_Street").activeSelf);
        Assert.False(Obj("Memory_Forest").activeSelf);
        Assert.Equal(1f, Get<CanvasGroup>("HomeItem1").alpha);
        Assert.Equal(1f, Get<CanvasGroup>("HomeItem2").alpha);
        Assert.True(Obj("CluePopup").activeSelf);
        Assert.Equal("Ada's clue 2", Get<TMP_Text>("ClueTitle").text);
        Do("click CloseButton");
        Assert.False(Obj("CluePopup").activeSelf);
        // BackButton returns from the memory group to the shop.
        Do("click BackButton");
        Assert.True(scene.flow.shopGroup.activeSelf);
        Assert.False(scene.flow.memoryGroup.activeSelf);
    }

    [Fact]
    public void Job05_PlayTheMemoryMiniGame()
    {
        Do("click StartButton");
        AnswerAll();
        Do("click GoMemoryButton", "click CloseButton");
        // After the popup closes a cloned jigsaw panel is present, and HomeItem3 stays hidden at
        // alpha 0 until the puzzle is done.
        Assert.NotNull(Obj("JigsawPanel(Clone)"));
        Assert.Equal(0f, Get<CanvasGroup>("HomeItem3").alpha);
        // Dropping each Piece_i on Slot_i is the solved layout; ContinueButton then removes the
        // cloned panel, lights HomeItem3 and moves the clue title on to clue 3.
        for (int i = 0; i < 9; i++) Do($"drag Piece_{i} Slot_{i}");
        Do("click ContinueButton");
        Assert.Null(Obj("JigsawPanel(Clone)"));
        Assert.Equal(1f, Get<CanvasGroup>("HomeItem3").alpha);
        Assert.Equal("Ada's clue 3", Get<TMP_Text>("ClueTitle").text);
    }

    [Fact]
    public void Job06_SolveTheJigsaw()
    {
        Do("click StartButton");
        AnswerAll();
        Do("click GoMemoryButton");
        var jigsaw = Object.FindObjectOfType<JigsawManager>(false);
        int fired = 0;
        // The listener counts completions so the test can tell that finishing and then closing the
        // panel fire the event once.
        jigsaw.onPuzzleCompleted.AddListener(() => fired++);
        // Pieces are 300-pixel cells with rows counted from the top of the image: piece i has x =
        // 300 × (i % 3) and y = 600 − 300 × (i / 3), so Piece_0 gives (0, 600) and Piece_7, row 2
        // and column 1, gives (300, 0).
        var top = Get<Image>("Piece_0").sprite.rect;
        Assert.Equal(new Rect(0, 600, 300, 300), top);   // 第一行从图片顶部切
        Assert.Equal(new Rect(300, 0, 300, 300), Get<Image>("Piece_7").sprite.rect);

        var start = Obj("Piece_0").transform.position;
        // A drop away from any slot sends the piece back to the exact position it started from.
        Do("drag Piece_0 100 100");
        Assert.Equal(start, Obj("Piece_0").transform.position);
        Do("drag Piece_0 Slot_0");
        Assert.Equal(Obj("Slot_0").transform.position, Obj("Piece_0").transform.position);
        Do("click Piece_0");   // 只点不拖，仍占着槽位

        // Placing the other eight pieces completes the puzzle, which shows that the click left
        // Piece_0 in Slot_0.
        for (int i = 1; i < 9; i++) Do($"drag Piece_{i} Slot_{i}");
        Assert.True(jigsaw.completionPanelInstance.activeSelf);
        Assert.Equal(1, fired);
        Do("drag Piece_4 100 100");
        Assert.Same(Obj("Slot_4").transform, Obj("Piece_4").transform.parent);   // 完成后锁住
        Do("click ClosePanelButton");
        Assert.False(jigsaw.completionPanelInstance.activeSelf);
        // Closing the panel fires no second completion.
        Assert.Equal(1, fired);
    }

    [Fact]
    public void Job07_DecorateTheMask()
    {
        Do("click StartButton");
        ServeCustomer("Owl");   // Ada 的面具不一定要对
        // Serving Ada moves the shop on to the next customer, whose calm portrait is bram_calm.
        Assert.Equal("bram_calm", Get<SpriteRenderer>("Portrait").sprite.name);
        AnswerAll();
        Do("click Mask_Cat", "click GoCraftButton");
        // The chosen Cat mask becomes the base sprite of the craft stage.
        Assert.Equal("mask_cat", Get<Image>("MaskBase").sprite.name);

        // Star is dropped on the mask and Heart far outside it, so only the star leaves a sticker
        // in StickerLayer, at its drop point and at scale 1.
        Do("drag Sticker_Star 900 600", "drag Sticker_Heart 100 100");
        var layer = Obj("StickerLayer").transform;
        Assert.Equal(1, layer.childCount);
        var sticker = layer.GetChild(0);
        Assert.Equal("sticker_star", sticker.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector3(900, 600, 0), sticker.position);
        Assert.Equal(1f, sticker.localScale.x, 2);

        // A drag to (1900, 1000) is held back so the sticker stops at (1120, 750).
        Do("drag PlacedSticker(Clone) 1900 1000");
        Assert.Equal(new Vector3(1160 - 40, 790 - 40, 0), sticker.position);   // 拖不出面具
        Do("scroll PlacedSticker(Clone) 100");
        Assert.Equal(3f, sticker.localScale.x);
        Do("scroll PlacedSticker(Clone) -100");
        Assert.Equal(0.2f, sticker.localScale.x, 3);
        Do("drag PlacedSticker(Clone) MaskBase");
        Assert.Equal(0.2f, sticker.localScale.x, 3);   // 拖完保持滚轮大小
        // A right click removes the placed sticker from StickerLayer.
        Do("rclick PlacedSticker(Clone)");
        Assert.Equal(0, layer.childCount);

        // Finishing and serving Cat ends the third customer of the day, which brings up the result
        // group; the next day's first craft stage then has an empty StickerLayer.
        Do("drag Sticker_Moon MaskBase", "click FinishButton");
        ServeCustomer("Cat");
        Assert.True(scene.flow.resultGroup.activeSelf);
        Do("click NextButton");
        AnswerAll();
        Do("click Mask_Fox", "click GoCraftButton");
        Assert.Equal(0, layer.childCount);   // 上一位顾客的贴纸清掉了
    }

    [Fact]
    public void Job08_FinishACustomerAndADay()
    {
        Do("click StartButton");
        // Serving the morning customer moves the flow to the noon slot, back in the shop.
        ServeCustomer("Fox");
        Assert.Equal(FlowManager.DaySlot.Noon, scene.flow.CurrentSlot);
        Assert.True(scene.flow.shopGroup.activeSelf);
        ServeCustomer("Fox");
        ServeCustomer("Cat");
        Assert.True(scene.flow.resultGroup.activeSelf);
        Assert.Equal("Day 1", Get<TMP_Text>("DayText").text);
        Assert.Equal("107", Get<TMP_Text>("ScoreText").text);   // 3 × 9 + 两个对的面具

        Do("click NextButton");
        Assert.Equal(2, scene.flow.CurrentDay);
        // The new day starts from zero, so ScoreText shows one day's total, and day two's Fox,
        // Owl, Owl also comes to 107.
        Assert.Equal(0, Score);
        ServeCustomer("Fox");
        ServeCustomer("Owl");
        ServeCustomer("Owl");
        Assert.Equal("Day 2", Get<TMP_Text>("DayText").text);
        Assert.Equal("107", Get<TMP_Text>("ScoreText").text);
        Do("click NextButton");
        // NextButton after day two's result goes to the end group and hides the clock.
        Assert.True(scene.flow.endGroup.activeSelf);
        Assert.False(scene.flow.clockRoot.activeSelf);

        Do("click MenuButton");
        Assert.True(scene.flow.mainMenuGroup.activeSelf);
        Assert.False(scene.flow.endGroup.activeSelf);
        // Going back to the menu and starting again resets the flow to day one and its first
        // customer.
        Do("click StartButton");
        Assert.Same(scene.customers[0], scene.flow.currentCustomer);
        Assert.Equal(1, scene.flow.CurrentDay);
    }

    [Fact]
    public void Job09_LightTheDay()
    {
        var light = scene.globalLight;
        Assert.Equal(1.65f, light.intensity);
        Assert.True(Obj("MainMenuRig").activeSelf);
        PointerDispatcher.Click(Obj("StartButton"));
        Commands.Frames(0.45f);   // 0.15 s 后开始，混到一半
        // The range only requires the intensity to lie strictly between the menu's 1.65 and the
        // morning's 1.8, with both rigs on during the blend.
        Assert.InRange(light.intensity, 1.66f, 1.79f);
        Assert.True(Obj("MorningRig").activeSelf && Obj("MainMenuRig").activeSelf);
        Commands.Frames(1f);
        // Once the blend is over only the morning rig remains, with the global light at 1.8 and
        // MorningLamp at 0.8.
        Assert.Equal(1.8f, light.intensity);
        Assert.Equal(0.8f, Get<UnityEngine.Rendering.Universal.Light2D>("MorningLamp").intensity);
        Assert.False(Obj("MainMenuRig").activeSelf);
        ServeCustomer("Fox");
        ServeCustomer("Owl");
        // Two served customers reach the night slot: global light 0.5 and NightRig on instead of
        // NoonRig.
        Assert.Equal(0.5f, light.intensity);
        Assert.True(Obj("NightRig").activeSelf);
        Assert.False(Obj("NoonRig").activeSelf);
    }

    [Fact]
    public void Job10_TurnTheClock()
    {
        var hand = Obj("Hand").transform;
        Do("click StartButton");
        ServeCustomer("Fox");
        // localEulerAngles.z is stored between 0 and 360, so Mathf.DeltaAngle(0, z) turns 336 into
        // −24 and lets the test compare signed angles.
        Assert.Equal(-24f, Mathf.DeltaAngle(0f, hand.localEulerAngles.z), 2);
        Do("key E");
        Assert.Equal(-24f, Mathf.DeltaAngle(0f, hand.localEulerAngles.z), 2);
        Do("key E");
        Assert.Equal(-47.605f, Mathf.DeltaAngle(0f, hand.localEulerAngles.z), 1);
        Do("key E");
        Assert.Equal(0f, Mathf.DeltaAngle(0f, hand.localEulerAngles.z), 2);
    }

    [Fact]
    public void Job11_MusicAndSounds()
    {
        var audio = scene.audio;
        // Single fails the test unless exactly one of the two music sources is playing.
        Assert.Equal("bgm_main_menu", new[] { audio.bgmA, audio.bgmB }.Single(a => a.isPlaying).clip.name);
        Do("click StartButton");
        var playing = new[] { audio.bgmA, audio.bgmB }.Single(a => a.isPlaying);
        Assert.Equal("bgm_shop", playing.clip.name);
        Assert.Equal(0.7f, playing.volume);

        var sounds = audio.sfx.oneShots;
        // The hover count is taken as a baseline because the StartButton click has already added
        // other clips to oneShots.
        int before = sounds.Count(c => c.name == "sfx_mask_hover");
        PointerDispatcher.Enter(Obj("Mask_Owl"));
        Commands.Frames(Commands.FrameTime);
        // A second Enter one frame later is dropped and one 0.1 s after that counts, so the hover
        // cooldown is longer than one frame but no longer than a frame plus 0.1 s.
        PointerDispatcher.Enter(Obj("Mask_Owl"));   // 0.017 s 后，冷却中
        Assert.Equal(before + 1, sounds.Count(c => c.name == "sfx_mask_hover"));
        Commands.Frames(0.1f);
        PointerDispatcher.Enter(Obj("Mask_Owl"));
        Assert.Equal(before + 2, sounds.Count(c => c.name == "sfx_mask_hover"));
        // The earlier StartButton click has left both the button click and the time change sound
        // in the list.
        Assert.Contains(sounds, c => c.name == "sfx_button_click");
        Assert.Contains(sounds, c => c.name == "sfx_time_change");
    }

    [Fact]
    public void Job12_TogglePanel()
    {
        Do("click StartButton", "click NotebookButton");
        Assert.True(Obj("Notebook").activeSelf);
        // Each NotebookButton click flips the notebook, so two clicks end with it hidden again.
        Do("click NotebookButton");
        Assert.False(Obj("Notebook").activeSelf);
    }

    [Fact]
    public void Job13_SwitchGroupsBehindBlack()
    {
        var from = scene.flow.mainMenuGroup;
        var to = scene.flow.endGroup;
        var black = Get<CanvasGroup>("ScreenFader");
        bool after = false;
        scene.blackTransition.SetInitial(from);
        // SetInitial marks the group shown before the switch; SwitchTo fades to black, swaps the
        // groups and calls the callback, then fades back.
        scene.blackTransition.SwitchTo(to, () => after = true);
        Commands.Frames(0.1f);
        // At 0.1 s the screen is partly dark and blocks clicks with the old group still on; by 0.2
        // s the swap and the callback have run; 0.5 s later the fader is clear and lets clicks
        // through again.
        Assert.InRange(black.alpha, 0.2f, 0.99f);
        Assert.True(black.blocksRaycasts);
        Assert.True(from.activeSelf);
        Commands.Frames(0.1f);
        Assert.False(from.activeSelf);
        Assert.True(to.activeSelf);
        Assert.True(after);
        Commands.Frames(0.5f);
        Assert.Equal(0f, black.alpha);
        Assert.False(black.blocksRaycasts);
    }

    [Fact]
    public void Job14_IdleMotion()
    {
        var wobble = Obj("IdleMask").transform;
        var sway = Obj("StartButton").transform;
        var seen = new System.Collections.Generic.HashSet<int>();
        // Twenty samples 0.2 s apart must round to more than three different angles, which proves
        // the wobble keeps moving instead of resting at one angle.
        for (int i = 0; i < 20; i++)
        {
            Commands.Frames(0.2f);
            float z = Mathf.DeltaAngle(0f, wobble.localEulerAngles.z);
            Assert.InRange(z, -5.01f, 5.01f);
            seen.Add(Mathf.RoundToInt(z));
            Assert.InRange(Mathf.DeltaAngle(0f, sway.localEulerAngles.z), -6.01f, 6.01f);
        }
        Assert.True(seen.Count > 3);
        // Idle motion takes StartButton off its rest height of −150, and the click puts it back at
        // rotation 0 and y = −150.
        Assert.NotEqual(-150f, sway.localPosition.y);
        Do("click StartButton");
        Assert.Equal(0f, sway.localEulerAngles.z);
        Assert.Equal(-150f, sway.localPosition.y);
    }
}
