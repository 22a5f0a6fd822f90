/*
 * Draws a camera-facing ribbon behind a moving object, built as a mesh on its MeshFilter.
 * TronTrailNodes is a fixed ring buffer of timestamped points where index 0 is the newest point
 * and negative indices count back from the oldest, and it samples a Catmull-Rom curve through
 * them. Each LateUpdate, TrailRenderEx shifts all points by velocity and by spaceTrans movement,
 * adds a point when the object has moved far enough, and drops points older than time seconds or
 * beyond length. It then samples section+1 curve points from head to tail and writes two vertices
 * per sample. StartTrail, SetTime, FadeOut and ClearTrail steer the time value that the update
 * eases toward desiredTime.
 */
using System;
using UnityEngine;

public class TronTrailSection
{
    public Vector3 point;
    public float time;
}

/// <summary>
/// Ring buffer over preallocated sections; Init must run before AddNode, and sections are reused
/// rather than reallocated, so callers overwrite point and time on each added node.
/// </summary>
internal class TronTrailNodes
{
    private int maxSize;
    private int startIndex = 0;
    private int count = 0;
    private TronTrailSection[] sections;

    public TronTrailNodes()
    {
    }

    public int Count
    {
        get { return this.count; }
    }

    /// <summary>
    /// Out-of-range reads return null and out-of-range writes are ignored; wrapping subtracts
    /// maxSize once, e.g. maxSize 5, startIndex 3, count 4: index 2 maps to slot 0 and index -1
    /// (oldest) maps to slot 1.
    /// </summary>
    public TronTrailSection this[int index]
    {
        get
        {
            if (index >= this.count)
            {
                return null;
            }
            if (index < 0)
            {
                // 从尾取  可以为负数  如   n[-1]
                if (index < -this.count)
                {
                    // 取得过多
                    return null;
                }
                int i = this.startIndex + this.count + index;
                if (i >= this.maxSize)
                {
                    i -= this.maxSize;
                }
                return this.sections[i];
            }
            // 从头取  不能为负数
            int s = this.startIndex + index;
            if (s >= this.maxSize)
            {
                s -= this.maxSize;
            }
            return this.sections[s];
        }
        set
        {
            if (index >= this.count)
            {
                return;
            }
            if (index < 0)
            {
                if (index < -this.count)
                {
                    return;
                }
                int i = this.startIndex + this.count + index;
                if (i >= this.maxSize)
                {
                    i -= this.maxSize;
                }
                this.sections[i] = value;
            }
            else
            {
                int s = this.startIndex + index;
                if (s >= this.maxSize)
                {
                    s -= this.maxSize;
                }
                this.sections[s] = value;
            }
        }
    }

    /// <summary>
    /// A capacity of zero or less leaves sections unallocated, and every later AddNode then warns
    /// and returns null.
    /// </summary>
    public void Init(int capacity)
    {
        this.maxSize = capacity;
        if (this.maxSize <= 0)
        {
            return;
        }
        this.sections = new TronTrailSection[this.maxSize];
        for (int i = 0; i < this.maxSize; i++)
        {
            this.sections[i] = new TronTrailSection();
        }
        Clear();
    }

    public void Clear()
    {
        this.startIndex = 0;
        this.count = 0;
    }

    /// <summary>
    /// Grows at the front by moving startIndex back one slot with wraparound, so the returned node
    /// becomes index 0; when full it returns null instead of overwriting the oldest.
    /// </summary>
    public TronTrailSection AddNode()
    {
        if (this.count >= this.maxSize)
        {
            Debug.LogWarning("Trail nodes is full!");
            return null;
        }
        this.startIndex--;
        if (this.startIndex < 0)
        {
            this.startIndex = this.maxSize - 1;
        }
        this.count++;
        return this.sections[this.startIndex];
    }

    /// <summary>
    /// Dropping count shortens the buffer from the far end, so this always discards the oldest node
    /// (index -1).
    /// </summary>
    public void RemoveNode()
    {
        if (this.count <= 0)
        {
            return;
        }
        this.count--;
    }

