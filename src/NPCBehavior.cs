/*
 * Enemy AI built on Character. Each frame while alive, it measures its distance to the target
 * player, faces the player when free to attack, and runs the current strategy. CHASE walks toward
 * a point beside the player until the player is within the reach box, then switches to ATTACK.
 * ATTACK strikes in melee or, for ranged enemies at mid distance, shoots; otherwise it picks a new
 * strategy. A static timestamp shared by every enemy keeps group attacks at least 0.7 s apart. On
 * death the enemy leaves its wave and the enemy manager.
 */
using UnityEngine;

public abstract class NPCBehavior : Character
{
    [Header("NPC AI")]
    public EnemyAIStates myStrategy;
    // player alvo
    public PlayerController PlayerTarget;
    public float YmaxPos;
    public float YminPos;
    [SerializeField] float distance;
    public float thinkSpeed;
    public float countAction;
    /// <summary>
    /// Minimum gap in seconds between any two enemy attacks, enforced through the shared
    /// proximoGolpe.
    /// </summary>
    const float IntervaloEntreGolpes = 0.7f; 

    private const float AlcanceX = 1.7f;   // distância horizontal pra conectar o ataque
    private const float AlcanceY = 0.6f;   // diferença de profundidade (Y no plano)

    public ControlaWave WaveControl;

    /// <summary>
    /// Static, so one enemy's attack delays all the others. If enemy A strikes at t=10, no enemy
    /// can strike before 10.7.
    /// </summary>
    static float proximoGolpe = 0f;
    /// <summary>
    /// Random offset between -0.4 and 0.4 added to the chase target's Y, so chasers approach at
    /// slightly different depths.
    /// </summary>
    private float desvioY;

    protected override void Start()
    {
        // The target is fixed once, as the nearest player at spawn time.
        PlayerTarget = GameManager._gameManager.GetNearestPlayer(this.transform.position);
        myHUD = GameManager._gameManager.HUDManager.hudEnemy;

        countAction = thinkSpeed;

        YmaxPos = GameManager._gameManager.GetMaxY();
        YminPos = GameManager._gameManager.GetMinY();

        desvioY = UnityEngine.Random.Range(-0.4f, 0.4f);

        // If the shared timestamp lies more than one interval ahead of now, it is cleared. That
        // way this enemy's first attack is not held back by it.
        if (proximoGolpe > Time.time + IntervaloEntreGolpes) {
            proximoGolpe = 0f;
        }

        base.Start();
    }

    protected override void Update()
    {
        if (!isDead() && myState != CharacterStates.DEATH)
        {
            distance = Vector2.Distance(transform.position, PlayerTarget.transform.position);

            // Facing only updates while no attack is running, so an attack keeps its direction.
            if (combatController.canAttack)
                FaceTarget();

            DoStrategy();
        }
        base.Update();
    }

    public void FaceTarget()
    {
        if (PlayerTarget.transform.position.x > transform.position.x)
        {
            FaceRight();
        }
        else if (PlayerTarget.transform.position.x < transform.position.x)
        {
            FaceLeft();
        }
    }

    bool NoAlcance()
    {
        // distância do inimigo até o player
        Vector2 distancia = PlayerTarget.transform.position - transform.position;
        // Reach is a box, not a circle. With dx 1.5 and dy 0.7 the player is out of reach, even
        // though the straight-line distance is about 1.66.
        return Mathf.Abs(distancia.x) <= AlcanceX && Mathf.Abs(distancia.y) <= AlcanceY;
    }

    public void ArriveOnTarget()
    {
        if (!NoAlcance())
        {
            Vector2 target = PlayerTarget.transform.position;
            // The target point is 1.3 units on the enemy's own side of the player. With the player
            // at x=5 and the enemy at x=8, the target is 6.3, which lies inside the 1.7 reach.
            target.x += (transform.position.x >= target.x ? 1f : -1f) * 1.3f;
            target.y += desvioY;

            // MoveTowards moves at most speed·deltaTime per frame and never overshoots the target.
            Vector2 novaPos = Vector2.MoveTowards(transform.position, target, speed * Time.deltaTime);
            myBody.MovePosition(novaPos);
            myState = CharacterStates.WALK;
        }
        else
        {
            CreateNewStrategy();
        }
        
    }

