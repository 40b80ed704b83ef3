/*
 * Exercises enemy contact and the mole's wake-up, attack, damage and death, along with the maracas
 * projectile and explosions, on the stub engine. Upgrades replaces GameController's upgrade list
 * through Scene.Set, which picks the pickaxe damage, and MoleUp puts the player in range and runs
 * half a second. Blow is aimed at a target game object to hit it. The mole's state is read from
 * its sprite material's _FadeAmount and _HitEffectBlend floats and from the captured sound output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : SceneTest
{
    /// <summary>
    /// The mole sprite's own material, where the fade and hit flash values are kept.
    /// </summary>
    private Material MoleMaterial => scene.MoleSprite.GetComponent<SpriteRenderer>().material;

    /// <summary>
    /// With no upgrades, the mole takes three blows to kill, as the theory below shows.
    /// </summary>
    private void Upgrades(params UpdgradeType[] upgrades) =>
        Scene.Set(GameController.Instance, ("m_Upgrades", upgrades.ToList()));

    // The player stands in the mole's range, so the mole is out of its hole after half a second.
    private void MoleUp()
    {
        scene.Player.transform.position = new Vector3(3f, 0f, 0f);
        Engine.Run(0.5f);
    }

    [Fact]
    public void EnemyContact_PushesThePlayerEveryStepButNotWhileStaggered()
    {
        GameObject slime = new GameObject("Slime");
        slime.transform.position = new Vector3(0f, 0f, 5f);
        slime.AddComponent<SphereCollider>();
        Enemy enemy = slime.AddComponent<Enemy>();
        // The private renderer field is filled by hand, since this slime is built in code rather
        // than taken from the scene.
        Scene.Set(enemy, ("m_Renderer", slime.AddComponent<SpriteRenderer>()));
        Engine.Step();

        // The hit staggers the slime. Placed against the player at x 0.8, it gives no push during
        // the first 0.5 s.
        enemy.Hit();
        slime.transform.position = new Vector3(0.8f, 0f, 0f);
        Engine.Run(0.5f);
        Assert.Equal(0f, Body.velocity.x);

        string sounds = Output(() => Engine.Run(0.4f));
        // Once the stagger ends, contact pushes the player toward negative x, away from the slime,
        // and plays the hit sound.
        Assert.True(Body.velocity.x < 0f);
        Assert.Contains("sound HitPlayer", sounds);
    }

    [Fact]
    public void DyingMole_DoesNotPush()
    {
        // The diamond pickaxe kills in one blow. The player is then put 0.8 from the dying mole at
        // x 6, and no push follows.
        Upgrades(UpdgradeType.DiamondPickaxe);
        MoleUp();
        Blow(scene.Mole.gameObject);
        Body.position = new Vector3(5.2f, 0f, 0f);
        Engine.Run(0.2f);
        Assert.Equal(0f, Body.velocity.x);
    }

    [Fact]
    public void MoleDeath_FadesRollsMoneyOnceAndIsGone()
    {
        Upgrades(UpdgradeType.DiamondPickaxe);
        // A money chance of 1 makes the drop certain. The second Blow hits a mole that is already
        // dying.
        Scene.Set(scene.Mole, ("m_LootMoneyChance", 1f));
        MoleUp();
        Blow(scene.Mole.gameObject);
        Blow(scene.Mole.gameObject);
        Engine.Run(0.25f);
        // 0.25 s into the death, the fade is only partway.
        Assert.InRange(MoleMaterial.GetFloat("_FadeAmount"), 0.1f, 0.9f);

        Engine.Run(1f);
        // By 1.25 s the fade is complete and the mole is destroyed.
        Assert.Equal(1f, MoleMaterial.GetFloat("_FadeAmount"));
        Assert.False((bool)scene.Mole);
        GameObject money = GameObject.FindGameObjectWithTag("LootMoney");
        Near(new Vector3(6f, 0f, 0f), money.transform.position);
        // Destroying the one money object found and then finding none shows that only one was
        // spawned despite two blows.
        Object.Destroy(money);
        Engine.Step();
        Assert.Null(GameObject.FindGameObjectWithTag("LootMoney"));
    }

    [Fact]
    public void MoleAttack_RisesThrowsAtThePlayerHidesAndWaitsItsCooldown()
    {
        scene.Player.transform.position = new Vector3(3f, 0f, 0f);
        // With the player in range, the mole rises within 0.9 s but has not yet thrown.
        Assert.Contains("sound MoleGoingUp", Output(() => Engine.Run(0.9f)));
        Assert.Null(Object.FindObjectOfType<EnemyMoleProjectile>());

        Engine.Run(0.2f);
        // By 1.1 s the maracas are out, just left of the mole at x 6 and heading toward the
        // player.
        Assert.InRange(Object.FindObjectOfType<EnemyMoleProjectile>().transform.position.x, 5f, 5.99f);
        string hiding = Output(() => Engine.Run(1f));
        Assert.Contains("sound MoleGoingDown", hiding);

        // The player is put back in range after the knock-back. The mole must stay down through
        // 1.8 s of cooldown, then rise within the next 0.5 s.
        Body.velocity = Vector3.zero;
        Body.position = new Vector3(3f, 0f, 0f);
        Assert.DoesNotContain("MoleGoingUp", hiding + Output(() => Engine.Run(1.8f)));
        Assert.Contains("MoleGoingUp", Output(() => Engine.Run(0.5f)));
    }

    [Fact]
    public void MoleHitWhileRising_ThrowsNothing()
    {
        MoleUp();
        // A blow at 0.5 s lands before the throw that would come at about 1 s, so no maracas
        // appear.
        Blow(scene.Mole.gameObject);
        Engine.Run(1f);
        Assert.Null(Object.FindObjectOfType<EnemyMoleProjectile>());
    }

    [Fact]
    public void PlayerOutOfTheHeightBand_DoesNotWakeTheMole()
    {
        // A y of 1.5 takes the player out of the height band, even though x is in range.
        scene.Player.transform.position = new Vector3(3f, 1.5f, 0f);
        Assert.DoesNotContain("MoleGoingUp", Output(() => Engine.Run(1f)));
    }

    [Fact]
    public void Mole_IsInvulnerableInItsHole()
    {
        Engine.Step();
        // Without MoleUp the mole is still in its hole, so there is no hit sound and no flash.
        Assert.DoesNotContain("MoleHit", Output(() => Blow(scene.Mole.gameObject)));
        Assert.Equal(0f, MoleMaterial.GetFloat("_HitEffectBlend"));
    }

    [Theory]
    [InlineData(3)]
    [InlineData(2, UpdgradeType.IronPickaxe)]
    [InlineData(1, UpdgradeType.IronPickaxe, UpdgradeType.DiamondPickaxe)]
    public void MoleDamage_FollowsTheBestPickaxe(int blowsToKill, params UpdgradeType[] upgrades)
    {
        Upgrades(upgrades);
        MoleUp();
        // Every blow short of the last leaves the fade at zero, and the last blow starts it. With
        // the iron pickaxe, for example, blowsToKill is 2: one blow that does not kill, then one
        // that does.
        for (int blow = 1; blow < blowsToKill; blow++)
        {
            Blow(scene.Mole.gameObject);
            Engine.Run(0.1f);
            Assert.Equal(0f, MoleMaterial.GetFloat("_FadeAmount"));
        }
        Blow(scene.Mole.gameObject);
        Engine.Run(0.1f);
        Assert.True(MoleMaterial.GetFloat("_FadeAmount") > 0f);
    }

    [Fact]
    public void MoleHit_FlashesAndTheSombreroFliesOffOnTheFirstHitOnly()
    {
        // No upgrades, so the mole survives the first blow.
        Upgrades();
        MoleUp();
        Material sombrero = scene.Sombrero.GetComponent<SpriteRenderer>().material;
        Blow(scene.Mole.gameObject);
        Assert.Equal(1f, MoleMaterial.GetFloat("_HitEffectBlend"));
        Engine.Run(0.6f);
        // Within 0.6 s the sombrero has faded out and flown above y 1.5.
        Assert.Equal(1f, sombrero.GetFloat("_FadeAmount"));
        Assert.True(scene.Sombrero.transform.position.y > 1.5f);

        Blow(scene.Mole.gameObject);
        // A second hit leaves the sombrero as it is.
        Assert.Equal(1f, sombrero.GetFloat("_FadeAmount"));
    }

    [Fact]
    public void Maracas_FlySpinLeaveGhostsAndPushThePlayer()
    {
        Engine.Step();
        GameObject maracas = Object.Instantiate(scene.Maracas, new Vector3(2f, 0f, 0f), Quaternion.identity);
        maracas.GetComponent<EnemyMoleProjectile>().SetDirection(new Vector3(-4f, 0f, 0f));
        // Starting at x 2 and aimed at -4 x, the maracas move 0.4 to 0.7 toward the player in 0.2
        // s. The sprite child spins, and a ghost is left near the start.
        Engine.Run(0.2f);
        Assert.InRange(maracas.transform.position.x, 1.3f, 1.6f);
        Assert.NotEqual(0f, maracas.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles.z);
        Assert.InRange(Object.FindObjectOfType<GhostImage>().transform.position.x, 1.6f, 2f);

        // Reaching the player destroys the maracas, pushes the player toward negative x, and plays
        // the hit sound.
        Assert.Contains("sound HitPlayer", Output(() => Engine.Run(0.5f)));
        Assert.True(Body.velocity.x < 0f);
        Assert.False((bool)maracas);
    }

    [Fact]
    public void Maracas_PassWeaponsAndEarlyContactsAndDieOnOtherContactOrAfterThreeSeconds()
    {
        Engine.Step();
        // A Weapon-tagged obstacle stands at z 5 in the flying maracas' path and an untagged one
        // further on at z 8. Another untagged obstacle at z -5 overlaps the still maracas from
        // spawn.
        foreach ((string tag, float z) in new[] { ("Weapon", 5f), ("Untagged", 8f), ("Untagged", -5f) })
        {
            GameObject obstacle = new GameObject(tag) { tag = tag };
            obstacle.transform.position = new Vector3(0f, 0f, z);
            obstacle.AddComponent<SphereCollider>();
        }
        GameObject flying = Object.Instantiate(scene.Maracas, new Vector3(0f, 0f, 3f), Quaternion.identity);
        flying.GetComponent<EnemyMoleProjectile>().SetDirection(new Vector3(0f, 0f, 1f));
        GameObject still = Object.Instantiate(scene.Maracas, new Vector3(0f, 0f, -5f), Quaternion.identity);

        // The flying maracas pass the weapon and survive 1.2 s, then die on the untagged obstacle
        // by 1.7 s.
        Engine.Run(1.2f);
        Assert.True((bool)flying);
        Engine.Run(0.5f);
        Assert.False((bool)flying);
        // The still maracas survive their early overlap and go between 2.8 and 3.2 s, at the
        // three-second lifetime.
        Engine.Run(1.1f);
        Assert.True((bool)still);
        Engine.Run(0.4f);
        Assert.False((bool)still);
    }

    [Fact]
    public void Explosion_HitsTheMoleWithAQuickPauseAndAShakeThenIsGone()
    {
        // This is the player at x 3, where MoleUp puts it, plus the gameplay offset of 2 up and 8
        // back.
        Vector3 rest = new Vector3(3f, 2f, -8f);
        Camera.position = rest;
        Engine.Step();
        scene.Camera.SwitchState(CameraState.Gameplay);
        MoleUp();
        string sounds = Output(() => Blow(scene.Mole.gameObject));
        Assert.Contains("sound MoleHit", sounds);
        // Time.timeScale is 0 right after the hit, which is the quick pause.
        Assert.Equal(0f, Time.timeScale);

        Engine.Run(0.1f);
        // Within 0.1 s the scale is back to 1, and the camera has shaken off its rest pose.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Vector3.Distance(rest, Camera.position) > 0.01f);
        Engine.Run(0.2f);
        // The explosion object is still present at 0.3 s and gone by 0.6 s.
        Assert.NotNull(Object.FindObjectOfType<PlayerExplosion>());
        Engine.Run(0.3f);
        Assert.Null(Object.FindObjectOfType<PlayerExplosion>());
    }

    [Fact]
    public void Explosion_SkipsWhatIsNotBothDestructibleAndIDestructible()
    {
        MoleUp();
        Blow(scene.Crate);
        // The crate fails one of the two conditions, so nothing pauses.
        Assert.Equal(1f, Time.timeScale);

        // Once untagged, the mole fails the other condition, so no hit sound plays and nothing
        // pauses.
        scene.Mole.gameObject.tag = "Untagged";
        Assert.DoesNotContain("MoleHit", Output(() => Blow(scene.Mole.gameObject)));
        Assert.Equal(1f, Time.timeScale);
    }
}