    /// <summary>
    /// t runs from the newest node (0) to the oldest (1) across count-1 uniform segments; e.g.
    /// count 4, t 0.5: p = 1, lt = 0.5, then p0..p3 are nodes 0..3. At t 1, p is capped to 1 after
    /// the decrement and p3 falls back to afterLast, so the curve ends exactly on the last node.
    /// </summary>
    public Vector3 CatmullRom(float t)
    {
        if (this.count == 0)
        {
            return Vector3.zero;
        }
        if (this.count == 1)
        {
            return this[0].point;
        }
        t = Mathf.Clamp01(t);
        
        // 插值方式

        if (this.count == 2)
        {
            return Vector3.Lerp(this[0].point, this[1].point, t);
        }
        int size = this.count - 1;
        int p = Mathf.Min(Mathf.FloorToInt(t * size), size - 1);
        float lt = t * size - p;
        // Phantom endpoints mirror the second and second-to-last nodes through the ends so the
        // first and last segments still get four control points.
        Vector3 beforeFirst = this[0].point * 2f - this[1].point;
        Vector3 afterLast = this[size].point * 2f - this[size - 1].point;
        p--;
        Vector3 p0 = (p >= 0) ? this[p].point : beforeFirst;
        Vector3 p1 = this[p + 1].point;
        Vector3 p2 = this[p + 2].point;
        Vector3 p3 = (p + 3 > size) ? afterLast : this[p + 3].point;
        return 0.5f * ((-p0 + 3f * p1 - 3f * p2 + p3) * (lt * lt * lt) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (lt * lt) + (-p0 + p2) * lt + 2f * p1);
    }
}

/// <summary>
/// Trail render for Particle System
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("Trail Render Ex")]
public class TrailRenderEx : MonoBehaviour
{
    // begin
    // 以下变量用Inspector面板修改
    public int nodeCapacity = 30;                   // 轨迹最大节点个数
    public bool fixLength = true;                   // 定长
    public float length = 20;                       // 轨迹长度
    /// <summary>
    /// The mesh holds section+1 rows of two vertices and section quads; section must be at least 1.
    /// </summary>
    public int section = 10;                        // 轨迹段数，越大越光滑。根据长度和粒子数目计算出合适的值
    public Transform spaceTrans;                    // 有些粒子系统会移动位置，因此设置个相对坐标系
    public Transform cameraTrans;                   // 相机Transform
    public float heightStart = 1;                   // 开始的高度
    public float heightEnd = 3;                     // 结束的高度
    public Color startColor = Color.white;          // 开始颜色
    public Color endColor = new Color(1, 1, 1, 0);  // 结束颜色
    /// <summary>
    /// Nodes whose timestamp is more than time seconds before the current time are dropped each
    /// frame, so this is the trail's lifetime in seconds.
    /// </summary>
    public float time = 2;                          // 轨迹变成 fadeTime 的速度，初始值作为轨迹最长时间
    public float timeTransitionSpeed = 1;           // 过渡时间，由于time秒内改变到 fadeTime
    public float desiredTime = 2;                   // 每次调用 fadeTime 结果
    /// <summary>
    /// Compared against the newest node after it has been shifted this frame.
    /// </summary>
    public float minDistance = 0.1f;                // 相距大于此距离才产生新的节点
    /// <summary>
    /// Added to every node each frame, so the whole trail drifts in this direction.
    /// </summary>
    public Vector3 velocity = Vector3.zero;         // 每秒运动向量。控制轨迹向量方向
    // end

    // 以下变量不用修改
    TronTrailNodes trailNodes = new TronTrailNodes();
    Transform trans;
    Mesh mesh;
    Matrix4x4 localSpaceTransform;
    Vector3 moveDelta;
    /// <summary>
    /// spaceTrans position from the previous frame; the difference is applied to every node so the
    /// trail moves with that transform.
    /// </summary>
    Vector3 preSpacePosition;
    /// <summary>
    /// Measured path length from the head after trimming; only computed when fixLength is on,
    /// otherwise 0.
    /// </summary>
    float trailLength;
    Vector3[] vertices;
    Vector3[] normals;
    Vector2[] uv;
    Color[] colors;
    int[] triangles;

    void Awake()
    {
        MeshFilter meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;
        this.trans = this.transform;
        this.mesh = meshFilter.mesh;
    }

