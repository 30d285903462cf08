// The rules the game rests on: lanes, the combo index, reach, arenas and their offering, the open
// path, the boss's thresholds and vanish, health, and the input and manager helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using static Play;

/// <summary>
/// Each test checks one rule in isolation, mostly by setting fields and calling methods directly
/// rather than through input.
/// </summary>
public class Rules
{
    [Fact]
    public void LanesDecideMeleeAndCrateHits()
    {
        Stage(1);
        // The two enemies differ by only 0.1 in height, and 3-unit-tall colliders make both
        // overlap the punch, so only their lanes decide: the enemy at -3.7 loses one of its 3
        // health and the one at -3.8 loses none.
        NPCBehavior seven = Enemy(true, 1.5f, -3.7f, 3f), eight = Enemy(true, 1.5f, -3.8f, 3f);
        seven.GetComponent<BoxCollider2D>().size = eight.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 3f);
        Frames(1);
        Punch();
        Assert.Equal(2f, seven.characterProperties.currentHP);
        Assert.Equal(3f, eight.characterProperties.currentHP);

        ItemContainerController crate = One<ItemContainerController>();
        // The crate is made 3 units tall so that it overlaps the punch at both heights, and the
        // test expects 1 health left after one punch at each height.
        crate.GetComponent<BoxCollider2D>().size = new Vector2(1f, 3f);
        Put(Prego, 5.8f, -3f);
        foreach (float y in new[] { -4.2f, -4.1f })
        {
            Put(crate, 7f, y);
            Frames(3);
            Punch();
        }
        Assert.Equal(1f, crate.HP);
    }

    [Fact]
    public void ComboIndexRunsZeroOneTwoZeroResetsWhenTheWindowClosesAndMeleeFallsBackToLight()
    {
        Stage(1);
        CombatController cc = Prego.combatController;
        // Next asks for a light attack and returns the clip that was chosen.
        string Next() { cc.DoAttackMelee(ATKType.LIGHT); return cc.currentAtk.AnimationClip; }
        Assert.Equal("pregoAtk1", Next());
        // Without a connection the combo index does not advance, so a second call still gives the
        // first attack.
        Assert.Equal("pregoAtk1", Next());
        cc.CheckAtkConnection();
        // After one connection each call advances the index, which wraps after the third attack:
        // 2, 3, 1, 2.
        Assert.Equal(new[] { "pregoAtk2", "pregoAtk3", "pregoAtk1", "pregoAtk2" }, new[] { Next(), Next(), Next(), Next() });
        // A SPECIAL request leaves the current attack on the second one.
        cc.DoAttackMelee(ATKType.SPECIAL);
        Assert.Equal("pregoAtk2", cc.currentAtk.AnimationClip);
        // Forty-two frames later the connection has lapsed, and the sequence starts again from the
        // first attack.
        Seconds(0.7f);
        Assert.False(cc.connected);
        Assert.Equal("pregoAtk1", Next());

        // An enemy at x 30 is too far from Prego to interact; called with no arguments, its melee
        // attack plays its one attack and blocks further attacks.
        NPCBehavior lightOnly = Enemy(true, 30f, -3f);
        Frames(1);
        lightOnly.combatController.DoAttackMelee();
        Frames(1);
        Assert.Equal(CharacterStates.ATK_MELEE, lightOnly.myState);
        Assert.Equal("espadachinAtk", State(lightOnly));
        Assert.False(lightOnly.combatController.canAttack);
    }

    [Fact]
    public void ReachIsABoxAroundThePlayer()
    {
        Stage(1);
        // Both enemies are 1.5 units from Prego along x; a vertical offset of 0.7 puts one out of
        // reach, so it chases, while 0.5 keeps the other in reach, so it attacks.
        NPCBehavior outside = Enemy(true, 1.5f, -3.7f), inside = Enemy(true, -1.5f, -2.5f);
        // Zero velocity keeps the enemies where they were put during the first frame.
        outside.GetComponent<Rigidbody2D>().linearVelocity = inside.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
        Frames(1);
        outside.myStrategy = inside.myStrategy = EnemyAIStates.STAY;
        Frames(1);
        Assert.Equal(EnemyAIStates.CHASE, outside.myStrategy);
        Assert.Equal(EnemyAIStates.ATTACK, inside.myStrategy);
    }

    [Fact]
    public void ArenaSpawnsEachWavesCountsOnAlternateSidesAndSkipsEmptyWaves()
    {
        Stage(1);
        ControlaWave arena = One<ControlaWave>();
        // One wave of three enemies, at most two on screen at a time, spawned 0.1 s apart.
        arena.ondas = new List<ControlaWave.Onda> { new ControlaWave.Onda { pistoleiros = 2, espadachins = 1 } };
        (arena.maxNaTela, arena.intervalo) = (2, 0.1f);
        arena.Iniciar();
        // After 0.7 s the cap holds the count at two.
        Seconds(0.7f);
        Assert.Equal(2, All<NPCBehavior>().Length);
        Kill(One<NPCBehavior>());
        // The killed enemy still exists 0.2 s later, since its removal took up to 0.85 s in
        // EnemyTests, so all three of the wave are counted, on both sides of x 0 and linked to
        // this arena.
        Seconds(0.2f);
        NPCBehavior[] spawned = All<NPCBehavior>();
        Assert.Equal(2, spawned.OfType<PistoleiroBehavior>().Count());
        Assert.Single(spawned.OfType<EspadachinBehavior>());
        Assert.Contains(spawned, n => n.transform.position.x < 0f);
        Assert.Contains(spawned, n => n.transform.position.x > 0f);
        Assert.All(spawned, n => Assert.Same(arena, n.WaveControl));

        Stage(1);
        arena = One<ControlaWave>();
        // The first wave is empty and the second has no prefab to spawn, yet within 3.5 s the
        // arena runs out of waves and is destroyed without any enemy.
        arena.ondas = new List<ControlaWave.Onda> { new ControlaWave.Onda(), new ControlaWave.Onda { espadachins = 2 } };
        arena.prefabEspadachim = null;
        arena.Iniciar();
        Seconds(3.5f);
        Assert.Empty(All<NPCBehavior>());
        Assert.True(arena == null);
    }

    [Fact]
    public void ThePathIsFreeOnlyWithoutPendingArenasOrLivingEnemies()
    {
        Stage(1);
        GameObject prefab = One<ControlaWave>().prefabEspadachim;
        // The stage's arena still waits ahead, so the path is not open.
        Assert.False(ControlaWave.CaminhoLivre());
        Object.Destroy(One<ControlaWave>().gameObject);
        var quiet = new GameObject("Quiet").AddComponent<ControlaWave>();
        // Destroy is carried out by the frame that follows; a new arena that was never started
        // does not block the path.
        Frames(1);
        Assert.True(ControlaWave.CaminhoLivre());
        quiet.Iniciar();
        // Starting it blocks the path at once.
        Assert.False(ControlaWave.CaminhoLivre());
        Object.Destroy(quiet.gameObject);
        NPCBehavior npc = Object.Instantiate(prefab).GetComponent<NPCBehavior>();
        Frames(1);
        // A living enemy blocks the path, and killing it opens the path in the same call, before
        // the body is removed.
        Assert.False(ControlaWave.CaminhoLivre());
        Kill(npc);
        Assert.True(ControlaWave.CaminhoLivre());
    }

    // The arena of stage 1 ends at once; setup runs before it starts.
    static FoodController Offering(float hp, Action setup)
    {
        Stage(1);
        ControlaWave arena = One<ControlaWave>();
        // With no waves the arena ends as soon as it starts, and setup adds the walls before that.
        arena.ondas.Clear();
        Prego.characterProperties.currentHP = hp;
        setup();
        arena.Iniciar();
        Seconds(1.5f);
        return All<FoodController>().FirstOrDefault();
    }

    static void Wall(float dx, bool avanca)
    {
        var wall = new GameObject("Wall");
        wall.transform.position = Prego.transform.position + new Vector3(dx, 0f, 0f);
        // Each wall is 1 × 10 units; walls with Avanca are triggers, and the others are not.
        Box(wall, 1f, 10f, avanca);
        if (avanca) wall.AddComponent<Avanca>();
    }

    [Fact]
    public void OfferingComesFromTheFirstOpenSideOrFromAbove()
    {
        // At 5 health no offering comes, but at 4 one does.
        Assert.Null(Offering(5f, () => { }));
        // With an Avanca wall to the right, the food comes from the left, beyond x -10.
        Assert.True(Offering(4f, () => Wall(5f, true)).transform.position.x < -10f);
        // With both sides walled, the food falls from above and lands at (4, -2.2).
        FoodController fallen = Offering(4f, () => { Wall(5f, true); Wall(-5f, false); });
        Assert.NotNull(fallen.GetComponent<CaiDoAlto>());
        Assert.Equal(new Vector3(4f, -2.2f, 0f), fallen.transform.position);
        // With only a plain wall on the left, the food comes from the right, beyond x 10.
        Assert.True(Offering(4f, () => Wall(-5f, false)).transform.position.x > 10f);
    }

    [Fact]
    public void ReinforcementsComeAtTheirThresholds()
    {
        Stage(2);
        PadreBoss padre = One<PadreBoss>();
        // A reinforcement that no longer exists counts as called.
        bool[] Called() => padre.reforcos.Select(r => r == null || Get<bool>(r, "iniciada")).ToArray();
        // Padre's health bar reads health / 30, and the calls come at 21 and 10.5, 70% and 35% of
        // 30: at 21.3 neither has come, and at 10.8 only the first.
        foreach (var (vida, expected) in new[] { (21.3f, new[] { false, false }), (21f, new[] { true, false }), (10.8f, new[] { true, false }), (10.5f, new[] { true, true }) })
        {
            padre.vidaPadre = vida;
            padre.DanoP();
            Assert.Equal(expected, Called());
            Assert.Equal(vida / 30f, padre.myHUD.healthBar.fillAmount, 3);
        }
    }

    [Fact]
    public void AStreakOfHitsMakesPadreVanishToTheOtherSideWithinTheArena()
    {
        Stage(2);
        PadreBoss padre = One<PadreBoss>();
        // The hits are sent to Padre's trigger handler directly with Prego's Atk collider, so they
        // need no overlap and no punch.
        Collider2D atk = Prego.transform.Find("Atk").GetComponent<Collider2D>();
        Put(Prego, 35f, -3f);
        // Four hits 30 frames apart, then a 2.1 s pause, so the next four start a new streak.
        for (int i = 0; i < 4; i++) { padre.OnTriggerEnter2D(atk); Frames(30); }
        Seconds(2.1f);
        for (int i = 0; i < 4; i++) { padre.OnTriggerEnter2D(atk); Frames(30); }
        Assert.True(padre.GetComponent<Collider2D>().enabled);
        // The fifth hit of that streak makes him vanish, with his collider off, and 1.7 s later he
        // is back at x 27.4, to the left of Prego at 35.
        padre.OnTriggerEnter2D(atk);
        Assert.False(padre.GetComponent<Collider2D>().enabled);
        Seconds(1.7f);
        Assert.True(padre.GetComponent<Collider2D>().enabled);
        Assert.Equal(27.4f, padre.transform.position.x, 3);

        Put(Prego, 24f, -3f);
        // Five hits one frame apart also count as a streak; with Prego at 24 he comes back at x
        // 30.4, to Prego's right.
        for (int i = 0; i < 5; i++) { padre.OnTriggerEnter2D(atk); Frames(1); }
        Seconds(1.7f);
        Assert.Equal(30.4f, padre.transform.position.x, 3);
    }

    [Fact]
    public void HealthStaysBetweenZeroAndItsMaximum()
    {
        // These checks need no scene, so the test runs no Stage.
        var life = new CharacterProperties { maxHP = 10f, currentHP = 10f };
        Assert.False(life.needFood());
        // Healing stops at the maximum of 10; losing 4 leaves 6, which needs food and reads 0.6,
        // and losing 20 stops at 0 and counts as dead.
        life.GainHealth(5f);
        Assert.Equal(10f, life.currentHP);
        life.LoseHealth(4f);
        Assert.True(life.needFood());
        Assert.Equal(0.6f, life.GetRelativeHealth(), 3);
        life.LoseHealth(20f);
        Assert.Equal(0f, life.currentHP);
        Assert.True(life.isDead());
    }

    [Fact]
    public void InputAndManagersHandleTheirEdgeCases()
    {
        Stage(1);
        Application.isMobilePlatform = true;
        // The clone of Prego stays in place for 10 frames while no touch is given.
        PlayerController second = Object.Instantiate(Prego, new Vector3(20f, -3f, 0f), Quaternion.identity);
        Frames(10);
        Assert.Equal(-3f, second.transform.position.y);
        // The touch's position is 60 units above its raw position, and it moves the clone up at 4
        // units per second for 9 of the next 10 frames: -3 + 0.6 = -2.4. The original Prego stays
        // at (0, -3, 0).
        Input.touches.Add(new Touch { rawPosition = new Vector2(100f, 100f), position = new Vector2(100f, 160f) });
        Frames(10);
        Assert.Equal(-3f + 9 * 4f / 60f, second.transform.position.y, 3);
        Assert.Equal(new Vector3(0f, -3f, 0f), Prego.transform.position);

        EnemyManager manager = GameManager._gameManager.enemyManager;
        // With no current group, the count is 0.
        manager.currentGroup = null;
        Assert.Equal(0, manager.CountActualGroup());

        GameManager._gameManager.Players.Add(second);
        // From x 15, the clone at 20 is 5 away and Prego at 0 is 15 away, so the clone is nearest;
        // from x 5, Prego is.
        Assert.Same(second, GameManager._gameManager.GetNearestPlayer(new Vector3(15f, -3f, 0f)));
        Assert.Same(Prego, GameManager._gameManager.GetNearestPlayer(new Vector3(5f, -3f, 0f)));
    }
}
