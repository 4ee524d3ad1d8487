using UnityEngine;

/// <summary>
/// First-person controller: keys move relative to the facing direction, the mouse turns the body
/// and tilts the camera.
/// </summary>
public class FigurSteuerung : MonoBehaviour
{
    CharacterController meinCharacterController;

    [SerializeField] Animator meinAnimator;

    public Transform spielerFigurCamera;

    public float speed = 5f;
    public float rotationsSpeed = 720f;
    public float mouseSensitivity = 300f;

    float xRotation;
    float yRotation;

    float moveSpeed = 10f;
    Vector3 moveDirection = new Vector3();
    public float schwerkraft = 40f;
    float aktuelleSchwerkraft = 0f;

    void Start()
    {
        meinCharacterController = this.GetComponent<CharacterController>();
    }

    void Update()
    {
        NeueBewegung();
        Kopfbewegung();
        Drehung();
        FigurAnimation();
    }

    void NeueBewegung()
    {

        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        Vector3 Bewegung = new Vector3(x, 0, z);
        Bewegung = transform.TransformDirection(Bewegung);


        //Bewegung Richtung = Bewegung auf den Achsen x und z
        Vector3 langsamereBewegung = (moveSpeed * Time.deltaTime * Bewegung);
        // Keeps the previous vertical component; only x and z are replaced each frame.
        moveDirection = new Vector3(langsamereBewegung.x, moveDirection.y, langsamereBewegung.z);

        // This frame's fall is the fall speed accumulated so far times the frame time.
        Vector3 aktuelleBewegungAufYAchse = new Vector3(0, -aktuelleSchwerkraft * Time.deltaTime, 0);

        // The fall speed grows by schwerkraft every second and starts anew once the figure stands
        // on the ground.
        aktuelleSchwerkraft += (schwerkraft * Time.deltaTime);

        meinCharacterController.Move(aktuelleBewegungAufYAchse);
        if (meinCharacterController.isGrounded) aktuelleSchwerkraft = 0f;

        //push function
        meinCharacterController.Move(moveDirection);


    }

    void FigurAnimation()
    {
        // A small threshold so tiny residual velocity does not hold the walking animation on.
        if (meinCharacterController.velocity.magnitude > 0.01f)
        {
            meinAnimator.SetBool("isWalking", true);
            meinAnimator.SetFloat("horizontal", Input.GetAxis("Horizontal"));
            meinAnimator.SetFloat("vertical", Input.GetAxis("Vertical"));
        }
        else
        {
            meinAnimator.SetBool("isWalking", false);
            meinAnimator.SetFloat("horizontal", 0f);
            meinAnimator.SetFloat("vertical", 0f);
        }
    }

   
    void Kopfbewegung()
    {
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime; //Y ist vertikale maus

        xRotation -= mouseY;
        // Clamped to plus or minus 90 degrees so the camera can look straight up or down but never
        // flip over.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f); //Berechnung grenzwerte
        // Pitch goes only on the camera and yaw only on the body, so moving follows the body's
        // turn but not the look angle.
        spielerFigurCamera.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
    }

    void Drehung()
    {
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime; //dreht sich um den Körper
        yRotation += mouseX;
        transform.localRotation = Quaternion.Euler(0, yRotation, 0);
    }

}
