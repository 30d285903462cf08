// Stages, spawners, the boss, crosses, food, crates, cameras, sounds
// and the small helpers.
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Each test loads a stage, moves the player Prego, lets frames or seconds pass and then asserts.
/// The frame and second counts are part of what each test checks, so changing a wait can change
/// what is observed.
/// </summary>
public class WorldTests
{
    [Fact]
    public void ExitLoadsTheNextStageOnlyWithThePathFreeCarryingHealth()
    {
        // Stage 1 exits at x 57.5, but the exit stays shut while a ControlaWave object exists.
        Stage(1);
        Prego.characterProperties.currentHP = 6f;
        Put(Prego, 57.5f, -3f);
        Frames(2);
        Assert.Equal(1, Host.SceneIndex);
        Object.Destroy(One<ControlaWave>().gameObject);
        // Stepping off to x 50 and back makes the player enter the exit area again, so the exit
        // sees a new arrival after the wave object is gone.
        Put(Prego, 50f, -3f);
        Frames(2);
        Put(Prego, 57.5f, -3f);
        Frames(2);
        Assert.Equal(2, Host.SceneIndex);
        Assert.Equal(6f, Prego.characterProperties.currentHP);
        // The 0.6 fill matches 6 HP out of 10. The stage 2 check of 10 HP and the food check of 9
        // HP at 0.9 fill point to the same maximum.
        Assert.Equal(0.6f, Prego.myHUD.healthBar.fillAmount, 3);
        Host.Load(4);
        Frames(1);
        // Loading scene 4 leaves no PlayerConfigs behind, so player state does not leak into that
        // scene.
        Assert.Empty(All<PlayerConfigs>());
    }

    [Fact]
    public void EnemySpawnRunsItsGroupsThenTheEnd()
    {
        Stage(1);
        NPCBehavior first = Enemy(true, 30f, -3f), second = Enemy(true, 31f, -3f);
        // Both enemies start inactive, so only the spawner can switch them on, one group at a
        // time.
        first.gameObject.SetActive(false);
        second.gameObject.SetActive(false);
        EnemySpawn spawn = new GameObject("Spawn").AddComponent<EnemySpawn>();
        spawn.enemyGroups = new List<EnemyGroup> { new EnemyGroup { Enemys = new List<NPCBehavior> { first } }, new EnemyGroup { Enemys = new List<NPCBehavior> { second } } };
        var trigger = new GameObject("Init");
        trigger.transform.position = Prego.transform.position;
        // The trigger is placed on the player, so the player overlaps it as soon as frames run.
        Box(trigger, 1f, 1f, true);
        trigger.AddComponent<InitializeEnemySpawn>().enemySpawn = spawn;
        Frames(2);
        Assert.False(trigger.activeSelf);
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal(EnemyAIStates.CHASE, first.myStrategy);
        Assert.False(second.gameObject.activeSelf);
        Frames(1);
        Kill(first);
        Frames(2);
        Assert.True(second.gameObject.activeSelf);
        Frames(1);
        Kill(second);
        Frames(2);
        // Clearing the last group loads scene 4 and deactivates the spawner.
        Assert.Equal(4, Host.SceneIndex);
        Assert.False(spawn.isActivated);
    }

    [Fact]
    public void EnemyWaveEndsTurningItsCameraOffAndTheFinalOn()
    {
        Stage(1);
        NPCBehavior npc = Enemy(true, 30f, -3f);
        npc.gameObject.SetActive(false);
        var vcam = new GameObject("WaveCam");
        vcam.transform.position = new Vector3(5f, 0f, -10f);
        var wave = new GameObject("Wave").AddComponent<EnemyWaveController>();
        (wave.CVCam, wave.initCollider, wave.activateFinalCam) = (vcam.AddComponent<CinemachineVirtualCamera>(), new GameObject("Start"), true);
        // The wave camera starts inactive, so a camera x of 5 shows that the wave itself switched
        // it on.
        vcam.SetActive(false);
        wave.enemys = new EnemyGroup { Enemys = new List<NPCBehavior> { npc } };
        wave.Initialize();
        Frames(2);
        // The == null check uses Unity's overloaded equality, which is true for a destroyed
        // object.
        Assert.True(wave.initCollider == null);
        Assert.True(npc.gameObject.activeSelf);
        Assert.Equal(5f, Camera.main.transform.position.x);
        Kill(npc);
        Frames(1);
        Assert.False(vcam.activeSelf);
        Assert.True(GameManager._gameManager.final.activeSelf);
    }

