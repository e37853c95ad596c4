/*
 * Plays a sound and a scale punch when the button is clicked, locks the button, and calls
 * FlowManager.StartGame after startDelay. Optional hover methods scale it up and back. baseScale,
 * read once in Awake, is the rest size that the hover tweens return to and OnDisable restores.
 * OnDisable also kills pending tweens and unlocks the button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StartGameButtonDuang : MonoBehaviour
{
    [Header("Refs")]
    public FlowManager flow;
    public Button btn;

    [Header("Hover (Optional)")]
    public bool enableHover = true;
    public float hoverScale = 1.08f;
    public float hoverDuration = 0.12f;
    public Ease hoverEase = Ease.OutQuad;

    [Header("Click Duang")]
    public float punchStrength = 0.12f;     // 0.08~0.18
    public float punchDuration = 0.22f;     // 稍微慢一点更有“duang”
    public int   punchVibrato  = 8;         // 12左右更软
    [Range(0, 1)]
    public float punchElasticity = 0.8f;    // 弹回感，0.7~0.9 比较可爱

    [Header("Delay To Start Game")]
    public float startDelay = 0.15f;        // 等 punch 出一半再切场景

    Vector3 baseScale;
    Tween hoverTween;
    Tween delayTween;

    void Awake()
    {
        baseScale = transform.localScale;

        if (!btn) btn = GetComponent<Button>();
        // Passing true lets the search include inactive objects.
        if (!flow) flow = FindObjectOfType<FlowManager>(true);

        if (btn)
        {
            // RemoveAllListeners clears only listeners added in code; ones set in the Inspector
            // stay.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(PlayAndStartGame);
        }
    }

    void OnDisable()
    {
        hoverTween?.Kill();
        delayTween?.Kill();
        if (btn) btn.interactable = true; // 延迟回调被杀掉时按钮也要能再点

        // 防止禁用时缩放卡住
        transform.DOKill();
        // The scale is reset after DOKill because a killed punch or hover would otherwise leave
        // the button mid-size.
        transform.localScale = baseScale;
    }

    void PlayAndStartGame()
    {
        if (!flow) return;

        // Killing the pending delay keeps a second click from queuing a second StartGame.
        delayTween?.Kill();

        // 防止连点
        if (btn) btn.interactable = false;
        if (AudioManager.Instance) AudioManager.Instance.PlaySfx(SfxId.UIButtonClick);

        transform.DOKill();

        // For example, a strength of 0.12 shakes the scale by up to 0.12 around its current value,
        // with 8 vibrations over 0.22 s.
        transform.DOPunchScale(Vector3.one * punchStrength, punchDuration, punchVibrato, punchElasticity);

        // 延迟开始游戏
        delayTween = DOVirtual.DelayedCall(startDelay, () =>
        {
            // The final true argument of DelayedCall makes the delay ignore Time.timeScale, so it
            // still fires while time is paused.
            if (btn) btn.interactable = true;  // 保险：让按钮以后还能用
            flow.StartGame();
        }, true);
    }

    // 给 EventTrigger 用（可选）
    public void HoverEnter()
    {
        if (!enableHover) return;
        if (AudioManager.Instance) AudioManager.Instance.PlaySfx(SfxId.UIButtonHover);
        hoverTween?.Kill();
        // For example, a baseScale of 1 grows to 1.08 over 0.12 s.
        hoverTween = transform.DOScale(baseScale * hoverScale, hoverDuration).SetEase(hoverEase);
    }

    public void HoverExit()
    {
        if (!enableHover) return;
        hoverTween?.Kill();
        hoverTween = transform.DOScale(baseScale, hoverDuration).SetEase(hoverEase);
    }
}
