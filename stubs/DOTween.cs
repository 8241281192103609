// Stand-in for DOTween (DG.Tweening): tweens run by the engine's frame call; a zero duration applies at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist here; DOTween defines many more.
    /// </summary>
    public enum Ease { OutQuad, Linear }

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        Ease ease = Ease.OutQuad;
        Action onComplete;

        /// <summary>
        /// A duration of zero or less applies the end value here, and the tween is never ticked. An
        /// OnComplete set afterwards never runs in this stub, whereas DOTween completes such a
        /// tween and calls OnComplete.
        /// </summary>
        internal Tween(float duration, Action<float> apply)
        {
            (this.duration, this.apply) = (duration, apply);
            if (duration > 0) running.Add(this);
            else apply(1);
        }

        /// <summary>
        /// Kill takes no complete flag here, unlike DOTween's Kill(true), which first jumps to the
        /// end.
        /// </summary>
        public void Kill() => running.Remove(this);

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var t in running.ToList().Where(running.Contains))
            {
                t.elapsed += deltaTime;
                var k = Math.Min(1, t.elapsed / t.duration);
                t.apply(t.ease == Ease.Linear ? k : k * (2 - k));
                if (k < 1) continue;
                running.Remove(t);
                t.onComplete?.Invoke();
            }
        }
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
            new Tween(duration, k => onVirtualUpdate(from + (to - from) * k));
    }

    public static class ShortcutExtensions
    {
        static Tween To(float from, float to, float duration, Action<float> set) => DOVirtual.Float(from, to, duration, set);

        static Tween To(Vector3 from, Vector3 to, float duration, Action<Vector3> set) =>
            new Tween(duration, k => set(Vector3.Lerp(from, to, k)));

        static Tween To(Color from, Color to, float duration, Action<Color> set) =>
            new Tween(duration, k => set(Color.Lerp(from, to, k)));

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target.alpha, endValue, duration, v => target.alpha = v);

        public static Tween DOFieldOfView(this Camera target, float endValue, float duration) =>
            To(target.fieldOfView, endValue, duration, v => target.fieldOfView = v);

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target.position, endValue, duration, v => target.position = v);

        public static Tween DOMoveZ(this Transform target, float endValue, float duration) =>
            To(target.position.z, endValue, duration, v => target.position = new Vector3(target.position.x, target.position.y, v));

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target.localPosition, endValue, duration, v => target.localPosition = v);

        public static Tween DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            var start = target.rotation;
            return new Tween(duration, k => target.rotation = Quaternion.Lerp(start, endValue, k));
        }

        public static Tween DOLookAt(this Transform target, Vector3 towards, float duration) =>
            target.DORotateQuaternion(Quaternion.LookRotation(towards - target.position), duration);

        public static Tween DOColor(this Material target, Color endValue, float duration) =>
            To(target.color, endValue, duration, c => target.color = c);

        public static Tween DOColor(this Light target, Color endValue, float duration) =>
            To(target.color, endValue, duration, c => target.color = c);
    }
}