    /// <summary>
    /// Arrays depend on nodeCapacity and section as set at Start; only section is re-checked later.
    /// </summary>
    void Start()
    {
        this.trailNodes.Init(this.nodeCapacity);
        InitMeshData();
        if (this.cameraTrans == null)
        {
            this.cameraTrans = Camera.main.transform;
        }
    }

    private void InitMeshData()
    {
        // Reallocates only when section has changed since the last call, so UpdateMesh can call
        // this every frame cheaply.
        int numVertices = this.section + 1;
        if (this.vertices == null || vertices.Length != numVertices * 2)
        {
            this.vertices = new Vector3[numVertices * 2];
            this.normals = new Vector3[numVertices * 2];
            this.uv = new Vector2[numVertices * 2];
            this.colors = new Color[numVertices * 2];
            this.triangles = new int[(numVertices - 1) * 2 * 3];
        }
    }

    public void StartTrail(float timeToTweenTo, float fadeInTime)
    {
        this.desiredTime = timeToTweenTo;
        if (this.time != this.desiredTime)
        {
            // Chosen so time reaches the target in fadeInTime seconds, e.g. time 0, target 2,
            // fadeInTime 0.5 gives 4 per second; when time already equals the target the old speed
            // is kept.
            this.timeTransitionSpeed = Mathf.Abs(this.desiredTime - this.time) / fadeInTime;
        }
        if (this.time <= 0)
        {
            this.time = 0.01f;
        }
    }

    public void SetTime(float trailTime, float timeToTweenTo, float tweenSpeed)
    {
        this.time = trailTime;
        this.desiredTime = timeToTweenTo;
        this.timeTransitionSpeed = tweenSpeed;
        if (this.time <= 0)
        {
            // ClearTrail also zeroes desiredTime, so timeToTweenTo is discarded when trailTime is
            // zero or less.
            ClearTrail();
        }
    }

    public void FadeOut(float fadeTime)
    {
        this.desiredTime = 0.0f;
        if (this.time > 0)
        {
            // Reaches zero in fadeTime seconds, e.g. time 2 and fadeTime 0.5 give 4 per second.
            this.timeTransitionSpeed = time / fadeTime;
        }
    }

    /// <summary>
    /// Runs after all Update calls, so the head uses the object's final position for the frame.
    /// </summary>
    void LateUpdate()
    {
        UpdateTrail(Time.time, Time.deltaTime);
    }

    void UpdateTrail(float currentTime, float deltaTime)
    {
        // 节点相对坐标移动
        this.moveDelta = this.velocity * deltaTime;
        if (this.spaceTrans != null)
        {
            this.moveDelta += this.spaceTrans.position - this.preSpacePosition;
            this.preSpacePosition = this.spaceTrans.position;
        }
        for (int i = 0; i < this.trailNodes.Count; i++)
        {
            this.trailNodes[i].point += this.moveDelta;
        }
        // 产生新的线段，以及计算线段个数，并移除超过定长
        Vector3 pos = trans.position;
        // Squared distances avoid a square root.
        if (trailNodes.Count == 0 || (trailNodes[0].point - pos).sqrMagnitude > minDistance * minDistance)
        {
            TronTrailSection ts = trailNodes.AddNode();
            if (ts != null)
            {
                ts.point = pos;
                ts.time = currentTime;
            }
        }
        // Removes from the oldest end only, stopping at the first node young enough. Once
        // ClearTrail has set time to 0, at most one node per distinct frame time survives, so the
        // mesh stays empty until time grows again.
        while (this.trailNodes.Count > 0 && currentTime > this.trailNodes[-1].time + time)
        {
            this.trailNodes.RemoveNode();
        }

        // 消失时间变化
        if (time > desiredTime)
        {
            this.time -= deltaTime * timeTransitionSpeed;
            if (this.time <= desiredTime)
            {
                this.time = desiredTime;
            }
        }
        else if (time < desiredTime)
        {
            this.time += deltaTime * timeTransitionSpeed;
            if (this.time >= desiredTime)
            {
                this.time = desiredTime;
            }
        }

        // 计算总长度
        this.trailLength = 0;
        // Accumulates segment lengths from the head; once the running total passes length, nodes
        // from index i on are removed, keeping 0..i-1. E.g. segments of 8 and length 20: totals 8,
        // 16, 24, then at i 4 nodes 4 onward are cut, leaving trailLength 24.
        if (this.fixLength)
        {
            for (int i = 1; i < this.trailNodes.Count; i++)
            {
                if (this.trailLength > this.length)
                {
                    while (i < this.trailNodes.Count)
                    {
                        this.trailNodes.RemoveNode();
                    }
                    break;
                }
                this.trailLength += Mathf.Sqrt(Vector3.SqrMagnitude(this.trailNodes[i].point - this.trailNodes[i - 1].point));
            }
        }

        // 更新网格数据
        UpdateMesh(currentTime, deltaTime);
    }

