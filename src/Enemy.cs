/*
 * Base behaviour for enemies. It holds hit points, a per-instance material used for the fade and
 * hit-flash shader effects, and a stagger timer that suppresses contact damage. Awake sets up HP
 * and the material. Start caches the Rigidbody and the object tagged Player. Update calls the
 * SearchPlayer hook until dying begins. A subclass such as EnemyMole lowers m_HP before calling
 * base Hit and starts DyingCoroutine, which fades the sprite out, may drop money, and destroys the
 * object.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Enemy : MovableEntity, IDestructible
{
    [Header("Enemy")]
    [SerializeField] private int m_HPMax = 1;
    [SerializeField] private float m_PushForce = 4f;
    [Range(0f, 1f)][SerializeField] protected float m_LootMoneyChance = 0.5f;

    
    /// <summary>
    /// Filled from m_HPMax in Awake and lowered by subclasses; IsDead reports true once it reaches
    /// zero or below.
    /// </summary>
    protected int m_HP; 
    protected Rigidbody m_Rigidbody;
    protected GameObject m_Target;

    [SerializeField] protected float m_DistRangeAggro;
    [SerializeField] protected float m_DistHeightAggro;
    [SerializeField] protected bool m_DisplayWireframe;

    protected bool m_HasAggro;
    protected bool m_IsInvulnerable;
    protected bool m_IsDying;

    /// <summary>
    /// Total seconds from the start of dying to the money drop window; the fade time already spent
    /// is subtracted from it in DyingCoroutine.
    /// </summary>
    private float m_DestroyDelay = .5f;

    /// <summary>
    /// Counts down in Update; while it is above zero, collisions with the player do not push or
    /// hurt them.
    /// </summary>
    private float m_StaggerTime;

    protected AllIn1Shader m_Shader;
    protected Material m_Material;

    [SerializeField] protected SpriteRenderer m_Renderer;

    protected virtual void Awake()
    {
        m_HP = m_HPMax;
        m_IsDying = false;
        m_IsInvulnerable = false;

        m_Shader = m_Renderer.GetComponent<AllIn1Shader>();

        // Reading Renderer.material gives this renderer its own material instance, so fade and hit
        // values affect only this enemy; OnDestroy destroys that instance.
        m_Material = m_Renderer.material;
        m_Material.SetFloat("_FadeAmount", 0f);
    }

    protected virtual void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Stays null if no object carries the Player tag when Start runs; subclasses read it in
        // SearchPlayer.
        m_Target = GameObject.FindGameObjectWithTag("Player");

        transform.rotation = Quaternion.identity;
    }

    protected virtual void OnDestroy()
    {
        Destroy(m_Material);
    }

    protected virtual void Update()
    {
        // Aggro checks stop once dying starts, but the stagger timer keeps running down.
        if (!m_IsDying)
        {
            SearchPlayer();
        }

        if (m_StaggerTime > 0)
        {
            m_StaggerTime -= Time.deltaTime;

        }
    }

    /// <summary>
    /// Empty hook; subclasses place their detection and attack trigger here, and Update calls it
    /// each frame.
    /// </summary>
    protected virtual void SearchPlayer()
    {}

    /// <summary>
    /// Called by subclasses after they lower m_HP, so a killing blow sets no stagger.
    /// </summary>
    public virtual void Hit()
    {
        if (!IsDead()) 
        {
            m_StaggerTime = 0.8f;
        }
    }

    /// <summary>
    /// Overkill counts as dead: an HP of -2 after a three-damage hit on a 1 HP enemy returns true.
    /// </summary>
    public bool IsDead()
    {
        if(m_HP > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The fade rises at 2 per second, so it reaches 1 after about 0.5 s, while t accumulates the
    /// real time spent. With m_DestroyDelay 0.5 and additionalDelay 1, waitTime is about 1: the
    /// coroutine waits 0.5 s, drops loot, and waits 0.5 s more. With no extra delay, waitTime is
    /// about zero or below, so loot drops at once.
    /// </summary>
    protected IEnumerator DyingCoroutine(float additionalDelay = 0f)
    {
        float fade = 0;
        float t = 0;

        while (fade < 1f)
        {
            fade += Time.deltaTime * 2f;
            if(fade > 1f)
            {
                fade = 1f;
            }
            t += Time.deltaTime;

            m_Material.SetFloat("_FadeAmount", fade);

            // Yielding 0 resumes the loop on the next frame.
            yield return 0;
        }

        float waitTime = m_DestroyDelay + additionalDelay - t;

        if(waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime/2f);
            LootMoney();
            yield return new WaitForSeconds(waitTime/2f);
        }
        else
        {
            LootMoney();
        }

        // The object is removed 0.15 s after loot, so the money spawn and the final fade frame are
        // both shown.
        Destroy(gameObject, .15f);
    }

    private void LootMoney()
    {
        // Random.value lies in [0, 1], so a chance of 1 always drops money.
        if (Random.value <= m_LootMoneyChance)
        {
            GameController.Instance.AddLootMoney(transform.position);
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Contact damage needs the enemy to be alive and not staggered, so a freshly hit enemy
        // cannot hurt the player for 0.8 s.
        if(!m_IsDying && m_StaggerTime <= 0f)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                // ================================ Player hit by enemy ================================= //
                Vector3 direction = (collision.gameObject.transform.position - transform.position);
                Player.Instance.GetHit(direction * m_PushForce);
            }
        }
    }

    /// <summary>
    /// Runs on every physics step while contact lasts, so GetHit is called repeatedly, not only on
    /// first touch.
    /// </summary>
    protected virtual void OnCollisionStay(Collision collision)
    {
        if (!m_IsDying && m_StaggerTime <= 0f)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                // ================================ Player hit by enemy ================================= //
                Vector3 direction = (collision.gameObject.transform.position - transform.position);
                Player.Instance.GetHit(direction * m_PushForce);
            }
        }
    }

    // =============================== DEBUG ======================================================= //
    private void OnDrawGizmos()
    {
        // Draws the aggro sphere and two diamonds at plus and minus m_DistHeightAggro, marking the
        // vertical window used by subclass detection.
        if (m_DisplayWireframe)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, m_DistRangeAggro);


            // Top
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(new Vector3(transform.position.x + m_DistRangeAggro, transform.position.y + m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y + m_DistHeightAggro, transform.position.z + m_DistRangeAggro));
            Gizmos.DrawLine(new Vector3(transform.position.x - m_DistRangeAggro, transform.position.y + m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y + m_DistHeightAggro, transform.position.z + m_DistRangeAggro));
            Gizmos.DrawLine(new Vector3(transform.position.x - m_DistRangeAggro, transform.position.y + m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y + m_DistHeightAggro, transform.position.z - m_DistRangeAggro));
            Gizmos.DrawLine(new Vector3(transform.position.x + m_DistRangeAggro, transform.position.y + m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y + m_DistHeightAggro, transform.position.z - m_DistRangeAggro));

            // Bottom
            Gizmos.DrawLine(new Vector3(transform.position.x + m_DistRangeAggro, transform.position.y - m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y - m_DistHeightAggro, transform.position.z + m_DistRangeAggro));
            Gizmos.DrawLine(new Vector3(transform.position.x - m_DistRangeAggro, transform.position.y - m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y - m_DistHeightAggro, transform.position.z + m_DistRangeAggro));
            Gizmos.DrawLine(new Vector3(transform.position.x - m_DistRangeAggro, transform.position.y - m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y - m_DistHeightAggro, transform.position.z - m_DistRangeAggro));
            Gizmos.DrawLine(new Vector3(transform.position.x + m_DistRangeAggro, transform.position.y - m_DistHeightAggro, transform.position.z),
                new Vector3(transform.position.x, transform.position.y - m_DistHeightAggro, transform.position.z - m_DistRangeAggro));
        }
    }


    /// <summary>
    /// The blend drops at 5 per second, so the flash lasts about 0.2 s after the optional delay.
    /// </summary>
    protected IEnumerator HitEffectCoroutine(float delay = 0f)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        float blendValue = 1f; 
        while(blendValue > 0f)
        {
            m_Material.SetFloat("_HitEffectBlend", blendValue);

            blendValue -= Time.deltaTime * 5f;
            yield return null;
        }

        // The loop exits once the value goes below zero without writing it, so zero is set
        // explicitly here.
        m_Material.SetFloat("_HitEffectBlend", 0f);
    }

    protected void FlipX(bool b)
    {
        m_Renderer.flipX = b;
    } 

    protected bool IsFlip()
    {
        return m_Renderer.flipX;
    }
}
