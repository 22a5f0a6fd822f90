// Stand-in for Unity's 2D colliders: BoxCollider2D (size, offset) and CircleCollider2D (radius, offset) as
// axis-aligned shapes placed by the transform's world position and lossy scale (x, y only). Each frame, a pair with
// at least one trigger that starts to overlap sends OnTriggerEnter2D to both objects. Collider (3D) only has enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Tests overlaps with axis-aligned shapes, so unlike Unity a rotated transform does not turn a
/// box, and only OnTriggerEnter2D is sent, never OnTriggerStay2D, OnTriggerExit2D or collision
/// messages.
/// </summary>
public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 offset;
    internal static HashSet<long> touching = new HashSet<long>();

    internal Vector2 Center()
    {
        Vector3 p = transform.position, s = transform.lossyScale;
        return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
    }
    internal virtual Vector2 Half() => Vector2.zero;
    internal virtual float Radius() => -1;
    public Bounds bounds
    {
        get
        {
            float r = Radius();
            return new Bounds(Center(), r >= 0 ? new Vector3(2 * r, 2 * r, 0) : (Vector3)(Half() * 2));
        }
    }

    static bool Overlap(Collider2D a, Collider2D b)
    {
        if (a.Radius() >= 0 && b.Radius() < 0) (a, b) = (b, a);
        Vector2 ca = a.Center(), cb = b.Center();
        float ra = a.Radius(), rb = b.Radius();
        if (ra >= 0) return (ca - cb).sqrMagnitude < (ra + rb) * (ra + rb);
        Vector2 h = a.Half();
        if (rb >= 0)
        {
            float dx = Math.Max(Math.Abs(cb.x - ca.x) - h.x, 0), dy = Math.Max(Math.Abs(cb.y - ca.y) - h.y, 0);
            return dx * dx + dy * dy < rb * rb;
        }
        Vector2 hb = b.Half();
        return Math.Abs(ca.x - cb.x) < h.x + hb.x && Math.Abs(ca.y - cb.y) < h.y + hb.y;
    }

    // Called by the player loop once per frame.
    internal static void Step()
    {
        var list = new List<Collider2D>();
        foreach (var c in PlayerLoop.comps) if (c is Collider2D k && k.on) list.Add(k);
        var now = new HashSet<long>();
        var enter = new List<(Collider2D, Collider2D)>();
        for (int i = 0; i < list.Count; i++)
            for (int j = i + 1; j < list.Count; j++)
            {
                Collider2D a = list[i], b = list[j];
                if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                int x = a.GetInstanceID(), y = b.GetInstanceID();
                long key = ((long)Math.Min(x, y) << 32) | (uint)Math.Max(x, y);
                now.Add(key);
                if (!touching.Contains(key)) enter.Add((a, b));
            }
        touching = now;
        foreach (var (a, b) in enter)
        {
            if (a.on && b.on) a.gameObject.Send("OnTriggerEnter2D", true, _ => b);
            if (a.on && b.on) b.gameObject.Send("OnTriggerEnter2D", true, _ => a);
        }
    }
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = Vector2.one;
    internal override Vector2 Half()
    {
        Vector3 s = transform.lossyScale;
        return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
    }
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
    internal override float Radius()
    {
        Vector3 s = transform.lossyScale;
        return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
    }
}

/// <summary>
/// Empty: 3D colliders take part in no overlap test or message here.
/// </summary>
public class Collider : Behaviour { }
