/*
 * Builds the whole shop in code and keeps handles to the parts that Commands and the game code
 * read. Build creates every group under one canvas and wires the fields of FlowManager,
 * ShopGameManager and the memory, craft, result and end managers, all while the root is inactive.
 * Objects that are later instantiated sit under their own inactive Prefabs node, so their
 * components never start as scene objects. BuildCustomers fills the Fungus Flowchart with one
 * intro block and nine answer blocks per customer. Those blocks call back into ShopGameManager by
 * method name, and the resulting customer list becomes FlowManager's schedule.
 */
using System;
using System.Collections.Generic;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// The game's scene and assets, built in code as the Unity scene would hold them: everything is made
/// under an inactive root, its fields set as the inspector would, then the root is activated so each
/// Awake finds its fields set. Art and sounds are blank placeholders named after what they stand for.
/// </summary>
public class ShopScene
{
    /// <summary>
    /// Top of everything Build makes; it stays inactive until the last step of Build.
    /// </summary>
    public GameObject root;
    public Transform canvas;
    public FlowManager flow;
    public ShopGameManager shop;
    public AudioManager audio;
    public Light2D globalLight;
    public GroupBlackTransition blackTransition;
    /// <summary>
    /// The three masks in shelf order; BuildCustomers assigns them as correct masks by index.
    /// </summary>
    public MaskData[] masks;
    public CustomerData[] customers;

    /// <summary>
    /// One shared 8×8 texture backs every placeholder sprite.
    /// </summary>
    static readonly Texture2D blank = new Texture2D(8, 8);

    /// <summary>
    /// Indexed [round][slot]. The slot, not the text, decides a question's score and the portrait
    /// shown after it.
    /// </summary>
    static readonly string[][] questions =
    {
        new[] { "Where are you going?", "Who is the mask for?", "When is the party?" },
        new[] { "What do you fear?", "What do you love?", "What did you lose?" },
        new[] { "Tell me a memory.", "Tell me a dream.", "Tell me a secret." },
    };

    /// <summary>
    /// Same indices as questions. Every customer gives these same answers.
    /// </summary>
    static readonly string[][] answers =
    {
        new[] { "To the lantern festival.", "For my sister, she is shy.", "Tomorrow, at moonrise." },
        new[] { "Being seen as I am.", "The sea at dawn.", "An old photograph." },
        new[] { "My grandmother's kitchen.", "A city of paper birds.", "I never learned to swim." },
    };

    /// <summary>
    /// Indexed by question slot: slot 0 (score 5) shows happy, slot 2 (score 1) shows sad.
    /// </summary>
    static readonly string[] portraitOfScore = { "happy", "calm", "sad" };

