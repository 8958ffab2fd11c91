/*
 * On-screen touch joystick that feeds CrossPlatformInputManager axes. Awake rescales the stick
 * graphics to a physical size in millimetres using the screen DPI. Pointer down shows the stick
 * where the screen was touched, dragging turns the offset from that point into axis values of
 * length up to 1, and release hides it. Optional features report how long the stick is held,
 * signal a button on a quick tap, and after a quick swipe keep the axes frozen for holdTime before
 * zeroing them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(NonDrawingGraphic))]
public class IOStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IEventSystemHandler
{
    [Header("Sticks size in mm")]
    public float stickBaseRealSize = 35;

    public Transform stickTransform;
    public Transform stickBaseTransform;
    public float holdTime = 0.2f;
    public bool holdAfterSwipe;
    public bool sendPressTime;
    public string horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input
    public string verticalAxisName = "Vertical"; // The name given to the vertical axis for the cross platform input
    public string pressTimeAxisName = "PressTime";
    public string tapButtonName = "PressStick";
    public string swipeButtonName = "SwipeStick";

    public float minSens = 0.1f;

    private CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis verticalVirtualAxis;
    private CrossPlatformInputManager.VirtualAxis pressTimeVirtualAxis;

    private float pressTime;
    private bool pressed;
    private Vector3 stickPos;
    private bool hold;
    private bool dragged;
    /// <summary>
    /// Drag radius in pixels at which the axes reach full deflection.
    /// </summary>
    private float maxMagnitude;

    void Awake()
    {
        // Any axes already registered under these names are removed first, so this stick registers
        // its own.
        CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(pressTimeAxisName);

        //resize stick in mm
        float curStickSize = stickBaseTransform.GetComponent<RectTransform>().sizeDelta.x * stickBaseTransform.lossyScale.x * 25.4f / Screen.dpi;
        float k = stickBaseRealSize / curStickSize;

        stickBaseTransform.GetComponent<RectTransform>().sizeDelta = stickBaseTransform.GetComponent<RectTransform>().sizeDelta * k;
        stickTransform.GetComponent<RectTransform>().sizeDelta = stickTransform.GetComponent<RectTransform>().sizeDelta * k;

        // Full deflection is a quarter of the resized base width in screen pixels.
        maxMagnitude = stickBaseTransform.GetComponent<RectTransform>().sizeDelta.x * stickBaseTransform.lossyScale.x / 4;
    }

    void OnEnable()
    {
        UpdateVirtualAxes(Vector2.zero);
    }

    void Update()
    {
        if (sendPressTime)
        {
            pressTimeVirtualAxis.Update(pressed ? Time.time - pressTime : 0);
        }
    }

    private void CreateVirtualAxes()
    {
        // set axes to use
        horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(horizontalVirtualAxis);
        verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(verticalVirtualAxis);

        if (sendPressTime)
        {
            pressTimeVirtualAxis = new CrossPlatformInputManager.VirtualAxis(pressTimeAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(pressTimeVirtualAxis);
        }

        hold = false;
        UpdateVirtualAxes(Vector2.zero);
    }

    private void UpdateVirtualAxes(Vector2 value)
    {
        // Axes are created on first use, so the call from OnEnable registers them.
        if (horizontalVirtualAxis == null || verticalVirtualAxis == null || (sendPressTime && pressTimeVirtualAxis == null))
            CreateVirtualAxes();

        ApplySens(ref value);

        horizontalVirtualAxis.Update(value.x);
        verticalVirtualAxis.Update(value.y);
        if (sendPressTime)
        {
            pressTimeVirtualAxis.Update(pressed ? Time.time - pressTime : 0);
        }
    }

    private void ApplySens(ref Vector2 value)
    {
        // Example: with minSens 0.1, the value (0.05, 0.05), of length about 0.07, becomes zero.
        if (value.magnitude < minSens)
        {
            value = Vector2.zero;
        }
    }

    public void ClearAxis()
    {
        pressed = false;
        stickTransform.gameObject.SetActive(false);
        stickBaseTransform.gameObject.SetActive(false);
        hold = false;
    }

    public void OnPointerDown(PointerEventData data)
    {
        pressed = true;
        stickBaseTransform.gameObject.SetActive(true);
        stickTransform.gameObject.SetActive(true);

        stickTransform.position = data.position;
        stickBaseTransform.position = data.position;

        pressTime = Time.time;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragged = true;
    }

    public void OnDrag(PointerEventData data)
    {
        // The offset from the press point is clamped to maxMagnitude and divided by it. Example:
        // maxMagnitude 50 and an offset of (30, 40) give (0.6, 0.8); (60, 80) clamps to the same.
        var pos = data.position - data.pressPosition;
        if (pos.magnitude > maxMagnitude)
        {
            pos = Vector2.ClampMagnitude(pos, maxMagnitude);
        }
        var mag = pos.magnitude / maxMagnitude;
        stickTransform.position = data.pressPosition + pos;
        // While a swipe hold is active the knob still moves, but the axes keep the swipe's last
        // value.
        if (hold)
            return;
        if (pos.magnitude > 0)
        {
            UpdateVirtualAxes(pos.normalized * mag);
        }
        else
        {
            UpdateVirtualAxes(Vector2.zero);
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        dragged = false;
        if (hold)
            return;
        // A drag that ends within 0.3 s and travelled more than 2% of the screen width is a swipe:
        // the swipe button is released and HoldStick freezes the axes instead of zeroing them.
        // Example: a 1000 px wide screen needs over 20 px.
        if (Time.time - pressTime <= 0.3f && holdAfterSwipe)
        {
            if (((data.position - data.pressPosition) / Screen.width).magnitude > 0.02f)
            {
                CrossPlatformInputManager.SetButtonUp(swipeButtonName);
                HoldStick();
                return;
            }
        }
        UpdateVirtualAxes(Vector2.zero);
    }

    public void OnPointerUp(PointerEventData data)
    {
        pressed = false;
        stickTransform.gameObject.SetActive(false);
        stickBaseTransform.gameObject.SetActive(false);


        // A release within 0.3 s without a drag counts as a tap, and only when holdAfterSwipe is
        // set.
        if (Time.time - pressTime <= 0.3f && holdAfterSwipe && !dragged)
        {
            CrossPlatformInputManager.SetButtonUp(tapButtonName);
        }

    }

    private void HoldStick()
    {
        if (!holdAfterSwipe)
            return;
        hold = true;
        // After holdTime seconds, ReleaseStick clears hold and zeroes the axes.
        Invoke("ReleaseStick", holdTime);
    }

    private void ReleaseStick()
    {
        hold = false;
        UpdateVirtualAxes(Vector2.zero);
    }
}