    /// <summary>
    /// The mesh is cleared every frame, so fewer than two nodes leaves nothing drawn.
    /// </summary>
    void UpdateMesh(float currentTime, float deltaTime)
    {
        this.mesh.Clear();
        int nodeCount = this.trailNodes.Count;
        if (nodeCount < 2)
        {
            return;
        }
        InitMeshData();
        localSpaceTransform = this.trans.worldToLocalMatrix;

        Vector3 perPos = Vector3.zero;
        for (int i = 0; i <= this.section; i++)
        {
            float lerp = Mathf.Clamp01((1.0f * i / this.section));
            if (this.fixLength)
            {
                // Trimming can overshoot by one segment, so samples are squeezed into the first
                // length/trailLength of the curve, e.g. 20/24, measured by curve parameter rather
                // than exact arc length.
                lerp *= Mathf.Clamp01(this.length / this.trailLength);
            }
            Vector3 currPos = this.trailNodes.CatmullRom(lerp);
            if (i == 0)
            {
                // the head takes the direction of its first section
                perPos = currPos * 2 - this.trailNodes.CatmullRom(lerp + 1.0f / this.section);
            }
            // Perpendicular to both the trail direction and the line to the camera, so the
            // ribbon's width faces the viewer; if these are parallel the cross product is near
            // zero and that row collapses to a point.
            Vector3 upDir = Vector3.Cross(perPos - currPos, cameraTrans.position - currPos);
            upDir = upDir.normalized;
            UpdateMeshSection(i, lerp, currPos, upDir);
            perPos = currPos;
        }

        // Vertices are assigned before triangles so the indices refer to vertices already present
        // in the cleared mesh.
        this.mesh.vertices = this.vertices;
        this.mesh.colors = this.colors;
        this.mesh.uv = this.uv;
        this.mesh.triangles = this.triangles;
        this.mesh.normals = this.normals;
    }

    /// <summary>
    /// t is the sample's curve parameter, so height, color and u coordinate all blend from the
    /// start values at the head to the end values at the tail.
    /// </summary>
    void UpdateMeshSection(int index, float t, Vector3 point, Vector3 upDir)
    {
        float f = 0;
        if (index != 0)
        {
            f = t;
        }
        float height = Mathf.Lerp(this.heightStart, this.heightEnd, t);
        // Points are in world space, and the mesh is drawn in this object's local space, hence the
        // conversion.
        this.vertices[index * 2] = this.localSpaceTransform.MultiplyPoint(point - upDir * height / 2);
        this.vertices[index * 2 + 1] = this.localSpaceTransform.MultiplyPoint(point + upDir * height / 2);
        this.uv[index * 2] = new Vector2(f, 0);
        this.uv[index * 2 + 1] = new Vector2(f, 1f);
        this.normals[index * 2] = -Vector3.forward;
        this.normals[index * 2 + 1] = -Vector3.forward;
        Color color = Color.Lerp(this.startColor, this.endColor, t);
        this.colors[index * 2] = color;
        this.colors[index * 2 + 1] = color;

        // Row index and the row before it form one quad, e.g. index 1 gives triangles 0,2,1 and
        // 2,3,1.
        if (index != 0)
        {
            int i = index - 1;
            this.triangles[i * 6] = i * 2;
            this.triangles[i * 6 + 1] = i * 2 + 2;
            this.triangles[i * 6 + 2] = i * 2 + 1;
            this.triangles[i * 6 + 3] = i * 2 + 2;
            this.triangles[i * 6 + 4] = i * 2 + 3;
            this.triangles[i * 6 + 5] = i * 2 + 1;
        }
    }

    public void ClearTrail()
    {
        this.desiredTime = 0.0f;
        this.time = 0.0f;
        this.trailNodes.Clear();
    }
}
