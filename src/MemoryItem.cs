/*
 * A single revealable memory object. HideInstant snaps it to invisible, and Reveal fades alpha
 * from 0 to 1 and optionally pops its scale up to the base scale. Fading uses a CanvasGroup when
 * one exists, otherwise a SpriteRenderer. Both methods first kill tweens on the transform and that
 * component, so an old animation cannot overwrite the new state.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MemoryItem : MonoBehaviour
{
    [Header("Identity")]
    public string itemId; // 必填：与回忆数据里填写的 itemId 对齐

    [Header("Reveal Params (Adjustable)")]
    public float revealDuration = 0.35f;     // 浮现持续
    public Ease revealEase = Ease.OutQuad;

    public bool popScale = true;
    public float popFromScale = 0.85f;       // 从多大开始弹出
    public float popDuration = 0.25f;
    public Ease popEase = Ease.OutBack;

    // 组件（若有 CanvasGroup 优先用它；否则用 SpriteRenderer）
    private CanvasGroup cg;
    private SpriteRenderer sr;

    // 记录原本缩放
    private Vector3 baseScale;

    private void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        sr = GetComponent<SpriteRenderer>();
        // Base scale is captured once, and every reveal returns to it whatever scale the object
        // has when Reveal runs.
        baseScale = transform.localScale;
    }

    private void OnEnable()
    {
        // 保险：如果从对象池拿出来，确保有 baseScale
        if (baseScale == Vector3.zero)
        {
            baseScale = transform.localScale;
        }
    }

    // 强制立刻归零（进入回忆/切分组前调用）
    public void HideInstant()
    {
        // 杀掉残留 tween，避免状态被动画覆盖
        transform.DOKill(false);
        if (cg) cg.DOKill(false);
        if (sr) sr.DOKill(false);

        transform.localScale = baseScale;

        if (cg)
        {
            cg.alpha = 0f;
            cg.blocksRaycasts = false;
            cg.interactable = false;
        }
        else if (sr)
        {
            var c = sr.color;
            // Only alpha changes; the renderer stays enabled so a later fade can show it.
            sr.color = new Color(c.r, c.g, c.b, 0f);
            sr.enabled = true;
        }
    }

    // 播放浮现动画：alpha 0->1 + 轻微放大
    public Tween Reveal()
    {
        transform.DOKill(false);
        if (cg) cg.DOKill(false);
        if (sr) sr.DOKill(false);

        Tween alphaTween = null;

        // 先确保是 0（避免上一次残留）
        if (cg)
        {
            cg.alpha = 0f;
            alphaTween = cg.DOFade(1f, revealDuration).SetEase(revealEase);
            // Raycasts and interaction switch on at the start of the fade, not when it ends.
            cg.blocksRaycasts = true;
            cg.interactable = true;
        }
        else if (sr)
        {
            var c = sr.color;
            sr.color = new Color(c.r, c.g, c.b, 0f);
            alphaTween = sr.DOFade(1f, revealDuration).SetEase(revealEase);
        }

        // 缩放：先设置为 popFrom（瞬间），再回到原始缩放（平滑）
        if (popScale)
        {
            // With base scale 1 and the defaults, the item jumps to 0.85 and eases back to 1 over
            // 0.25 s.
            transform.localScale = baseScale * popFromScale;
            transform.DOScale(baseScale, popDuration).SetEase(popEase);
        }
        else
        {
            transform.localScale = baseScale;
        }

        // Returns null when neither component exists; the scale tween is never returned.
        return alphaTween;
    }
}