    public void FleeFromTarget()
    {
        if (distance < 6f)
        {
            // A negative step makes MoveTowards move away from the player. This only happens
            // within 6 units.
            Vector2 novaPos = Vector2.MoveTowards(transform.position, PlayerTarget.transform.position, -speed * Time.deltaTime);
            myBody.MovePosition(novaPos);
        }
    }

    public void AtackTarget()
    {
        // While a DoAttack coroutine is running, canAttack is false and the enemy does nothing
        // here.
        if (combatController.canAttack)
        {
            if (NoAlcance())
            {
                // In reach but with the shared cooldown still pending, the enemy waits idle
                // instead of re-planning.
                if (Time.time >= proximoGolpe)
                {
                    proximoGolpe = Time.time + IntervaloEntreGolpes;
                    myState = CharacterStates.ATK_MELEE;
                    combatController.DoAttackFisico();
                }
                else
                {
                    myState = CharacterStates.IDLE;
                }
            }
            else if (distance > 2f && distance < 5f && combatController.isRanged && Time.time >= proximoGolpe)
            {
                proximoGolpe = Time.time + IntervaloEntreGolpes;
                myState = CharacterStates.ATK_RANGED;
                combatController.DoAttackRanged();
            }
            else
            {
                CreateNewStrategy();
            }
        }
    }

    void CreateNewStrategy()
    {
        // No re-plan happens mid-attack or while the enemy cannot be damaged. Otherwise reach
        // alone decides between ATTACK and CHASE.
        if (canBeDamaged && myState != CharacterStates.ATK_MELEE && myState != CharacterStates.ATK_RANGED)
        {
            if (NoAlcance())
            {
                myStrategy = EnemyAIStates.ATTACK;
            }
            else
            {
                myStrategy = EnemyAIStates.CHASE;
            }
        }
    }

    void DoStrategy()
    {
        // The strategy is skipped only when knockback is on and the enemy cannot be damaged.
        if (!knockback || canBeDamaged)
        {
            switch (myStrategy)
            {
                // A dead enemy is set to INITIALIZE by SairDaWave, so it stays inert here.
                case EnemyAIStates.INITIALIZE:
                    break;

                case EnemyAIStates.STAY:
                    myState = CharacterStates.IDLE;
                    CreateNewStrategy();
                    break;

                case EnemyAIStates.CHASE:
                    ArriveOnTarget();
                    break;

                case EnemyAIStates.FLEE:
                    myState = CharacterStates.WALK;
                    FleeFromTarget();
                    break;

                case EnemyAIStates.ATTACK:
                    AtackTarget();
                    break;
            }
        }
    }

    /// <summary>
    /// Power damage skips the base damage path and kills directly once health runs out.
    /// </summary>
    public override void RecieveDamagePoder(float danoPoder)
    {
        if (myState == CharacterStates.DEATH) { return; }

        characterProperties.LoseHealth(danoPoder);

        if (isDead())
        {
            Kill();
        }
    }
    /// <summary>
    /// Forces HP to 0 before DoDeath, then removes the enemy from its wave.
    /// </summary>
    public void Kill()
    {
        characterProperties.currentHP = 0;
        DoDeath();
        SairDaWave();
    }

    public override void RecieveDamage(ATKProperties atk)
    {
        if (myState == CharacterStates.DEATH) { return; }

        base.RecieveDamage(atk);

         // Each melee hit that an enemy takes counts toward the hit counter and the power bar. An
         // object tagged HitContagem must exist.
         GameObject.FindGameObjectWithTag("HitContagem").GetComponent<HitContagem>().AcertouGolpe();
        if (isDead())
        {
            SairDaWave();
        }
    }

    void SairDaWave()
    {
        if (WaveControl != null)
        {
            WaveControl.MeRemova(this.gameObject);
        }

        // agora o inimigo é removido da wave
        GameManager._gameManager.enemyManager.MeRemove(this);
        myStrategy = EnemyAIStates.INITIALIZE;
        // Setting DEATH also makes later damage calls return at their first check.
        myState = CharacterStates.DEATH;
    }
}
