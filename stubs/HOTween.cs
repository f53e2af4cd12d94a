// Stand-in for the HOTween tweening library: only the members the game calls; tweens really move their target's property each frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using Color = UnityEngine.Color;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseOutBounce, EaseOutExpo, EaseOutQuint, EaseInCirc, EaseInCubic }

    public enum LoopType { Yoyo, Incremental }

    public static class HOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        public static Tweener To(object target, float duration, TweenParms parms) { return Add(new Tweener(target, duration, parms, false)); }

        public static Tweener From(object target, float duration, TweenParms parms) { return Add(new Tweener(target, duration, parms, true)); }

        static Tweener Add(Tweener tween) { tweens.Add(tween); return tween; }

        // Drops the target's tweens where they are, without completing them.
        public static void Kill(object target)
        {
            foreach (Tweener t in tweens)
                if (ReferenceEquals(t.target, target)) t.alive = false;
            tweens.RemoveAll(t => !t.alive);
        }

        public static bool IsTweening(object target)
        {
            foreach (Tweener t in tweens)
                if (t.alive && ReferenceEquals(t.target, target)) return true;
            return false;
        }

        // Called by the engine stand-in once per frame, after the scripts' Update.
        internal static void Step()
        {
            if (tweens.Count == 0) return;
            float dt = UnityEngine.Time.deltaTime;
            foreach (Tweener t in tweens.ToArray())
                if (t.alive) t.Step(dt);
            tweens.RemoveAll(t => !t.alive);
        }
    }

    public class TweenParms
    {
        internal readonly List<PropSpec> props = new List<PropSpec>();
        /// <summary>
        /// Linear is the default ease here, while HOTween's own default ease is EaseOutQuart.
        /// </summary>
        internal EaseType ease = EaseType.Linear;
        internal int loops = 1;
        /// <summary>
        /// A tween given no loop type runs as Yoyo here, while HOTween's default loop type is
        /// Restart, which this stub does not have.
        /// </summary>
        internal LoopType loopType = LoopType.Yoyo;
        internal float delay;
        internal Action onStart, onComplete;

        public TweenParms Prop(string propertyName, object value) { return Prop(propertyName, value, false); }
        public TweenParms Prop(string propertyName, object value, bool isRelative) { props.Add(new PropSpec { name = propertyName, value = value, relative = isRelative }); return this; }
        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
        public TweenParms Loops(int count, LoopType type) { loops = count; loopType = type; return this; }
        public TweenParms Delay(float seconds) { delay = seconds; return this; }
        public TweenParms OnStart(Action function) { onStart = function; return this; }
        public TweenParms OnComplete(Action function) { onComplete = function; return this; }
    }

    internal sealed class PropSpec { internal string name; internal object value; internal bool relative; }

    public class Tweener
    {
        internal readonly object target;
        internal bool alive = true;
        readonly List<PropTween> props = new List<PropTween>();
        readonly float duration;
        readonly EaseType ease;
        readonly int loops;
        readonly LoopType loopType;
        readonly Action onStart, onComplete;
        readonly bool from;
        float delayLeft, legTime;
        bool started;
        int legsDone;

        internal Tweener(object target, float duration, TweenParms p, bool from)
        {
            this.target = target;
            this.duration = duration;
            this.from = from;
            ease = p.ease; loops = p.loops; loopType = p.loopType; delayLeft = p.delay;
            onStart = p.onStart; onComplete = p.onComplete;
            foreach (PropSpec spec in p.props) props.Add(new PropTween(target, spec));
            if (from)
                foreach (PropTween pt in props) pt.BeginFrom();
        }

        bool Destroyed() { return target is UnityEngine.Object o && o == null; }

        bool Forward { get { return loopType != LoopType.Yoyo || legsDone % 2 == 0; } }

        internal void Step(float dt)
        {
            if (Destroyed()) { alive = false; return; }
            if (!started)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
                started = true;
                if (!from)
                    foreach (PropTween pt in props) pt.Begin();
                if (onStart != null) onStart();
                if (!alive || Destroyed()) { alive = false; return; }
            }
            legTime += dt;
            while (legTime >= duration)
            {
                foreach (PropTween pt in props) pt.Apply(Forward ? 1f : 0f);
                legsDone++;
                if (loops > 0 && legsDone >= loops)
                {
                    alive = false;
                    if (onComplete != null) onComplete();
                    return;
                }
                legTime -= duration;
                if (loopType == LoopType.Incremental)
                    foreach (PropTween pt in props) pt.Increment();
            }
            float t = legTime / duration;
            float e = Ease(ease, Forward ? t : 1f - t);
            foreach (PropTween pt in props) pt.Apply(e);
        }

        // Robert Penner's easing equations, t in 0..1.
        static float Ease(EaseType type, float t)
        {
            switch (type)
            {
                case EaseType.EaseOutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case EaseType.EaseOutExpo: return t == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case EaseType.EaseOutQuint: t -= 1f; return t * t * t * t * t + 1f;
                case EaseType.EaseInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case EaseType.EaseInCubic: return t * t * t;
                default: return t;
            }
        }
    }

    // One tweened property: its accessor, its value kind, and its start/end values.
    internal sealed class PropTween
    {
        enum Kind { Vector3, X, Y, Color, Euler, Quat }

        readonly object target;
        readonly PropertyInfo prop;
        readonly FieldInfo field;
        readonly Kind kind;
        readonly bool relative;
        readonly float[] value;     // every kind but Quat
        readonly Quaternion qValue; // Quat (absolute quaternion)
        float[] start, end;
        Quaternion qStart, qEnd;

        internal PropTween(object target, PropSpec spec)
        {
            this.target = target;
            // A plugin's value is its own end value: the relative flag is ignored with a plugin.
            relative = spec.relative && !(spec.value is ABSTweenPlugin);
            // If the name matches no public instance property or field, prop and field both stay
            // null, so Get throws once the tween begins or, for From, at once; HOTween instead
            // logs a warning and skips that property.
            for (Type t = target.GetType(); t != null && prop == null && field == null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                prop = t.GetProperty(spec.name, flags);
                if (prop == null) field = t.GetField(spec.name, flags);
            }

            // A value of any other kind, such as a float, leaves kind at Vector3 and value null,
            // so the first Read or Write fails on its cast; HOTween itself tweens floats, ints and
            // other types.
            object v = spec.value;
            if (v is PlugVector3X) { kind = Kind.X; value = new[] { (float)((ABSTweenPlugin)v).endValue }; }
            else if (v is PlugVector3Y) { kind = Kind.Y; value = new[] { (float)((ABSTweenPlugin)v).endValue }; }
            else if (v is PlugColor) { kind = Kind.Color; value = Comps((Color)((ABSTweenPlugin)v).endValue); }
            else if (v is Vector3 vec) { kind = Kind.Vector3; value = Comps(vec); }
            else if (v is Quaternion q)
            {
                if (relative) { kind = Kind.Euler; value = Comps(q.eulerAngles); }
                else { kind = Kind.Quat; qValue = q; }
            }
        }

        static float[] Comps(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        static float[] Comps(Color c) { return new[] { c.r, c.g, c.b, c.a }; }

        static float[] Add(float[] a, float[] b)
        {
            float[] r = new float[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = a[i] + b[i];
            return r;
        }

        object Get() { return prop != null ? prop.GetValue(target) : field.GetValue(target); }

        void Set(object v)
        {
            if (prop != null) prop.SetValue(target, v);
            else field.SetValue(target, v);
        }

        float[] Read()
        {
            object cur = Get();
            switch (kind)
            {
                case Kind.X: return new[] { ((Vector3)cur).x };
                case Kind.Y: return new[] { ((Vector3)cur).y };
                case Kind.Color: return Comps((Color)cur);
                case Kind.Euler: return Comps(((Quaternion)cur).eulerAngles);
                default: return Comps((Vector3)cur);
            }
        }

        void Write(float[] c)
        {
            switch (kind)
            {
                case Kind.X: { Vector3 v = (Vector3)Get(); Set(new Vector3(c[0], v.y, v.z)); break; }
                case Kind.Y: { Vector3 v = (Vector3)Get(); Set(new Vector3(v.x, c[0], v.z)); break; }
                case Kind.Color: Set(new Color(c[0], c[1], c[2], c[3])); break;
                case Kind.Euler: Set(Quaternion.Euler(c[0], c[1], c[2])); break;
                default: Set(new Vector3(c[0], c[1], c[2])); break;
            }
        }

        // To: start from the current value.
        internal void Begin()
        {
            if (kind == Kind.Quat) { qStart = (Quaternion)Get(); qEnd = qValue; return; }
            start = Read();
            end = relative ? Add(start, value) : value;
        }

        // From: end at the current value, jump to the given start value now.
        internal void BeginFrom()
        {
            if (kind == Kind.Quat) { qEnd = (Quaternion)Get(); qStart = qValue; }
            else { end = Read(); start = relative ? Add(end, value) : value; }
            Apply(0f);
        }

        // Writes start + (end - start) * e; exactly start at 0 and exactly end at 1.
        internal void Apply(float e)
        {
            if (kind == Kind.Quat) { Set(e == 0f ? qStart : e == 1f ? qEnd : Quaternion.Lerp(qStart, qEnd, e)); return; }
            if (e == 0f) { Write(start); return; }
            if (e == 1f) { Write(end); return; }
            float[] c = new float[start.Length];
            for (int i = 0; i < c.Length; i++) c[i] = start[i] + (end[i] - start[i]) * e;
            Write(c);
        }

        // Incremental loop: the next leg starts at this leg's end, with the same offset.
        internal void Increment()
        {
            float[] next = new float[end.Length];
            for (int i = 0; i < next.Length; i++) next[i] = end[i] + (end[i] - start[i]);
            start = end;
            end = next;
        }
    }
}

namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        internal readonly object endValue;

        protected ABSTweenPlugin(object endValue) { this.endValue = endValue; }
    }

    public class PlugColor : ABSTweenPlugin
    {
        public PlugColor(UnityEngine.Color endValue) : base(endValue) { }
    }
}

namespace Holoville.HOTween.Plugins
{
    // Tweens only the x of a Vector3 property.
    public class PlugVector3X : Core.ABSTweenPlugin
    {
        public PlugVector3X(float endValue) : base(endValue) { }
    }

    // Tweens only the y of a Vector3 property.
    public class PlugVector3Y : Core.ABSTweenPlugin
    {
        public PlugVector3Y(float endValue) : base(endValue) { }
    }
}
