// Stand-in of the Unity engine (UnityEngine): the legacy Animation component, its states and clips. Plays clips' Transform curves when stepped.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null); }
        public static bool operator ==(TrackedReference x, TrackedReference y) { return ReferenceEquals(x, y); }
        public static bool operator !=(TrackedReference x, TrackedReference y) { return !ReferenceEquals(x, y); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class AnimationClip : Object
    {
        internal struct Curve { public string path; public System.Type type; public string property; public AnimationCurve curve; }
        internal readonly List<Curve> curves = new List<Curve>();
        float keyedLength;

        public AnimationClip() { name = ""; }

        public WrapMode wrapMode { get; set; }

        // The time of the last key of its curves.
        public float length { get { return keyedLength; } }

        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
            if (curve != null) curves.Add(new Curve { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
            keyedLength = 0f;
            foreach (var c in curves)
                foreach (var k in c.curve.keys) keyedLength = Mathf.Max(keyedLength, k.time);
        }
    }

    public class AnimationState : TrackedReference
    {
        internal bool playing;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

        internal AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        List<AnimationState> ownStates = new List<AnimationState>();
        Queue<string> ownQueue = new Queue<string>();
        int owner;   // the instance id the states belong to: a copy made by Object.Instantiate takes copies of them
        bool started;

        public Animation() { owner = GetInstanceID(); }

        List<AnimationState> states { get { Own(); return ownStates; } }
        public System.Collections.IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        Queue<string> queued { get { Own(); return ownQueue; } }

        void Own()
        {
            if (owner == GetInstanceID()) return;
            owner = GetInstanceID();
            var copies = new List<AnimationState>();
            foreach (var s in ownStates)
                copies.Add(new AnimationState(s.clip, s.name) { playing = s.playing, time = s.time, speed = s.speed, weight = s.weight, layer = s.layer, blendMode = s.blendMode });
            ownStates = copies;
            ownQueue = new Queue<string>(ownQueue);
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name]
        {
            get { foreach (var s in states) if (s.name == name) return s; return null; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
        }

        public bool isPlaying { get { foreach (var s in states) if (s.playing) return true; return false; } }

        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.playing; }

        // The default clip.
        public bool Play()
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }

        // Stops the others of its layer; a state already playing goes on, a stopped one starts at time 0.
        public bool Play(string animation)
        {
            var st = this[animation];
            if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var s in states) if (s != st && s.layer == st.layer && s.playing) { s.playing = false; s.time = 0f; }
            if (!st.playing) st.time = 0f;
            st.playing = true;
            started = true;
            return true;
        }

        // No blending here: the same as Play.
        public void CrossFade(string animation) { Play(animation); }

        // Plays once all the others have stopped (see Step).
        public AnimationState CrossFadeQueued(string animation)
        {
            var st = this[animation];
            if (st == null) return null;
            // Unity's CrossFadeQueued fades the clip in and plays a new duplicate state, which it
            // returns. That lets the same clip be queued while it is still playing. This stub
            // queues only the name and returns the existing state, which Step starts again from
            // time 0 once no state is playing.
            if (!isPlaying) Play(animation); else queued.Enqueue(animation);
            return st;
        }

        public void Stop()
        {
            foreach (var s in states) { s.playing = false; s.time = 0f; }
            queued.Clear();
        }

        // Called by the frame loop each frame (Update) for enabled Animations on active objects:
        // starts the default clip (playAutomatically), advances the playing states, applies their Transform curves,
        // stops Once/Default states at their end, then starts the queued ones.
        internal void Step(float dt)
        {
            if (!started) { started = true; if (playAutomatically && clip != null) Play(); }
            foreach (var s in states.ToArray())
            {
                if (!s.playing) continue;
                s.time += dt * s.speed;
                float len = s.length;
                WrapMode mode = s.clip.wrapMode;
                float t;
                if (mode == WrapMode.Loop) t = len > 0f ? Mod(s.time, len) : 0f;
                else if (mode == WrapMode.PingPong) { t = len > 0f ? Mod(s.time, 2f * len) : 0f; if (t > len) t = 2f * len - t; }
                else t = Mathf.Clamp(s.time, 0f, len);
                // Each playing state writes its curves in turn and ignores weight, layer and
                // blendMode. Where two playing states key the same property, the one later in the
                // list wins; Unity would blend them by weight and layer.
                Apply(s.clip, t);
                if ((mode == WrapMode.Once || mode == WrapMode.Default) && (s.speed >= 0f ? s.time >= len : s.time <= 0f))
                {
                    s.playing = false;
                    s.time = 0f;
                }
            }
            while (queued.Count > 0 && !isPlaying) Play(queued.Dequeue());
        }

        static float Mod(float a, float b) { float r = a % b; return r < 0f ? r + b : r; }

        void Apply(AnimationClip c, float t)
        {
            foreach (var cv in c.curves)
            {
                Transform target = cv.path.Length == 0 ? transform : transform.Find(cv.path);
                if (target == null) continue;
                if (cv.type != typeof(Transform))
                {
                    // a float field of a script, as Unity animates them
                    Component script = target.GetComponent(cv.type);
                    var field = script == null ? null : cv.type.GetField(cv.property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (field != null) field.SetValue(script, System.Convert.ChangeType(cv.curve.Evaluate(t), field.FieldType));
                    continue;
                }
                int dot = cv.property.LastIndexOf('.');
                if (dot < 0) continue;
                string prop = cv.property.Substring(0, dot), axis = cv.property.Substring(dot + 1);
                float value = cv.curve.Evaluate(t);
                switch (prop)
                {
                    case "localPosition": target.localPosition = With(target.localPosition, axis, value); break;
                    case "localScale": target.localScale = With(target.localScale, axis, value); break;
                    case "localEulerAngles": target.localEulerAngles = With(target.localEulerAngles, axis, value); break;
                    case "localRotation":
                        Quaternion q = target.localRotation;
                        switch (axis) { case "x": q.x = value; break; case "y": q.y = value; break; case "z": q.z = value; break; case "w": q.w = value; break; }
                        target.localRotation = q; break;
                }
            }
        }

        static Vector3 With(Vector3 v, string axis, float value)
        {
            switch (axis) { case "x": v.x = value; break; case "y": v.y = value; break; case "z": v.z = value; break; }
            return v;
        }
    }
}
