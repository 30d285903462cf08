// The enemy AI, bullets, dying enemies, the hit counter and power, and the arena.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Each test begins with Stage, which resets the host and loads a scene, and then places enemies by
/// hand with Enemy so that their positions and health are known.
/// </summary>
public class EnemyTests
{
    [Fact]
    public void EnemyChasesIntoReachAndAttacks()
    {
        Stage(1);
        // Prego starts at x 0, so this swordsman starts six units to his right, and 31 frames
        // later it is expected one unit closer, at x 5, and walking.
        NPCBehavior npc = Enemy(true, 6f, -3f);
        npc.myStrategy = EnemyAIStates.CHASE;
        Frames(31);
        Assert.Equal(5f, npc.transform.position.x, 2);
        Assert.Equal(CharacterStates.WALK, npc.myState);
        Seconds(3f);
        // After three more seconds it has stopped within 1.7 units to Prego's right, switched
        // itself to ATTACK, faces left (negative right.x) and has taken health from Prego's 10.
        Assert.InRange(npc.transform.position.x - Prego.transform.position.x, 0f, 1.7f);
        Assert.Equal(EnemyAIStates.ATTACK, npc.myStrategy);
        Assert.True(npc.transform.right.x < 0f);
        Assert.True(Prego.characterProperties.currentHP < 10f);
    }

    [Fact]
    public void EnemiesShareTheAttackCooldown()
    {
        Stage(1);
        // The two enemies stand 1.5 units on either side of Prego, so both are in reach when both
        // are forced into ATTACK on the same frame.
        NPCBehavior a = Enemy(true, 1.5f, -3f), b = Enemy(true, -1.5f, -3f);
        Frames(1);
        a.myStrategy = b.myStrategy = EnemyAIStates.ATTACK;
        Frames(1);
        // Only one of them may swing, and the other is held in IDLE: the cooldown is shared, not
        // kept per enemy.
        Assert.Equal(1, new[] { a, b }.Count(n => n.myState == CharacterStates.ATK_MELEE));
        Assert.Equal(CharacterStates.IDLE, new[] { a, b }.Single(n => n.myState != CharacterStates.ATK_MELEE).myState);
        // Seconds(0.62f) runs 38 frames, after which neither is swinging; six frames later one
        // swings again, so the shared pause ends between those two points.
        Seconds(0.62f);
        Assert.DoesNotContain(new[] { a, b }, n => n.myState == CharacterStates.ATK_MELEE);
        Seconds(0.1f);
        Assert.Equal(1, new[] { a, b }.Count(n => n.myState == CharacterStates.ATK_MELEE));
    }

    [Fact]
    public void PistoleiroShootsAtMidRangeAndEnemiesFlee()
    {
        Stage(1);
        // A gunman at 3.5 units is expected to shoot from range rather than walk in.
        NPCBehavior gun = Enemy(false, 3.5f, -3f);
        Frames(1);
        gun.myStrategy = EnemyAIStates.ATTACK;
        Frames(1);
        Assert.Equal(CharacterStates.ATK_RANGED, gun.myState);
        Seconds(0.35f);
        // After 21 frames exactly one bullet exists, and since the gunman faces Prego on its left,
        // its velocity is its speed toward negative x.
        BulletController bullet = One<BulletController>();
        Assert.Equal(-bullet.speed, bullet.GetComponent<Rigidbody2D>().linearVelocity.x, 3);

        gun.myStrategy = EnemyAIStates.FLEE;
        // Fleeing moves it away from Prego, beyond x 4.5 within a second.
        Seconds(1f);
        Assert.True(gun.transform.position.x > 4.5f);
    }

    [Fact]
    public void BulletHitsAPlayerOnItsLaneAndPassesAnother()
    {
        Stage(1);
        GameObject prefab = One<ControlaWave>().prefabPistoleiro.GetComponent<CombatController>().shootPrefab;
        // Each bullet starts at x 2 turned 180 degrees, so it flies left toward Prego, and the 0.4
        // s wait inside gives it time to reach and pass x 0.
        BulletController Fire(int lane)
        {
            BulletController b = Object.Instantiate(prefab, new Vector3(2f, -3f, 0f), Quaternion.Euler(0, 180, 0)).GetComponent<BulletController>();
            (b.sortOrder, b.atk) = (lane, new ATKProperties { Damage = 1f });
            Seconds(0.4f);
            return b;
        }
        // Lane 38 differs from Prego's, so this bullet flies past him to below x -0.5 and his
        // health stays 10.
        BulletController pass = Fire(38);
        Assert.True(pass != null && pass.transform.position.x < -0.5f);
        Assert.Equal(10f, Prego.characterProperties.currentHP);

        // Lane 37 hits: the bullet is gone, which makes the Unity null comparison true, and one
        // point of damage is taken.
        Assert.True(Fire(37) == null);
        Assert.Equal(9f, Prego.characterProperties.currentHP);
        // The bullet that missed is also gone four seconds later.
        Seconds(4f);
        Assert.True(pass == null);
    }

    [Fact]
    public void DeadEnemyLeavesWaveAndManagerAndIsDestroyed()
    {
        Stage(1);
        ControlaWave arena = One<ControlaWave>();
        arena.Iniciar();
        Seconds(0.4f);
        NPCBehavior npc = One<NPCBehavior>();
        // The group is handed over by ref, and the test then checks that the dead enemy is taken
        // out of this very list.
        var group = new EnemyGroup { Enemys = new List<NPCBehavior> { npc } };
        GameManager._gameManager.enemyManager.SetCurrentGroup(ref group);
        Assert.Equal(1, arena.InimigosQtd);
        // Killing the enemy must update the arena count, the group and the strategy at once,
        // within the same call; only the object's removal waits, and it is gone within 51 frames.
        Kill(npc);
        Assert.Equal(0, arena.InimigosQtd);
        Assert.Empty(group.Enemys);
        Assert.Equal(EnemyAIStates.INITIALIZE, npc.myStrategy);
        Seconds(0.85f);
        Assert.True(npc == null);
    }