    [Fact]
    public void PadreAttacksByDistanceVanishesAndDiesWithoutReinforcements()
    {
        Stage(2);
        PadreBoss padre = One<PadreBoss>();
        // The HP is raised to 1000 so the boss's attacks cannot end the test early. Each hit then
        // shows up as an exact loss.
        Prego.characterProperties.maxHP = Prego.characterProperties.currentHP = 1000f;
        Seconds(1f);
        Assert.Equal("padreAndar", State(padre));
        Assert.True(padre.transform.position.x < 40f);
        // At 7 units away the boss picks padreAtk2. At 0.5 units, contact costs 2 HP, leaving 998.
        Put(Prego, padre.transform.position.x - 7f, -3f);
        Frames(2);
        Assert.Equal("padreAtk2", State(padre));
        Seconds(1.3f);
        Put(Prego, padre.transform.position.x - 0.5f, -3f);
        Seconds(2f);
        Assert.Equal(998f, Prego.characterProperties.currentHP);

        // The collider is off while the boss is vanished. It is back on 2 seconds later, within
        // limiteX plus or minus 1 and more than 5 units from the player.
        Seconds(6f);
        Assert.False(padre.GetComponent<Collider2D>().enabled);
        Seconds(2f);
        Assert.True(padre.GetComponent<Collider2D>().enabled);
        Assert.InRange(padre.transform.position.x, padre.limiteX.x - 1f, padre.limiteX.y + 1f);
        Assert.True(Mathf.Abs(padre.transform.position.x - Prego.transform.position.x) > 5f);

        padre.vidaPadre = 0f;
        padre.DanoP();
        // At zero health, DanoP must not start any reinforcement. One frame later, scene 4 is
        // loaded.
        Assert.DoesNotContain(padre.reforcos, r => Get<bool>(r, "iniciada"));
        Frames(1);
        Assert.Equal(4, Host.SceneIndex);
    }

    [Fact]
    public void CrossFallsAndHurtsOnlyAPlayerInsideItsBox()
    {
        Stage(2);
        CruzCadente prefab = One<PadreBoss>().cruz;
        // Registering a hit first gives the combo text something to clear. The later empty-text
        // assert then ties the cross's damage to resetting it.
        One<HitContagem>().AcertouGolpe();
        Vector2 pe = PadreBoss.PeDoJogador(Prego);
        // Relative to the player's feet, a cross at +1.1 on x or at -0.7 on y misses. One at +0.9
        // on x and +0.5 on y hits and costs 1 HP, from 10 down to 9.
        CruzCadente miss = Object.Instantiate(prefab, new Vector3(pe.x + 1.1f, pe.y, 0f), Quaternion.identity);
        Object.Instantiate(prefab, new Vector3(pe.x, pe.y - 0.7f, 0f), Quaternion.identity);
        Seconds(1.3f);
        Assert.Equal(10f, Prego.characterProperties.currentHP);
        CruzCadente hit = Object.Instantiate(prefab, new Vector3(pe.x + 0.9f, pe.y + 0.5f, 0f), Quaternion.identity);
        Frames(1);
        // One frame after it spawns, the falling cross's collider is still off, so it cannot hit
        // while it falls.
        Assert.False(hit.cruz.enabled);
        Seconds(1.3f);
        Assert.Equal(9f, Prego.characterProperties.currentHP);
        Assert.Equal("", GameManager._gameManager.comboController.comboText.text);
        // Once it lands, the child cross sits at the root's height.
        Assert.Equal(hit.transform.position.y, hit.cruz.transform.position.y, 3);
        Seconds(3.5f);
        Assert.True(hit == null && miss == null);
    }

    [Fact]
    public void FoodHealsAHurtPlayerAndStaysForAHealthyOne()
    {
        Stage(1);
        GameObject food = Object.Instantiate(One<ControlaWave>().oferenda, new Vector3(0f, -3f, 0f), Quaternion.identity);
        // A player with full health leaves the food in place.
        Frames(2);
        Assert.True(food != null);
        Prego.characterProperties.currentHP = 4f;
        Put(Prego, 3f, -3f);
        Frames(2);
        Put(Prego, 0f, -3f);
        Frames(2);
        // The food heals 5, taking HP from 4 to 9 and the fill to 0.9, and then destroys itself.
        Assert.Equal(9f, Prego.characterProperties.currentHP);
        Assert.Equal(0.9f, Prego.myHUD.healthBar.fillAmount, 3);
        Assert.True(food == null);
    }

    [Fact]
    public void CrateBreaksAfterItsHitsAndDropsItsItem()
    {
        Stage(1);
        ItemContainerController crate = One<ItemContainerController>();
        Put(Prego, 5.8f, -3.5f);
        Frames(1);
        // One punch takes the crate from its starting HP to 1 and drops nothing yet.
        Punch();
        Assert.Equal(1f, crate.HP);
        Assert.Empty(All<FoodController>());
        NPCBehavior espadachin = Enemy(true, 7.9f, -3.5f);
        Frames(1);
        // Two attack boxes switch on in the same frame. The crate's HP ends at exactly 0, not
        // below it, and exactly one food item drops.
        Prego.transform.Find("Atk").gameObject.SetActive(true);
        espadachin.transform.Find("Atk").gameObject.SetActive(true);
        Frames(1);
        Assert.Equal(0f, crate.HP);
        Assert.Single(All<FoodController>());
        Seconds(0.6f);
        Assert.True(crate == null);
    }

