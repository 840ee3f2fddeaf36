// Stand-in for DOTween (DG.Tweening): a small working replacement for the three Transform tweens the scripts start.
// Each runs over the engine's frames: scale and position reach the target at the end of the duration; the shake moves
// the position at random within strength (vibrato times a second, fading out when asked) and puts it back at the end.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random random = new System.Random();

        public static void DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            Engine.Run(Over(duration, k => target.localScale = start + (endValue - start) * k), null, null);
        }

        public static void DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.position;
            Engine.Run(Over(duration, k => target.position = start + (endValue - start) * k), null, null);
        }

        public static void DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            var home = target.position;
            var offset = Vector3.zero;
            int shakes = 0;
            Engine.Run(Over(duration, k =>
            {
                if (k >= 1)
                {
                    target.position = home;
                    return;
                }
                if (k * duration * vibrato >= shakes)
                {
                    shakes++;
                    var reach = strength * (fadeOut ? 1 - k : 1);
                    offset = new Vector3(Next(), Next(), Next()).normalized * (reach * (float)random.NextDouble());
                }
                var position = home + offset;
                target.position = snapping ? new Vector3((float)Math.Round(position.x), (float)Math.Round(position.y), (float)Math.Round(position.z)) : position;
            }), null, null);
        }

        static float Next() => (float)random.NextDouble() * 2 - 1;

        static IEnumerator Over(float duration, Action<float> apply)
        {
            for (float elapsed = 0; elapsed < duration;)
            {
                yield return null;
                elapsed += Time.deltaTime;
                apply(Math.Min(elapsed / duration, 1));
            }
        }
    }
}
