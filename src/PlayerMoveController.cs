/*
 * Turns and moves the player either from the compass heading or from an on-screen joystick. Start
 * finds the child Animator and the main camera and subscribes to the joystick's begin, controlling
 * and end events. In compass mode, which is the default, Update sets the yaw every frame and
 * FixedUpdate does nothing. In joystick mode, Update moves the player forward while a drag is
 * active and FixedUpdate turns toward the joystick direction relative to the camera.
 * CompassHeadingEnabled switches between the modes.
 */
using UnityEngine;
using XHFrameWork;

public class PlayerMoveController : MonoBehaviour
{

    public float turnspeed = 10;
    public float Speed = 6.0F;

    public FixedJoyStickHandler _moveJoystick;
    private Animator _animator;
    public int state;
    private bool _isMoving;
    private Vector3 _movingValue = Vector3.zero;
    private float _horizontalRotation;
    private float _verticalRotation;
    
    private Transform _PlayerCamTrans;
    private float _angle;
    

    //-------- compass -----------
    private Compass _compass;
    private Transform _trans;

    private bool _usingCompassTrueHeading = true;

    public void Awake()
    {
       
    }

    void Start()
    {
        _animator = transform.Find("MalePrefab").GetComponent<Animator>();
        // The leading "/" makes Find search from the scene root rather than among this transform's
        // children.
        _PlayerCamTrans = transform.Find("/Main Camera");

        // Register Event here
        _moveJoystick.beginControl.AddListener(DoWalkAnimation);
        _moveJoystick.controlling.AddListener(HandleMoving);
        _moveJoystick.endControl.AddListener(DoIdleAnimation);
        _compass = DDOLSingleton<Compass>.Instance;
        _trans = transform;
    }

    void Update()
    {
        if (_usingCompassTrueHeading)
        {
            // The compass overwrites the rotation every frame, so joystick input in this mode only
            // fills _movingValue without steering.
            _trans.rotation = Quaternion.Euler(0, _compass.CurrentHeading, 0);
        }
        else
        {
            _horizontalRotation = _movingValue.x;
            _verticalRotation = _movingValue.y;


            if (!_isMoving) return;
            // Movement follows the current facing at Speed units per second, not the joystick
            // vector; the joystick steers only through Rotating.
            transform.Translate(transform.forward * Speed * Time.deltaTime, Space.World);
        }
    }

    private void HandleMoving(Vector3 value)
    {
        _movingValue = value;
        _isMoving = true;
    }

    private void DoWalkAnimation()
    {
        _movingValue = Vector3.zero;
        _animator.SetTrigger("walk");
        _animator.speed = 2;
        // Starting a walk snaps the player's yaw to the camera's local yaw before steering begins.
        transform.localEulerAngles = new Vector3(0, _PlayerCamTrans.localEulerAngles.y, 0);
         
        _isMoving = true;
    }

    private void DoIdleAnimation()
    {
        _movingValue = Vector3.zero;
        _animator.SetTrigger("idle");
        _animator.speed = 1;
        _isMoving = false;
    }

    /// <summary>
    /// Measures the stick's angle from straight up and mirrors it for rightward input. For example,
    /// stick (1, 0) gives 90, becomes -90, and targets camera yaw plus 90, facing right; stick (0,
    /// -1) targets camera yaw minus 180.
    /// </summary>
    private void Rotating(float horizontalRotation, float verticalRotation)
    {
        //Calculate the current angle so be can mark the final angle relative to the current camera angle.
        var tempPlayerAngle = _PlayerCamTrans.eulerAngles.y;

        //Calculate the angle with the default forward direction.
        var tempCharacterAngle = Vector2.Angle(new Vector2(0, 1), new Vector2(horizontalRotation, verticalRotation));//the forward direction of the character is Vector2(0, 1)

        //Have to judge that should the rotation be positive or nagetive.
        tempCharacterAngle = horizontalRotation > 0 ? -tempCharacterAngle : tempCharacterAngle;

        //Calculate the final angle, and change the character rotation immediately.
        var tempTargetRotation = Quaternion.Euler(0, tempPlayerAngle - tempCharacterAngle, 0);
        // Moves a fraction fixedDeltaTime*turnspeed of the way each step, so with a fixed step of
        // 0.02 and turnspeed 10, 20 percent of the remaining turn is covered per step.
        transform.rotation = Quaternion.Lerp(transform.rotation,tempTargetRotation,Time.fixedDeltaTime*turnspeed);
    }

    private void FixedUpdate()
    {
        if (_usingCompassTrueHeading) return;

        // A centred stick skips rotation, so the player keeps its last facing.
        if (_horizontalRotation != 0 || _verticalRotation != 0)
        {
            Rotating(_horizontalRotation, _verticalRotation);
           
        }
    }

    public bool CompassHeadingEnabled { set { _usingCompassTrueHeading = value; } get { return _usingCompassTrueHeading; } }
}
