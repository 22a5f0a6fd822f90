/*
 * Spawns short flare effects from a shared pool at an object's position with a random tilt, and
 * returns them to the pool at once or after a delay. One scene instance set in Awake backs every
 * static call, so the calls need Awake to have run, and the pool is only looked up in Start.
 */
using UnityEngine;
using PathologicalGames;

public class KillFlare : MonoBehaviour
{
    SpawnPool pool;

    string poolName = "Misc";
    string flareName = "daoguang_shouji";

    public float flareZ = 10.0f;
    public float rotateMin = -30;
    public float rotateMax = 30;
    public float flareTime = 0.2f;
    public Vector3 baseScale = new Vector3(5, 5, 1);

    private static KillFlare Instance
    {
        get;
        set;
    }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        pool = PathologicalGames.PoolManager.Pools[poolName];
    }

    public static Transform CreateFlare(Transform obj, float scale = 1.0f)
    {
        Vector3 pos = obj.position;
        pos.z = Instance.flareZ;
        Vector3 rotate = Vector3.zero;
        // Angle is drawn from rotateMin..rotateMax (-30..30 by default), then half the time
        // shifted by 90, e.g. 10 becomes 100, giving two perpendicular bands of tilt.
        rotate.z = UnityEngine.Random.Range(Instance.rotateMin, Instance.rotateMax);
        if (UnityEngine.Random.value < 0.5)
        {
            rotate.z += 90;
        }

        Transform f = Instance.pool.Spawn(Instance.flareName, obj);
        if (f)
        {
            f.position = pos;
            f.localEulerAngles = rotate;
            f.localScale = Instance.baseScale * scale;
        }
        return f;
    }

    public static void ReleaseFlare(Transform flare)
    {
        if (flare.gameObject.activeSelf)
        {
            Instance.pool.Despawn(flare);
        }
        // Reparenting runs even when the flare was already inactive, so it stops following the
        // object it was spawned under.
        flare.parent = Instance.transform;
    }

    public static void ScheduleFlare(Transform flare, float time = -1)
    {
        if (time < 0)
        {
            time = Instance.flareTime;
        }
        Instance.pool.Despawn(flare, time);
    }
}
