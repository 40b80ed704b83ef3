/*
 * Makes the camera follow the object tagged Player. Each axis eases toward the player's position
 * minus an offset chosen by the current camera state, and DOTween rotates the camera over one
 * second whenever the state changes. The state starts as Village, but Start sets it to Fixed, so
 * the camera stays still until SwitchState or an Active method picks a following state. While
 * TitleScreen is true, SwitchState ignores requests and FixedUpdate does nothing. CameraShake adds
 * a random jitter in x and y after each follow step until its time runs out.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("Global settings")]
    [SerializeField]
    private Vector3 m_CamOffset = Vector3.zero;

    [SerializeField]
    private Vector3 m_OriginRotation = Vector3.zero;

    [Header("Village settings")]
    [SerializeField]
    private Vector3 m_VillageOffset = Vector3.zero;

    [SerializeField]
    private Vector3 m_VillageRotation = Vector3.zero;

    [Header("Climb settings")]
    [SerializeField]
    private Vector3 m_ClimbCamOffset = Vector3.zero;

    [SerializeField]
    private Vector3 m_ClimbCamRotation = Vector3.zero;

    [Header("Smooth settings")]
    [SerializeField]
    private float m_SmoothX = 0.4f;

    [SerializeField]
    private float m_SmoothY = 0.4f;

    [SerializeField]
    private float m_SmoothZ = 0.4f;

    [Header("Climb Smooth settings")]
    [SerializeField]
    private float m_ClimbSmoothX = 0.1f;

    [SerializeField]
    private float m_ClimbSmoothY = 0.1f;

    [SerializeField]
    private float m_ClimbSmoothZ = 0.1f;

    [Header("Shake settings")]
    private float shakeDuration = 0;

    [SerializeField] private float shakeAmount = 0.7f;

    private Vector3 m_FixedPosition = Vector3.zero;
    private Quaternion m_FixedRotation = Quaternion.identity;

    /// <summary>
    /// Finds a CameraController in the scene on first use, or creates a new GameObject carrying one
    /// if none exists, so callers get a component even when none was placed.
    /// </summary>
    public static CameraController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CameraController>();

                if (_instance == null)
                {
                    _instance = new GameObject("YOU FORGET TO ADD A CAMERA *FACEPALM*").AddComponent<CameraController>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Holds the SmoothDamp speed for each axis and carries it from one FixedUpdate to the next.
    /// </summary>
    private Vector3 m_Velocity = Vector3.zero;

    private GameObject m_Player = null;

    private CameraState m_CurrentState = CameraState.Village;

    public bool TitleScreen = true;

    private void Start()
    {
        // Start needs an object tagged Player with a Player component, whose climb event is routed
        // to ActiveClimbPhase.
        m_Player = GameObject.FindGameObjectWithTag("Player");
        
        Player player = m_Player.GetComponent<Player>();
        player.OnClimbActivated += ActiveClimbPhase;

        m_CurrentState = CameraState.Fixed;
    }

    public void SwitchState(CameraState state)
    {
        if(TitleScreen)
        {
            return;
        }
        
        switch (state)
        {
            case CameraState.Gameplay:
                // A Gameplay request is ignored while climbing, so leaving a climb must go through
                // ActiveClimbPhase.
                if (m_CurrentState != CameraState.Climbing)
                {
                    ActiveGameplayPhase();
                }
                break;
            
            case CameraState.Village:
                ActiveVillagePhase();
                break;
            
            case CameraState.Climbing:
                ActiveClimbPhase();
                break;
        }
    }

    public void ActiveVillagePhase()
    {
        m_CurrentState = CameraState.Village;

        transform.DORotate(m_VillageRotation, 1.0f);
    }

    /// <summary>
    /// Acts as a toggle: a call while already Climbing switches to Gameplay, so the same climb
    /// event can both start and end climbing.
    /// </summary>
    public void ActiveClimbPhase()
    {
        if (m_CurrentState == CameraState.Climbing)
        {
            ActiveGameplayPhase();
            return;
        }
        m_CurrentState = CameraState.Climbing;

        transform.DORotate(m_ClimbCamRotation, 1.0f);

    }

    public void ActiveGameplayPhase()
    {
        m_CurrentState = CameraState.Gameplay;

        transform.DORotate(m_OriginRotation, 1.0f);
    }

    public void SetFixedPosition(Vector3 position, Quaternion rotation)
    {
        transform.DOMove(position, 1.0f);
        transform.DORotate(rotation.eulerAngles, 1.0f);

        // Fixed makes FixedUpdate return early, so the follow code does not override the move
        // tween.
        m_CurrentState = CameraState.Fixed;
    }

    /// <summary>
    /// The amount is always replaced, but the duration is set only when no shake is running, so a
    /// call during a shake changes its strength without making it longer.
    /// </summary>
    public void CameraShake(float duration, float amount = 0.7f)
    {
        shakeAmount = amount;
        
        if (shakeDuration <= 0)
        {
            shakeDuration = duration;
        }
    }

    void FixedUpdate()
    {        
        if(m_CurrentState == CameraState.Fixed || TitleScreen)
        {
            return;
        }

        Vector3 offset = Vector3.zero;

        switch (m_CurrentState)
        {
            case CameraState.Gameplay:
                offset = m_CamOffset;
                break;
            
            case CameraState.Village:
                offset = m_VillageOffset;
                break;
            
            case CameraState.Climbing:
                offset = m_ClimbCamOffset;
                break;
            
            case CameraState.Fixed:
                return;
        }
        
        // The target is the player's position minus the offset; for example, a player x of 10 and
        // an offset x of 2 give 8. While climbing, the smaller climb smooth times (0.1 against 0.4
        // by default) make the camera catch up faster.
        float newPosX = Mathf.SmoothDamp(transform.position.x, m_Player.transform.position.x - offset.x,
            ref m_Velocity.x, Player.Instance.IsClimbing() ? m_ClimbSmoothX : m_SmoothX);
        
        float newPosY = Mathf.SmoothDamp(transform.position.y, m_Player.transform.position.y - offset.y,
            ref m_Velocity.y, Player.Instance.IsClimbing() ? m_ClimbSmoothY : m_SmoothY);

        float newPosZ = Mathf.SmoothDamp(transform.position.z, m_Player.transform.position.z - offset.z,
            ref m_Velocity.z, Player.Instance.IsClimbing() ? m_ClimbSmoothZ : m_SmoothZ);

        transform.position = new Vector3(newPosX, newPosY, newPosZ);

        //Screenshake
        if (shakeDuration > 0)
        {
            // The shake is added to the followed position, so the next frame's SmoothDamp starts
            // from the shaken spot. Time.deltaTime inside FixedUpdate is the fixed step.
            Vector3 shakeOffset = UnityEngine.Random.insideUnitCircle * shakeAmount;
            shakeOffset.z = 0;

            transform.position += shakeOffset;
            shakeDuration -= Time.deltaTime;
        }
    }

    private static CameraController _instance;
}
