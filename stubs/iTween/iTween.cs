// Small working replacement for the iTween animation library: MoveTo and ScaleTo move or scale an
// object to its target over the given time, linearly, on the engine's frames.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeOutBack,
        linear
    }

    [System.NonSerialized] bool _running;
    [System.NonSerialized] bool _isScale;
    [System.NonSerialized] bool _isLocal;
    [System.NonSerialized] Vector3 _from;
    [System.NonSerialized] Vector3 _to;
    [System.NonSerialized] float _duration;
    [System.NonSerialized] float _elapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, false);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, true);
    }

    /// <summary>
    /// Only position or scale, x, y, z, islocal and time are read. Easetype, delay and callbacks
    /// such as oncomplete, which iTween honours, are ignored, and motion is always linear.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, bool isScale)
    {
        iTween tween = target.AddComponent<iTween>();
        tween._isScale = isScale;
        tween._isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween._from = tween.Current;
        tween._to = tween._from;
        if (args.ContainsKey(isScale ? "scale" : "position"))
            tween._to = (Vector3)args[isScale ? "scale" : "position"];
        if (args.ContainsKey("x"))
            tween._to.x = System.Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y"))
            tween._to.y = System.Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z"))
            tween._to.z = System.Convert.ToSingle(args["z"]);
        tween._duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween._running = true;
    }

    Vector3 Current
    {
        get { return _isScale ? transform.localScale : _isLocal ? transform.localPosition : transform.position; }
        set
        {
            if (_isScale)
                transform.localScale = value;
            else if (_isLocal)
                transform.localPosition = value;
            else
                transform.position = value;
        }
    }

    void Update()
    {
        if (_running)
        {
            _elapsed += Time.deltaTime;
            float t = _duration <= 0f ? 1f : Mathf.Clamp01(_elapsed / _duration);
            Current = Vector3.Lerp(_from, _to, t);
            _running = t < 1f;
        }
        if (!_running)
            Destroy(this);
    }
}
