/*
 * Central effects hub reached through a lazily found singleton. Each frame Update blends
 * post-processing volume weights from the player's falling and climbing state and from the shop
 * flag toggled by SwitchShop; while in the shop, it also drives chromatic aberration from the
 * music's bass. Play methods play an optional positional sound through SoundController and, for
 * some events, spawn a particle prefab one unit above the source. HitPlayer starts a damage-volume
 * pulse guarded by m_Hit. Start fills a fixed pool of ghost images that AddGhost hands out in a
 * ring.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class VfxController : MonoBehaviour
{
    [Header("POST PROCESS")]
    [SerializeField] private Volume m_VolumeGlobal;
    [SerializeField] private Volume m_VolumeFall;
    [SerializeField] private Volume m_VolumeJetpack;
    [SerializeField] private Volume m_VolumeDamages;
    [SerializeField] private Volume m_VolumeShop;

    [Header("ORE")]
    [SerializeField] private GameObject m_VfxHitOre;
    [SerializeField] private AudioClip m_SoundOre;
    [SerializeField] private float m_V_SoundOre = 1f;
    [SerializeField] private GameObject m_VfxOreLoot;

    [Header("HIT GROUND")]
    [SerializeField] private GameObject m_VfxHitGroundStrong;
    [SerializeField] private GameObject m_VfxHitGroundMedium;
    [SerializeField] private GameObject m_VfxHitGroundSmall;
    [SerializeField] private AudioClip m_SoundGroundSmall;
    [SerializeField] private float m_V_SoundGroundSmall = 1f;
    [SerializeField] private AudioClip m_SoundGroundMedium;
    [SerializeField] private float m_V_SoundGroundMedium = 1f;
    [SerializeField] private AudioClip m_SoundGroundStrong;
    [SerializeField] private float m_V_SoundGroundStrong = 1f;

    [Header("HIT PLAYER")]
    [SerializeField] private GameObject m_VfxHitPlayer;
    [SerializeField] private AudioClip m_SoundHitPlayer;
    [SerializeField] private float m_V_SoundHitPlayer = 1f;
    /// <summary>
    /// True while HitPlayerCoroutine runs; further HitPlayer calls in that window are ignored
    /// completely.
    /// </summary>
    private bool m_Hit;

    [Header("HIT ENEMY")]
    [SerializeField] private GameObject m_VfxHitSlime;
    [SerializeField] private GameObject m_VfxKillSlime;
    [SerializeField] private AudioClip m_SoundHitSlime;
    [SerializeField] private float m_V_SoundHitSlime = 1f;
    [SerializeField] private AudioClip m_SoundKillSlime;
    [SerializeField] private float m_V_SoundKillSlime = 1f;

    /// <summary>
    /// Flipped only by SwitchShop; Update reads it to blend between the global and shop volumes.
    /// </summary>
    private bool m_IsInShop;

    [Header("PLAYER WEAPON")]
    [SerializeField] private AudioClip m_SoundPickaxeWoosh;
    [SerializeField] private float m_V_SoundPickaxeWoosh = 1f;

    [Header("ENEMY - SLIME")]
    [SerializeField] private AudioClip m_SoundSlimeAggro;
    [SerializeField] private float m_V_SoundSlimeAggro = 1f;

    [Header("ENEMY - MOLE")]
    [SerializeField] private AudioClip m_SoundMoleGoingUp;
    [SerializeField] private float m_V_SoundMoleGoingUp = 1f;
    [SerializeField] private AudioClip m_SoundMoleGoingDown;
    [SerializeField] private float m_V_SoundMoleGoingDown = 1f;
    [SerializeField] private AudioClip m_SoundMoleThrowingMaracas;
    [SerializeField] private float m_V_SoundMoleThrowingMaracas = 1f;
    [SerializeField] private AudioClip m_SoundMoleHit;
    [SerializeField] private float m_V_SoundMoleHit = 1f;
    [SerializeField] private AudioClip m_SoundMoleDie;
    [SerializeField] private float m_V_SoundMoleDie = 1f;

    [Header("UI Sound")]
    [SerializeField] private AudioClip m_TickSound;
    [SerializeField] private float m_V_TickSound = 1f;

    [Space]
    [SerializeField] private GhostImage m_VfxGhost;
    /// <summary>
    /// Fixed pool size, read once in Start; changing it later does not resize the pool.
    /// </summary>
    [SerializeField] private int m_GhostNumber = 15;

    private GhostImage[] m_Ghosts;
    /// <summary>
    /// Next slot in m_Ghosts that AddGhost will reuse; it wraps back to zero at the end of the
    /// array.
    /// </summary>
    private int m_GhostIndex;

    protected static VfxController s_Instance;
    /// <summary>
    /// Searches the scene on first access and caches the result; it returns null when no
    /// VfxController exists.
    /// </summary>
    public static VfxController Instance
    {
        get
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = FindObjectOfType<VfxController>();
            return s_Instance;
        }
    }

    private void Start()
    {
        // AddGhost indexes this array, so it depends on Start having run first.
        m_Ghosts = new GhostImage[m_GhostNumber];

        for(int i = 0; i < m_GhostNumber; i++)
        {
            // Ghost objects are created once, one unit above this controller, and reinitialised on
            // reuse instead of being spawned per call.
            m_Ghosts[i] = Instantiate(m_VfxGhost.gameObject, transform.position + Vector3.up, Quaternion.identity).GetComponent<GhostImage>();
        }
    }

    private void Update()
    {
        if (Player.Instance != null)
        {
            // Falling fades its volume in at 1 per second and out at 5 per second, so the effect
            // takes about 1 s to appear and about 0.2 s to clear; only the downward path clamps,
            // at 0.
            if (Player.Instance.IsFalling())
            {
                if (m_VolumeFall.weight < 1f)
                {
                    m_VolumeFall.weight += Time.deltaTime;
                }
            }
            else
            {
                if (m_VolumeFall.weight > 0f)
                {
                    m_VolumeFall.weight -= Time.deltaTime * 5f;
                    if (m_VolumeFall.weight < 0f)
                    {
                        m_VolumeFall.weight = 0f;
                    }
                }
            }

            // Climbing uses the same in-at-1, out-at-5 blend on the jetpack volume.
            if (Player.Instance.IsClimbing())
            {
                if (m_VolumeJetpack.weight < 1f)
                {
                    m_VolumeJetpack.weight += Time.deltaTime;
                }
            }
            else
            {
                if (m_VolumeJetpack.weight > 0f)
                {
                    m_VolumeJetpack.weight -= Time.deltaTime * 5f;
                    if (m_VolumeJetpack.weight < 0f)
                    {
                        m_VolumeJetpack.weight = 0f;
                    }
                }
            }
        }

        // SHOP
        if (m_IsInShop)
        {
            // CHROMATIC ABBERATION
            m_VolumeShop.profile.TryGet(out ChromaticAberration chromaticAberration);
            // The shop volume's chromatic aberration intensity follows the shop bass value from
            // MusicManager every frame.
            chromaticAberration.intensity.Override(MusicManager.Instance.GetShopBass());

            // Entering the shop drops the global volume to zero in about 0.2 s while the shop
            // volume rises over about 1 s.
            if (m_VolumeGlobal.weight > 0f)
            {
                m_VolumeGlobal.weight -= Time.deltaTime * 5f;
                if (m_VolumeGlobal.weight < 0f)
                {
                    m_VolumeGlobal.weight = 0f;
                }
            }

            if (m_VolumeShop.weight < 1f)
            {
                m_VolumeShop.weight += Time.deltaTime;
            }
        }
        else
        {
            // Runs until the shop weight is 0 and the global weight is at least 1: the shop clears
            // in about 0.2 s, and the global returns over about 1 s.
            if (m_VolumeShop.weight > 0f || m_VolumeGlobal.weight < 1f)
            {
                m_VolumeShop.weight -= Time.deltaTime * 5f;
                if (m_VolumeShop.weight < 0f)
                {
                    m_VolumeShop.weight = 0f;
                }
                m_VolumeGlobal.weight += Time.deltaTime;
            }
        }
        // !SHOP
    }

    public void SwitchShop()
    {
        m_IsInShop = !m_IsInShop;
    }

    public void HitPlayer(GameObject source)
    {
        if (!m_Hit)
        {
            m_Hit = true;

            // Unity's bool conversion also treats a destroyed object as false, so a missing source
            // skips the sound and particles but still plays the screen pulse.
            if (source && m_SoundHitPlayer != null)
            {
                SoundController.Instance.PlaySound(m_SoundHitPlayer, source, m_V_SoundHitPlayer);
            }

            if (source) Instantiate(m_VfxHitPlayer, source.transform.position + Vector3.up, Quaternion.identity);
            StartCoroutine(HitPlayerCoroutine());
        }
    }

    /// <summary>
    /// With the default zero delay: a rise at 4 per second (about 0.25 s), a 0.3 s hold, and a fall
    /// at 5 per second (about 0.2 s), roughly 0.75 s before m_Hit is cleared.
    /// </summary>
    private IEnumerator HitPlayerCoroutine(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        while (m_VolumeDamages.weight < 1f)
        {
            m_VolumeDamages.weight += Time.deltaTime * 4f;
            yield return 0;
        }

        yield return new WaitForSeconds(0.3f);

        while (m_VolumeDamages.weight > 0f)
        {
            m_VolumeDamages.weight -= Time.deltaTime * 5f;
            yield return 0;
        }

        // The last decrement can go below zero, so the weight is set to exactly 0 before new hits
        // are allowed again.
        m_VolumeDamages.weight = 0f;
        m_Hit = false;
        yield return null;
    }

    /// <summary>
    /// Shared pattern: the sound plays only when requested and a clip is assigned, while the
    /// particle prefab always spawns one unit above the source with no rotation.
    /// </summary>
    public void PlayHitOre(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundOre != null)
        {
            SoundController.Instance.PlaySound(m_SoundOre, source, m_V_SoundOre);
        }
        Instantiate(m_VfxHitOre, source.transform.position + Vector3.up, Quaternion.identity);
    }

    /// <summary>
    /// The strong, medium and small ground variants differ only in assets; the caller decides which
    /// one to play.
    /// </summary>
    public void PlayHitGroundStrong(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundGroundStrong != null)
        {
            SoundController.Instance.PlaySound(m_SoundGroundStrong, source, m_V_SoundGroundStrong);
        }
        Instantiate(m_VfxHitGroundStrong, source.transform.position + Vector3.up, Quaternion.identity);
    }

    public void PlayHitGroundMedium(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundGroundMedium != null)
        {
            SoundController.Instance.PlaySound(m_SoundGroundMedium, source, m_V_SoundGroundMedium);
        }
        Instantiate(m_VfxHitGroundMedium, source.transform.position + Vector3.up, Quaternion.identity);
    }

    public void PlayHitGroundSmall(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundGroundSmall != null)
        {
            SoundController.Instance.PlaySound(m_SoundGroundSmall, source, m_V_SoundGroundSmall);
        }
        Instantiate(m_VfxHitGroundSmall, source.transform.position + Vector3.up, Quaternion.identity);
    }

    public void PlayHitSlime(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundHitSlime != null)
        {
            SoundController.Instance.PlaySound(m_SoundHitSlime, source, m_V_SoundHitSlime);
        }
        Instantiate(m_VfxHitSlime, source.transform.position + Vector3.up, Quaternion.identity);
    }

    public void PlayKillSlime(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundKillSlime != null)
        {
            SoundController.Instance.PlaySound(m_SoundKillSlime, source, m_V_SoundKillSlime);
        }
        Instantiate(m_VfxKillSlime, source.transform.position + Vector3.up, Quaternion.identity);
    }

    public void AddGhost(SpriteRenderer renderer)
    {
        // Ring reuse: with 15 ghosts, the 15th call uses index 14 and resets the index to 0, so
        // the 16th call reinitialises the oldest ghost.
        m_Ghosts[m_GhostIndex].Init(renderer);
        m_GhostIndex++;

        if (m_GhostIndex >= m_Ghosts.Length)
        {
            m_GhostIndex = 0;
        }
    }

    /// <summary>
    /// Sound only; the woosh and the mole, slime aggro and tick methods below spawn no particles.
    /// </summary>
    public void PlayPickaxeWoosh(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundPickaxeWoosh != null)
        {
            SoundController.Instance.PlaySound(m_SoundPickaxeWoosh, source, m_V_SoundPickaxeWoosh);
        }
    }

    // MOLE
    public void PlayMoleGoingDown(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundMoleGoingDown != null)
        {
            SoundController.Instance.PlaySound(m_SoundMoleGoingDown, source, m_V_SoundMoleGoingDown);
        }
    }

    public void PlayMoleGoingUp(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundMoleGoingUp != null)
        {
            SoundController.Instance.PlaySound(m_SoundMoleGoingUp, source, m_V_SoundMoleGoingUp);
        }
    }

    public void PlayMoleThrowingMaracas(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundMoleThrowingMaracas != null)
        {
            SoundController.Instance.PlaySound(m_SoundMoleThrowingMaracas, source, m_V_SoundMoleThrowingMaracas);
        }
    }

    public void PlayMoleHit(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundMoleHit != null)
        {
            SoundController.Instance.PlaySound(m_SoundMoleHit, source, m_V_SoundMoleHit);
        }
    }

    public void PlayMoleDie(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundMoleDie != null)
        {
            SoundController.Instance.PlaySound(m_SoundMoleDie, source, m_V_SoundMoleDie);
        }
    }
    // !MOLE

    public void PlaySlimeAggro(GameObject source, bool playSound = true)
    {
        if (playSound && m_SoundSlimeAggro != null)
        {
            SoundController.Instance.PlaySound(m_SoundSlimeAggro, source, m_V_SoundSlimeAggro);
        }
    }

    public void PlayTickSound(GameObject source, bool playSound = true)
    {
        if (playSound && m_TickSound != null)
        {
            // The only method here that uses PlaySound2D in place of PlaySound.
            SoundController.Instance.PlaySound2D(m_TickSound, source, m_V_TickSound);
        }
    }

    public void AddOreLootEffect(GameObject source, OreType type)
    {
        // Spawns at the source position itself, without the one-unit lift the hit effects use,
        // then tells the effect which ore type it shows.
        OreLootVfx ore = Instantiate(m_VfxOreLoot, source.transform.position, Quaternion.identity).GetComponent<OreLootVfx>();
        ore.Init(type);
    }
}
