using UnityEngine;

// Jumps target across rect in time seconds: x goes from rect.xMin to rect.xMax (the other way with reverseX),
// y rises from rect.yMin to rect.yMax at half time and comes back down; then notify is called.
public class JumpTween : MonoBehaviour
{
    public Transform target;
    public System.Action notify;
    public bool reverseX;
    public Rect rect;
    public float time = 1f;

    private bool isPlaying;
    private float timePass;

    public void Play()
    {
        if (target == null)
        {
            target = transform;
        }
        timePass = 0f;
        isPlaying = true;
        Move(0f);
    }

    public void Stop()
    {
        isPlaying = false;
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        timePass += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(timePass / time) : 1f;
        Move(t);
        if (t >= 1f)
        {
            isPlaying = false;
            if (notify != null)
            {
                notify();
            }
        }
    }

    private void Move(float t)
    {
        Vector3 pos = target.localPosition;
        pos.x = reverseX ? rect.xMax - rect.width * t : rect.xMin + rect.width * t;
        pos.y = rect.yMin + rect.height * 4f * t * (1f - t);
        target.localPosition = pos;
    }
}
