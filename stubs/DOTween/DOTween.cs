// Stand-in for DOTween (DG.Tweening): a small tween engine that moves values linearly in game time, driven by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InBack,
        OutBounce,
        InBounce,
        OutExpo,
        InExpo
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal TweenCallback onStart, onComplete;
        internal bool done;

        // Waits its delay, takes its start value then, moves to the end value over its duration; -1 loops swing back and forth until killed.
        internal void Step(float _deltaTime)
        {
            elapsed += _deltaTime;
            if (elapsed < delay) return;
            Begin();
            float _progress = duration > 0 ? (elapsed - delay) / duration : 1;
            if (loops < 0)
            {
                _progress %= 2;
                apply(_progress > 1 ? 2 - _progress : _progress);
            }
            else if (_progress < 1) apply(_progress);
            else Complete();
        }

        void Begin()
        {
            if (apply != null) return;
            apply = begin();
            onStart?.Invoke();
        }

        internal void Complete()
        {
            Begin();
            apply(1);
            done = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
    }

    class TweenRunner : MonoBehaviour
    {
        static TweenRunner current;
        readonly List<Tween> tweens = new List<Tween>();

        internal static List<Tween> Tweens
        {
            get
            {
                if (current == null || current.destroyed) current = new GameObject("[DOTween]").AddComponent<TweenRunner>();
                return current.tweens;
            }
        }

        void Update()
        {
            foreach (Tween _tween in tweens.ToArray())
            {
                if (!_tween.done) _tween.Step(Time.deltaTime);
            }
            tweens.RemoveAll(_t => _t.done);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// The ease is ignored and every tween is linear, unlike DOTween, which applies the chosen
        /// ease curve.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        /// <summary>
        /// The loop type is ignored: any negative count swings back and forth, and a count above
        /// one plays once, unlike DOTween, where Restart jumps back to the start and a positive
        /// count repeats that many times.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(object _target, float _duration, Func<Action<float>> _begin)
        {
            Tweener _tween = new Tweener { target = _target, duration = _duration, begin = _begin };
            TweenRunner.Tweens.Add(_tween);
            return _tween;
        }

        static float Lerp(float _from, float _to, float _t) => _from + (_to - _from) * _t;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => { Vector3 _from = target.position; return _t => target.position = Vector3.Lerp(_from, endValue, _t); });

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            To(target, duration, () => { float _from = target.position.x; return _t => { Vector3 _p = target.position; _p.x = Lerp(_from, endValue, _t); target.position = _p; }; });

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            To(target, duration, () => { float _from = target.position.y; return _t => { Vector3 _p = target.position; _p.y = Lerp(_from, endValue, _t); target.position = _p; }; });

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            To(target, duration, () => { float _from = target.localPosition.x; return _t => target.localPosition.x = Lerp(_from, endValue, _t); });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => { Vector3 _from = target.localScale; return _t => target.localScale = Vector3.Lerp(_from, endValue, _t); });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            To(target, duration, () => { float _from = target.color.a; return _t => target.color.a = Lerp(_from, endValue, _t); });

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, duration, () => { float _from = target.color.a; return _t => target.color.a = Lerp(_from, endValue, _t); });

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, duration, () => { float _from = target.fillAmount; return _t => target.fillAmount = Lerp(_from, endValue, _t); });

        // Stops the target's tweens; with complete, they first take their end values and call OnComplete.
        public static int DOKill(this Component target, bool complete = false)
        {
            int _count = 0;
            foreach (Tween _tween in TweenRunner.Tweens.ToArray())
            {
                if (_tween.done || _tween.target != target) continue;
                if (complete) _tween.Complete();
                _tween.done = true;
                _count++;
            }
            return _count;
        }

        public static int DOComplete(this Component target) => DOKill(target, true);
    }
}
