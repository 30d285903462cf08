// The start, and Prego walking, punching, dodging, hitting and being hurt.
using UnityEngine;
using Xunit;
using static Play;

public class PlayerTests
{
    [Fact]
    public void StartLoadsTheStageAndNamesEnemies()
    {
        // After one frame the new enemy has a name from the game's list, uses the enemy HUD and
        // targets Prego.
        Stage(1);
        GameManager gm = GameManager._gameManager;
        Assert.Same(gm, One<GameManager>());
        Assert.Same(gm.HUDManager.hudPlayer, Prego.myHUD);
        Assert.Equal("0", One<HitContagem>().text.text);
        NPCBehavior npc = Enemy(true, 5f, -3f);
        Frames(1);
        Assert.Contains(npc.myName, gm.gameUtils.names);
        Assert.Same(gm.HUDManager.hudEnemy, npc.myHUD);
        Assert.Same(Prego, npc.PlayerTarget);
    }

    [Fact]
    public void PlayerWalksFacesAndStopsWhileAttacking()
    {
        Stage(1);
        // Thirty frames at 4 units per second would be 2 units, but Prego is expected at 29 × 4 /
        // 60 ≈ 1.933, so only 29 of those frames move him.
        Hold(1f, 0f, 30);
        Assert.Equal(29 * 4f / 60f, Prego.transform.position.x, 3);
        Assert.Equal(CharacterStates.WALK, Prego.myState);
        Assert.Equal("pregoWalk", State(Prego));
        // Holding left and up together turns him left, and his speed stays 4 rather than 4√2 ≈
        // 5.66, so the diagonal input does not add speed.
        Hold(-1f, 1f, 2);
        Assert.True(Prego.transform.right.x < 0f);
        Assert.Equal(4f, Prego.myBody.linearVelocity.magnitude, 3);
        // Two frames with no input bring him back to idle.
        Frames(2);
        Assert.Equal(CharacterStates.IDLE, Prego.myState);
        Assert.Equal("pregoIdle", State(Prego));

        float x = Prego.transform.position.x;
        // Once a punch has started, holding right for 15 frames leaves x unchanged.
        Press("Fire1");
        Hold(1f, 0f, 15);
        Assert.Equal(x, Prego.transform.position.x, 3);
    }

    [Fact]
    public void PunchPlaysTheAttackAndTheComboPicksTheNext()
    {
        Stage(1);
        CombatController cc = Prego.combatController;
        GameObject hitbox = Prego.transform.Find("Atk").gameObject;
        // The clip changes on the press frame itself; the hitbox is on by frame 8 and off by frame
        // 28, when Prego is idle again.
        Press("Fire1");
        Assert.Equal("pregoAtk1", State(Prego));
        Frames(8);
        Assert.Equal("pregoAtk1", cc.currentAtk.AnimationClip);
        Assert.True(hitbox.activeSelf);
        Frames(20);
        Assert.False(hitbox.activeSelf);
        Assert.Equal("pregoIdle", State(Prego));

        // A second press 20 frames after the first, counting the press frame, still falls inside
        // the combo window and moves on to the second attack.
        Press("Fire1");
        Frames(19);
        Press("Fire1");
        Assert.Equal("pregoAtk2", State(Prego));
    }

    [Fact]
    public void DodgeOnlyWhenStandingStill()
    {
        Stage(1);
        // With the horizontal axis held, Fire2 keeps Prego walking instead of dodging.
        Input.axes["Horizontal"] = 1f;
        Frames(1);
        Press("Fire2");
        Assert.Equal("pregoWalk", State(Prego));
        Input.axes.Clear();
        Frames(10);
        Assert.Equal("pregoIdle", State(Prego));
        // From idle, Fire2 dodges, and walking input during the next 20 frames does not move him.
        Press("Fire2");
        Assert.Equal("pregoEsquiva", State(Prego));
        float x = Prego.transform.position.x;
        Hold(1f, 0f, 20);
        Assert.Equal(x, Prego.transform.position.x, 3);
    }

