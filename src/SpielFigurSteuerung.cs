/*
 * Lets the owning player move a networked first-person figure. Instances without authority switch
 * their camera off and read no input. Each physics step first turns the head with the mouse, then
 * moves the CharacterController relative to where the figure faces.
 */
using UnityEngine;
using Mirror;


public class SpielFigurSteuerung : NetworkBehaviour
{
    public Transform playerBody;
    public float mouseSensitivity = 120f;
    /// <summary>
    /// Summed pitch in degrees, kept between -90 and 90 so the view cannot flip over.
    /// </summary>
    float xRotation;

    private CharacterController meinCharController;
    public bool isGrounded;
    private Vector3 moveDirection = Vector3.zero;
    private float moveSpeed = 10f;
    private float jumpSpeed = 4f;
    private float gravity =9.5f;


    [SerializeField] private Camera meineCamera;

    void Awake()
    {
        meinCharController = GetComponent<CharacterController>();
    }
    void Start()
    {
        if (!hasAuthority)
        {
            meineCamera.enabled = false; // deaktiviert die Kamera fremder Spielfiguren
        }
    }

    void FixedUpdate() // wegen Charactercontroller
    {

        if (!hasAuthority)
            return;

        Kopfbewegung();

        Debug.Log("in Steuerung von Spielfigur");
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        Vector3 move = new Vector3(x, 0f, z);
        Vector3 moveInBlickrichtung = transform.TransformDirection(move);
        // Inside FixedUpdate, deltaTime is the fixed step. With full input and a step of 0.02 s,
        // the figure moves 10 × 0.02 = 0.2 units per step.
        Vector3 moveAuswertung = moveSpeed * Time.deltaTime * moveInBlickrichtung;
        
        // The vertical part carries over from the last step; only x and z come from input.
        moveDirection = new Vector3(moveAuswertung.x, moveDirection.y, moveAuswertung.z);

        meinCharController.Move(moveDirection);
    }

    void Kopfbewegung()
    {               
        // With an axis value of 1, sensitivity 120 and a step of 0.02 s, the turn is 2.4 degrees.
        float maus_X = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
        float maus_Y = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

        xRotation -= maus_Y;
        xRotation = Mathf.Clamp( xRotation, -90f, 90f);

        // Pitch goes on the camera, yaw on playerBody (the figure that walks), so looking up and
        // down never tilts the movement direction.
        meineCamera.transform.localRotation = Quaternion.Euler( xRotation, 0 , 0);
        playerBody.Rotate(Vector3.up * maus_X);
    }

    bool PlayerJumped()
    {
        return meinCharController.isGrounded && Input.GetKey(KeyCode.Space);
    }
}
