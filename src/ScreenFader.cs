/*
 * Fades a full-screen CanvasGroup to black and back using unscaled time. Clicks are blocked from
 * the start of a fade to black until a fade back completes. Only the latest tween is kept, and
 * each fade kills the previous one before starting.
 */
using UnityEngine;
using DG.Tweening;

public class ScreenFader : MonoBehaviour
{
    [Header("Refs")]
    public CanvasGroup cg; // 黑幕CanvasGroup（Raycast Target 关闭）

    [Header("Default Durations")]
    public float fadeOutDur = 0.18f; // 到黑
    public float fadeInDur = 0.22f; // 从黑回来
    public Ease ease = Ease.OutQuad;

    // 记录上一次Tween，防止叠加导致体验乱
    private Tween t;

    void Awake()
    {
        if (!cg) cg = GetComponent<CanvasGroup>();

        if (cg)
        {
            // Starts clear and click-through.
            cg.alpha = 0f;
            cg.blocksRaycasts = false;
            cg.interactable = false;
        }
    }

    // 画面慢慢变黑
    public Tween FadeToBlack(float? dur = null)
    {
        if (!cg) return null;

        // The new fade starts from whatever alpha the killed tween had reached.
        t?.Kill();
        // 开始遮挡点击（进入黑幕阶段就把 raycast 打开比较稳）
        cg.blocksRaycasts = true;
        cg.interactable = false;

        return t = cg.DOFade(1f, dur ?? fadeOutDur)
                     .SetEase(ease)
                     .SetUpdate(true); // 不受 Time.timeScale 影响
    }

    // 从全黑慢慢变正常
    public Tween FadeFromBlack(float? dur = null)
    {
        if (!cg) return null;

        t?.Kill();

        return t = cg.DOFade(0f, dur ?? fadeInDur)
                     .SetEase(ease)
                     .SetUpdate(true)
                     .OnComplete(() =>
                     {
                // Interactable stays false; only raycast blocking is released.
                cg.blocksRaycasts = false; // 回到可点击
            });
    }

    // 以防万一：强杀（某些情况下防止残留动画）
    public void Kill()
    {
        t?.Kill(true); // 走完再杀：淡入的 OnComplete 会恢复点击
    }
}