    [Fact]
    public void MeleeHitLandsOnItsLaneUntilDeath()
    {
        Stage(1);
        // With 2 health, one punch leaves 1, so the enemy HUD bar reads 1 / 2 = 0.5 and the hit
        // counter reads 1.
        NPCBehavior near = Enemy(true, 1.5f, -3f, 2f);
        Frames(1);
        Punch();
        Assert.Equal(1f, near.characterProperties.currentHP);
        HUDElement hud = GameManager._gameManager.HUDManager.hudEnemy;
        Assert.Equal(0.5f, hud.healthBar.fillAmount);
        Assert.Equal(near.myName, hud.hudText.text);
        Assert.Equal("1", One<HitContagem>().text.text);

        // The second punch kills: the enemy enters DEATH, its collider turns off and the enemy HUD
        // name is cleared.
        Punch();
        Assert.True(near.isDead());
        Assert.Equal(CharacterStates.DEATH, near.myState);
        Assert.Equal("DEATH", State(near));
        Assert.False(near.GetComponent<Collider2D>().enabled);
        Assert.Equal("", hud.hudText.text);
    }

    [Fact]
    public void HurtPlayerBlinksWhileInvulnerableThenDiesInSlowMotion()
    {
        Stage(1);
        var atk = new ATKProperties { Damage = 3f };
        // Two hits of 3 in a row leave 7, not 4, because the second one lands while Prego is
        // invulnerable; the bar shows 7 / 10.
        Prego.RecieveDamage(atk);
        Prego.RecieveDamage(atk);
        Assert.Equal(7f, Prego.characterProperties.currentHP);
        Assert.Equal(0.7f, Prego.myHUD.healthBar.fillAmount, 3);
        Frames(1);
        Assert.Equal("pregoDano", State(Prego));
        SpriteRenderer sprite = Prego.GetComponent<SpriteRenderer>();
        // Being hurt tints the sprite's green channel to 0.45.
        Assert.Equal(0.45f, sprite.color.g);
        bool blinked = false;
        // Within 45 frames the alpha dips below 1 at least once, which is the blink.
        for (int i = 0; i < 45; i++) { Frames(1); blinked |= sprite.color.a < 1f; }
        Assert.True(blinked);
        // Boss and power damage are also ignored during that time.
        Prego.RecieveDamageBoss(1f);
        Prego.RecieveDamagePoder(1f);
        Assert.Equal(7f, Prego.characterProperties.currentHP);

        // Twelve frames later the blinking has ended with alpha back at 1, and 10 damage then
        // kills: Prego enters DEATH and time runs at half speed.
        Seconds(0.2f);
        Assert.Equal(1f, sprite.color.a);
        Prego.RecieveDamage(new ATKProperties { Damage = 10f });
        Assert.Equal(CharacterStates.DEATH, Prego.myState);
        Assert.Equal(0.5f, Time.timeScale);
        Frames(1);
        Assert.Equal("pregoMorte", State(Prego));
        // The 2.9 s, 174 frames, lead back to scene 0.
        Seconds(2.9f);
        Assert.Equal(0, Host.SceneIndex);
    }

    [Fact]
    public void ComboCountsAndClears()
    {
        Stage(1);
        ComboController combo = GameManager._gameManager.comboController;
        // A 10-health enemy within reach survives all three punches, so each one adds to the
        // combo.
        Enemy(true, 1.5f, -3f, 10f);
        Frames(1);
        foreach (string count in new[] { "1", "2", "3" })
        {
            Press("Fire1");
            Frames(20);
            Assert.Equal(count, combo.comboText.text);
        }
        // Any object tagged AtkBoss that overlaps Prego as a trigger resets the count to 0 and
        // empties the text.
        var atkBoss = new GameObject("AtkBoss") { tag = "AtkBoss" };
        atkBoss.transform.position = Prego.transform.position;
        Box(atkBoss, 1f, 1f, true);
        Frames(1);
        Assert.Equal(0, combo.comboCount);
        Assert.Equal("", combo.comboText.text);
    }
}
