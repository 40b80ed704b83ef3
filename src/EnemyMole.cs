/*
 * A burrowing enemy that hides in a hole and stays invulnerable until the player comes close. Once
 * SearchPlayer sees the player inside both the range and the height window after the cooldown,
 * StartAttackCoroutine raises the mole, throws a projectile one second later unless it was hit,
 * and sinks it after another second. FixedUpdate tweens the sprite toward the up or down position
 * chosen by m_IsGoingUp. Hits lower HP by an amount that depends on pickaxe upgrades, knock off
 * the sombrero once, and start the shared dying sequence from Enemy.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class EnemyMole : Enemy
{
    [Header("Mole")]
    [SerializeField] private GameObject m_Projectile;
    private Animator m_Animator;

    [SerializeField] private GameObject m_SpriteMole;

    private Vector3 m_PositionUp;
    private Vector3 m_PositionDown;
    private bool m_IsGoingUp;

    [SerializeField] private float m_AttackCooldown = 2f;
    /// <summary>
    /// Earliest time the mole may surface again; set to the current time in Awake so the first
    /// attack can start at once.
    /// </summary>
    private float m_NextGoingOut;

    [SerializeField] private GameObject m_Hole;

    [SerializeField] private GameObject m_Sombrero;
    private SpriteRenderer m_SombreroRenderer;
    private Material m_SombreroMaterial;
    private bool m_HasSombrero = true;
    /// <summary>
    /// Set by a hit while the mole is exposed, which cancels the pending throw; cleared when the
    /// mole returns to the hole.
    /// </summary>
    private bool m_IsHit;

    protected override void Awake()
    {
        base.Awake();

        // The mole begins underground, so hits and contact damage are ignored until GoOutOfHole.
        m_IsInvulnerable = true;

        m_NextGoingOut = Time.time;
        m_IsGoingUp = false;

        m_SombreroRenderer = m_Sombrero.GetComponent<SpriteRenderer>();
        m_SombreroMaterial = m_SombreroRenderer.material;

        // Sets the hole's world rotation to the value of its local rotation.
        m_Hole.transform.rotation = m_Hole.transform.localRotation;
    }

    protected override void Start()
    {
        base.Start();

        // Read after base.Start resets the root rotation, so the captured world position already
        // reflects that reset; the hidden position is one unit lower.
        m_PositionUp = m_SpriteMole.transform.position;
        m_PositionDown = m_PositionUp + Vector3.down;

        m_SpriteMole.transform.position = m_PositionDown;

        m_Animator = GetComponentInChildren<Animator>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(m_SombreroMaterial);
    }

    private void FixedUpdate()
    {
        // A new 0.5 s tween toward the current target is started on every physics step, so
        // flipping m_IsGoingUp redirects the sprite at once.
        if (m_IsGoingUp)
        {
            m_SpriteMole.transform.DOMove(m_PositionUp, 0.5f);
        }
        else
        {
            m_SpriteMole.transform.DOMove(m_PositionDown, 0.5f);
        }
    }

    protected override void SearchPlayer()
    {
        if(m_NextGoingOut < Time.time)
        {
            base.SearchPlayer();

            float distance = Vector3.Distance(transform.position, m_Target.transform.position);

            // Both checks must pass: with range 5 and height 2, a player 4 units away sideways and
            // 3 units up is 5 units away, which is not below 5, so there is no aggro. m_HasAggro
            // keeps a second attack from starting while one is running.
            if (distance < m_DistRangeAggro && Mathf.Abs(m_Target.transform.position.y - transform.position.y) < m_DistHeightAggro && !m_HasAggro)
            {
                m_HasAggro = true;
                StartCoroutine(StartAttackCoroutine());
            }
        }
    }

    /// <summary>
    /// Timeline: surface at 0 s, throw at 1 s unless hit, sink at 2 s; the cooldown is counted from
    /// the sink.
    /// </summary>
    private IEnumerator StartAttackCoroutine()
    {
        GoOutOfHole();
        yield return new WaitForSeconds(1f);

        if (!m_IsHit)
        {
            FireProjectile();
        }

        yield return new WaitForSeconds(1f);

        GetBackInHole();
    }

    private IEnumerator KillSombreroCoroutine()
    {
        // Cleared first so later hits do not start the hat animation again.
        m_HasSombrero = false;

        // The hat rises 3 units above the mole over 1 s while fading out in about 0.5 s.
        m_Sombrero.transform.DOMoveY(transform.position.y + 3f, 1f);
        float fade = 0;

        while (fade < 1f)
        {
            fade += Time.deltaTime * 2f;
            if (fade > 1f)
            {
                fade = 1f;
            }

            m_SombreroMaterial.SetFloat("_FadeAmount", fade);

            yield return 0;
        }
        yield return null;
    }

    private void GoOutOfHole()
    {
        // Mole comming out
        m_IsInvulnerable = false;

        m_IsGoingUp = true;

        VfxController.Instance.PlayMoleGoingUp(gameObject);
    }

    private void FireProjectile()
    {
        // Throw Maracas
        m_Animator.SetTrigger("attack");
        // The projectile spawns at the Rigidbody position and gets an unnormalised vector toward
        // where the player is at the moment of the throw.
        GameObject projectile = Instantiate(m_Projectile);
        projectile.transform.position = m_Rigidbody.position;
        projectile.GetComponent<EnemyMoleProjectile>().SetDirection(m_Target.transform.position - m_Rigidbody.position);

        VfxController.Instance.PlayMoleThrowingMaracas(projectile);
    }

    private void GetBackInHole()
    {
        // Back in hole
        m_IsHit = false;
        // The next ascent waits m_AttackCooldown seconds from now.
        m_NextGoingOut = Time.time + m_AttackCooldown;

        m_IsInvulnerable = true;

        m_HasAggro = false;
        m_IsGoingUp = false;

        VfxController.Instance.PlayMoleGoingDown(gameObject);
    }


    public override void Hit()
    {
        if (!m_IsInvulnerable)
        {
            // Get Hitted
            m_IsHit = true;

            // The diamond check comes first, so owning both pickaxes deals 3 damage: a mole with 3
            // HP dies in one diamond hit, two iron hits, or three plain hits.
            if (GameController.Instance.HasUpgrade(UpdgradeType.DiamondPickaxe))
            {
                m_HP -= 3;
            }
            else if (GameController.Instance.HasUpgrade(UpdgradeType.IronPickaxe))
            {
                m_HP -= 2;
            }
            else
            {
                m_HP--;
            }

            VfxController.Instance.PlayMoleHit(gameObject);

            // SHADER
            StartCoroutine(HitEffectCoroutine());

            if (m_HasSombrero)
            {
                StartCoroutine(KillSombreroCoroutine());
            }

            // The death sound plays on every vulnerable hit once HP is at zero or below, but
            // m_IsDying limits DyingCoroutine to one start.
            if (IsDead())
            {
                VfxController.Instance.PlayMoleDie(gameObject);
                if (!m_IsDying)
                {
                    m_IsDying = true;
                    StartCoroutine(DyingCoroutine());
                }
            }

            // Called after HP changes, so Enemy.Hit skips the stagger when this hit was fatal.
            base.Hit();
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        // While underground, touching the mole neither pushes nor hurts the player.
        if (!m_IsInvulnerable)
        {
            base.OnCollisionEnter(collision);
        }
    }

    protected override void OnCollisionStay(Collision collision)
    {
        if (!m_IsInvulnerable)
        {
            base.OnCollisionStay(collision);
        }
    }
}
