/*
 * Checks the post-processing volume blends, the player hit feedback, the effects hub's particles
 * and sounds, the ghost pool and the ore loot effect on the stub engine. Sounds are read from the
 * text that Output returns for an action, in the form "sound <clip> at <position> volume <v>", or
 * "2D" in place of a position for the tick. Volume weights are read after Engine.Run, so each
 * bound assumes the blend completes within the simulated time run.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class EffectsTests : SceneTest
{
    [Fact]
    public void Volumes_FollowClimbingFallingAndTheShop()
    {
        // Nothing plays before the music starts.
        Assert.Equal(0f, MusicManager.Instance.GetShopBass());
        Engine.Step();
        Player.Instance.SwitchClimb();
        Engine.Run(1.2f);
        // The jetpack volume blends fully in within 1.2 s of starting to climb.
        Assert.True(scene.Jetpack.weight >= 1f);
        Player.Instance.SwitchClimb();
        Engine.Run(0.3f);
        // Stopping the climb drops the weight to exactly zero within 0.3 s.
        Assert.Equal(0f, scene.Jetpack.weight);

        Body.velocity = new Vector3(0f, -5f, 0f);
        Engine.Run(0.5f);
        // The bound of 0.4 to 0.6 after half a second of falling shows a partial blend, not an
        // instant switch.
        Assert.InRange(scene.Fall.weight, 0.4f, 0.6f);
        Body.velocity = Vector3.zero;
        Engine.Run(0.3f);
        Assert.Equal(0f, scene.Fall.weight);

        // The shop profile's chromatic aberration override is fetched so that its intensity can be
        // compared with the shop bass.
        scene.Shop.profile.TryGet(out ChromaticAberration aberration);
        scene.Vfx.SwitchShop();
        Engine.Run(1.2f);
        Assert.Equal(0f, scene.Global.weight);
        Assert.True(scene.Shop.weight >= 1f);
        Assert.True(aberration.intensity.value > 0f);
        // The intensity equals MusicManager's shop bass value exactly.
        Assert.Equal(MusicManager.Instance.GetShopBass(), aberration.intensity.value);

        scene.Vfx.SwitchShop();
        Engine.Run(1.2f);
        Assert.Equal(0f, scene.Shop.weight);
        Assert.True(scene.Global.weight >= 1f);
    }

    [Fact]
    public void PlayerHit_PlaysSoundParticlesAndFlash_NothingDuringTheFlash()
    {
        Engine.Step();
        string sounds = Output(() => Player.Instance.GetHit(new Vector3(-2f, 0f, 0f)));
        // The hit sound plays at the player's origin position.
        Assert.Contains("sound HitPlayer at (0.00, 0.00, 0.00) volume 1", sounds);
        // The particles appear one unit above the player.
        Near(Vector3.up, GameObject.FindGameObjectWithTag("HitPlayer").transform.position);
        // The knock-back velocity takes the hit vector's x of -2.
        Assert.Equal(-2f, Body.velocity.x);
        Engine.Run(0.3f);
        Assert.True(scene.Damages.weight >= 1f);

        // A second hit during the damage flash plays nothing.
        Assert.Empty(Output(() => Player.Instance.GetHit(Vector3.zero)));
        Engine.Run(0.6f);
        // After 0.9 s in all, the flash is over, and hits play again.
        Assert.Equal(0f, scene.Damages.weight);
        Assert.Contains("sound HitPlayer", Output(() => Player.Instance.GetHit(Vector3.zero)));
    }

    [Fact]
    public void EffectsHub_SpawnsParticlesAboveTheSourceAndPlaysItsSounds()
    {
        Engine.Step();
        VfxController vfx = scene.Vfx;
        // The crate stands at (-6, 0, 0). Particles appear one unit above it, and sounds play at
        // its position.
        GameObject source = scene.Crate;
        string sounds = Output(() =>
        {
            vfx.PlayHitOre(source);
            vfx.PlayHitGroundStrong(source);
            vfx.PlayHitGroundMedium(source);
            vfx.PlayHitGroundSmall(source);
            vfx.PlayHitSlime(source);
            vfx.PlayKillSlime(source);
            vfx.PlayPickaxeWoosh(source);
            vfx.PlayMoleGoingUp(source);
            vfx.PlayMoleGoingDown(source);
            vfx.PlayMoleThrowingMaracas(source);
            vfx.PlayMoleHit(source);
            vfx.PlayMoleDie(source);
            vfx.PlayTickSound(source);
        });
        foreach (string particles in new[] { "HitOre", "HitGroundStrong", "HitGroundMedium", "HitGroundSmall", "HitSlime", "KillSlime" })
        {
            Near(new Vector3(-6f, 1f, 0f), GameObject.FindGameObjectWithTag(particles).transform.position);
        }
        foreach (string clip in new[] { "Ore", "GroundStrong", "GroundMedium", "GroundSmall", "HitSlime", "KillSlime", "PickaxeWoosh",
            "MoleGoingUp", "MoleGoingDown", "MoleThrowingMaracas", "MoleHit", "MoleDie" })
        {
            Assert.Contains($"sound {clip} at (-6.00, 0.00, 0.00) volume 1", sounds);
        }
        // The tick plays as a 2D sound with no position.
        Assert.Contains("sound Tick 2D volume 1", sounds);
    }

    [Fact]
    public void EffectsHub_PlaysNoSoundWithoutAClipOrWhenAskedNotTo()
    {
        Engine.Step();
        Assert.Empty(Output(() =>
        {
            // The slime aggro call plays no sound, and passing false silences the other two calls,
            // yet the particles still spawn, as checked below.
            scene.Vfx.PlaySlimeAggro(scene.Crate);
            scene.Vfx.PlayHitOre(scene.Crate, false);
            scene.Vfx.PlayTickSound(scene.Crate, false);
        }));
        Assert.NotNull(GameObject.FindGameObjectWithTag("HitOre"));
    }

    [Fact]
    public void GhostPool_ReusesItsGhostsInTurnAndEachFades()
    {
        // With a pool of two, the third AddGhost reuses the first ghost, so that ghost ends up at
        // x 3.
        Scene.Set(scene.Vfx, ("m_GhostNumber", 2));
        Engine.Step();
        SpriteRenderer trail = new GameObject("Trail").AddComponent<SpriteRenderer>();
        trail.sprite = new Sprite();
        trail.flipX = true;
        for (int i = 1; i <= 3; i++)
        {
            trail.transform.position = new Vector3(i, 0f, 0f);
            scene.Vfx.AddGhost(trail);
        }
        GhostImage first = Object.FindObjectOfType<GhostImage>();
        SpriteRenderer shown = first.GetComponent<SpriteRenderer>();
        Near(new Vector3(3f, 0f, 0f), first.transform.position);
        // The ghost copies the trail's sprite and flip, starting at full alpha.
        Assert.Same(trail.sprite, shown.sprite);
        Assert.True(shown.flipX);
        Assert.Equal(1f, shown.color.a);

        Engine.Run(0.5f);
        // Within 0.5 s the ghost has faded to zero alpha.
        Assert.Equal(0f, shown.color.a);
    }

    [Fact]
    public void OreLootEffect_ShowsTheOreAtTheSourceRisesAndIsGone()
    {
        Engine.Step();
        scene.Vfx.AddOreLootEffect(scene.Crate, OreType.Iron);
        OreLootVfx loot = Object.FindObjectOfType<OreLootVfx>();
        // OreType.Iron shows the sprite named iron, at the crate's position.
        Assert.Equal("iron", loot.GetComponent<SpriteRenderer>().sprite.name);
        Near(new Vector3(-6f, 0f, 0f), loot.transform.position);

        Engine.Run(0.5f);
        // The loot rises above y 0.3 within half a second and is destroyed by 1.1 s.
        Assert.True(loot.transform.position.y > 0.3f);
        Engine.Run(0.6f);
        Assert.False((bool)loot);
    }
}
