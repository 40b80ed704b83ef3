// Stand-in for DOTween (DG.Tweening): moves and turns a transform in a straight line over the
// duration, on scaled time, from an Update of its own. A new tween replaces the running one of the
// same kind on the same transform.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenShortcuts
    {
        public static void DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweens.Add(target, false, target.position, endValue, duration, v => target.position = v);

        public static void DOMoveY(this Transform target, float endValue, float duration) =>
            Tweens.Add(target, false, target.position, new Vector3(0f, endValue, 0f), duration,
                v => target.position = new Vector3(target.position.x, v.y, target.position.z));

        public static void DORotate(this Transform target, Vector3 endValue, float duration) =>
            Tweens.Add(target, true, target.eulerAngles, endValue, duration, v => target.eulerAngles = v);
    }

    internal class Tweens : MonoBehaviour
    {
        private class Tween
        {
            public Transform target;
            public bool rotate;
            public Vector3 from, to;
            public float duration, elapsed;
            public Action<Vector3> apply;
        }

        private static Tweens s_Instance;
        private readonly List<Tween> m_Tweens = new List<Tween>();

        internal static void Add(Transform target, bool rotate, Vector3 from, Vector3 to, float duration, Action<Vector3> apply)
        {
            if (!s_Instance)
            {
                s_Instance = new GameObject("DOTween").AddComponent<Tweens>();
            }
            // DOTween itself keeps both tweens running, and its shortcuts return a Tweener eased
            // by OutQuad by default, where these return nothing.
            s_Instance.m_Tweens.RemoveAll(t => t.target == target && t.rotate == rotate);
            s_Instance.m_Tweens.Add(new Tween { target = target, rotate = rotate, from = from, to = to, duration = duration, apply = apply });
        }

        private void Update()
        {
            foreach (Tween tween in m_Tweens.ToList())
            {
                tween.elapsed += Time.deltaTime;
                float done = Math.Min(1f, tween.elapsed / tween.duration);
                if (tween.target)
                {
                    tween.apply(tween.from + (tween.to - tween.from) * done);
                }
                if (done >= 1f || !tween.target)
                {
                    m_Tweens.Remove(tween);
                }
            }
        }
    }
}
