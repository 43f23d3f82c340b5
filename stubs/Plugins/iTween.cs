// Stand-in for the iTween tweening library: each tween is a component that it adds to its object,
// which moves, shakes or punches the object over "time" seconds and then removes itself. A new tween
// of the same kind on an object replaces the one running there, unless its arguments are the same:
// then the running one goes on.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    enum Kind { MoveTo, ShakePosition, ShakeRotation, PunchScale }

    Kind kind;
    Hashtable args;
    float duration, elapsed;
    bool local;
    Vector3 from, to;
    Quaternion fromRotation;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>"position", "time", "islocal"; at the end the "oncompletetarget" (else this object) gets SendMessage("oncomplete", "oncompleteparams").</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, Kind.MoveTo, args);

    /// <summary>Random offsets within "amount" that die away over "time"; back where it began at the end.</summary>
    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, Kind.ShakePosition, args);

    /// <summary>Random turns within "amount" degrees that die away over "time"; back where it began at the end.</summary>
    public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, Kind.ShakeRotation, args);

    /// <summary>The scale swells by "amount" and settles back over "time".</summary>
    public static void PunchScale(GameObject target, Hashtable args) => Launch(target, Kind.PunchScale, args);

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        Transform t = target.transform;
        foreach (iTween running in target.GetComponents<iTween>())
            if (running.kind == kind)
            {
                if (running.args.Count == args.Count && args.Keys.Cast<object>().All(key => Equals(args[key], running.args[key]))) return;
                if (kind != Kind.MoveTo) running.Apply(0f, false);
                Destroy(running);
            }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.local = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.from = kind == Kind.PunchScale ? t.localScale : tween.local ? t.localPosition : t.position;
        tween.fromRotation = tween.local ? t.localRotation : t.rotation;
        tween.to = (Vector3)(kind == Kind.MoveTo ? args["position"] : args["amount"]);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        Apply(t, true);
        if (t < 1f) return;
        Destroy(this);
        if (args["oncomplete"] is string message)
        {
            GameObject target = args["oncompletetarget"] as GameObject ?? gameObject;
            target.SendMessage(message, args["oncompleteparams"]);
        }
    }

    void Apply(float t, bool shaking)
    {
        float fade = shaking ? 1f - t : 0f;
        Vector3 shake = Vector3.Scale(to, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))) * fade;
        switch (kind)
        {
            case Kind.MoveTo:
                SetPosition(Vector3.Lerp(from, to, t));
                break;
            case Kind.ShakePosition:
                SetPosition(from + shake);
                break;
            case Kind.ShakeRotation:
                Quaternion r = fromRotation * Quaternion.Euler(shake.x, shake.y, shake.z);
                if (local) transform.localRotation = r; else transform.rotation = r;
                break;
            case Kind.PunchScale:
                transform.localScale = from + to * (Mathf.Sin(t * Mathf.PI * 3f) * fade);
                break;
        }
    }

    void SetPosition(Vector3 p)
    {
        if (local) transform.localPosition = p; else transform.position = p;
    }
}
