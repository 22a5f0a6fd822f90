// Stand-in for iTween (Asset Store tweening), as GameCamera uses it: MoveTo (local position, linear, after a delay)
// and PunchPosition (a shake that dies out) run over frames as an iTween component on the target, which removes
// itself when done. A new MoveTo replaces a running one on the same object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none }

    bool punch;
    Vector3 amount;       // MoveTo: the end position; PunchPosition: the shake's size
    Vector3 start;        // MoveTo: the position when the move begins
    Vector3 applied;      // PunchPosition: the offset added so far
    float time, delay, elapsed;
    bool started, ignoreTimeScale;

    public static void Init(GameObject target) { }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.punch) continue;
            old.enabled = false;
            Destroy(old);
        }
        iTween tween = Add(target, args);
        tween.amount = (Vector3)args["position"];
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        iTween tween = Add(target, args);
        tween.punch = true;
        tween.amount = new Vector3(Get(args, "x"), Get(args, "y"), Get(args, "z"));
    }

    static iTween Add(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.time = Get(args, "time");
        tween.delay = Get(args, "delay");
        tween.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
        return tween;
    }

    static float Get(Hashtable args, string key)
    {
        return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : 0f;
    }

    void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0)
        {
            delay -= dt;
            return;
        }
        if (!started)
        {
            started = true;
            start = transform.localPosition;
        }
        elapsed += dt;
        float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;

        if (punch)
        {
            Vector3 offset = amount * ((1 - t) * Mathf.Sin(t * Mathf.PI * 6));
            transform.localPosition += offset - applied;
            applied = offset;
        }
        else
        {
            transform.localPosition = Vector3.Lerp(start, amount, t);
        }
        if (t >= 1) Destroy(this);
    }
}
