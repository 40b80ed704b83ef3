/*
 * Player state for other code: a climbing flag that raises OnClimbActivated on each toggle, a
 * falling test on the body's speed, and a hit that pushes the body and plays the hit effect.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField] private float m_FallSpeed = 2f;

    private Rigidbody m_Rigidbody;
    private bool m_IsClimbing;

    public event Action OnClimbActivated;

    protected static Player s_Instance;
    public static Player Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = FindObjectOfType<Player>();
            return s_Instance;
        }
    }

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    public void SwitchClimb()
    {
        m_IsClimbing = !m_IsClimbing;
        OnClimbActivated?.Invoke();
    }

    public bool IsClimbing()
    {
        return m_IsClimbing;
    }

    public bool IsFalling()
    {
        // With the default of 2, a y velocity of -5 counts as falling and -1 does not.
        return m_Rigidbody.velocity.y < -m_FallSpeed;
    }

    public void GetHit(Vector3 force)
    {
        m_Rigidbody.AddForce(force, ForceMode.Impulse);
        VfxController.Instance.HitPlayer(gameObject);
    }
}
