/*
 * Moves a spinning projectile in a straight line and hits and pushes the player on contact. It
 * removes itself after its lifetime, on touching the player, or on touching anything not tagged
 * "Weapon" once armed; the spawner must call SetDirection, since the direction starts as zero.
 */
using UnityEngine;

public class EnemyMoleProjectile : MonoBehaviour
{
	[SerializeField]
	private float m_MoveSpeed = 0.75f;
	[SerializeField]
	private float m_RotationSpeed = 5f;
	[SerializeField]
	private float m_ProjectilePushForce = 2f;

	private Vector3 m_Direction;
	private Rigidbody m_Rigidbody;

	[SerializeField]
	private GameObject m_SpriteMaracas;
	private SpriteRenderer m_MaracasRenderer;

	private bool m_IsDestroyed;
	private float m_DelayActivate = 0.1f;
	private float m_BirthTime = 0f;
	private float m_TimeOfLife = 3f;

	private int m_MaracasVfxCount = 5;

	void Start()
    {
		m_BirthTime = Time.time;
		m_Rigidbody = transform.GetComponent<Rigidbody>();
        m_MaracasRenderer = m_SpriteMaracas.GetComponent<SpriteRenderer>();
    }

    void FixedUpdate()
    {
		// Spin continues through the destroy delay; each physics step adds m_RotationSpeed times
		// m_MoveSpeed, e.g. 5 * 0.75 = 3.75 degrees.
		m_SpriteMaracas.transform.localEulerAngles += new Vector3(0f, 0f, m_RotationSpeed * m_MoveSpeed);
		if (!m_IsDestroyed)
		{
			// Move
			m_Rigidbody.MovePosition(transform.position + m_Direction * (m_MoveSpeed * Time.fixedDeltaTime));
			// Time Of Life
			if (m_BirthTime + m_TimeOfLife < Time.time)
			{
				KillProjectile();
			}
		}
    }

    private void Update()
    {
        // VFX
        if (m_MaracasVfxCount <= 0)
        {
            // The counter runs 5 down to 0, so a ghost is added every sixth frame.
            VfxController.Instance.AddGhost(m_MaracasRenderer);
            m_MaracasVfxCount = 5;
        }
        else m_MaracasVfxCount--;
    }

    public void SetDirection(Vector3 dir)
	{
		// Normalizing makes speed independent of dir's length.
		m_Direction = dir.normalized;
	}

	private void KillProjectile()
	{
		if (!m_IsDestroyed)
		{
			// The flag stops movement, hits and lifetime checks during the pending 0.1 s destroy.
			m_IsDestroyed = true;
			Destroy(gameObject, 0.1f);
        }
	}

	void OnTriggerEnter(Collider other)
	{
		if (!m_IsDestroyed && other.gameObject.CompareTag("Player"))
		{
			// Unnormalized, so push grows with distance between centres.
			Vector3 pushDir = other.gameObject.transform.position - transform.position;
			Player.Instance.GetHit(pushDir * m_ProjectilePushForce);
			KillProjectile();
			return;
		}
		if (!other.gameObject.CompareTag("Weapon"))
		{
			// Contacts within 0.1 s of spawning are ignored.
			if (m_BirthTime + m_DelayActivate < Time.time)
			{
				// Kill
				KillProjectile();
			}
		}
	}
}
