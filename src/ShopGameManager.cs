/*
 * Runs one customer's question phase. A Fungus intro block starts first; OnIntroFinished then
 * shows three rounds of question buttons. A click adds that question's score, locks the buttons
 * and runs the question's block. OnQuestionFinished advances roundIndex and either shows the next
 * round or, after the third, hides the question panel and wires the memory and craft buttons.
 * waitingAnswer and isTransitioning gate clicks and overlapping coroutines. The portrait is
 * swapped by fading out, changing the sprite, then fading in.
 */
using UnityEngine;
using Fungus;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class ShopGameManager : MonoBehaviour
{
    [Header("Portrait References")]
    public SpriteRenderer characterPortraitRenderer;

    [Header("Customer Data")]
    public CustomerData currentCustomer;

    [Header("Fungus")]
    public Flowchart flowchart;

    [Header("Question Prefab")]
    public Transform questionParent;

    public QuestionButtonItem buttonPrefab;
    /// <summary>
    /// Sets how many buttons are created and shown, and each round must hold at least this many
    /// questions.
    /// </summary>
    public int buttonsPerRound = 3;

    public GameObject stageChoicePanel;
    public Button btnGoMemory;
    public Button btnGoCraft;

    public float fadeDuration = 0.2f;

    /// <summary>
    /// Counts from 0 to 2 during the questions; reaching 3 ends the question phase.
    /// </summary>
    private int roundIndex = 0;
    /// <summary>
    /// True from a question click until OnQuestionFinished; while true, AskQuestion ignores clicks.
    /// </summary>
    private bool waitingAnswer = false;
    /// <summary>
    /// True while ShowRoundSmooth runs; SetupRoundUI and OnIntroFinished then start nothing.
    /// </summary>
    private bool isTransitioning = false;

    private readonly List<QuestionButtonItem> btnItems = new List<QuestionButtonItem>();
    private Tween buttonsTween;
    private Tween portraitTween;

    [Header("Pop From Center")]
    public float popFromScale = 0.01f;
    public float popDuration = 0.22f;
    public float popStagger = 0.05f;
    public Ease popEase = Ease.OutBack;
    public float punch = 0.08f;

    [Header("Question Panel Root")]
    public GameObject questionPanelRoot;

    [Header("UI References")]
    public TextMeshProUGUI customerIntroText; // 对话UI
    public TextMeshProUGUI customerNameText; // 左下角名字UI

    private void Awake()
    {
        // Buttons are created and shrunk to zero up front, so nothing is visible before the first
        // pop.
        EnsureButtons(buttonsPerRound);
        SetButtonsScale(0f);
    }

    void Start()
    {
        // The intro block runs only when the customer names one.
        stageChoicePanel.SetActive(false);

        if (currentCustomer != null && !string.IsNullOrWhiteSpace(currentCustomer.introBlockName))
        {
            flowchart.ExecuteBlock(currentCustomer.introBlockName);
        }
    }

    // Fungus 调用：更新对话文本
    public void UpdateCustomerIntro()
    {
        if (customerIntroText != null && currentCustomer != null)
        {
            customerIntroText.text = currentCustomer.customerIntro;
        }
    }

    // Fungus 调用：更新左下角名字
    public void UpdateCustomerName()
    {
        if (customerNameText != null && currentCustomer != null)
        {
            customerNameText.text = currentCustomer.customerName;
        }
    }

    public void SetupRoundUI()
    {
        // A call made during a transition is dropped, not queued.
        if (isTransitioning) return;
        StartCoroutine(ShowRoundSmooth(roundIndex, false));
    }

    IEnumerator ShowRoundSmooth(int targetRound, bool instantHideFirst)
    {
        isTransitioning = true;
        stageChoicePanel.SetActive(false);

        // At least three rounds are required; rounds past the third are never shown because the
        // round index is clamped to 0..2.
        if (currentCustomer == null || currentCustomer.rounds == null || currentCustomer.rounds.Length < 3)
        {
            Debug.LogError("CustomerData rounds 需要配置3轮");
            isTransitioning = false;
            yield break;
        }

        // For example, a targetRound of 5 becomes 2.
        targetRound = Mathf.Clamp(targetRound, 0, 2);

        RoundQuestions round = currentCustomer.rounds[targetRound];
        if (round.questions == null || round.questions.Length < buttonsPerRound)
        {
            Debug.LogError($"第{targetRound + 1}轮需要至少 {buttonsPerRound} 个问题");
            isTransitioning = false;
            yield break;
        }

        EnsureButtons(buttonsPerRound);

        // true snaps the buttons to zero, as for the first round after the intro; false shrinks
        // them over 0.12 s.
        if (instantHideFirst)
        {
            SetButtonsScale(0f);
        }
        else
        {
            yield return HideButtonsToCenter(0.12f);
        }

        for (int i = 0; i < buttonsPerRound; i++)
        {
            // Copying i gives each listener its own index instead of the loop's final value.
            int idx = i;
            var item = btnItems[i];

            item.label.text = round.questions[i].displayName;

            // Clearing the previous round's listeners makes a click call AskQuestion exactly once.
            item.button.onClick.RemoveAllListeners();
            item.button.onClick.AddListener(() => AskQuestion(idx));

            // PopButtonsFromCenter later disables raycasts for the pop and enables them when it
            // ends, so this value does not last.
            item.canvasGroup.blocksRaycasts = !waitingAnswer;
            item.gameObject.SetActive(true);
        }

        for (int i = buttonsPerRound; i < btnItems.Count; i++)
        {
            btnItems[i].gameObject.SetActive(false);
        }

        yield return PopButtonsFromCenter();

        // waitingAnswer is cleared only after the pop finishes.
        waitingAnswer = false;
        isTransitioning = false;
    }

    void EnsureButtons(int count)
    {
        // The list only grows; extra buttons are hidden by the loop above instead of being
        // destroyed.
        while (btnItems.Count < count)
        {
            var item = Instantiate(buttonPrefab, questionParent);
            if (!item.canvasGroup)
            {
                item.canvasGroup = item.gameObject.AddComponent<CanvasGroup>();
            }
            btnItems.Add(item);
        }
    }

    void SetButtonsScale(float s)
    {
        for (int i = 0; i < btnItems.Count; i++)
        {
            var rt = btnItems[i].GetComponent<RectTransform>();
            if (rt) rt.localScale = Vector3.one * s;
        }
    }

    IEnumerator HideButtonsToCenter(float dur)
    {
        // Sets a floor of 0.01 s on the duration.
        dur = Mathf.Max(0.01f, dur);
        buttonsTween?.Kill();

        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < btnItems.Count; i++)
        {
            var item = btnItems[i];
            // Hidden buttons are skipped, so they neither animate nor delay the sequence.
            if (!item.gameObject.activeInHierarchy) continue;

            var rt = item.GetComponent<RectTransform>();
            if (!rt) continue;

            rt.DOKill();
            if (item.canvasGroup) item.canvasGroup.blocksRaycasts = false;

            // Join runs every shrink at the same time.
            seq.Join(rt.DOScale(0f, dur).SetEase(Ease.InBack));
        }

        buttonsTween = seq;
        yield return seq.WaitForCompletion();
    }

    public void AskQuestion(int questionIndex)
    {
        if (waitingAnswer || isTransitioning) return;
        waitingAnswer = true;

        for (int i = 0; i < btnItems.Count; i++)
        {
            btnItems[i].canvasGroup.blocksRaycasts = false;
        }

        // The question is looked up in the current round only.
        QuestionEntry q = currentCustomer.rounds[roundIndex].questions[questionIndex];

        // When the question has no block, the lock is released and the same round is rebuilt so
        // the buttons become clickable again.
        if (q == null || string.IsNullOrWhiteSpace(q.blockName))
        {
            Debug.LogError("Question blockName 为空");
            waitingAnswer = false;
            SetupRoundUI();
            return;
        }

        // The score is added before the question's block runs.
        ScoreManager.instance.AddScore(q.score);
        flowchart.ExecuteBlock(q.blockName);
    }

    public void OnQuestionFinished()
    {
        waitingAnswer = false;

        // After the third answer roundIndex becomes 3, which ends the rounds.
        roundIndex++;
        if (roundIndex < 3)
        {
            SetupRoundUI();
            return;
        }

        if (questionPanelRoot)
        {
            questionPanelRoot.SetActive(false);
        }

        // FlowManager.instance.canSelectMask is set to true before the choice panel appears.
        FlowManager.instance.canSelectMask = true;
        stageChoicePanel.SetActive(true);

        // Replacing the listeners keeps repeated calls from stacking handlers.
        btnGoMemory.onClick.RemoveAllListeners();
        btnGoMemory.onClick.AddListener(() =>
        {
            FlowManager.instance.currentCustomer = currentCustomer;
            FlowManager.instance.GoMemory();
        });

        btnGoCraft.onClick.RemoveAllListeners();
        btnGoCraft.onClick.AddListener(() =>
        {
            // The craft button does nothing until FlowManager has a selected mask.
            if (FlowManager.instance.selectedMask == null)
            {
                Debug.LogWarning("还没选择面具，不能进入 Craft");
                return;
            }

            // The mask's score is added only when the customer's correctMask equals the selected
            // mask.
            if (currentCustomer.correctMask == FlowManager.instance.selectedMask)
            {
                ScoreManager.instance.AddScore(currentCustomer.correctMask.score);
            }

            FlowManager.instance.GoCraft();
        });
    }

    public void OnIntroFinished()
    {
        // The phase restarts from the first round; if a transition is running, no round is shown.
        roundIndex = 0;
        if (!isTransitioning)
        {
            StartCoroutine(ShowRoundSmooth(roundIndex, instantHideFirst: true));
        }
    }

    public void SetCharacterPortrait(string emotion)
    {
        if (currentCustomer == null || currentCustomer.portraits == null)
        {
            return;
        }

        // Trimming drops surrounding spaces from the argument; the match that follows is an exact
        // string comparison.
        emotion = emotion.Trim();
        PortraitConfig targetConfig = currentCustomer.portraits.Find(p => p.emotionName == emotion);
        if (targetConfig == null || targetConfig.portraitSprite == null)
        {
            Debug.Log("找不到立绘");
            return;
        }

        // Each half of the fade takes half of fadeDuration, with a floor of 0.01 s; for example,
        // 0.2 gives 0.1 s out and 0.1 s in.
        float half = Mathf.Max(0.01f, fadeDuration * 0.5f);
        portraitTween?.Kill();

        characterPortraitRenderer.enabled = true;

        Color c = characterPortraitRenderer.color;
        // A fully transparent renderer is made opaque so the fade-out starts from full alpha.
        if (c.a <= 0.001f)
        {
            characterPortraitRenderer.color = new Color(c.r, c.g, c.b, 1f);
        }

        // With no sprite yet, the target sprite is set at alpha 0, so the fade-out shows nothing
        // and the fade-in reveals it.
        if (characterPortraitRenderer.sprite == null)
        {
            characterPortraitRenderer.sprite = targetConfig.portraitSprite;
            characterPortraitRenderer.color = new Color(characterPortraitRenderer.color.r, characterPortraitRenderer.color.g, characterPortraitRenderer.color.b, 0f);
        }

        var seq = DOTween.Sequence();
        seq.Append(characterPortraitRenderer.DOFade(0f, half));
        // The sprite changes between the two fades, while alpha is zero.
        seq.AppendCallback(() => { characterPortraitRenderer.sprite = targetConfig.portraitSprite; });
        seq.Append(characterPortraitRenderer.DOFade(1f, half));

        portraitTween = seq;
    }

    public void HidePortrait()
    {
        if (!characterPortraitRenderer) return;

        portraitTween?.Kill();
        // The renderer is disabled once the fade ends; SetCharacterPortrait enables it again.
        portraitTween = characterPortraitRenderer
            .DOFade(0f, fadeDuration)
            .OnComplete(() => { characterPortraitRenderer.enabled = false; });
    }

    IEnumerator PopButtonsFromCenter()
    {
        buttonsTween?.Kill();

        var seq = DOTween.Sequence();
        for (int i = 0; i < buttonsPerRound; i++)
        {
            var item = btnItems[i];
            var rt = item.GetComponent<RectTransform>();
            if (!rt) continue;

            rt.DOKill();
            // Snapping to popFromScale first makes every pop start from the same size.
            rt.localScale = Vector3.one * popFromScale;

            if (item.canvasGroup) item.canvasGroup.blocksRaycasts = false;

            // With 3 buttons and a stagger of 0.05, the pops start at 0, 0.05 and 0.1 s.
            float t = i * popStagger;

            seq.Insert(t, rt.DOScale(1f, popDuration).SetEase(popEase));

            if (punch > 0.0001f)
            {
                // The punch starts at 85% of the pop; with popDuration 0.22 that is 0.187 s after
                // the button's start.
                seq.Insert(t + popDuration * 0.85f, rt.DOPunchScale(new Vector3(punch, punch, 0), 0.15f, 6, 0.8f));
            }
        }

        buttonsTween = seq;
        yield return seq.WaitForCompletion();

        // Buttons become clickable only after the whole sequence completes.
        for (int i = 0; i < buttonsPerRound; i++)
        {
            if (btnItems[i].canvasGroup) btnItems[i].canvasGroup.blocksRaycasts = true;
        }
    }

    public void InitCustomer(CustomerData customer)
    {
        currentCustomer = customer;

        UpdateCustomerIntro();
        UpdateCustomerName();
        ShowDefaultPortraitFromCustomer();

        if (questionPanelRoot)
        {
            questionPanelRoot.SetActive(true);
        }

        roundIndex = 0;
        waitingAnswer = false;
        // Stopping the coroutines can cut ShowRoundSmooth off midway, so isTransitioning has to be
        // cleared by hand below.
        StopAllCoroutines();
        buttonsTween?.Kill();
        isTransitioning = false;
        if (stageChoicePanel) stageChoicePanel.SetActive(false);
        SetButtonsScale(0f);

        if (flowchart && currentCustomer && !string.IsNullOrWhiteSpace(currentCustomer.introBlockName))
        {
            flowchart.ExecuteBlock(currentCustomer.introBlockName);
        }
    }

    private void ShowDefaultPortraitFromCustomer()
    {
        portraitTween?.Kill();

        if (!characterPortraitRenderer)
        {
            Debug.LogWarning("[ShopGameManager] characterPortraitRenderer 没绑定");
            return;
        }

        // A customer without portraits leaves the renderer cleared and disabled.
        if (currentCustomer == null || currentCustomer.portraits == null || currentCustomer.portraits.Count == 0)
        {
            characterPortraitRenderer.sprite = null;
            characterPortraitRenderer.enabled = false;
            return;
        }

        // The first portrait entry serves as the default.
        var cfg = currentCustomer.portraits[0];
        if (cfg == null || cfg.portraitSprite == null)
        {
            characterPortraitRenderer.sprite = null;
            characterPortraitRenderer.enabled = false;
            return;
        }

        characterPortraitRenderer.enabled = true;
        characterPortraitRenderer.sprite = cfg.portraitSprite;

        var c = characterPortraitRenderer.color;
        // Alpha is forced to 1 because a previous fade may have left it at 0.
        characterPortraitRenderer.color = new Color(c.r, c.g, c.b, 1f);
    }
}
