/*
 * Turns drags on a touch area into a camera orbit around a target and republishes pointer down and
 * up on two static subjects. Drag deltas scaled by kSensitivity add to a yaw and pitch angle.
 * SetZoom, Orbit and GoStart each change one input and call MoveCam, which kills the running
 * tweens and starts new ones.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public static Subject<PointerEventData> onDownPointer = new Subject<PointerEventData>();
    public static Subject<PointerEventData> onUpPointer = new Subject<PointerEventData>();
    [Header("Камера вращается вокруг оружия")]
    public Transform camTrans;
    public Transform targetTrans;
    public float kSensitivity = 0.2f;
    public float defaultZoom = 3f;
    [Tooltip("Сдвиг вида при открытой панели")]
    public Vector3 offsetV3;
    public bool isOffset;
    private float zoom;
    private Vector2 angle;
    private Tween moveTween, rotateTween;

    public void OnPointerDown(PointerEventData eventData)
    {
        onDownPointer.OnNext(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onUpPointer.OnNext(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Orbit(eventData.delta.x * kSensitivity, eventData.delta.y * kSensitivity);
    }

    public void SetZoom(float value, bool animate)
    {
        zoom = value;
        MoveCam(animate ? 0.5f : 0);
    }

    public void Orbit(float x, float y)
    {
        angle += new Vector2(x, y);
        MoveCam(0);
    }

    public void GoStart(bool isOffset, float time)
    {
        this.isOffset = isOffset;
        angle = Vector2.zero;
        MoveCam(time);
    }

    void MoveCam(float time)
    {
        if (moveTween != null) moveTween.Kill();
        if (rotateTween != null) rotateTween.Kill();
        var rotation = Quaternion.Euler(-angle.y, angle.x, 0);
        // The camera sits zoom units behind the target along the rotation, plus offsetV3 turned
        // the same way when isOffset is set. Angle (0, 0), zoom 3 and offset (0.8, 0, 0) give
        // target + (0.8, 0, -3).
        moveTween = camTrans.DOMove(targetTrans.position + rotation * (Vector3.back * zoom + (isOffset ? offsetV3 : Vector3.zero)), time);
        rotateTween = camTrans.DORotateQuaternion(rotation, time);
    }
}