    [Fact]
    public void HitsFillThePowerAndXangoStrikesOnScreen()
    {
        Stage(2);
        HitContagem hc = One<HitContagem>();
        // Four hits show "4" and the hit marker on the next frame, and both clear back to "0"
        // after a second without hits.
        for (int i = 0; i < 4; i++) hc.AcertouGolpe();
        Frames(1);
        Assert.Equal("4", hc.text.text);
        Assert.True(hc.hit.activeSelf);
        Seconds(1f);
        Assert.Equal("0", hc.text.text);
        Assert.False(hc.hit.activeSelf);

        PadreBoss padre = One<PadreBoss>();
        Put(padre, 30f, -3f);
        // Both enemies get 10 health; the one at x 28 lies near Padre at x 30, and the one at x 45
        // lies far beyond him.
        NPCBehavior seen = Enemy(true, 28f, -3f, 10f), unseen = Enemy(true, 45f, -3f, 10f);
        Frames(1);
        // The four hits earned enough power for Xango, so Fire3 starts him and empties the power
        // bar to width 0.
        Press("Fire3");
        Assert.True(hc.Xango.activeSelf);
        Assert.Equal(0f, hc.BarraPoder.GetComponent<UnityEngine.UI.Image>().rectTransform.sizeDelta.x);
        Seconds(1.1f);
        // The strike takes 6 of the nearer enemy's 10 health, leaves the far one untouched and
        // brings Padre to 18.
        Assert.Equal(4f, seen.characterProperties.currentHP);
        Assert.Equal(10f, unseen.characterProperties.currentHP);
        Assert.Equal(18f, padre.vidaPadre);
        Seconds(1f);
        Assert.False(hc.Xango.activeSelf);
        // With the bar emptied, a second Fire3 does not bring Xango back.
        Press("Fire3");
        Assert.False(hc.Xango.activeSelf);
        // The bar refills from zero in steps: every fourth hit adds 40 units of width, so the
        // twelfth hit reaches 120.
        foreach (float width in new[] { 0f, 0f, 0f, 40f, 40f, 40f, 40f, 80f, 80f, 80f, 80f, 120f })
        {
            hc.AcertouGolpe();
            Assert.Equal(width, hc.BarraPoder.GetComponent<UnityEngine.UI.Image>().rectTransform.sizeDelta.x);
        }
    }

    [Fact]
    public void PoderRaioDamagesTheEnemiesItTouches()
    {
        Stage(1);
        NPCBehavior inside = Enemy(true, 3f, -3f, 5f), outside = Enemy(true, 30f, -3f, 5f);
        Frames(1);
        // Turning Xango on directly, without Fire3, still makes his strike take one point from the
        // enemy at x 3 within a frame, while the one at x 30 keeps its 5.
        One<HitContagem>().Xango.SetActive(true);
        Frames(1);
        Assert.Equal(4f, inside.characterProperties.currentHP);
        Assert.Equal(5f, outside.characterProperties.currentHP);
    }

    [Fact]
    public void ArenaStartsSpawnsOffScreenEndsAndClearsThePath()
    {
        Stage(1);
        ControlaWave arena = One<ControlaWave>();
        // Walking right for 216 frames, 3.6 s, brings Prego into the arena, which closes the wall
        // behind him and blocks the path.
        Hold(1f, 0f, 216);
        Assert.True(arena.ParedeInicial.activeSelf);
        Assert.False(GameManager._gameManager.letsGoIcon.activeSelf);
        Assert.False(ControlaWave.CaminhoLivre());
        // Health 4 is low enough for the arena to leave a food offering when it ends.
        Prego.characterProperties.currentHP = 4f;
        var seen = new HashSet<NPCBehavior>();
        for (int i = 0; i < 2000 && arena != null; i++)
        {
            Frames(1);
            // The loop stops early once the arena is destroyed; it checks the on-screen cap on
            // every frame.
            NPCBehavior[] alive = All<NPCBehavior>().Where(n => !n.isDead()).ToArray();
            Assert.True(alive.Length <= arena.maxNaTela);
            // old is taken before seen.Add runs, so an enemy can only be killed on a frame after
            // the one on which it first appeared.
            NPCBehavior[] old = alive.Where(n => seen.Contains(n)).ToArray();
            // Where(seen.Add) both records each new enemy and keeps only the new ones, and each of
            // these must appear more than 10.3 units from the camera's x.
            foreach (NPCBehavior n in alive.Where(seen.Add))
                Assert.True(Mathf.Abs(n.transform.position.x - Camera.main.transform.position.x) > 10.3f);
            // Every 60 frames the older enemies are killed, which lets the arena go on to spawn
            // more.
            if (i % 60 == 0) foreach (NPCBehavior n in old) Kill(n);
        }
        Assert.True(arena == null);
        // Five enemies in all, then the lets-go icon and food more than ten units ahead of Prego,
        // and after another second the path is open.
        Assert.Equal(5, seen.Count);
        Assert.True(GameManager._gameManager.letsGoIcon.activeSelf);
        FoodController offering = One<FoodController>();
        Assert.True(offering.transform.position.x > Prego.transform.position.x + 10f);
        Seconds(1f);
        Assert.True(ControlaWave.CaminhoLivre());
    }
}
