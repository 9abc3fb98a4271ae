/*
 * Each physics step, moves a character controller from the input axes, turns it smoothly toward
 * the input direction and applies a fixed downward step. The last yaw is kept between steps, so
 * the character holds its facing when input stops.
 */
using UnityEngine;

public class enemyTestPlayerController : MonoBehaviour
{

    private float m_look_at_angle;

    public float WalkSpeed = 5f;
    public float TurnSpeed = 5f;
    public float Gravity = -9.8f;

    public bool InvertInputX = true;
    public bool InvertInputY = true;

    private float m_input_deadzone = 0.1f;

    void Start()
    {
    
    }

    void Update()
    {
    
    }

    void FixedUpdate()
    {

        float dt = Time.deltaTime;

        float move_speed = 0f;
        Vector2 input = GetInputVector();

        if (input.magnitude > m_input_deadzone)
        {
            move_speed = WalkSpeed;
        }

        if (move_speed > 0.01f)
        {
            // Updated only while moving. Below the 0.1 deadzone the speed stays 0, so small stick
            // drift neither moves nor turns the character.
            m_look_at_angle = GetAngleFromDirection(input);
        }

        Quaternion target_rotation = Quaternion.AngleAxis(m_look_at_angle, Vector3.up);
        // Each step moves a fixed fraction toward the target: TurnSpeed 5 with dt 0.02 covers 10%
        // of the remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, TurnSpeed * dt);

        Vector3 forward = new Vector3(input.x, 0f, input.y);
        forward = forward * move_speed * dt;
        forward.y = Gravity * dt;

        CharacterController controller = GetComponent<CharacterController>();
        if (controller != null)
        {
            controller.Move(forward);
        }

    }

    private Vector2 GetInputVector()
    {
        float input_x = Input.GetAxis("Horizontal");
        float input_y = Input.GetAxis("Vertical");

        Vector2 input = new Vector2(input_x, input_y);
        if (InvertInputX)
            input.x = -input.x;

        if (InvertInputY)
            input.y = -input.y;

        // Keeps diagonals from being faster: (1, 1) with length 1.41 is scaled down to length 1.
        input = Vector2.ClampMagnitude(input, 1f);

        return input;
    }

    private float GetAngleFromDirection(Vector2 direction)
    {
        // Vector2.Angle is unsigned (0 to 180), so the sign comes from x: (1, 0) gives 90 and (-1,
        // 0) gives -90.
        float angle = Vector2.Angle(direction, Vector2.up);
        if (direction.x < 0f)
            angle = -angle;

        return angle;
    }

}
