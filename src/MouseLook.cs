/*
 * Turns the object with the mouse or with the AltHorizontal and AltVertical axes, and zooms a
 * child camera with the scroll wheel. Escape toggles cursor lock. While the cursor is unlocked, no
 * looking or zooming happens until a left click locks it again.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
    private Camera cam;
    /// <summary>
    /// The current field of view. It stays between zoomMax as the narrowest view and zoomBase as
    /// the starting view.
    /// </summary>
    private float zoom;
    private float zoomBase;
    
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }
    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;
    public float yMultiValKey = 1;
    public float xMultiValKey = 1;
    public float minimumX = -360F;
    public float maximumX = 360F;

    public float minimumY = -60F;
    public float maximumY = 60F;

    float rotationY = 0F;
    private bool cursorLocked;
    public float zoomMax = 15.0F;
    private float sensitivity = 10.0F;
    void Awake()
    {
        if(GetComponentInChildren<Camera>() != null)
        {
            cam = GetComponentInChildren<Camera>(true);
            // The camera's starting field of view becomes the widest zoom allowed.
            zoomBase = zoom = cam.fieldOfView;
        }       
    }
    void Start()
    {
        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
    }
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            CursorLockSwitch();
        }
        // A left click while unlocked locks the cursor and falls through, so looking resumes on
        // that same frame. Any other unlocked frame returns early.
        if(!cursorLocked)
        {
            if(Input.GetKeyDown(KeyCode.Mouse0))
            {
                CursorLockSwitch();
            }
            else
            {
                return;
            }
        }
        if (cam != null)
        {
            // Each scroll unit changes the field of view by 10 degrees. For example, from 60,
            // scrolling up 2 gives 40, and the clamp stops it at 15.
            zoom -= Input.mouseScrollDelta.y * sensitivity;
            zoom = Mathf.Clamp(zoom, zoomMax, zoomBase);
            cam.fieldOfView = zoom;
        }
        

        if (axes == RotationAxes.MouseXAndY)
        {
            HandleHorizontal();
            HandleVertical();
        }
        else if (axes == RotationAxes.MouseX)
        {
            HandleHorizontal();
        }
        else
        {
            HandleVertical();
        }
    }
    void HandleHorizontal()
    {
        // A nonzero key axis takes priority over the mouse, so both inputs never add together on
        // one frame.
        if(Input.GetAxis("AltHorizontal") != 0)
        {
            transform.Rotate(0.0f, Input.GetAxis("AltHorizontal") * (xMultiValKey), 0.0f);
        }
        else
        {
            transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
        }
    }
    void HandleVertical()
    {
        if (Input.GetAxis("AltVertical") != 0)
        {
            // Vertical input is summed into rotationY rather than applied as a delta, so the clamp
            // can hold the total pitch between minimumY and maximumY.
            rotationY += Input.GetAxis("AltVertical") * yMultiValKey;
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
        }
        rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

        // The pitch is negated because a positive X angle tilts down. For example, rotationY 30
        // gives -30 and tilts up. Roll is forced to 0.
        transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
    }
    void CursorLockSwitch()
    {     
        // Lock and visibility always flip together, so a locked cursor is always hidden.
        if (cursorLocked)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;            
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        cursorLocked = !cursorLocked;
    }
}
