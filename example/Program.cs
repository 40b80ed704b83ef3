// The start: builds the scene and plays the player's input on a timeline, as the host would.
// Sounds print themselves; the other lines read what the game's code changed.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;

// Scene resets the Engine and seeds Random with 1, so each run starts at time 0 with the same
// rolls.
Scene scene = new Scene();
VfxController vfx = scene.Vfx;
Transform camera = scene.Camera.transform, player = scene.Player.transform;
Rigidbody body = scene.Player.GetComponent<Rigidbody>();
Material moleMaterial = scene.MoleSprite.GetComponent<SpriteRenderer>().material;

// This first step calls Awake and Start on every active component, so the rocks are counted after
// their start-up code.
Engine.Step();
// A destroyed GameObject converts to false, so only surviving rocks are kept; rocks[0] below needs
// at least one.
GameObject[] rocks = scene.Decorations.Where(d => d).ToArray();
Log($"DestroyChance kept {rocks.Length} of {scene.Decorations.Count} rocks, rotation {rocks[0].transform.eulerAngles}");

// The title screen's play button.
CameraController.Instance.SwitchState(CameraState.Gameplay);
// Run(2f) rounds 2 × 60 to 120 steps.
Engine.Run(2f);
Log($"camera follows the player at {camera.position}, rotation {camera.eulerAngles}");

Blow(scene.Mole.gameObject);
Engine.Run(0.3f);
Log($"blow on the hidden mole: hit flash {moleMaterial.GetFloat("_HitEffectBlend")}, sombrero at {scene.Sombrero.transform.position}, " +
    $"explosion gone: {!UnityEngine.Object.FindObjectOfType<PlayerExplosion>()}");
Blow(scene.Crate);
Engine.Step();
Log($"blow on the crate (no IDestructible): time scale {Time.timeScale}");

// Stub physics moves bodies by velocity alone, with no gravity or friction, so this speed holds
// until it is reset.
body.velocity = new Vector3(2f, 0f, 0f);
// From the origin at 2 units a second, x reaches 3 after about 1.5 s, some 90 steps.
RunUntil(() => player.position.x >= 3f);
body.velocity = Vector3.zero;
Log($"player walks to {player.position}");
// An Object converts to true once found, so the wait ends on the step the maracas first exist.
RunUntil(() => UnityEngine.Object.FindObjectOfType<EnemyMoleProjectile>());
Transform maracas = UnityEngine.Object.FindObjectOfType<EnemyMoleProjectile>().transform;
Log($"mole risen to {scene.MoleSprite.transform.position}, throws maracas from {maracas.position}");
Engine.Run(0.15f);
GhostImage ghost = UnityEngine.Object.FindObjectOfType<GhostImage>();
Log($"maracas fly to {maracas.position}, spin {maracas.GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles.z}, " +
    $"ghost at {ghost.transform.position} alpha {ghost.GetComponent<SpriteRenderer>().color.a:F2}");
RunUntil(() => body.velocity.x < 0f);
Log($"maracas hit the player: pushed {body.velocity}");
body.velocity = Vector3.zero;
Engine.Run(0.4f);
Log($"damage flash weight {scene.Damages.weight:F2}, maracas gone: {!maracas}");
// The sprite began 0.5 above the mole's origin at y 0, so a y under -0.4 means it has sunk.
RunUntil(() => scene.MoleSprite.transform.position.y < -0.4f);
Log($"mole hidden at {scene.MoleSprite.transform.position}, waits its cooldown");

RunUntil(() => scene.MoleSprite.transform.position.y > 0f);
body.position = new Vector3(5.2f, 0f, 0f);
Engine.Run(0.1f);
Log($"mole risen again; the player touches it and is pushed: {body.velocity}");
body.velocity = Vector3.zero;
Engine.Run(0.3f);

