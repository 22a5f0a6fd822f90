// Stand-in for Unity's Transform: a real hierarchy with local position/rotation/scale, world values computed
// through the parents (setting a world value converts it to local), matrices, Translate/Rotate, Find, children.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum Space { World = 0, Self = 1 }

public class Transform : Component, IEnumerable
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    internal Transform p;
    internal readonly List<Transform> kids = new List<Transform>();

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

    public Vector3 position
    {
        get => p == null ? lp : p.localToWorldMatrix.MultiplyPoint3x4(lp);
        set => lp = p == null ? value : p.worldToLocalMatrix.MultiplyPoint3x4(value);
    }
    public Quaternion rotation
    {
        get => p == null ? lr : p.rotation * lr;
        set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    /// <summary>
    /// Multiplies the scales along the parent chain axis by axis and ignores rotation; Unity
    /// derives lossyScale from the world matrix, so the results differ under a rotated parent with
    /// non-uniform scale.
    /// </summary>
    public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);

    public Matrix4x4 localToWorldMatrix
    {
        get
        {
            var m = Matrix4x4.TRS(lp, lr, ls);
            return p == null ? m : p.localToWorldMatrix * m;
        }
    }
    public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

    public Vector3 TransformPoint(Vector3 v) => localToWorldMatrix.MultiplyPoint3x4(v);
    public Vector3 InverseTransformPoint(Vector3 v) => worldToLocalMatrix.MultiplyPoint3x4(v);
    public Vector3 TransformDirection(Vector3 v) => rotation * v;
    public Vector3 InverseTransformDirection(Vector3 v) => Quaternion.Inverse(rotation) * v;

    public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? t : TransformDirection(t);
    public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Turn(Quaternion.Euler(eulers), relativeTo);
    public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
    public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
    void Turn(Quaternion q, Space relativeTo)
    {
        if (relativeTo == Space.Self) lr = lr * q;
        else rotation = q * rotation;
    }

    public Transform parent { get => p; set => SetParent(value, true); }
    public void SetParent(Transform parent) => SetParent(parent, true);
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (ReferenceEquals(parent, p) || (parent != null && parent.IsChildOf(this))) return;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        p?.kids.Remove(this);
        p = parent;
        parent?.kids.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            if (parent != null)
            {
                Vector3 s = parent.lossyScale;
                ls = new Vector3(s.x == 0 ? 0 : ws.x / s.x, s.y == 0 ? 0 : ws.y / s.y, s.z == 0 ? 0 : ws.z / s.z);
            }
            else ls = ws;
        }
        gameObject.Propagate();
    }

    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    public bool IsChildOf(Transform parent) { for (var t = this; t != null; t = t.p) if (t == parent) return true; return false; }

    // A child by name, or a path of names separated by '/'; inactive children included.
    public Transform Find(string name)
    {
        Transform t = this;
        foreach (var part in name.Split('/'))
            if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
        return t;
    }
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
}
