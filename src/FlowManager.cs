/*
 * Runs the game loop over a schedule of customers, three to a day (morning, noon, night), and
 * switches the active UI group, lighting phase and background music at each step. StartGame resets
 * the index and score, and StartCurrentCustomer then loads schedule[scheduleIndex] and opens the
 * shop. GoMemory and GoCraft pass the current customer and the selected mask to the managers found
 * inside their groups. OnCraftFinished moves straight on after morning and noon but shows results
 * after night, and the result screen then either advances or ends the game. One static instance is
 * kept, and Start opens on the main menu.
 */
using DG.Tweening;
using UnityEngine;

public class FlowManager : MonoBehaviour
{

    [Header("Schedule (Order = Morning/Noon/Night repeating)")]
    public CustomerData[] schedule;

    public enum DaySlot { Morning = 0, Noon = 1, Night = 2 }
    public AudioSource transitionSfx;

    /// <summary>
    /// The index alone encodes both day and slot: index 7 gives CurrentDay 7/3+1 = 3 and
    /// CurrentSlot 7%3 = 1, which is Noon.
    /// </summary>
    [SerializeField] private int scheduleIndex = 0; // 0..schedule.Length-1

    public int CurrentDay => (scheduleIndex / 3) + 1;
    public DaySlot CurrentSlot => (DaySlot)(scheduleIndex % 3);

    /// <summary>
    /// False when the schedule is null or empty; with 6 entries it becomes true once the index
    /// reaches 5.
    /// </summary>
    public bool IsFinalCustomer => schedule != null && schedule.Length > 0 && scheduleIndex >= (schedule.Length - 1);
    /// <summary>
    /// Also requires the last entry to be a Night slot; for index 5, 5%3 = 2, so that case holds.
    /// </summary>
    public bool IsFinalResult => IsFinalCustomer && CurrentSlot == DaySlot.Night;


    public static FlowManager instance { get; private set; }

    [Header("Groups")]
    public GameObject shopGroup;
    public GameObject memoryGroup;
    public GameObject craftGroup;
    public GameObject resultGroup;
    public GameObject mainMenuGroup;
    public GameObject endGroup;

    [Header("Managers")]
    public ShopGameManager shopManager;

    [Header("Clock (Always On, but hidden in MainMenu)")]
    public GameObject clockRoot;
    public ClockUI clockUI;
    public CustomerData currentCustomer;
    public MaskData selectedMask;

    public DayPhaseLight dayLight;

    /// <summary>
    /// Does nothing when clockRoot isn't assigned, so callers need no null check.
    /// </summary>
    public void SetClockVisible(bool visible)
    {
        if (clockRoot) clockRoot.SetActive(visible);
    }

    public bool canSelectMask;

    public void GoMainMenu()
    {
        // Clearing the flag keeps GoShop from showing the clock while the menu is up.
        gameStarted = false;
        if (mainMenuGroup) mainMenuGroup.SetActive(true);
        if (shopGroup) shopGroup.SetActive(false);
        if (memoryGroup) memoryGroup.SetActive(false);
        if (craftGroup) craftGroup.SetActive(false);
        if (resultGroup) resultGroup.SetActive(false);
        if (endGroup) endGroup.SetActive(false);

        SetClockVisible(false);
        if (dayLight) dayLight.SetPhaseInstant(DayPhaseLight.Phase.MainMenu);
        if (AudioManager.Instance) AudioManager.Instance.PlayBgm(BgmType.MainMenu);
    }

    /// <summary>
    /// Set by StartGame, cleared by GoMainMenu, and read only by GoShop.
    /// </summary>
    bool gameStarted = false;

    public void StartGame()
    {
        gameStarted = true;
        scheduleIndex = 0;          // 强制从第 0 个开始
        // Clearing these stops a mask or customer from an earlier run carrying into the first
        // customer.
        selectedMask = null;
        currentCustomer = null;

        if (ScoreManager.instance) ScoreManager.instance.ResetScore();

        canSelectMask = false;

        if (mainMenuGroup) mainMenuGroup.SetActive(false);
        SetClockVisible(true);

        StartCurrentCustomer();     // 开第一晚/第一天
    }


    // 开始“当前顾客”的售卖
    public void StartCurrentCustomer()
    {
        // Both guards log and return without touching groups, light or music, so the screen stays
        // as it was.
        if (schedule == null || schedule.Length == 0)
        {
            Debug.LogError("[FlowManager] schedule 没配置");
            return;
        }
        if (scheduleIndex < 0 || scheduleIndex >= schedule.Length)
        {
            Debug.LogError("[FlowManager] scheduleIndex 越界");
            return;
        }

        if (transitionSfx) transitionSfx.Play();
        currentCustomer = schedule[scheduleIndex];

        if (dayLight)
        {
            // 不要隔场景保留，直接按当前 slot 定
            var phase = CurrentSlot switch
            {
                DaySlot.Morning => DayPhaseLight.Phase.Morning,
                DaySlot.Noon => DayPhaseLight.Phase.Noon,
                _ => DayPhaseLight.Phase.Night,
            };
            dayLight.SetPhaseSmooth(phase);
        }

        // The selection is cleared both here and in ShopMaskSelectable's shared selection, and
        // picking is locked, so each customer starts with no mask chosen.
        selectedMask = null;
        ShopMaskSelectable.ClearSelection();
        canSelectMask = false;
        // The shop group is made active before the clock refresh and InitCustomer run, and after
        // currentCustomer and the index are set.
        GoShop();

        if (clockUI) clockUI.Refresh();

        if (shopManager)
        {
            shopManager.InitCustomer(currentCustomer);
        }
        else
            Debug.LogWarning("[FlowManager] 没拖 shopManager");
    }

