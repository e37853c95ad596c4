/*
 * Swaps which UI group is active behind a fade to black: it fades out, switches groups and runs
 * the callback at full black, then fades back in. current tracks the visible group, and SetInitial
 * should set it first, or the first switch leaves the old group showing.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GroupBlackTransition : MonoBehaviour
{
    public ScreenFader fader;

    private GameObject current;
    private Sequence seq;

    public void SetInitial(GameObject initial)
    {
        current = initial;
        if (current) current.SetActive(true);
    }

    /// <summary>
    /// 从当前 group -> target group，黑屏过渡
    /// </summary>
    public void SwitchTo(GameObject target, Action afterSwitch = null)
    {
        if (!target) return;
        // A missing target, or the group already shown, does nothing and leaves any running fade
        // alone.
        if (current == target) return;

        // Killing without completing drops an earlier switch whose callback hasn't run yet.
        seq?.Kill(false);
        // Unscaled update lets the fade play while timeScale is zero.
        seq = DOTween.Sequence().SetUpdate(true);

        // ⚠️ fader 必须是“全屏黑 UI”，且最好提升到最上层（建 ScreenFaderSolo）
        seq.Append(fader.FadeToBlack(null));

        seq.AppendCallback(() =>
        {
            if (current) current.SetActive(false);
            target.SetActive(true);
            current = target;
            afterSwitch?.Invoke();
        });

        seq.Append(fader.FadeFromBlack(null));
    }
}
