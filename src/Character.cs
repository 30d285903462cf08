/*
 * Shared base for fighters. Start fills the component references, Update advances the knockback
 * and invulnerability timers, and LateUpdate plays the Animator state named after myState unless
 * the character is attacking. All three damage entry points follow the same sequence: health loss,
 * HUD bar and name, then either DoDeath or the DAMAGE state with a stop and a damage animation.
 * Only the boss variant also drops the player's combo.
 */
using UnityEngine;

[RequireComponent(typeof(CombatController), typeof(SetSortingOrder))]
public abstract class Character : MonoBehaviour
{
    [Header("Elements")]
    public HUDElement myHUD;
    public string myName;
    public Animator myAnimator;
    public Rigidbody2D myBody;
    public Renderer myRender;
    public AudioSource audioSource;
    public CombatController combatController;
    public CharacterStates myState;
    public CharacterProperties characterProperties;

    [Header("Controllers")]
    public float speed;
    public bool knockback;
    private string myActualAnimation;

    [Header("Counters")]
    public float damageTime;
    private float damageCounter;
    public float knockbackTime;
    private float knockbackCounter;
    public bool canBeDamaged = true;

    protected virtual void Start()
    {
        // Components are read again here, replacing anything assigned in the Inspector; a derived
        // Start must call base to get them.
        myRender = GetComponent<Renderer>();
        myBody = GetComponent<Rigidbody2D>();
        myAnimator = GetComponent<Animator>();
        combatController = GetComponent<CombatController>();

        if(myName == "")
        {
            myName = GameManager._gameManager.gameUtils.GetMeAName();

        }
    }

    protected virtual void Update()
    {
        // An override that skips base.Update stops both counters, leaving knockback and
        // canBeDamaged stuck.
        KnockbackCounter();
        DamageCounter();
    }
    private void LateUpdate()
    {
        // Attack states keep their own clip. Every other state is played by its enum name, so the
        // Animator needs states named exactly like the CharacterStates values.
        if (myState != CharacterStates.ATK_MELEE && myState != CharacterStates.ATK_RANGED)
            DoAnimation();
    }

    public void FaceRight()
    {
        this.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));

    }

    public void FaceLeft()
    {
        this.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

    }

    void DoAnimation()
    {
        if (myState != CharacterStates.ATK_MELEE || myState != CharacterStates.ATK_RANGED || myState != CharacterStates.DEATH)
        {
            ChangeAnimationState(myState.ToString());
        }
    }

    public virtual void ChangeAnimationState(string animation)
    {
        // Once DEATH has played, no later request changes the animation; asking again for the
        // current name doesn't call Play.
        if (myActualAnimation != "DEATH")
        {
            if (myActualAnimation == animation)
                return;

            myActualAnimation = animation;
            myAnimator.Play(animation);
        }
    }

    public bool isDead()
    {
        return characterProperties.isDead();
    }

    public virtual void RecieveDamage(ATKProperties atk)
    {

        characterProperties.LoseHealth(atk.Damage);
        myHUD.FillImage(characterProperties.GetRelativeHealth());

        if (myName != "")
        {
            myHUD.SetText(myName);
        }
        if (isDead())
        {
            this.DoDeath();
        }
        else
        {
            myState = CharacterStates.DAMAGE;
            // DamageCounter turns canBeDamaged back on after damageTime.
            canBeDamaged = false;
            AnimacaoDano();
            myBody.linearVelocity = Vector2.zero;

        }
    }

    public virtual void RecieveDamagePoder(float dano)
    {

        characterProperties.LoseHealth(dano);
        myHUD.FillImage(characterProperties.GetRelativeHealth());

        if (myName != "")
        {

            myHUD.SetText(myName);
        }
        if (isDead())
        {
            this.DoDeath();
        }
        else
        {
            myState = CharacterStates.DAMAGE;
            canBeDamaged = false;
            AnimacaoDano();
            myBody.linearVelocity = Vector2.zero;

        }
    }

    public virtual void RecieveDamageBoss(float dano)
    {

        characterProperties.LoseHealth(dano);
        myHUD.FillImage(characterProperties.GetRelativeHealth());

        if (myName != "")
        {

            myHUD.SetText(myName);
        }
        if (isDead())
        {
            this.DoDeath();
        }
        else
        {
            myState = CharacterStates.DAMAGE;
            canBeDamaged = false;
            AnimacaoDano();
            myBody.linearVelocity = Vector2.zero;

        }
        // Only this entry point, which CruzCadente uses, resets the combo, and only for
        // Player-tagged objects.
        if (this.gameObject.tag == "Player")
        {
            GameManager._gameManager.comboController.LoseCombo();
        }
    }

    public virtual void LeveiDano()
    {

    }

    public virtual void AnimacaoDano()
    {
        // Needs a clip on layer 0. The Dano trigger fires only from the idle and walk clips, so an
        // attack in progress isn't interrupted, while LeveiDano always runs first.
        string currentAnimToPlay = myAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        LeveiDano();
        if (currentAnimToPlay == "pregoIdle" || currentAnimToPlay == "pregoWalk")
        {
            myAnimator.SetTrigger("Dano");
        }
    }

    public void IdleAnimation()
    {
        ChangeAnimationState("IDLE");
    }

    public void IdleAnimationState()
    {
        ChangeAnimationState("IDLE");
        this.myState = CharacterStates.IDLE;
    }

    public void DestroyGameObject()
    {
        if(this.tag == "Enemy")
        {
            // Enemy-tagged objects must be NPCBehavior, otherwise the cast throws before Destroy
            // runs.
            GameManager._gameManager.enemyManager.MeRemove((NPCBehavior)this);
        }
        Destroy(this.gameObject);
    }

    public void RemoveAnimatorRootMotion()
    {
        myAnimator.applyRootMotion = false;
    }

    void KnockbackCounter()
    {
        if (knockback)
        {
            // For example, knockbackTime 0.3 at 60 fps clears the flag after about 18 frames, then
            // the counter restarts from zero.
            knockbackCounter = knockbackCounter + Time.deltaTime;
            if (knockbackCounter >= knockbackTime)
            {
                knockback = false;
                knockbackCounter = 0;
            }
        }
    }

    void DamageCounter()
    {
        if (!canBeDamaged)
        {
            damageCounter = damageCounter + Time.deltaTime;
            if (damageCounter >= damageTime)
            {
                canBeDamaged = true;
                damageCounter = 0;
            }
        }
    }

    public virtual void DoDeath()
    {
        // Turning off the first Collider2D stops further hits. DEATH then locks
        // ChangeAnimationState, and the HUD text is cleared unless it shows the fixed name checked
        // here.
        this.GetComponent<Collider2D>().enabled = false;
        myState = CharacterStates.DEATH;
        ChangeAnimationState("DEATH");
        myBody.linearVelocity = Vector2.zero;
        if (myHUD.hudText.text != "CHICO PREGO")
            myHUD.hudText.text = "";
    }
}