    // 战斗或最终结果结束后调用：进入下一顾客
    public void NextCustomer()
    {
        // The index advances before the bounds check, so after the last customer it stays at
        // schedule.Length and the screen does not change; StartCurrentCustomer would reject that
        // index anyway.
        scheduleIndex++;
        if (scheduleIndex >= schedule.Length)
        {
            Debug.Log("所有顾客结束（你可以跳 Ending）");
            return;
        }

        StartCurrentCustomer();
    }

    void Awake()
    {
        // A later duplicate destroys its whole GameObject, so the first instance keeps the static
        // reference.
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
    }

    void Start()
    {
        GoMainMenu();
    }

    public void GoShop()
    {
        // The clock is re-shown only during a started game, never over the main menu.
        if (gameStarted) SetClockVisible(true);
        if (shopGroup) shopGroup.SetActive(true);
        if (memoryGroup) memoryGroup.SetActive(false);
        if (craftGroup) craftGroup.SetActive(false);
        if (resultGroup) resultGroup.SetActive(false);
        if (AudioManager.Instance) AudioManager.Instance.PlayBgm(BgmType.Shop);
    }

    public void GoMemory()
    {
        if (shopGroup) shopGroup.SetActive(false);
        if (memoryGroup) memoryGroup.SetActive(true);
        if (craftGroup) craftGroup.SetActive(false);
        if (resultGroup) resultGroup.SetActive(false);
        if (AudioManager.Instance) AudioManager.Instance.PlayBgm(BgmType.Memory);

        // 让 memoryGroup 里的 Memory 子节点拿到 currentCustomer
        var mm = memoryGroup ? memoryGroup.GetComponentInChildren<MemoryGroupManager>(true) : null;
        if (mm) mm.Refresh(currentCustomer);
    }

    public void GoCraft()
    {
        if (shopGroup) shopGroup.SetActive(false);
        if (memoryGroup) memoryGroup.SetActive(false);
        if (craftGroup) craftGroup.SetActive(true);
        if (resultGroup) resultGroup.SetActive(false);
        if (AudioManager.Instance) AudioManager.Instance.PlayBgm(BgmType.Craft);

        var cm = craftGroup ? craftGroup.GetComponentInChildren<CraftManager>(true) : null;
        // Receives null if no mask was picked, since StartCurrentCustomer clears the selection.
        if (cm) cm.Init(selectedMask);

    }

    public void GoResult()
    {
        if (shopGroup) shopGroup.SetActive(false);
        if (memoryGroup) memoryGroup.SetActive(false);
        if (craftGroup) craftGroup.SetActive(false);
        if (resultGroup) resultGroup.SetActive(true);

        // 先把 endGroup 关掉，防止结果页叠在 end 上面
        if (endGroup) endGroup.SetActive(false);

        var ru = resultGroup ? resultGroup.GetComponentInChildren<ResultUI>(true) : null;
        // Refresh runs after the result group is active.
        if (ru) ru.Refresh();
    }


    public void GoEnd()
    {
        // 只留 End
        if (shopGroup) shopGroup.SetActive(false);
        if (memoryGroup) memoryGroup.SetActive(false);
        if (craftGroup) craftGroup.SetActive(false);
        if (resultGroup) resultGroup.SetActive(false);
        if (mainMenuGroup) mainMenuGroup.SetActive(false);

        if (endGroup) endGroup.SetActive(true);
        if (AudioManager.Instance) AudioManager.Instance.PlayBgm(BgmType.End);
        clockRoot.SetActive(false);
    }


    /// <summary>
    /// On the last schedule entry this goes to the End screen; otherwise it resets the score and
    /// starts the next customer.
    /// </summary>
    public void StartNewDayOrEndGame()
    {
        if (IsFinalCustomer)
        {
            GoEnd();
            return;
        }
        if (ScoreManager.instance) ScoreManager.instance.ResetScore();
        NextCustomer();   // 进入下一 customer
    }

    public void OnCraftFinished()
    {
        // Index 2 (Night) leads to GoResult; index 0 or 1 goes straight to the next customer, and
        // the score is kept.
        if (CurrentSlot == DaySlot.Night)
        {
            // Night：发布倒计时结束必须直接结算
            GoResult();
        }
        else
        {
            NextCustomer();
        }
    }

    // 只在Result中按钮调用：结束当前rush->新的一天或结束游戏
    public void StartNewDay()
    {
        if (ScoreManager.instance) ScoreManager.instance.ResetScore();
        NextCustomer();
    }

}
