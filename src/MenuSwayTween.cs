/*
 * Loops an element's local Z rotation between minus and plus a set angle and, optionally, its
 * local Y position around its rest pose. The rest pose is recorded in Awake. OnEnable kills old
 * tweens, resets the pose and starts both loops after the shared delay. OnDisable kills them and
 * restores the pose, so showing or hiding the object starts or stops the motion.
 */
using DG.Tweening;
using UnityEngine;

public class MenuSwayTween : MonoBehaviour
{
    [Header("Offset")]
    public float startDelay = 0f; // 延时几秒开始
    [Header("Rotate Sway (Z axis)")]
    public float rotateAngle = 6f;
    public float rotateHalfPeriod = 1.2f;
    public Ease rotateEase = Ease.InOutSine;

    [Header("Float (Optional)")]
    public bool enableFloat = true;
    public float floatDistance = 6f;
    public float floatHalfPeriod = 1.6f;
    public Ease floatEase = Ease.InOutSine;

    // 记录基准姿态（相对父物体）
    private Quaternion baseRot;
    private Vector3 basePos;

    // 保存 tween 引用（用于干净停止）
    private Tween rotTween;
    private Tween floatTween;

    private void Awake()
    {
        baseRot = transform.localRotation;
        basePos = transform.localPosition;
    }

    private void OnEnable()
    {
        // 启用时重新启动 Tween，保证“显示 -> 动”
        KillTweens();

        // 强制回到基准姿态（避免上次动画停在一半）
        transform.localRotation = baseRot;

        // 旋转：ZYoyo
        rotTween = transform
            .DOLocalRotate(baseRot.eulerAngles + new Vector3(0, 0, rotateAngle), rotateHalfPeriod, RotateMode.Fast)
            .SetEase(rotateEase)
            .SetDelay(startDelay)
            .SetLoops(-1, LoopType.Yoyo)
            .From(baseRot.eulerAngles + new Vector3(0, 0, -rotateAngle)); // From：从 -A 开始往 +A 再回来

        // 浮动：Y 轴Yoyo（可选）
        if (enableFloat)
        {
            transform.localPosition = basePos;

            floatTween = transform
                .DOLocalMoveY(basePos.y + floatDistance, floatHalfPeriod, false)
                .SetEase(floatEase)
                .SetDelay(startDelay)
                .SetLoops(-1, LoopType.Yoyo)
                .From(basePos.y - floatDistance);
        }
    }

    private void OnDisable()
    {
        // 隐藏时彻底停止 tween，避免后台继续动
        KillTweens();

        // 复位（非必须，但体验更好）
        transform.localRotation = baseRot;
        transform.localPosition = basePos;
    }

    private void KillTweens()
    {
        rotTween?.Kill(false);
        floatTween?.Kill(false);

        // 万一你哪里还给 transform 挂过别的 DOTween 动画，一起清掉（保险）
        transform.DOKill(false);
    }
}
