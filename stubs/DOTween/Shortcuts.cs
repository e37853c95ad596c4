// Replacement for DOTween's shortcut methods that src/ calls: DOScale, DOLocalRotate, DOLocalMoveY,
// DOPunchScale, DOFade on CanvasGroup and SpriteRenderer, and DOKill on a target.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float f) => Vector3.Lerp(a, b, f);
        static float Lerp(float a, float b, float f) => a + (b - a) * f;

        public static Tweener<Vector3> DOScale(this Transform t, Vector3 endValue, float duration) =>
            new Tweener<Vector3>(t, () => t.localScale, v => t.localScale = v, endValue, duration, Lerp);

        public static Tweener<Vector3> DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(Vector3.one * endValue, duration);

        // Fast mode: each angle takes the shorter way round.
        public static Tweener<Vector3> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener<Vector3>(t, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, duration, Lerp)
            {
                fixEnd = (from, to) => new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z))
            };

        public static Tweener<float> DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            new Tweener<float>(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration, Lerp);

        // Shakes around the start scale and comes back to it: vibrato swings that die away, the
        // swings back scaled by elasticity.
        public static Tweener<Vector3> DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new Tweener<Vector3>(t, () => t.localScale, v => t.localScale = v, Vector3.zero, duration, (start, _, f) =>
            {
                float wave = MathF.Sin(f * vibrato * MathF.PI) * (1f - f);
                if (wave < 0f) wave *= elasticity;
                return start + punch * wave;
            });

        public static Tweener<float> DOFade(this CanvasGroup g, float endValue, float duration) =>
            new Tweener<float>(g, () => g.alpha, a => g.alpha = a, endValue, duration, Lerp);

        public static Tweener<float> DOFade(this SpriteRenderer r, float endValue, float duration) =>
            new Tweener<float>(r, () => r.color.a, a => r.color = new Color(r.color.r, r.color.g, r.color.b, a), endValue, duration, Lerp);

        /// <summary>Kills the running tweens whose target is this object.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
