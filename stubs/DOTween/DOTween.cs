// A small working replacement for the DOTween library: tweens, sequences and the shortcuts the game
// calls. Tweens advance on Time.deltaTime in the Update of a hidden object that survives scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two of the library's eases exist in this stub, and Goto computes only these two; the
    /// default, OutQuad, matches DOTween's own default.
    /// </summary>
    public enum Ease { OutQuad, OutCubic }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal float m_duration, m_position;
        internal int m_loops = 1, m_loopsDone;
        internal bool m_playing = true, m_backwards, m_autoKill = true, m_killed, m_complete;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onComplete;
        internal UnityEngine.Object m_target;
        readonly Func<Action<float>> m_setup;
        Action<float> m_apply;

        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            m_target = target;
            m_duration = duration;
            m_setup = setup;
            DOTween.Add(this);
        }

        internal virtual bool TargetGone { get { return !ReferenceEquals(m_target, null) && !m_target; } }

        /// <summary>Puts the tween at a position in [0, duration]; start values are taken on the first call.</summary>
        internal virtual void Goto(float position)
        {
            m_position = position;
            if (m_apply == null) m_apply = m_setup();
            float t = m_duration > 0 ? position / m_duration : 1;
            if (m_ease == Ease.OutCubic) t = 1 - (1 - t) * (1 - t) * (1 - t);
            else t = 1 - (1 - t) * (1 - t);
            m_apply(t);
        }

        internal void Advance(float dt)
        {
            if (m_backwards)
            {
                Goto(Math.Max(0, m_position - dt));
                if (m_position <= 0) m_playing = false;
                return;
            }
            float position = m_position + dt;
            while (position >= m_duration)
            {
                Goto(m_duration);
                m_loopsDone++;
                if ((m_loops != -1 && m_loopsDone >= m_loops) || m_duration <= 0)
                {
                    m_playing = false;
                    DOTween.Safe(m_onComplete);
                    if (m_autoKill) m_killed = true;
                    return;
                }
                position -= m_duration;
            }
            Goto(position);
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup) : base(target, duration, setup) { }
    }

    public class Sequence : Tween
    {
        readonly List<(float offset, Tween tween)> m_items = new List<(float, Tween)>();

        internal Sequence() : base(null, 0, null) { }

        /// <summary>The sequence plays the tween after what it holds, its callbacks included.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            m_items.Add((m_duration, t));
            m_duration += t.m_duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_duration += interval;
            return this;
        }

        internal override bool TargetGone { get { return m_items.Exists(i => i.tween.TargetGone); } }

        internal override void Goto(float position)
        {
            m_position = position;
            foreach ((float offset, Tween t) in m_items)
            {
                if (position < offset) continue;
                bool done = position >= m_duration || position - offset >= t.m_duration;
                t.Goto(done ? t.m_duration : position - offset);
                if (done && !t.m_complete) DOTween.Safe(t.m_onComplete);
                t.m_complete = done;
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static GameObject s_host;

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new Tweener(null, duration, () => { Color start = getter(); return k => setter(Color.Lerp(start, endValue, k)); });
        }

        internal static void Add(Tween t)
        {
            s_tweens.Add(t);
            if (!s_host)
            {
                s_host = new GameObject("[DOTween]");
                s_host.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(s_host);
            }
        }

        internal static void Remove(Tween t) { s_tweens.Remove(t); }

        /// <summary>Advances every playing tween; a tween whose target was destroyed is killed.</summary>
        internal static void Update(float dt)
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                if (!t.m_killed && t.TargetGone) t.m_killed = true;
                if (!t.m_killed && t.m_playing) Safe(() => t.Advance(dt));
                if (t.m_killed) s_tweens.Remove(t);
            }
        }

        /// <summary>Runs a callback; an exception in it is printed, not thrown.</summary>
        internal static void Safe(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.Log(e); }
        }
    }

    /// <summary>The hidden object's behaviour that drives the tweens.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.m_autoKill = autoKillOnCompletion; return t; }
        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_loops = loops; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.m_playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.m_playing = false; return t; }
        public static void PlayForward(this Tween t) { t.m_backwards = false; t.m_playing = true; }
        /// <summary>Runs the tween back to its start.</summary>
        public static void PlayBackwards(this Tween t) { t.m_backwards = true; t.m_playing = true; }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float k) { return a + (b - a) * k; }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () => { Color s = target.color; return k => target.color = Color.Lerp(s, endValue, k); });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 1, () => target.position, v => target.position = v);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 1, () => target.localPosition, v => target.localPosition = v);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 0, () => target.localPosition, v => target.localPosition = v);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 s = target.localScale;
                return k => target.localScale = new Vector3(Lerp(s.x, endValue, k), Lerp(s.y, endValue, k), Lerp(s.z, endValue, k));
            });
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, endValue, duration, 0, () => target.localScale, v => target.localScale = v);
        }

        /// <summary>Tweens the x (axis 0) or y (axis 1) of a vector property, leaving the others as they stand.</summary>
        static Tweener Axis(Transform target, float endValue, float duration, int axis, Func<Vector3> get, Action<Vector3> set)
        {
            return new Tweener(target, duration, () =>
            {
                float s = axis == 0 ? get().x : get().y;
                return k =>
                {
                    Vector3 v = get();
                    if (axis == 0) v.x = Lerp(s, endValue, k); else v.y = Lerp(s, endValue, k);
                    set(v);
                };
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion s = target.localRotation;
                return k => target.localRotation = Quaternion.Slerp(s, Quaternion.Euler(endValue), k);
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion s = target.rotation;
                return k => target.rotation = Quaternion.Slerp(s, Quaternion.Euler(endValue), k);
            });
        }
    }
}
