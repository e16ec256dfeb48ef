// Stand-in for DOTween (Demigiant), with its UI, Sprite and TextMesh Pro modules: real tweens on the
// frame loop's time. The engine calls DOTween.ManualUpdate once a frame. Only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DG.Tweening.Core
{
    /// <summary>Plug options of the getter/setter tweens here: they have none.</summary>
    public struct NoOptions { }

    /// <summary>A tween of a value of type T1 through a getter and a setter (T2 = T1 here).</summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore() { }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>OutQuad is the default of a tween whose ease is not set.</summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, InOutCirc }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D }

    /// <summary>
    /// A running tween. Its settings are read when it starts (after its delay), so settings chained
    /// after the creating call take effect. Killed tweens are never reused.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, waited, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, speedBased, ignoreTimeScale, started, killed;
        internal TweenCallback onStart, onComplete;
        /// <summary>Captures the start value and works out the end value and speed-based duration.</summary>
        internal Action begin;
        /// <summary>Sets the value for an eased progress (0 start, 1 end, above 1 for incremental loops).</summary>
        internal Action<float> apply;
        internal Tween() { }
    }

    public abstract class Tweener : Tween { internal Tweener() { } }

    public sealed class Sequence : Tween { internal Sequence() { } }

    public static class DOTween
    {
        static readonly List<Tween> live = new List<Tween>(), pending = new List<Tween>();
        static readonly Dictionary<object, List<Tween>> byTarget = new Dictionary<object, List<Tween>>(ReferenceEqualityComparer.Instance);

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            live.Capacity = Math.Max(live.Capacity, tweenersCapacity + sequencesCapacity);
        }

        /// <summary>True while a tween with this target lives (also during its delay).</summary>
        public static bool IsTweening(object targetOrId) => targetOrId != null && byTarget.ContainsKey(targetOrId);

        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(null, getter, setter, endValue, duration, Lerp, AddF);

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a * (1 - t) + b * t), (s, e, r) => r ? s + e : e);

        public static TweenerCore<Vector2, Vector2, NoOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, t) => a * (1 - t) + b * t, (s, e, r) => r ? s + e : e);

        /// <summary>Tweens only the alpha of a colour.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => Alpha(null, getter, setter, endValue, duration);

        /// <summary>
        /// Advances every live tween: by unscaledDeltaTime those that ignore the time scale, by
        /// deltaTime the others. Tweens created since the last call join first; those created
        /// during this call (in callbacks) wait for the next one.
        /// </summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            live.AddRange(pending);
            pending.Clear();
            for (int i = 0; i < live.Count; i++)
            {
                var t = live[i];
                if (!t.killed) Step(t, t.ignoreTimeScale ? unscaledDeltaTime : deltaTime);
            }
            live.RemoveAll(t => t.killed);
        }

        // Exact at both ends: a*(1-t)+b*t is a at 0 and b at 1.
        internal static float Lerp(float a, float b, float t) => a * (1 - t) + b * t;
        internal static Vector3 Lerp3(Vector3 a, Vector3 b, float t) => a * (1 - t) + b * t;
        internal static float AddF(float s, float e, bool relative) => relative ? s + e : e;
        internal static Vector3 Add3(Vector3 s, Vector3 e, bool relative) => relative ? s + e : e;

        internal static Tweener Alpha(object target, DOGetter<Color> get, DOSetter<Color> set, float endValue, float duration)
            => Make<float>(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, endValue, duration, Lerp, AddF);

        internal static TweenerCore<T, T, NoOptions> Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T endValue, float duration,
            Func<T, T, float, T> eval, Func<T, T, bool, T> endOf, Func<T, T, float> distance = null)
            => Setup(new TweenerCore<T, T, NoOptions>(), target, get, set, endValue, duration, eval, endOf, distance);

        /// <summary>
        /// Wires a tween of a value: eval(start, end, progress) gives the value, endOf(start, end,
        /// relative) the end used, distance(start, end) the length a speed-based tween covers.
        /// </summary>
        internal static TW Setup<TW, T>(TW tw, object target, DOGetter<T> get, DOSetter<T> set, T endValue, float duration,
            Func<T, T, float, T> eval, Func<T, T, bool, T> endOf, Func<T, T, float> distance = null) where TW : Tween
        {
            T start = default, end = endValue;
            tw.duration = duration;
            tw.begin = () =>
            {
                start = get();
                end = endOf(start, endValue, tw.relative);
                // A speed-based tween's duration is a speed in units per second.
                if (tw.speedBased && distance != null) tw.duration = tw.duration > 0 ? distance(start, end) / tw.duration : 0;
            };
            tw.apply = p => set(eval(start, end, p));
            return Add(tw, target);
        }

        internal static TW Add<TW>(TW tw, object target) where TW : Tween
        {
            tw.target = target;
            pending.Add(tw);
            if (target != null)
            {
                if (!byTarget.TryGetValue(target, out var list)) byTarget[target] = list = new List<Tween>();
                list.Add(tw);
            }
            return tw;
        }

        static bool TargetDestroyed(Tween t) => t.target is Object o && o == null;

        static void Step(Tween t, float dt)
        {
            if (TargetDestroyed(t)) { Remove(t); return; }
            if (!t.started)
            {
                t.waited += dt;
                if (t.waited < t.delay) return;
                dt = t.waited - t.delay;
                if (!Start(t)) return;
            }
            t.position += dt;
            if (t.duration <= 0 || (t.loops > 0 && t.position >= t.duration * t.loops)) Complete(t);
            else
            {
                int loop = (int)(t.position / t.duration);
                Show(t, loop, t.position / t.duration - loop);
            }
        }

        static bool Start(Tween t)
        {
            t.started = true;
            try { t.begin?.Invoke(); }
            catch (Exception e) { Fail(t, e); return false; }
            Call(t.onStart);
            return !t.killed;
        }

        /// <summary>Sets the value at fraction f of loop number `loop`.</summary>
        static bool Show(Tween t, int loop, float f)
        {
            if (t.loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            float e = f >= 1 ? 1 : f <= 0 ? 0 : Evaluate(t.ease, f);
            try { t.apply?.Invoke(t.loopType == LoopType.Incremental ? loop + e : e); }
            catch (Exception ex) { Fail(t, ex); return false; }
            return true;
        }

        /// <summary>Sets the end value (the start value after an even number of yoyo loops), then calls OnComplete.</summary>
        static void Complete(Tween t)
        {
            if (TargetDestroyed(t)) { Remove(t); return; }
            if (!t.started && !Start(t)) return;
            if (t.killed) return;
            int loops = t.loops > 0 ? t.loops : t.duration > 0 ? (int)(t.position / t.duration) + 1 : 1;
            if (!Show(t, loops - 1, 1)) return;
            Remove(t);
            Call(t.onComplete);
        }

        /// <summary>Kills a tween; with complete, it first jumps to its end and calls OnComplete.</summary>
        internal static void Kill(Tween t, bool complete)
        {
            if (t == null || t.killed) return;
            if (complete) Complete(t);
            else Remove(t);
        }

        internal static int KillTarget(object target, bool complete)
        {
            if (target == null || !byTarget.TryGetValue(target, out var list)) return 0;
            var tweens = list.ToArray();
            foreach (var t in tweens) Kill(t, complete);
            return tweens.Length;
        }

        static void Remove(Tween t)
        {
            if (t.killed) return;
            t.killed = true;
            if (t.target != null && byTarget.TryGetValue(t.target, out var list))
            {
                list.Remove(t);
                if (list.Count == 0) byTarget.Remove(t.target);
            }
        }

        static void Fail(Tween t, Exception e)
        {
            Debug.LogWarning("DOTween: tween killed, its getter or setter threw: " + e);
            Remove(t);
        }

        static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(MathF.PI * t)) / 2;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                case Ease.InOutBack:
                    return t < 0.5f ? 2 * t * t * ((c2 + 1) * 2 * t - c2)
                        : ((2 * t - 2) * (2 * t - 2) * ((c2 + 1) * (2 * t - 2) + c2) + 2) / 2;
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                case Ease.InOutCirc:
                    return t < 0.5f ? (1 - MathF.Sqrt(1 - 4 * t * t)) / 2 : (MathF.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        /// <summary>-1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        /// <summary>The end value is added to the start value captured when the tween starts.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }

        /// <summary>The duration given is a speed (units per second) where the tween has a distance (DOMove).</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Does nothing on a null or dead tween (a Tweener field not yet set, for one).</summary>
        public static void Kill(this Tween t, bool complete = false) => DOTween.Kill(t, complete);
    }

    public static class DOVirtual
    {
        /// <summary>Calls the callback after delay seconds (real time unless ignoreTimeScale is false).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => DOTween.Add(new Sequence { duration = delay, ignoreTimeScale = ignoreTimeScale, onComplete = callback }, null);
    }

    /// <summary>Transform shortcuts; their target is the transform.</summary>
    public static class ShortcutExtensions
    {
        static readonly Func<Vector3, Vector3, float, Vector3> V3 = DOTween.Lerp3;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.position, x => target.position = x, endValue, duration, V3, DOTween.Add3, (a, b) => (b - a).magnitude);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, V3, DOTween.Add3);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => DOTween.Make<float>(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; },
                endValue, duration, DOTween.Lerp, DOTween.AddF);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => DOTween.Make<float>(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; },
                endValue, duration, DOTween.Lerp, DOTween.AddF);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, V3, DOTween.Add3);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Make(target, () => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, V3, RotationEnd(mode));

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Make(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, V3, RotationEnd(mode));

        /// <summary>
        /// Euler angles to tween to: Fast takes the shorter way round on each axis, FastBeyond360
        /// goes to the angles as given, LocalAxisAdd (and a relative tween) adds them to the start.
        /// </summary>
        static Func<Vector3, Vector3, bool, Vector3> RotationEnd(RotateMode mode) => (s, e, relative) =>
            relative || mode == RotateMode.LocalAxisAdd ? s + e
            : mode == RotateMode.FastBeyond360 ? e
            : new Vector3(s.x + Turn(s.x, e.x), s.y + Turn(s.y, e.y), s.z + Turn(s.z, e.z));

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }

        /// <summary>Jumps numJumps times (arcs of height jumpPower) on the way to endValue.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => DOTween.Setup(new Sequence(), target, () => target.localPosition, x => target.localPosition = x, endValue, duration,
                (a, b, t) =>
                {
                    float f = t * Math.Max(1, numJumps) % 1f;
                    return V3(a, b, t) + new Vector3(0, jumpPower * 4 * f * (1 - f), 0);
                }, DOTween.Add3);

        /// <summary>Moves from the current position through the points in turn, at even speed, in straight lines.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution = 10)
            => DOTween.Make(target, () => target.position, x => target.position = x, path[path.Length - 1], duration,
                (start, end, t) => PathPoint(start, path, t), (s, e, r) => e);

        static Vector3 PathPoint(Vector3 start, Vector3[] path, float t)
        {
            if (t >= 1) return path[path.Length - 1];
            float total = 0;
            var p = start;
            foreach (var q in path) { total += (q - p).magnitude; p = q; }
            float left = Math.Max(0, t) * total;
            p = start;
            foreach (var q in path)
            {
                float length = (q - p).magnitude;
                if (left <= length && length > 0) return V3(p, q, left / length);
                left -= length;
                p = q;
            }
            return p;
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
            => Shake(target, () => target.localScale, x => target.localScale = x, duration, new Vector3(strength, strength, 0), vibrato, randomness, true);

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
            => Shake(target, () => target.position, x => target.position = x, duration, new Vector3(strength, strength, 0), vibrato, randomness, true);

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
            => Shake(target, () => target.localEulerAngles, x => target.localEulerAngles = x, duration, strength, vibrato, randomness, fadeOut);

        /// <summary>
        /// About vibrato shakes a second: each swings to the other side of the start, its direction
        /// turned by up to randomness degrees, weaker each time with fadeOut; it ends on the start.
        /// </summary>
        static Tweener Shake(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration, Vector3 strength,
            int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            var offsets = new Vector3[n + 1];
            float angle = Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180 + Random.Range(-randomness, randomness);
                float k = fadeOut ? 1f - (float)i / n : 1f, rad = angle * MathF.PI / 180;
                offsets[i] = new Vector3(strength.x * MathF.Cos(rad), strength.y * MathF.Sin(rad), strength.z * MathF.Cos(rad)) * k;
            }
            return DOTween.Make(target, get, set, Vector3.zero, duration, (s, e, t) =>
            {
                float x = Math.Clamp(t, 0, 1) * n;
                int i = Math.Min((int)x, n - 1);
                return s + V3(offsets[i], offsets[i + 1], x - i);
            }, (s, e, r) => s);
        }

        /// <summary>Kills the tweens whose target is this component or its transform; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = DOTween.KillTarget(target, complete);
            var tr = target.transform;
            return (object)tr != target ? n + DOTween.KillTarget(tr, complete) : n;
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>Fades the group's alpha; the target is the group.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Make<float>(target, () => target.alpha, x => target.alpha = x, endValue, duration, DOTween.Lerp, DOTween.AddF);

        /// <summary>Fades the alpha of an Image (any Graphic); the target is the graphic.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.Make(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration,
                (a, b, t) => { var v = a * (1 - t) + b * t; return snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v; },
                (s, e, r) => r ? s + e : e);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => DOTween.Make<float>(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; },
                endValue, duration, DOTween.Lerp, DOTween.AddF);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
    }

    public static class DOTweenModuleTMP
    {
        public static Tweener DOFade(this TMPro.TMP_Text target, float endValue, float duration)
            => DOTween.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
