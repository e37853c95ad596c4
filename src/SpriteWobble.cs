/*
 * Rocks the object between +angle and -angle around its local Z axis with an endless DOTween yoyo
 * loop started in Start, and kills that tween on destroy.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 控制 Sprite 左右微微搖擺動畫，適合 Idle 狀態或小動畫效果
/// </summary>
public class SpriteWobble : MonoBehaviour
{
    [Header("搖擺設置")]
    [Tooltip("向左/右搖擺的最大角度")]
    public float angle = 5f;

    /// <summary>
    /// Each yoyo leg, from one side to the other, takes this long.
    /// </summary>
    [Tooltip("擺動一個來回所需的時間")]
    public float duration = 2f;

    [Tooltip("動畫曲線，Sine 最平滑，適合閒置動畫")]
    public Ease easeType = Ease.InOutSine;

    [Header("隨機偏移")]
    [Tooltip("是否隨機延遲開始，讓多個物件動作錯開")]
    public bool useRandomDelay = true;

    /// <summary>
    /// Snapping to +angle first makes the swing symmetric, so an angle of 5 swings between 5° and
    /// -5°.
    /// </summary>
    private void Start()
    {
        // 初始傾斜角度
        transform.localRotation = Quaternion.Euler(0, 0, angle);

        // 隨機延遲
        float delay = useRandomDelay ? Random.Range(0f, 1.5f) : 0f;

        // 搖擺動畫
        transform.DOLocalRotate(new Vector3(0, 0, -angle), duration)
                 .SetEase(easeType)
                 .SetDelay(delay)
                 .SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDestroy()
    {
        // Stops the infinite loop targeting this transform so it does not outlive the object.
        transform.DOKill();
    }
}
