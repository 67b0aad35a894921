// Stand-in for the tween plug-in (DOTween): a value moves linearly to its end over the duration,
// a frame's time each frame, driven by a hidden object as the plug-in does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        class Tween
        {
            public Component target;
            public Action<float> setter;
            public float from, to, elapsed, duration;
        }

        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tween tween in tweens.ToArray())
                {
                    tween.elapsed += Time.deltaTime;
                    float done = Math.Min(1f, tween.elapsed / tween.duration);
                    tween.setter(tween.from + (tween.to - tween.from) * done);
                    if (done >= 1f)
                    {
                        tweens.Remove(tween);
                    }
                }
            }
        }

        static List<Tween> tweens = new List<Tween>();
        static Runner runner;

        static void To(Component target, float from, float to, float duration, Action<float> setter)
        {
            if (!runner)
            {
                tweens.Clear();
                runner = new GameObject("Tweens").AddComponent<Runner>();
            }
            tweens.Add(new Tween { target = target, setter = setter, from = from, to = to, duration = duration });
        }

        // Stops the target's tweens where they are; the target may be null.
        public static void DOKill(this Component target)
        {
            tweens.RemoveAll(t => ReferenceEquals(t.target, target));
        }

        public static void DOFade(this CanvasGroup target, float endValue, float duration)
        {
            To(target, target.alpha, endValue, duration, v => target.alpha = v);
        }

        public static void DOFillAmount(this Image target, float endValue, float duration)
        {
            To(target, target.fillAmount, endValue, duration, v => target.fillAmount = v);
        }
    }
}
