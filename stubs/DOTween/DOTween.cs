// Stand-in for DOTween (DG.Tweening): tweens that move their target's value over their duration
// as the host steps frames, with easing and OnComplete. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset = 0, Linear = 1, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack = 26, OutBack = 27, InOutBack = 28 }
    public enum RotateMode { Fast = 0, FastBeyond360 = 1, WorldAxisAdd = 2, LocalAxisAdd = 3 }
    public enum LoopType { Restart = 0, Yoyo = 1, Incremental = 2 }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration, m_Elapsed, m_Delay;
        internal Ease m_Ease = Ease.OutQuad;
        internal int m_Loops = 1, m_LoopsDone;
        internal LoopType m_LoopType;
        internal TweenCallback m_OnComplete, m_OnUpdate;
        internal bool m_Killed, m_Started;
        public bool active => !m_Killed;

        internal abstract void Begin();
        internal abstract void Apply(float t);

        /// <summary>Advances by dt; returns false once finished or killed.</summary>
        internal bool Tick(float dt)
        {
            if (m_Killed) return false;
            if (m_Target is not null && m_Target == null) { m_Killed = true; return false; }
            if (m_Delay > 0) { m_Delay -= dt; if (m_Delay > 0) return true; dt = -m_Delay; m_Delay = 0; }
            if (!m_Started) { m_Started = true; Begin(); }
            m_Elapsed += dt;
            float t = m_Duration <= 0 ? 1f : Mathf.Clamp01(m_Elapsed / m_Duration);
            // Only Yoyo reverses here. Incremental loops replay like Restart, unlike DOTween,
            // which adds the change on each loop.
            bool back = m_LoopType == LoopType.Yoyo && m_LoopsDone % 2 == 1;
            Apply(Evaluate(m_Ease, back ? 1f - t : t));
            m_OnUpdate?.Invoke();
            if (t < 1f) return true;
            m_LoopsDone++;
            if (m_Loops < 0 || m_LoopsDone < m_Loops) { m_Elapsed = 0; return true; }
            m_Killed = true;
            m_OnComplete?.Invoke();
            return false;
        }

        public void Kill(bool complete = false)
        {
            if (m_Killed) return;
            if (complete) { if (!m_Started) Begin(); Apply(1f); m_Killed = true; m_OnComplete?.Invoke(); }
            m_Killed = true;
        }
        public void Complete() { Kill(true); }

        internal static float Evaluate(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * Mathf.Pow(t - 1, 3) + s * Mathf.Pow(t - 1, 2);
                case Ease.InOutBack: return t < 0.5f ? Mathf.Pow(2 * t, 2) * ((s * 1.525f + 1) * 2 * t - s * 1.525f) / 2 : (Mathf.Pow(2 * t - 2, 2) * ((s * 1.525f + 1) * (t * 2 - 2) + s * 1.525f) + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Begin;
        readonly Action<float> m_Apply;
        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            m_Target = target; m_Duration = duration; m_Begin = begin; m_Apply = apply;
            DOTween.Add(this);
        }
        internal override void Begin() { m_Begin?.Invoke(); }
        internal override void Apply(float t) { m_Apply(t); }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static void Add(Tween t)
        {
            if (!s_Hooked) { s_Hooked = true; EngineLoop.FrameHooks.Add(Update); }
            s_Tweens.Add(t);
        }

        static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
                if (!t.Tick(Time.deltaTime)) s_Tweens.Remove(t);
        }

        public static int TotalPlayingTweens() { return s_Tweens.Count; }
        public static int KillAll(bool complete = false) { int n = s_Tweens.Count; foreach (Tween t in s_Tweens.ToArray()) t.Kill(complete); s_Tweens.Clear(); return n; }
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in s_Tweens.ToArray())
                if (ReferenceEquals(t.m_Target, targetOrId)) { t.Kill(complete); s_Tweens.Remove(t); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type) where T : Tween { t.m_Loops = loops; t.m_LoopType = type; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            Action<float> apply = null;
            return new Tweener(target, duration, () => apply = begin(), t => apply?.Invoke(t));
        }

        /// <summary>
        /// Snapping is ignored in this stub, here and in the other shortcuts; DOTween rounds the
        /// values to whole numbers when it is set.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false)
        {
            return To(t, duration, () => { Vector3 s = t.position; return x => t.position = Vector3.LerpUnclamped(s, end, x); });
        }
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false)
        {
            return To(t, duration, () => { Vector3 s = t.localPosition; return x => t.localPosition = Vector3.LerpUnclamped(s, end, x); });
        }
        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
        {
            return To(t, duration, () => { Vector3 s = t.localScale; return x => t.localScale = Vector3.LerpUnclamped(s, end, x); });
        }
        public static Tweener DOScale(this Transform t, float end, float duration) { return t.DOScale(new Vector3(end, end, end), duration); }
        public static Tweener DOScaleX(this Transform t, float end, float duration)
        {
            return To(t, duration, () => { float s = t.localScale.x; return x => { Vector3 v = t.localScale; v.x = Mathf.LerpUnclamped(s, end, x); t.localScale = v; }; });
        }
        public static Tweener DOScaleY(this Transform t, float end, float duration)
        {
            return To(t, duration, () => { float s = t.localScale.y; return x => { Vector3 v = t.localScale; v.y = Mathf.LerpUnclamped(s, end, x); t.localScale = v; }; });
        }
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(t, duration, () =>
            {
                Quaternion s = t.localRotation;
                Vector3 se = t.eulerAngles;
                if (mode == RotateMode.LocalAxisAdd) return x => t.localRotation = s * Quaternion.Euler(end * x);
                if (mode == RotateMode.WorldAxisAdd) return x => t.rotation = Quaternion.Euler(end * x) * s;
                // FastBeyond360 lerps the Euler angles like Fast here, which can turn the long
                // way; DOTween's Fast takes the shortest turn.
                return x => t.eulerAngles = Vector3.LerpUnclamped(se, end, x);
            });
        }
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // Elasticity is ignored in this stub, unlike DOTween, where it sets how far the punch
            // swings past the start.
            return To(t, duration, () => { Vector3 s = t.localScale; return x => t.localScale = x >= 1f ? s : s + punch * Mathf.Sin(x * Mathf.PI * vibrato) * (1f - x); }).SetEase(Ease.Linear);
        }
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // Randomness is ignored and the shake stays in the XY plane here; DOTween uses
            // randomness for direction and shakes on all axes.
            return To(t, duration, () => { Vector3 s = t.localPosition; return x => t.localPosition = x >= 1f ? s : s + (Vector3)(UnityEngine.Random.insideUnitCircle * strength * (fadeOut ? 1f - x : 1f)); }).SetEase(Ease.Linear);
        }
        public static Tweener DOColor(this Graphic g, Color end, float duration)
        {
            return To(g, duration, () => { Color s = g.color; return x => g.color = Color.Lerp(s, end, x); });
        }
        public static Tweener DOColor(this SpriteRenderer r, Color end, float duration)
        {
            return To(r, duration, () => { Color s = r.color; return x => r.color = Color.Lerp(s, end, x); });
        }
        public static Tweener DOFade(this Graphic g, float end, float duration)
        {
            return To(g, duration, () => { float s = g.color.a; return x => { Color c = g.color; c.a = Mathf.LerpUnclamped(s, end, x); g.color = c; }; });
        }
        public static Tweener DOFillAmount(this Image i, float end, float duration)
        {
            return To(i, duration, () => { float s = i.fillAmount; float e = Mathf.Clamp01(end); return x => i.fillAmount = Mathf.LerpUnclamped(s, e, x); });
        }
        public static Tweener DOAnchorPosX(this RectTransform r, float end, float duration, bool snapping = false)
        {
            return To(r, duration, () => { float s = r.anchoredPosition.x; return x => r.anchoredPosition = new Vector2(Mathf.LerpUnclamped(s, end, x), r.anchoredPosition.y); });
        }
        public static Tweener DOAnchorPos(this RectTransform r, Vector2 end, float duration, bool snapping = false)
        {
            return To(r, duration, () => { Vector2 s = r.anchoredPosition; return x => r.anchoredPosition = s + (end - s) * x; });
        }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