    /// <summary>
    /// Every sprite covers the whole blank texture with a centre pivot, so only the name tells them
    /// apart; that name is what Show prints.
    /// </summary>
    public static Sprite Art(string name)
    {
        var s = Sprite.Create(blank, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// One second of mono audio: 44100 samples at 44100 Hz, not streamed.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// worldPositionStays false keeps the new object at its parent's origin.
    /// </summary>
    static GameObject Node(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// x and y set the anchored position and w and h the sizeDelta. With the default centre
    /// anchors, sizeDelta is the actual size.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float w, float h)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// A full 1920×1080 screen group.
    /// </summary>
    static GameObject Group(string name, Transform parent) => Ui(name, parent, 0, 0, 1920, 1080);

    static Image Picture(string name, Transform parent, float x, float y, float w, float h, string art)
    {
        var img = Ui(name, parent, x, y, w, h).AddComponent<Image>();
        img.sprite = Art(art);
        return img;
    }

    /// <summary>
    /// Every text gets a 600×60 box.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text)
    {
        var t = Ui(name, parent, x, y, 600, 60).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A 240×70 image with a Button and a child TMP label named "Label". A null onClick leaves the
    /// button without a listener, so the caller wires it.
    /// </summary>
    static Button Btn(string name, Transform parent, float x, float y, string label, UnityAction onClick)
    {
        var img = Picture(name, parent, x, y, 240, 70, "button");
        var b = img.gameObject.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        ((RectTransform)Text("Label", img.transform, 0, 0, label).transform).sizeDelta = new Vector2(220, 60);
        return b;
    }

    /// <summary>
    /// A Fungus Say line with the speaker's name as character.
    /// </summary>
    static Say Line(string who, string text) => new Say { character = who, storyText = text };

    /// <summary>
    /// The method is named as a string, so callers use nameof to keep it tied to a real
    /// ShopGameManager member.
    /// </summary>
    static InvokeMethod Call(Component target, string method, params object[] args) =>
        new InvokeMethod { targetObject = target, targetMethod = method, methodParameters = args };

    public static ShopScene Build()
    {
        var s = new ShopScene();
        s.root = new GameObject("Scene");
        // Deactivated before anything is added, so no component under it wakes until the final
        // SetActive(true).
        s.root.SetActive(false);
        var r = s.root.transform;

        var cam = Node("Main Camera", r).AddComponent<Camera>();
        // Centres the camera on the screen-sized canvas, 10 units in front.
        cam.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);

        // 光：全局光 + 每个时段一组灯
        s.globalLight = Node("Global Light 2D", r).AddComponent<Light2D>();
        var day = Node("DayPhaseLight", r).AddComponent<DayPhaseLight>();
        day.globalLight = s.globalLight;
        var rigs = new GameObject[4];
        // Rig order matches the day fields assigned below: index 0 main menu up to index 3 night.
        string[] phases = { "MainMenu", "Morning", "Noon", "Night" };
        for (int i = 0; i < 4; i++)
        {
            rigs[i] = Node(phases[i] + "Rig", day.transform);
            // Lamp intensities are 0.6, 0.8, 1.0 and 1.2 for i = 0..3.
            Node(phases[i] + "Lamp", rigs[i].transform).AddComponent<Light2D>().intensity = 0.6f + 0.2f * i;
        }
        day.mainMenuRigRoot = rigs[0];
        day.morningRigRoot = rigs[1];
        day.noonRigRoot = rigs[2];
        day.nightRigRoot = rigs[3];

        var flowchart = Node("Flowchart", r).AddComponent<Flowchart>();
        Node("ScoreManager", r).AddComponent<ScoreManager>();

        s.audio = Node("AudioManager", r).AddComponent<AudioManager>();
        s.audio.bgmMainMenu = Clip("bgm_main_menu");
        s.audio.bgmShop = Clip("bgm_shop");
        s.audio.bgmMemory = Clip("bgm_memory");
        s.audio.bgmCraft = Clip("bgm_craft");
        s.audio.bgmEnd = Clip("bgm_end");
        s.audio.sfxUIButtonHover = Clip("sfx_button_hover");
        s.audio.sfxUIButtonClick = Clip("sfx_button_click");
        s.audio.sfxMaskHover = Clip("sfx_mask_hover");
        s.audio.sfxMaskClick = Clip("sfx_mask_click");
        s.audio.sfxTimeChange = Clip("sfx_time_change");

        var flow = s.flow = Node("FlowManager", r).AddComponent<FlowManager>();
        flow.transitionSfx = Node("TransitionSfx", flow.transform).AddComponent<AudioSource>();
        flow.transitionSfx.clip = Clip("sfx_transition");
        // Keeps the transition sound from playing when the root is activated.
        flow.transitionSfx.playOnAwake = false;
        flow.dayLight = day;

        // The canvas is centred on the screen and sized to it, matching the camera position.
        var canvasGo = Ui("Canvas", r, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
        canvasGo.AddComponent<Canvas>();
        var c = s.canvas = canvasGo.transform;

        // ---------- 主菜单 ----------
        var menu = flow.mainMenuGroup = Group("MainMenu", c);
        Text("Title", menu.transform, 0, 300, "MASK SHOP");
        Picture("IdleMask", menu.transform, -500, 0, 200, 200, "menu_idle_mask").gameObject.AddComponent<SpriteWobble>();
        // No click listener here: StartGameButtonDuang holds the flow and the button and reacts to
        // them itself.
        var start = Btn("StartButton", menu.transform, 0, -150, "Start", null);
        var duang = start.gameObject.AddComponent<StartGameButtonDuang>();
        duang.flow = flow;
        duang.btn = start;
        start.gameObject.AddComponent<MenuSwayTween>();
        // Listeners are attached by list index, so each entry must be added before its
        // AddListener: index 0 is enter and index 1 is exit.
        var trigger = start.gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
        trigger.triggers[0].callback.AddListener(duang.HoverEnter);
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit });
        trigger.triggers[1].callback.AddListener(duang.HoverExit);

        // ---------- 时钟 ----------
        var clock = flow.clockRoot = Picture("Clock", c, 800, 420, 160, 160, "clock_face").gameObject;
        flow.clockUI = clock.AddComponent<ClockUI>();
        // The hand is a child of the clock face, so ClockUI rotates it around the clock's centre.
        flow.clockUI.handPivot = Picture("Hand", clock.transform, 0, 0, 10, 70, "clock_hand").rectTransform;

        // ---------- 预制体（不激活的容器下） ----------
        var prefabs = Node("Prefabs", r);
        // Everything under this node stays inactive, so its components are not running scene
        // objects.
        prefabs.SetActive(false);
        var qb = Btn("QuestionButton", prefabs.transform, 0, 0, "?", null);
        var qItem = qb.gameObject.AddComponent<QuestionButtonItem>();
        qItem.button = qb;
        // includeInactive is needed because the Prefabs parent is inactive.
        qItem.label = qb.GetComponentInChildren<TMP_Text>(true);
        qItem.canvasGroup = qb.gameObject.AddComponent<CanvasGroup>();
        ((RectTransform)qb.transform).sizeDelta = new Vector2(300, 70);

        var stickerPrefab = Picture("PlacedSticker", prefabs.transform, 0, 0, 80, 80, "sticker");
        stickerPrefab.gameObject.AddComponent<PlacedSticker>();

        // The jigsaw panel prefab is handed to the third memory item of every customer.
        var jigsawPrefab = BuildJigsaw(prefabs.transform);

        // ---------- 商店 ----------
        var shopGo = flow.shopGroup = Group("Shop", c);
        // One component serves as both the scene handle and FlowManager's shop manager.
        var shop = s.shop = flow.shopManager = shopGo.AddComponent<ShopGameManager>();
        shop.flowchart = flowchart;
        shop.buttonPrefab = qItem;
        // The portrait is a SpriteRenderer on a UI-rect object. Show reports it as "sprite hidden"
        // while it is disabled or has no sprite.
        shop.characterPortraitRenderer = Ui("Portrait", shopGo.transform, -450, 50, 400, 600).AddComponent<SpriteRenderer>();
        shop.customerNameText = Text("CustomerName", shopGo.transform, -450, -300, "");
        shop.customerIntroText = Text("CustomerIntro", shopGo.transform, 0, 350, "");
        shop.questionPanelRoot = Ui("QuestionPanel", shopGo.transform, 0, -250, 1000, 100);
        var questionRow = Ui("Questions", shop.questionPanelRoot.transform, 0, 0, 1000, 100);
        // Question buttons spawned under questionParent are laid out in a row 20 units apart.
        questionRow.AddComponent<HorizontalLayoutGroup>().spacing = 20f;
        shop.questionParent = questionRow.transform;
        // Placed at the same spot as the question panel.
        shop.stageChoicePanel = Ui("StageChoice", shopGo.transform, 0, -250, 600, 100);
        // Both stage buttons get no listener here.
        shop.btnGoMemory = Btn("GoMemoryButton", shop.stageChoicePanel.transform, -150, 0, "Look into memory", null);
        shop.btnGoCraft = Btn("GoCraftButton", shop.stageChoicePanel.transform, 150, 0, "Go craft", null);

        s.masks = new MaskData[3];
        string[] maskNames = { "Fox", "Owl", "Cat" };
        var shelf = Ui("Masks", shopGo.transform, 450, 0, 500, 160);
        // Shelf positions are x = -160, 0 and 160.
        for (int i = 0; i < 3; i++)
        {
            // The asset name is the bare name ("Fox"); maskName is the display name ("Fox Mask").
            var m = s.masks[i] = ScriptableObject.CreateInstance<MaskData>();
            m.name = maskNames[i];
            m.maskName = maskNames[i] + " Mask";
            m.baseSprite = Art("mask_" + maskNames[i].ToLower());
            var img = Picture("Mask_" + maskNames[i], shelf.transform, -160 + 160 * i, 0, 120, 120, "mask_" + maskNames[i].ToLower());
            var pick = img.gameObject.AddComponent<ShopMaskSelectable>();
            pick.mask = m;
            // A thin bar just under each mask image, owned by its ShopMaskSelectable.
            pick.highlight = Picture("Highlight", img.transform, 0, -75, 120, 10, "mask_highlight").gameObject;
        }

        var notebook = Picture("Notebook", shopGo.transform, -600, -150, 400, 300, "notebook");
        Text("NotebookText", notebook.transform, 0, 0, "Listen first. Then choose the mask.");
        // The notebook starts hidden; the Notebook button opens it through GroupPanel.openPanel.
        notebook.gameObject.SetActive(false);
        var notebookButton = Btn("NotebookButton", shopGo.transform, -800, -450, "Notebook", null);
        var panel = notebookButton.gameObject.AddComponent<GroupPanel>();
        panel.groupPanel = notebook.gameObject;
        notebookButton.onClick.AddListener(panel.openPanel);

        var tooltip = Picture("MaskTooltip", shopGo.transform, 0, 0, 220, 60, "tooltip").gameObject.AddComponent<MaskTooltipUI>();
        tooltip.label = Text("TooltipLabel", tooltip.transform, 0, 0, "");
        tooltip.worldCamera = cam;

        // ---------- 回忆 ----------
        var memory = flow.memoryGroup = Group("Memory", c);
        var mm = memory.AddComponent<MemoryGroupManager>();
        // One subgroup per MemorySceneId value, in enum order, so subGroups[g].id equals ids[g].
        var ids = (MemorySceneId[])Enum.GetValues(typeof(MemorySceneId));
        mm.subGroups = new MemoryGroupManager.SubGroup[ids.Length];
        for (int g = 0; g < ids.Length; g++)
        {
            var sub = Group("Memory_" + ids[g], memory.transform);
            mm.subGroups[g] = new MemoryGroupManager.SubGroup { id = ids[g], root = sub };
            for (int k = 1; k <= 3; k++)
            {
                // Items sit at x = -300, 0 and 300. itemIds are lowercase "{scene}_{k}", the same
                // form BuildCustomers uses, so customer configs match these items.
                var item = Picture($"{ids[g]}Item{k}", sub.transform, -600 + 300 * k, 250, 160, 160, $"memory_{ids[g]}_{k}".ToLower());
                item.gameObject.AddComponent<CanvasGroup>();
                item.gameObject.AddComponent<MemoryItem>().itemId = $"{ids[g]}_{k}".ToLower();
            }
        }
        mm.miniGame = Group("MiniGameRoot", memory.transform).AddComponent<MiniGameManager>();
        // Mini-games are placed under the mini-game object's own transform.
        mm.miniGame.miniGameRoot = mm.miniGame.transform;
        var popup = mm.popup = Picture("CluePopup", memory.transform, 0, -300, 700, 250, "popup").gameObject.AddComponent<CluePopup>();
        popup.titleText = Text("ClueTitle", popup.transform, 0, 70, "");
        popup.bodyText = Text("ClueBody", popup.transform, 0, 0, "");
        Btn("CloseButton", popup.transform, 0, -80, "Close", popup.Close);
        // Leaving the memory view goes straight to FlowManager.GoShop.
        Btn("BackButton", memory.transform, -800, -450, "Back", flow.GoShop);

        // ---------- 装扮 ----------
        var craft = flow.craftGroup = Group("Craft", c);
        var cm = craft.AddComponent<CraftManager>();
        var stickers = craft.AddComponent<CraftStickerManager>();
        cm.maskBaseImage = Picture("MaskBase", craft.transform, 0, 50, 400, 400, "mask_base");
        cm.stickerManager = stickers;
        stickers.canvas = canvasGo.GetComponent<Canvas>();
        stickers.maskArea = cm.maskBaseImage.rectTransform;
        // The sticker layer is a same-size child of the mask base, so placed stickers move with
        // the mask.
        stickers.stickerLayer = (RectTransform)Ui("StickerLayer", cm.maskBaseImage.transform, 0, 0, 400, 400).transform;
        stickers.placedStickerPrefab = stickerPrefab;
        string[] stickerNames = { "Star", "Heart", "Moon" };
        for (int i = 0; i < 3; i++)
        {
            // Sticker buttons stack at y = 150, 0 and -150 on the right.
            var b = Picture("Sticker_" + stickerNames[i], craft.transform, 600, 150 - 150 * i, 100, 100, "sticker_" + stickerNames[i].ToLower());
            b.gameObject.AddComponent<StickerButton>().stickerManager = stickers;
        }
        Btn("FinishButton", craft.transform, 0, -400, "Finish", flow.OnCraftFinished);

        // ---------- 结算 / 结束 ----------
        var result = flow.resultGroup = Group("Result", c);
        var ru = result.AddComponent<ResultUI>();
        ru.dayText = Text("DayText", result.transform, 0, 150, "");
        ru.scoreText = Text("ScoreText", result.transform, 0, 0, "");
        // Next leads to FlowManager.StartNewDayOrEndGame.
        Btn("NextButton", result.transform, 0, -200, "Next", flow.StartNewDayOrEndGame);

        var end = flow.endGroup = Group("End", c);
        Text("EndText", end.transform, 0, 100, "The shop is closed. Thank you for playing.");
        Btn("MenuButton", end.transform, 0, -200, "Main menu", flow.GoMainMenu);

        // 黑幕：在最上层
        var faderImage = Picture("ScreenFader", c, 0, 0, 1920, 1080, "black");
        // The image is opaque black; the CanvasGroup given to ScreenFader is what varies how much
        // of it shows.
        faderImage.color = Color.black;
        var fader = faderImage.gameObject.AddComponent<ScreenFader>();
        fader.cg = faderImage.gameObject.AddComponent<CanvasGroup>();
        s.blackTransition = faderImage.gameObject.AddComponent<GroupBlackTransition>();
        s.blackTransition.fader = fader;

        // Only the main menu, clock and fader stay active; every other group starts hidden.
        foreach (var g in new[] { shopGo, memory, craft, result, end }) g.SetActive(false);

        // Customers come last because their blocks and configs need the shop, the flowchart and
        // the jigsaw prefab.
        s.customers = BuildCustomers(s.masks, shop, flowchart, jigsawPrefab);
        flow.schedule = s.customers;

        // Activating the root wakes every component at once, with every field above already set.
        s.root.SetActive(true);
        return s;
    }

    // 拼图小游戏预制体：根上有 MiniGameCompleteEmitter
    static GameObject BuildJigsaw(Transform prefabs)
    {
        var panel = Picture("JigsawPanel", prefabs, 0, 0, 1920, 1080, "jigsaw_backdrop").gameObject;
        panel.AddComponent<MiniGameCompleteEmitter>();
        var jigsaw = panel.AddComponent<JigsawManager>();
        // A blank 300×300 texture named for the puzzle picture.
        jigsaw.sourceTexture = new Texture2D(300, 300) { name = "jigsaw_picture" };
        // A fresh UnityEvent, so the event is not null when listeners are added or it is invoked.
        jigsaw.onPuzzleCompleted = new UnityEvent();
        jigsaw.slotsParent = (RectTransform)Ui("Slots", panel.transform, -400, 0, 500, 500).transform;
        jigsaw.piecesParent = (RectTransform)Ui("Pieces", panel.transform, 450, 0, 700, 700).transform;
        var done = jigsaw.completionPanelInstance = Picture("CompletePanel", panel.transform, 0, 0, 600, 300, "complete_panel").gameObject;
        Text("CompleteText", done.transform, 0, 80, "The memory is whole again.");
        var cont = Btn("ContinueButton", done.transform, -130, -80, "Continue", null);
        // The Continue button's listener is the MiniGameCompleteButton added to that same button.
        cont.onClick.AddListener(cont.gameObject.AddComponent<MiniGameCompleteButton>().CompleteNow);
        Btn("ClosePanelButton", done.transform, 130, -80, "Close", jigsaw.OnCloseCompletion);
        // The completion panel stays hidden until the puzzle shows it.
        done.SetActive(false);
        return panel;
    }

    static CustomerData[] BuildCustomers(MaskData[] masks, ShopGameManager shop, Flowchart flowchart, GameObject jigsaw)
    {
        // Six customers. Memory scene and correct mask both cycle every three of them.
        string[] names = { "Ada", "Bram", "Cleo", "Dara", "Emil", "Fern" };
        var list = new CustomerData[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            string n = names[i];
            var cd = list[i] = ScriptableObject.CreateInstance<CustomerData>();
            cd.name = n;
            cd.customerName = n;
            cd.customerIntro = $"{n} steps in out of the rain and looks along the shelf of masks.";
            // Must equal the name of the block added below, which is how the intro is found in the
            // flowchart.
            cd.introBlockName = n + "_Intro";
            cd.portraits = new List<PortraitConfig>();
            // Each customer has calm, happy and sad portraits, named like "ada_calm".
            foreach (var e in new[] { "calm", "happy", "sad" })
                cd.portraits.Add(new PortraitConfig { emotionName = e, portraitSprite = Art($"{n.ToLower()}_{e}") });

            // The intro sets name, intro text and calm portrait, then greets, then calls
            // OnIntroFinished.
            flowchart.blocks.Add(new Block
            {
                blockName = cd.introBlockName,
                commandList =
                {
                    Call(shop, nameof(ShopGameManager.UpdateCustomerName)),
                    Call(shop, nameof(ShopGameManager.UpdateCustomerIntro)),
                    Call(shop, nameof(ShopGameManager.SetCharacterPortrait), "calm"),
                    Line(n, "Good evening. I need a mask, but I don't know which."),
                    Call(shop, nameof(ShopGameManager.OnIntroFinished)),
                }
            });

            // Three rounds of three questions each.
            cd.rounds = new RoundQuestions[3];
            for (int round = 0; round < 3; round++)
            {
                cd.rounds[round] = new RoundQuestions { questions = new QuestionEntry[3] };
                for (int q = 0; q < 3; q++)
                {
                    // The block name is e.g. "Ada_R1_Q1". Slot 0 scores 5, slot 1 scores 3 and
                    // slot 2 scores 1.
                    var entry = cd.rounds[round].questions[q] = new QuestionEntry
                    {
                        displayName = questions[round][q],
                        blockName = $"{n}_R{round + 1}_Q{q + 1}",
                        score = new[] { 5, 3, 1 }[q],
                    };
                    // Each answer block speaks the line, shows the slot's portrait, then calls
                    // OnQuestionFinished.
                    flowchart.blocks.Add(new Block
                    {
                        blockName = entry.blockName,
                        commandList =
                        {
                            Line(n, answers[round][q]),
                            Call(shop, nameof(ShopGameManager.SetCharacterPortrait), portraitOfScore[q]),
                            Call(shop, nameof(ShopGameManager.OnQuestionFinished)),
                        }
                    });
                }
            }

            // Customer i gets the (i % 3)-th MemorySceneId value: Ada 0, Bram 1, Cleo 2, Dara 0
            // again.
            cd.memoryScene = (MemorySceneId)(i % 3);
            // Lowercased to match the itemIds given to the memory items in Build.
            string scene = cd.memoryScene.ToString().ToLower();
            cd.memoryItems = new List<CustomerMemoryItemConfig>();
            for (int k = 1; k <= 3; k++)
            {
                cd.memoryItems.Add(new CustomerMemoryItemConfig
                {
                    itemId = $"{scene}_{k}",
                    actionType = k < 3 ? MemoryActionType.RevealOnly : MemoryActionType.MiniGameThenPopup,
                    miniGamePanelPrefab = k < 3 ? null : jigsaw,
                    clueTitle = $"{n}'s clue {k}",
                    clueDescription = k < 3 ? $"Something {n} kept from the {scene}." : $"A torn picture of the {scene}, whole again.",
                });
            }
            // Ada gets Fox, Bram Owl, Cleo Cat, then the cycle repeats.
            cd.correctMask = masks[i % 3];
        }
        return list;
    }
}