// Blows repeat until the mole is gone or its fade has begun; the counter only numbers the log
// lines.
for (int blow = 1; scene.Mole && !(moleMaterial.GetFloat("_FadeAmount") > 0f); blow++)
{
    Vector3 rest = camera.position;
    Blow(scene.Mole.gameObject);
    Engine.Step();
    Log($"blow {blow}: time scale {Time.timeScale} (quick pause)");
    // If a hit-stop began, GameController's default 0.05 s of real time ends within 3 of these 9
    // steps.
    Engine.Run(0.15f);
    Log($"camera shakes from {rest} to {camera.position}, hit flash {moleMaterial.GetFloat("_HitEffectBlend"):F2}, " +
        $"fade {moleMaterial.GetFloat("_FadeAmount"):F2}, sombrero at {scene.Sombrero.transform.position}");
    Engine.Run(0.5f);
}
RunUntil(() => !scene.Mole);
GameObject money = GameObject.FindGameObjectWithTag("LootMoney");
Log($"mole faded out and is gone; money roll: {(money ? "dropped at " + money.transform.position : "nothing")}");

Player.Instance.SwitchClimb();
Engine.Run(1.2f);
Log($"climbing: camera rotation {camera.eulerAngles}, jetpack weight {scene.Jetpack.weight:F2}");
Player.Instance.SwitchClimb();
Engine.Run(1.2f);
Log($"climb stopped: camera rotation {camera.eulerAngles}, jetpack weight {scene.Jetpack.weight:F2}");
// A y speed of -5 is past Player's default fall speed of 2, so IsFalling holds while it lasts.
body.velocity = new Vector3(0f, -5f, 0f);
Engine.Run(0.5f);
Log($"falling: fall weight {scene.Fall.weight:F2}");
body.velocity = Vector3.zero;
Engine.Run(0.5f);
Log($"landed: fall weight {scene.Fall.weight:F2}");

scene.Shop.profile.TryGet(out ChromaticAberration aberration);
vfx.SwitchShop();
Engine.Run(1.2f);
Log($"in the shop: global {scene.Global.weight:F2}, shop {scene.Shop.weight:F2}, chromatic aberration {aberration.intensity.value:F2}");
vfx.SwitchShop();
Engine.Run(1.2f);
Log($"out of the shop: global {scene.Global.weight:F2}, shop {scene.Shop.weight:F2}");

GameObject rock = rocks[0];
Log($"effects hub at the rock {rock.transform.position}:");
vfx.PlayHitOre(rock);
vfx.PlayHitGroundStrong(rock);
vfx.PlayHitGroundMedium(rock);
vfx.PlayHitGroundSmall(rock, false);
vfx.PlayHitSlime(rock);
vfx.PlayKillSlime(rock);
foreach (string particles in new[] { "HitOre", "HitGroundStrong", "HitGroundMedium", "HitGroundSmall", "HitSlime", "KillSlime" })
{
    Log($"{particles} particles at {GameObject.FindGameObjectWithTag(particles).transform.position}");
}
vfx.PlayPickaxeWoosh(scene.Player);
Log("slime aggro, which has no clip:");
// Scene sets no m_SoundSlimeAggro clip, so that field stays unset here.
vfx.PlaySlimeAggro(rock);
vfx.PlayTickSound(scene.Player);
// OreType.Diamond is 1, which picks "diamond" from the sprites Scene gave OreLootVfx.
vfx.AddOreLootEffect(rock, OreType.Diamond);
OreLootVfx loot = UnityEngine.Object.FindObjectOfType<OreLootVfx>();
Engine.Run(0.5f);
Log($"ore loot shows {loot.GetComponent<SpriteRenderer>().sprite.name}, risen to {loot.transform.position}");
Engine.Run(0.3f);
Log($"ore loot gone after its duration: {!loot}");

scene.Camera.SetFixedPosition(new Vector3(0f, 10f, -10f), Quaternion.Euler(45f, 0f, 0f));
body.velocity = new Vector3(3f, 0f, 0f);
Engine.Run(1.2f);
Log($"camera fixed at {camera.position}, rotation {camera.eulerAngles}, player at {player.position}");

// Time.time is scaled time, so the stamp stands still during a hit-stop.
void Log(string text) => Console.WriteLine($"[{Time.time,6:F2}s] {text}");

void Blow(GameObject target) => UnityEngine.Object.Instantiate(scene.Explosion, target.transform.position, Quaternion.identity);

void RunUntil(Func<bool> done)
{
    // 600 steps is 10 s at 1/60 s; if done never turns true, the wait ends there without error.
    for (int frame = 0; frame < 600 && !done(); frame++)
    {
        Engine.Step();
    }
}
