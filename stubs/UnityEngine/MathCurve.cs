// Stand-in of the Unity engine (UnityEngine): Keyframe and AnimationCurve (Hermite evaluation between keys, clamped outside them).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// AnimationCurve keeps its Keyframes sorted by time in one list, which Evaluate reads and
    /// AddKey and SmoothTangents rewrite in place; Evaluate blends the two keys around a time with
    /// a cubic Hermite spline and clamps outside them, since this stub has neither wrap modes nor
    /// key weights, unlike Unity.
    /// </summary>
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public sealed class AnimationCurve
    {
        readonly List<Keyframe> list = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Keys sorted by time (used by the engine's animation).
        public Keyframe[] keys
        {
            get => list.ToArray();
            set
            {
                list.Clear();
                if (value != null) list.AddRange(value);
                for (int i = 1; i < list.Count; i++)   // stable insertion sort by time
                    for (int j = i; j > 0 && list[j - 1].time > list[j].time; j--) { Keyframe k = list[j]; list[j] = list[j - 1]; list[j - 1] = k; }
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Unity returns a curve with a single key when timeStart equals timeEnd; here that
            // case gives two keys at the same time with an infinite or NaN tangent.
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));

        public float Evaluate(float time)
        {
            int n = list.Count;
            if (n == 0) return 0f;
            if (time <= list[0].time) return list[0].value;
            if (time >= list[n - 1].time) return list[n - 1].value;
            int i = 1;
            while (list[i].time < time) i++;
            Keyframe k0 = list[i - 1], k1 = list[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;   // stepped key
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }

        // Adds a key with smooth tangents; -1 when a key already sits at that time.
        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < list.Count && list[i].time < time) i++;
            if (i < list.Count && list[i].time == time) return -1;
            list.Insert(i, new Keyframe(time, value));
            SmoothTangents(i, 0f);
            return i;
        }

        // In and out tangents set to the slope towards the neighbours, bent by weight (-1..1) as Unity's.
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= list.Count) { Debug.LogError("Index out of bounds."); return; }
            if (list.Count < 2) return;
            float m;
            if (index == 0) m = Slope(list[0], list[1]);
            else if (index == list.Count - 1) m = Slope(list[index - 1], list[index]);
            else m = (1f + weight) * 0.5f * Slope(list[index - 1], list[index]) + (1f - weight) * 0.5f * Slope(list[index], list[index + 1]);
            Keyframe k = list[index];
            k.inTangent = m; k.outTangent = m;
            list[index] = k;
        }

        static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return dx != 0f ? (b.value - a.value) / dx : 0f;
        }
    }
}
