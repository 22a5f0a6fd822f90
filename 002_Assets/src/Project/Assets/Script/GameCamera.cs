/*
 * Moves two camera transforms, front and back, between three preset pairs of local positions:
 * start, close-up and normal. Each move happens either at once or as a linear iTween move, and the
 * front camera can also be shaken. Start initializes iTween on both objects, and each To method
 * moves both cameras with the same time and delay.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour
{

    public Transform frontCamera;
    public Transform backCamera;

    public Vector3 frontStartView = new Vector3(43.45f,83.49f,109.3f);
    public Vector3 backStartView = new Vector3(27.69f,86.31f,201.3f);
    public Vector3 frontCloseUpView = new Vector3(43.45f, 83.49f, 78.5f);
    public Vector3 backCloseUpView = new Vector3(27.69f, 86.31f, 201.3f);
    public Vector3 frontNormalView = new Vector3(0.0f, 86.316f, 201.3f);
    public Vector3 backNormalView = new Vector3(0.0f, 86.316f, 201.3f);

    // Use this for initialization
    void Start()
    {
        iTween.Init(frontCamera.gameObject);
        iTween.Init(backCamera.gameObject);
    }

    //摄像机抖动特效
    public void CameraShake(float min,float max, float time)
    {
        // Each axis gets a random magnitude between min and max with a random sign, because
        // Range(0, 2) returns 0 or 1; only the front camera is punched.
        iTween.PunchPosition(frontCamera.gameObject, iTween.Hash("x", UnityEngine.Random.Range(min, max) * (UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1), "y", UnityEngine.Random.Range(min, max) * (UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1), "time", time));
    }

    public void SetCameraToPosition(Transform cameraTrans,Vector3 pos,float time = 0.0f, float delay = 0.0f)
    {
        // A time at or near zero sets the local position immediately and ignores delay; otherwise
        // iTween moves in local space with linear easing and no looping.
        if (time <= 0.000001)
        {
            cameraTrans.localPosition = pos;
        }
        else
        {
            iTween.MoveTo(cameraTrans.gameObject, iTween.Hash("position", pos, "time", time, "delay", delay, "islocal", true, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.none, "ignoretimescale", false));
        }
    }

    public void ToStart(float time = 0.0f, float delay = 0.0f)
    {
        SetCameraToPosition(frontCamera, frontStartView, time, delay);
        SetCameraToPosition(backCamera, backStartView, time, delay);
    }

    public void ToCloseUp(float time = 0.0f, float delay = 0.0f)
    {
        SetCameraToPosition(frontCamera, frontCloseUpView, time, delay);
        SetCameraToPosition(backCamera, backCloseUpView, time, delay);
    }

    public void ToNormal(float time = 0.0f, float delay = 0.0f)
    {
        SetCameraToPosition(frontCamera, frontNormalView, time, delay);
        SetCameraToPosition(backCamera, backNormalView, time, delay);
    }
}
