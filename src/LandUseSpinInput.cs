/*
 * Lets the user spin this object around its z axis by dragging. Drag start records the object's
 * centre in screen space and the current touch angle. Each drag event then rotates the object by
 * how far that angle changed since the last event.
 */
using UnityEngine;

public class LandUseSpinInput : MonoBehaviour {
    private Vector3 _center;
    private float _currentAngle;

    void Start() {
        UIEventListener uiEventListener = UIEventListener.Get(this.gameObject);
        uiEventListener.onDragStart += onDragStart;
        uiEventListener.onDrag += onDrag;
    }

    public void onDragStart(GameObject gameObject) {
        _center = UICamera.mainCamera.WorldToScreenPoint(this.transform.position);
        _currentAngle = GetTouchAngle(UICamera.currentTouch.pos);
    }

    public void onDrag(GameObject gameObject, Vector2 delta) {
        float newAngle = GetTouchAngle(UICamera.currentTouch.pos);
        float deltaAngle = newAngle - _currentAngle;

        var temp = this.transform.localEulerAngles;
        temp.z -= deltaAngle;
        this.transform.localRotation = Quaternion.Euler(temp);

        _currentAngle = GetTouchAngle(UICamera.currentTouch.pos);
    }


    private float GetTouchAngle(Vector2 touchPosition) {
        Vector2 xxx = touchPosition - (Vector2)_center;
        // Atan2(x, y) measures the angle clockwise from screen up, so onDrag subtracts the delta
        // from z to make the object follow the finger.
        float x = Mathf.Atan2(xxx.x, xxx.y);
        return Mathf.Rad2Deg * x;
    }
}
