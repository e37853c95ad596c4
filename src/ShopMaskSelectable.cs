/*
 * Shows a shelf mask's name and plays a sound on hover, and lets a click pick it once
 * FlowManager.instance.canSelectMask is true. The pick is written to
 * FlowManager.instance.selectedMask. A static field shared by every instance remembers the picked
 * component, so the previous highlight can be switched off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A mask on the shop shelf: hover shows its name in the tooltip, a click picks it once the
/// questions are over (FlowManager.canSelectMask).
/// </summary>
public class ShopMaskSelectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public MaskData mask;
    public GameObject highlight; // 选中时显示的高亮

    private static ShopMaskSelectable selected;

    private void Awake()
    {
        if (highlight) highlight.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (AudioManager.Instance) AudioManager.Instance.PlaySfx(SfxId.MaskHover);
        if (MaskTooltipUI.Instance && mask) MaskTooltipUI.Instance.Show(mask.maskName, transform.position);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (MaskTooltipUI.Instance) MaskTooltipUI.Instance.Hide();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With no FlowManager, or before selection opens, a click does nothing and plays no sound.
        if (!FlowManager.instance || !FlowManager.instance.canSelectMask) return;

        // Switches the earlier pick's highlight off first, so clicking the same mask again just
        // turns its highlight back on.
        ClearSelection();
        selected = this;
        if (highlight) highlight.SetActive(true);
        FlowManager.instance.selectedMask = mask;
        if (AudioManager.Instance) AudioManager.Instance.PlaySfx(SfxId.MaskClick);
    }

    // 新顾客开始时调用：忘掉上一次的选择和高亮
    public static void ClearSelection()
    {
        if (selected && selected.highlight) selected.highlight.SetActive(false);
        selected = null;
    }
}
