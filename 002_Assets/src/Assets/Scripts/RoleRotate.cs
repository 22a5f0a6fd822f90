/*
 * Spins a transform about its local Y axis by the horizontal drag of the first touch, and ignores
 * touches while NGUI reports a hovered object.
 */
using UnityEngine;

public class RoleRotate : MonoBehaviour
{
    public Transform trans;

    public float rotateScale = -1;

    void Start()
    {
        if (trans == null)
        {
            trans = transform;
        }

        ResetRotate();
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (UICamera.hoveredObject != null)
            {
                return;
            }

            Touch touch = Input.touches[0];            
            Vector2 delta = touch.deltaPosition;

            // With rotateScale -1, a 10-pixel drag to the right turns the transform by -10
            // degrees.
            trans.Rotate(0, delta.x * rotateScale, 0, Space.Self);
        }
    }

    public void ResetRotate()
    {
        trans.localEulerAngles = Vector3.zero;
    }
}
