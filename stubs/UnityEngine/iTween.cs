// Stand-in for the iTween tweening plugin, written from its callers in src/ (not from the plugin's source).
using System.Collections;
using UnityEngine;

/// <summary>
/// A tween is an iTween component on the tweened object, ticked by the engine's Update, so it
/// pauses while the object is inactive. Several may run on one object at once.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutElastic, easeOutBounce, easeOutBack, easeInBack, easeOutSine, easeOutExpo }
    public enum LoopType { none, loop, pingPong }

    enum Kind { Value, Move, Rotate, Scale, ShakeScale, PunchPosition, Audio }

    const float DefaultTime = 1f;

    Kind kind;
    Hashtable args;
    bool stopped, begun, forward = true, isLocal;
    float delay, duration, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    LoopType loop = LoopType.none;
    float fromValue, toValue;          // ValueTo and AudioTo
    Vector3 startVec, endVec;          // MoveTo, RotateTo, ScaleTo
    bool[] axes = new bool[3];         // the axes a Move/Rotate/Scale writes
    Vector3 amount, lastOffset;        // ShakeScale and PunchPosition
    AudioSource audioSource;

    // ---- public API ----

    /// <summary>Pairs of key and value into a Hashtable; keys are case-insensitive.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(System.StringComparer.OrdinalIgnoreCase);
        if (args == null) return table;
        // An odd last argument is dropped here; iTween logs an error and returns null when the
        // count is odd.
        for (int i = 0; i + 1 < args.Length; i += 2)
            if (args[i] != null) table[args[i].ToString()] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
    public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeScale); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition); }
    public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Audio); }

    /// <summary>Stops and removes every tween on the object at once.</summary>
    public static void Stop(GameObject target) { Stop(target, false); }

    /// <summary>Stops and removes every tween on the object, and on its children if asked.</summary>
    public static void Stop(GameObject target, bool includeChildren)
    {
        if (target == null) return;
        iTween[] tweens = includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
        foreach (iTween t in tweens)
        {
            if (t == null || t.stopped) continue;
            t.stopped = true;
            Destroy(t);
        }
    }

    // ---- setup ----

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null) { Debug.LogError("iTween: the target object is null."); return; }
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args ?? Hash();
        t.delay = Has(t.args, "delay") ? ToFloat(t.args["delay"]) : 0f;
        t.isLocal = Has(t.args, "islocal") && t.args["islocal"] is bool b && b;
        t.ease = ParseEnum(t.args["easetype"], EaseType.easeOutExpo);
        t.loop = ParseEnum(t.args["looptype"], LoopType.none);
    }

    static bool Has(Hashtable h, string key) { return h.ContainsKey(key) && h[key] != null; }

    static float ToFloat(object o)
    {
        if (o is float f) return f;
        if (o is System.IConvertible c) return System.Convert.ToSingle(c, System.Globalization.CultureInfo.InvariantCulture);
        return 0f;
    }

    static T ParseEnum<T>(object o, T fallback) where T : struct
    {
        if (o is T value) return value;
        if (o is string s && System.Enum.TryParse(s, true, out T parsed)) return parsed;
        return fallback;
    }

    // Reads the start value once the delay is over and works out the target and the duration.
    void Begin()
    {
        begun = true;
        float speed = Has(args, "speed") ? ToFloat(args["speed"]) : 0f;
        duration = Has(args, "time") ? ToFloat(args["time"]) : DefaultTime;
        float distance = 0f;
        switch (kind)
        {
            case Kind.Value:
                fromValue = Has(args, "from") ? ToFloat(args["from"]) : 0f;
                toValue = Has(args, "to") ? ToFloat(args["to"]) : fromValue;
                distance = System.Math.Abs(toValue - fromValue);
                break;
            case Kind.Audio:
                audioSource = args["audiosource"] as AudioSource;
                if (audioSource == null) audioSource = GetComponent<AudioSource>();
                fromValue = audioSource != null ? audioSource.volume : 0f;
                toValue = Has(args, "volume") ? ToFloat(args["volume"]) : fromValue;
                distance = System.Math.Abs(toValue - fromValue);
                break;
            case Kind.Move:
            case Kind.Rotate:
            case Kind.Scale:
                startVec = Read();
                endVec = startVec;
                // RotateTo here reads only x, y and z, not iTween's rotation key, and MoveTo takes
                // position only as a Vector3, where iTween also takes a Transform.
                if (kind != Kind.Rotate && args[kind == Kind.Move ? "position" : "scale"] is Vector3 v)
                {
                    endVec = v;
                    axes[0] = axes[1] = axes[2] = true;
                }
                if (Has(args, "x")) { endVec.x = ToFloat(args["x"]); axes[0] = true; }
                if (Has(args, "y")) { endVec.y = ToFloat(args["y"]); axes[1] = true; }
                if (Has(args, "z")) { endVec.z = ToFloat(args["z"]); axes[2] = true; }
                if (kind == Kind.Rotate)
                {
                    // Turns the short way round: the start is moved by whole turns next to the target.
                    startVec = new Vector3(Near(startVec.x, endVec.x), Near(startVec.y, endVec.y), Near(startVec.z, endVec.z));
                }
                distance = Vector3.Distance(Masked(startVec), Masked(endVec));
                break;
            case Kind.ShakeScale:
            case Kind.PunchPosition:
                amount = Vector3.zero;
                if (Has(args, "x")) amount.x = ToFloat(args["x"]);
                if (Has(args, "y")) amount.y = ToFloat(args["y"]);
                if (Has(args, "z")) amount.z = ToFloat(args["z"]);
                lastOffset = Vector3.zero;
                break;
        }
        if (speed > 0f && kind != Kind.ShakeScale && kind != Kind.PunchPosition)
            duration = distance / speed;
    }

    static float Near(float start, float target)
    {
        float d = (target - start) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return target - d;
    }

    Vector3 Masked(Vector3 v) { return new Vector3(axes[0] ? v.x : 0f, axes[1] ? v.y : 0f, axes[2] ? v.z : 0f); }

    Vector3 Read()
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Rotate: return isLocal ? t.localEulerAngles : t.eulerAngles;
            case Kind.Scale: case Kind.ShakeScale: return t.localScale;
            default: return isLocal ? t.localPosition : t.position;
        }
    }

    void Write(Vector3 v)
    {
        Transform t = transform;
        switch (kind)
        {
            case Kind.Rotate: if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v; break;
            case Kind.Scale: case Kind.ShakeScale: t.localScale = v; break;
            default: if (isLocal) t.localPosition = v; else t.position = v; break;
        }
    }

    // ---- ticking ----

    void Update()
    {
        if (stopped) return;
        if (args == null) { stopped = true; Destroy(this); return; } // a clone of a tweened object
        float dt = Time.deltaTime;
        if (!begun)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            Begin();
        }
        elapsed += dt;
        bool finished = false;
        if (duration <= 0f || (loop == LoopType.none && elapsed >= duration))
        {
            finished = true;
            elapsed = duration;
        }
        else
        {
            while (elapsed >= duration)
            {
                elapsed -= duration;
                if (loop == LoopType.pingPong) forward = !forward;
            }
        }
        float p = duration <= 0f ? 1f : elapsed / duration;
        if (!forward) p = 1f - p;
        if (finished) { stopped = true; Destroy(this); }
        Apply(p, finished);
        if (finished && Has(args, "oncomplete"))
        {
            GameObject receiver = args["oncompletetarget"] as GameObject;
            if (receiver == null) receiver = gameObject;
            // The message carries null here; iTween sends the oncompleteparams value, which this
            // stub never reads.
            if (receiver != null && args["oncomplete"] is string name)
                receiver.SendMessage(name, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Sets the tweened value for progress p (0..1 along the curve).
    void Apply(float p, bool finished)
    {
        float e = (finished && forward) ? 1f : Ease(ease, p);
        switch (kind)
        {
            case Kind.Value:
            {
                float v = (finished && forward) ? toValue : fromValue + (toValue - fromValue) * e;
                // Only ValueTo calls onupdate here; iTween calls it on every tick of any tween.
                OnUpdate(v);
                return;
            }
            case Kind.Audio:
                // Only the volume is tweened; iTween's AudioTo also tweens pitch.
                if (audioSource != null) audioSource.volume = fromValue + (toValue - fromValue) * e;
                return;
            case Kind.Move:
            case Kind.Rotate:
            case Kind.Scale:
            {
                Vector3 target = (finished && forward) ? endVec : startVec + (endVec - startVec) * e;
                // A rotation is written whole (its other axes stay at the start), since reading
                // angles back out of a rotation may give another equal triple.
                Vector3 cur = kind == Kind.Rotate ? startVec : Read();
                if (axes[0]) cur.x = target.x;
                if (axes[1]) cur.y = target.y;
                if (axes[2]) cur.z = target.z;
                Write(cur);
                return;
            }
            default:
            {
                // Shake and punch move relative to where the object is, and leave no offset at the end.
                Vector3 offset = Vector3.zero;
                if (!finished)
                {
                    float decay = 1f - p;
                    if (kind == Kind.ShakeScale)
                        offset = new Vector3(Shake(amount.x) * decay, Shake(amount.y) * decay, Shake(amount.z) * decay);
                    else
                        offset = amount * (Mathf.Sin(p * Mathf.PI * 4f) * decay);
                }
                Write(Read() - lastOffset + offset);
                lastOffset = offset;
                return;
            }
        }
    }

    static float Shake(float a) { return a == 0f ? 0f : UnityEngine.Random.Range(-a, a); }

    void OnUpdate(float value)
    {
        object handler = args["onupdate"];
        if (handler is string name)
            gameObject.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
        else if (handler is System.Action<object> action)
            action(value);
    }

    // ---- easing: t in 0..1 to a fraction of the way (0 at the start, 1 at the end) ----

    static float Ease(EaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
            case EaseType.easeOutBounce: return Bounce(t);
            case EaseType.easeOutElastic:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            default: // easeOutExpo
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }

    static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
