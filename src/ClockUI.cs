/*
 * Turns a UI clock hand to one of three preset angles with a DOTween rotation. The angle is chosen
 * either from FlowManager's current day slot in Refresh or from a local index cycled by a debug
 * key in RefreshDebug.
 */
using DG.Tweening;
using UnityEngine;

public class ClockUI : MonoBehaviour
{
    [Header("Refs")]
    public RectTransform handPivot;

    [Header("Angles (degrees)")]
    public float morningAngle = 0f;
    public float noonAngle = -24f;
    public float nightAngle = -47.605f;

    [Header("Tween")]
    public float rotateDuration = 0.35f;
    public Ease rotateEase = Ease.OutCubic;

    private Tween rotateTween;

    [Header("Debug Test")]
    public bool debugUseEKey = true;          // E 键测试开关
    public KeyCode debugKey = KeyCode.E;      // 测试按键
    [SerializeField] private int debugSlotIndex = 0; // 0/1/2

    private void Update()
    {
        if (!debugUseEKey) return;

        if (Input.GetKeyDown(debugKey))
        {
            // Cycles 0, 1, 2, then back to 0, and each press re-targets the hand at once.
            debugSlotIndex = (debugSlotIndex + 1) % 3;
            RefreshDebug(); // 测试专用：即便 gating 关闭也会旋转
        }
    }
    
    public void RefreshDebug()
    {
        if (!handPivot) return;

        // Any index outside 0 to 2 falls back to the noon angle.
        float targetAngle = noonAngle;
        switch (debugSlotIndex)
        {
            case 0: targetAngle = morningAngle; break;
            case 1: targetAngle = noonAngle; break;
            case 2: targetAngle = nightAngle; break;
        }

        // Killing the previous tween first lets a new target replace a rotation still in progress,
        // so the two do not both drive the pivot.
        rotateTween?.Kill();
        rotateTween = handPivot
            .DOLocalRotate(new Vector3(0f, 0f, targetAngle), rotateDuration)
            .SetEase(rotateEase);
    }

    /// <summary>
    /// 根据 FlowManager 当前时间刷新指针角度。
    /// </summary>
    public void Refresh()
    {
        if (!handPivot || !FlowManager.instance) return;
        // The sound plays on every call that passes the check above, whether or not the slot
        // changed.
        if (AudioManager.Instance) AudioManager.Instance.PlaySfx(SfxId.TimeChange);

        float targetAngle = noonAngle;

        switch (FlowManager.instance.CurrentSlot)
        {
            case FlowManager.DaySlot.Morning: targetAngle = morningAngle; break;
            case FlowManager.DaySlot.Noon:    targetAngle = noonAngle;    break;
            case FlowManager.DaySlot.Night:   targetAngle = nightAngle;   break;
        }

        rotateTween?.Kill();
        rotateTween = handPivot
            .DOLocalRotate(new Vector3(0f, 0f, targetAngle), rotateDuration)
            .SetEase(rotateEase);
    }
}
