// The host's part: the scene that the editor would hold, built in code from the game's classes,
// with their serialized fields set as a scene file sets them. Art is blank: sprites are empty and
// clips are tones made in code. Prefabs wait, inactive, under Assets.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Construction resets the Engine first, which destroys every object of any earlier Scene.
/// </summary>
public class Scene
{
    public readonly GameObject Assets, Player, Crate, MoleSprite, Sombrero, Maracas, Explosion;
    public readonly CameraController Camera;
    public readonly VfxController Vfx;
    public readonly EnemyMole Mole;
    public readonly Volume Global, Fall, Jetpack, Damages, Shop;
    public readonly List<GameObject> Decorations = new List<GameObject>();

    /// <summary>
    /// The seed goes to Random.InitState before any object exists, so random draws repeat for a
    /// given seed.
    /// </summary>
    public Scene(int seed = 1)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Assets = new GameObject("Assets");
        // Prefabs are parented here; because Assets is inactive they are inactive in hierarchy,
        // and Engine.Components skips them, so they get no Awake, Start or Update.
        Assets.SetActive(false);

        Player = Body(new GameObject("Player") { tag = "Player" }, 0.5f, false);
        Player.AddComponent<Player>();

        Camera = new GameObject("Camera").AddComponent<CameraController>();
        Camera.TitleScreen = false;
        // A name that matches no field of the class or its bases leaves Engine.Find with null, and
        // the call throws.
        Set(Camera, ("m_CamOffset", new Vector3(0f, -2f, 8f)), ("m_OriginRotation", new Vector3(10f, 0f, 0f)),
            ("m_ClimbCamOffset", new Vector3(0f, -1f, 6f)), ("m_ClimbCamRotation", new Vector3(25f, 0f, 0f)));

        Global = Volume("Global", 1f);
        Fall = Volume("Fall", 0f);
        Jetpack = Volume("Jetpack", 0f);
        Damages = Volume("Damages", 0f);
        Shop = Volume("Shop", 0f);
        // Only the shop volume gets a profile, holding one ChromaticAberration; the others keep a
        // null profile.
        Shop.profile = new VolumeProfile();
        Shop.profile.Add<ChromaticAberration>();

        GameObject ghost = Prefab("Ghost");
        ghost.AddComponent<SpriteRenderer>();
        ghost.AddComponent<GhostImage>();
        GameObject oreLoot = Prefab("OreLoot");
        oreLoot.AddComponent<SpriteRenderer>();
        // The array is indexed by (int)OreType, so Iron 0 shows "iron" and Diamond 1 shows
        // "diamond"; its order must follow the enum.
        Set(oreLoot.AddComponent<OreLootVfx>(), ("m_Sprites", new[] { new Sprite { name = "iron" }, new Sprite { name = "diamond" } }));

        // No clip for the slime's aggro.
        Vfx = new GameObject("Vfx").AddComponent<VfxController>();
        // Each value must match its field's type, hence the ghost goes in as its GhostImage
        // component; FieldInfo.SetValue throws otherwise.
        Set(Vfx, ("m_VolumeGlobal", Global), ("m_VolumeFall", Fall), ("m_VolumeJetpack", Jetpack), ("m_VolumeDamages", Damages),
            ("m_VolumeShop", Shop), ("m_VfxGhost", ghost.GetComponent<GhostImage>()), ("m_VfxOreLoot", oreLoot),
            ("m_VfxHitOre", Prefab("HitOre")), ("m_VfxHitGroundStrong", Prefab("HitGroundStrong")),
            ("m_VfxHitGroundMedium", Prefab("HitGroundMedium")), ("m_VfxHitGroundSmall", Prefab("HitGroundSmall")),
            ("m_VfxHitPlayer", Prefab("HitPlayer")), ("m_VfxHitSlime", Prefab("HitSlime")), ("m_VfxKillSlime", Prefab("KillSlime")));
        // Each name becomes a field such as m_SoundOre; all these clips are one-second 440 Hz
        // tones, and the tick is 880 Hz.
        foreach (string clip in new[] { "Ore", "GroundSmall", "GroundMedium", "GroundStrong", "HitPlayer", "HitSlime", "KillSlime",
            "PickaxeWoosh", "MoleGoingUp", "MoleGoingDown", "MoleThrowingMaracas", "MoleHit", "MoleDie" })
        {
            Set(Vfx, ("m_Sound" + clip, Clip(clip, 440f)));
        }
        Set(Vfx, ("m_TickSound", Clip("Tick", 880f)));

        // No Awake runs before the first Step, so adding the AudioSource before or after
        // SoundController makes no difference here.
        GameObject sound = new GameObject("Sound");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundController>();

        AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
        // With 8000 Hz samples and a 512-sample window, each bin spans 15.6 Hz, so 40 Hz falls
        // between bins 2 and 3, within MusicManager's first 4.
        music.clip = Clip("ShopMusic", 40f);
        Set(music.gameObject.AddComponent<MusicManager>(), ("m_ShopMusic", music));

        // Only IronPickaxe is owned, so HasUpgrade(DiamondPickaxe) is false.
        Set(new GameObject("Game").AddComponent<GameController>(), ("m_LootMoney", Prefab("LootMoney")),
            ("m_Upgrades", new List<UpdgradeType> { UpdgradeType.IronPickaxe }));

        // The maracas get a 0.3 trigger sphere and a Rigidbody, so stub physics moves them by
        // velocity and their overlaps send OnTriggerEnter.
        Maracas = Body(Prefab("Maracas"), 0.3f, true);
        GameObject maracasSprite = Child(Maracas, "MaracasSprite", Vector3.zero);
        maracasSprite.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "maracas" };
        Set(Maracas.AddComponent<EnemyMoleProjectile>(), ("m_SpriteMaracas", maracasSprite), ("m_MoveSpeed", 3f));

        Explosion = Prefab("Explosion");
        Explosion.AddComponent<SphereCollider>().isTrigger = true;
        Explosion.AddComponent<PlayerExplosion>();

        GameObject mole = Body(new GameObject("Mole") { tag = "Destructible" }, 0.5f, false);
        mole.transform.position = new Vector3(6f, 0f, 0f);
        MoleSprite = Child(mole, "Sprite", new Vector3(0f, 0.5f, 0f));
        MoleSprite.AddComponent<AllIn1Shader>();
        MoleSprite.AddComponent<Animator>();
        Sombrero = Child(MoleSprite, "Sombrero", new Vector3(0f, 0.6f, 0f));
        Sombrero.AddComponent<SpriteRenderer>();
        Mole = mole.AddComponent<EnemyMole>();
        // m_Renderer is a SpriteRenderer added to the sprite child in the same call, not to the
        // mole itself; m_HPMax is 3.
        Set(Mole, ("m_Renderer", MoleSprite.AddComponent<SpriteRenderer>()), ("m_SpriteMole", MoleSprite), ("m_Sombrero", Sombrero),
            ("m_Hole", Child(mole, "Hole", Vector3.zero)), ("m_Projectile", Maracas), ("m_HPMax", 3),
            ("m_DistRangeAggro", 4f), ("m_DistHeightAggro", 1f));

        // The crate has a solid sphere but no Rigidbody and no IDestructible component.
        Crate = new GameObject("Crate") { tag = "Destructible" };
        Crate.transform.position = new Vector3(-6f, 0f, 0f);
        Crate.AddComponent<SphereCollider>();

        for (int i = 0; i < 10; i++)
        {
            GameObject rock = new GameObject("Rock");
            // Ten rocks stand 2 apart along x, from 0 to 18, at z 20.
            rock.transform.position = new Vector3(i * 2f, 0f, 20f);
            rock.transform.rotation = Quaternion.Euler(10f, 45f, 5f);
            Set(rock.AddComponent<DestroyChance>(), ("m_DestroyChance", 0.3f));
            Decorations.Add(rock);
        }
    }

    /// <summary>
    /// Returns the target, so a fresh AddComponent can be set and kept in one expression.
    /// </summary>
    public static T Set<T>(T target, params (string field, object value)[] fields) where T : UnityEngine.Object
    {
        foreach (var (field, value) in fields)
        {
            Engine.Set(target, field, value);
        }
        return target;
    }

    private GameObject Prefab(string name)
    {
        // Each prefab is tagged with its own name, which is how copies are found later by tag.
        GameObject prefab = new GameObject(name) { tag = name };
        prefab.transform.SetParent(Assets.transform);
        return prefab;
    }

    private static GameObject Body(GameObject gameObject, float radius, bool trigger)
    {
        gameObject.AddComponent<Rigidbody>();
        SphereCollider collider = gameObject.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return gameObject;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 offset)
    {
        GameObject child = new GameObject(name);
        child.transform.position = parent.transform.position + offset;
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static Volume Volume(string name, float weight)
    {
        Volume volume = new GameObject(name).AddComponent<Volume>();
        volume.weight = weight;
        return volume;
    }

    private static AudioClip Clip(string name, float hertz)
    {
        // 8000 mono samples at 8000 Hz make one second; at 440 Hz the sine runs 440 full cycles.
        AudioClip clip = AudioClip.Create(name, 8000, 1, 8000, false);
        float[] samples = new float[8000];
        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = (float)Math.Sin(2.0 * Math.PI * hertz * i / 8000.0);
        }
        clip.SetData(samples, 0);
        return clip;
    }
}