    [Fact]
    public void CamerasFollowWithinTheirLimitsAndSwitch()
    {
        Stage(1);
        Transform cam = Camera.main.transform;
        Hold(1f, 0f, 60);
        Assert.Equal(Prego.transform.position.x, cam.position.x, 3);
        // 10 times tan 30 degrees is about 5.774, so the expected y is about -1.226. That is a
        // lower limit of -7 plus that half-height.
        Assert.Equal(-7f + Mathf.Tan(30f * Mathf.Deg2Rad) * 10f, cam.position.y, 3);
        Put(Prego, -10f, -3f);
        Frames(1);
        // Scaling the half-height by 16/9 gives about 10.264, so the x floor is -12 + 10.264 =
        // -1.736.
        Assert.Equal(-12f + Mathf.Tan(30f * Mathf.Deg2Rad) * 10f * 16f / 9f, cam.position.x, 3);

        CinemachineVirtualCamera vcam = One<CinemachineVirtualCamera>();
        vcam.GetComponent<LimiteCenario>().enabled = false;
        cameralock noBack = vcam.gameObject.AddComponent<cameralock>();
        (noBack.min_yPosition, noBack.max_yPosition) = (-1f, 2f);
        Put(Prego, 5f, -3f);
        Frames(1);
        Put(Prego, 2f, 4f);
        Frames(1);
        Assert.Equal(new Vector3(5f, 2f, -10f), cam.position);
        noBack.enabled = false;
        var stage = vcam.gameObject.AddComponent<CameraLockStageMovement>();
        (stage.min_yPosition, stage.max_yPosition) = (0f, 3f);
        Frames(1);
        Assert.Equal(new Vector3(2f, 3f, -10f), cam.position);

        var other = new GameObject("Other");
        other.transform.position = new Vector3(20f, 0f, -10f);
        other.AddComponent<CinemachineVirtualCamera>();
        other.SetActive(false);
        Put(vcam, 2f, 0f);
        var gate = new GameObject("Gate");
        gate.transform.position = Prego.transform.position;
        Box(gate, 1f, 1f, true);
        ActiveVCam swap = gate.AddComponent<ActiveVCam>();
        (swap.CVCam2Activate, swap.CVCam2Deactivate) = (other.GetComponent<CinemachineVirtualCamera>(), vcam);
        Frames(1);
        Assert.False(vcam.gameObject.activeSelf);
        Assert.Equal(20f, cam.position.x);
    }

    [Fact]
    public void AttackSoundsFollowTheEnemyAndTheClip()
    {
        Stage(1);
        Enemy(true, 1.5f, -3f);
        var bell = new GameObject("Bell");
        bell.transform.position = new Vector3(5f, -3f, 0f);
        Box(bell, 1f, 1f, true);
        AtakSom som = bell.AddComponent<AtakSom>();
        som.SomAtk = bell.AddComponent<AudioSource>();
        som.SomAtk.clip = new AudioClip();
        Frames(1);
        // The bell stays silent until its box overlaps the enemy at x 1.5.
        Assert.False(som.SomAtk.isPlaying);
        Put(bell.transform, 1.5f, -3f);
        Frames(1);
        Assert.True(som.SomAtk.isPlaying);

        AtkSound sound = Prego.transform.Find("Atk").GetComponent<AtkSound>();
        Punch();
        // A punch plays only the first clip in ListSonsAtk.
        Assert.True(sound.ListSonsAtk[0].isPlaying);
        Assert.False(sound.ListSonsAtk[1].isPlaying);
    }

    [Fact]
    public void DesapareceHidesAndCaiDoAltoLandsOnItsGround()
    {
        Stage(1);
        PistoleiroBehavior gun = (PistoleiroBehavior)Enemy(false, 5f, -3f);
        Frames(1);
        gun.RecieveDamage(new ATKProperties { Damage = 1f });
        Assert.True(gun.FeedDano.activeSelf);
        // Desativar hides the damage feedback that RecieveDamage switched on.
        gun.FeedDano.GetComponent<Desaparece>().Desativar();
        Assert.False(gun.FeedDano.activeSelf);

        CaiDoAlto drop = new GameObject("Drop").AddComponent<CaiDoAlto>();
        // Comecar starts the drop 14 above its target, at y 11 for a target of -3. After 0.4 s it
        // is still in the air, and after 1.2 s it sits exactly on the target.
        drop.Comecar(new Vector3(3f, -3f, 0f));
        Assert.Equal(11f, drop.transform.position.y);
        Seconds(0.4f);
        Assert.InRange(drop.transform.position.y, -2.9f, 10.9f);
        Seconds(0.8f);
        Assert.Equal(new Vector3(3f, -3f, 0f), drop.transform.position);
    }
}
